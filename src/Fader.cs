using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen colour overlay drawn above every other canvas and kept across scene loads. The
/// colour last faded to is saved, so the next scene can fade in from it.
/// </summary>
public class Fader : MonoBehaviour
{
    private const int OverlaySortingOrder = 1000;
    private const float SoundFadeDuration = 1f;

    private static Fader _instance;

    private Image _image;

    public static Fader Instance
    {
        get
        {
            // Made on first use; a destroyed fader (== null) is replaced by a new one.
            if (_instance == null)
            {
                GameObject faderObject = new GameObject("Fader");
                DontDestroyOnLoad(faderObject);

                Canvas canvas = faderObject.AddComponent<Canvas>();
                canvas.sortingOrder = OverlaySortingOrder;

                // The image on the canvas's own object covers the whole screen; it starts clear.
                Image image = faderObject.AddComponent<Image>();
                image.color = new Color(0f, 0f, 0f, 0f);

                _instance = faderObject.AddComponent<Fader>();
                _instance._image = image;
            }
            return _instance;
        }
    }

    public Tween FadeToBlack(float duration = 1f, bool fadeSound = false)
    {
        return FadeToColor(Color.black, duration, fadeSound);
    }

    public Tween FadeFromBlack(float duration = 1f, bool fadeSound = false)
    {
        return FadeFromColour(Color.black, duration, fadeSound);
    }

    /// <summary>
    /// The overlay takes the colour's RGB at once and fades to its alpha; the colour is saved for
    /// FadeFromPreviousColour.
    /// </summary>
    public Tween FadeToColor(Color colour, float duration = 1f, bool fadeSound = false)
    {
        PlayerPrefs.SetString(PlayerPrefStrings.PrevFadeColour, ColourTools.ColorToHex(colour));

        if (fadeSound)
        {
            FadeSoundTo(0f, duration);
        }

        _image.color = new Color(colour.r, colour.g, colour.b, _image.color.a);
        return _image.DOFade(colour.a, duration);
    }

    /// <summary>
    /// Fades out from the colour saved by the last FadeToColor, shown opaque; black when none was
    /// saved.
    /// </summary>
    public Tween FadeFromPreviousColour(float duration = 1f, bool fadeSound = false)
    {
        string savedColour = PlayerPrefs.GetString(PlayerPrefStrings.PrevFadeColour, "");
        Color colour = string.IsNullOrEmpty(savedColour) ? Color.black : ColourTools.HexToColor(savedColour);

        return FadeFromColour(colour, duration, fadeSound);
    }

    public void SetColour(Color colour)
    {
        _image.color = colour;
    }

    public void SetAlpha(float alpha)
    {
        _image.SetAlpha(alpha);
    }

    /// <summary>
    /// Fades every active AudioSource to silence over one second.
    /// </summary>
    public void FadeSound()
    {
        FadeSoundTo(0f, SoundFadeDuration);
    }

    public bool IsFading()
    {
        return DOTween.IsTweening(_image);
    }

    /// <summary>
    /// The overlay is set to the colour, opaque, at once (before any delay the caller adds) and
    /// fades out.
    /// </summary>
    private Tween FadeFromColour(Color colour, float duration, bool fadeSound)
    {
        if (fadeSound)
        {
            FadeSoundTo(1f, duration);
        }

        _image.color = new Color(colour.r, colour.g, colour.b, 1f);
        return _image.DOFade(0f, duration);
    }

    private void FadeSoundTo(float volume, float duration)
    {
        foreach (AudioSource source in FindObjectsOfType<AudioSource>())
        {
            DOTween.To(() => source.volume, value => source.volume = value, volume, duration).SetTarget(source);
        }
    }
}
