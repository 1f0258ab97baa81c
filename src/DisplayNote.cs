/*
 * Controls the look of one on-screen note: a base image and a text label that are faded, hidden,
 * or emphasised by grade with a scale punch and pooled particle effects. IsShown is set as soon as
 * FadeIn, FadeOut or Hide is called, not when their tweens finish, so it reports the intended
 * state. FadeIn and FadeOut return their DOTween sequences so callers can chain or wait on them.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DisplayNote : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _noteText;
    [SerializeField] private Image _baseImage;
    [SerializeField] private Sprite _successSprite;
    [SerializeField] private ParticleSystem _goodEffect;
    [SerializeField] private ParticleSystem _averageEffect;

    public RectTransform RectTransform;
    public bool IsShown { get; set; }
    public Color TextColour
    {
        get { return _noteText.color; }
        set { _noteText.color = value; }
    }

    private void Awake()
    {
        RectTransform = GetComponent<RectTransform>();
    }

    public void SetText(string text)
    {
        _noteText.text = text;
    }

    public void Hide()
    {
        _baseImage.SetAlpha(0);
        _noteText.SetAlpha(0);
        IsShown = false;
    }

    public void HideNote()
    {
        // Unlike Hide, this leaves the base image opaque black while only the text vanishes.
        _baseImage.color = Color.black;
        _noteText.SetAlpha(0);
    }

    public void UnhideNote()
    {
        _noteText.SetAlpha(1);
    }

    public void EmphasiseImage(DisplayBase.Closeness grade)
    {
        // Keeps the current alpha so a faded note stays faded; only the tint returns to white.
        _baseImage.color = new Color(1, 1, 1, _baseImage.color.a);
        _baseImage.sprite = _successSprite;

        _noteText.SetAlpha(1);

        // Excellent gives a punch of 1, Great 0.2 and Good 0.05; any other grade keeps the 0.2
        // default.
        var intensity = 0.2f;
        if (grade == DisplayBase.Closeness.Excellent)
        {
            intensity = 1f;
        }
        else if (grade == DisplayBase.Closeness.Great)
        {
            intensity = 0.2f;
        }
        else if (grade == DisplayBase.Closeness.Good)
        {
            intensity = 0.05f;
        }

        // Jump up
        transform.DOKill(true);
        // DOKill(true) above completes any running punch first, so the scale returns to rest
        // instead of punches stacking.
        transform.DOPunchScale(new Vector3(intensity, intensity, intensity), 0.5f, 10);

        // Only Excellent and Great spawn an effect; other grades get just the punch.
        if (grade == DisplayBase.Closeness.Excellent)
        {
            EffectPool.Instance.Spawn(EffectPool.EffectType.NoteExcellentEffect,transform.position, Quaternion.identity , 1.5f);
        }

        if (grade == DisplayBase.Closeness.Great)
        {
            EffectPool.Instance.Spawn(EffectPool.EffectType.NoteGoodEffect,transform.position, Quaternion.identity , 1.5f);
        }
    }

    public void ResetImage()
    {
        _baseImage.color = Color.white;
    }

    public Sequence FadeIn(float duration, bool fadeText = true)
    {
        Sequence sequence = DOTween.Sequence();
        sequence.Append(_baseImage.DOFade(1, duration));
        if (fadeText)
        {
            sequence.Join(_noteText.DOFade(1, duration));
        }

        IsShown = true;

        return sequence;
    }

    public Sequence FadeOut(float duration)
    {
        // Completing pending fades first snaps them to their end values, so they can't fight this
        // fade-out.
        _baseImage.DOComplete();
        _noteText.DOComplete();
        var sequence = DOTween.Sequence();
        sequence.Append(_baseImage.DOFade(0, duration));
        sequence.Join(_noteText.DOFade(0, duration));

        IsShown = false;

        return sequence;
    }
}
