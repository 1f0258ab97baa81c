using System.Globalization;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Alpha helpers for sprites, UI graphics, text meshes and line renderers, and hex colours.
/// </summary>
public static class ColourTools
{
    public static void SetAlpha(this SpriteRenderer spriteRenderer, float alpha)
    {
        Color colour = spriteRenderer.color;
        colour.a = alpha;
        spriteRenderer.color = colour;
    }

    /// <summary>
    /// Images, UI texts and TextMesh Pro texts.
    /// </summary>
    public static void SetAlpha(this Graphic graphic, float alpha)
    {
        Color colour = graphic.color;
        colour.a = alpha;
        graphic.color = colour;
    }

    /// <summary>
    /// Sets every alpha key of the line's colour gradient; the colour keys are kept.
    /// </summary>
    public static void SetAlpha(this LineRenderer line, float alpha)
    {
        Gradient gradient = line.colorGradient;
        GradientAlphaKey[] alphaKeys = gradient.alphaKeys;
        for (int i = 0; i < alphaKeys.Length; i++)
        {
            alphaKeys[i].alpha = alpha;
        }
        gradient.SetKeys(gradient.colorKeys, alphaKeys);
        line.colorGradient = gradient;
    }

    public static void SetImageAlphaRecursive(this GameObject root, float alpha, bool includeInactive = true)
    {
        foreach (Image image in root.GetComponentsInChildren<Image>(includeInactive))
        {
            image.SetAlpha(alpha);
        }
    }

    /// <summary>
    /// UI Text only; TextMesh Pro texts are set by SetTextMeshAlphaRecursive.
    /// </summary>
    public static void SetTextAlphaRecursive(this GameObject root, float alpha)
    {
        foreach (Text text in root.GetComponentsInChildren<Text>(true))
        {
            text.SetAlpha(alpha);
        }
    }

    public static void SetTextMeshAlphaRecursive(this GameObject root, float alpha)
    {
        foreach (TMP_Text text in root.GetComponentsInChildren<TMP_Text>(true))
        {
            text.SetAlpha(alpha);
        }
    }

    /// <summary>
    /// Targets the text mesh, so DOTween.Complete and Kill on it reach the fade.
    /// </summary>
    public static Tween DOFade(this TextMesh textMesh, float alpha, float duration)
    {
        return DOTween.To(() => textMesh.color.a, value =>
        {
            Color colour = textMesh.color;
            colour.a = value;
            textMesh.color = colour;
        }, alpha, duration).SetTarget(textMesh);
    }

    /// <summary>
    /// Fades the alpha keys of the line's gradient from the first key's alpha. Each step reads the
    /// gradient again, so colour keys moved during the fade are kept. With setTarget the line is
    /// the tween's target, for DOComplete and DOKill on it.
    /// </summary>
    public static Tween DOFade(this LineRenderer line, float alpha, float duration, bool setTarget)
    {
        Tween tween = DOTween.To(() => line.colorGradient.alphaKeys[0].alpha, value => line.SetAlpha(value), alpha, duration);
        if (setTarget)
        {
            tween.SetTarget(line);
        }
        return tween;
    }

    /// <summary>
    /// Eight hex digits, RRGGBBAA: "43CAFBFF" is an opaque light blue.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        return new Color(HexByte(hex, 0), HexByte(hex, 2), HexByte(hex, 4), HexByte(hex, 6));
    }

    /// <summary>
    /// The reverse of HexToColor: opaque black is "000000FF".
    /// </summary>
    public static string ColorToHex(Color colour)
    {
        return ToHexByte(colour.r) + ToHexByte(colour.g) + ToHexByte(colour.b) + ToHexByte(colour.a);
    }

    private static string ToHexByte(float channel)
    {
        return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f).ToString("X2");
    }

    private static float HexByte(string hex, int start)
    {
        return int.Parse(hex.Substring(start, 2), NumberStyles.HexNumber) / 255f;
    }
}
