/*
 * Passive karaoke HUD that reacts to KaraokeComboCounter hit and miss events. It shows a closeness
 * sprite punch, player emotion triggers, profile and confetti particles, a flip card that turns
 * between the player side and the other side, and a fill-based progress bar. Start subscribes to
 * the first KaraokeComboCounter it finds, so one must exist when Start runs. _showProfile gates
 * only the profile parts; confetti and the closeness sprite react either way. Show, Hide and Close
 * do nothing, and the canvas never blocks other input.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class KaraokeReactionCanvas : CanvasBase
{
    [SerializeField]
    private RectTransform _flipper;
    [SerializeField]
    private RectTransform _flipperHolder;
    [SerializeField]
    private Image _progressImage;
    [SerializeField]
    private Image _emotionImage;
    [SerializeField]
    private Animator _playerAnimator;
    [SerializeField]
    private ParticleSystem _profileParticle;
    [SerializeField]
    private ParticleSystem _confettiParticleLeft;
    [SerializeField]
    private ParticleSystem _confettiParticleRight;
    [SerializeField]
    private ParticleSystem _confettiParticleTop;
    [SerializeField]
    private Image _noteClosenessImage;

    [SerializeField]
    private Sprite _goodSprite;
    [SerializeField]
    private Sprite _greatSprite;
    [SerializeField]
    private Sprite _excellentSprite;
    [SerializeField]
    private Sprite _missSprite;

    private Canvas _canvas;

    /// <summary>
    /// Starts true, so a first SetToPlayer returns early and only SetToOther can start the first
    /// flip.
    /// </summary>
    private bool _isShowingPlayer = true;
    private bool _showProfile = true;
    private CanvasGroup _flipperGroup;
    public const float ProgressTime = 1f;

    private void Awake()
    {
        _flipperGroup = _flipperHolder.GetComponent<CanvasGroup>();
        // The flip card starts invisible. The flip methods fade it in, and Clear hides it again.
        _flipperGroup.alpha = 0;
    }

    // Use this for initialization
    void Start()
    {
        _canvas = GetComponent<Canvas>();
        _canvas.worldCamera = Camera.main;

        KaraokeComboCounter counter = FindObjectOfType<KaraokeComboCounter>();
        counter.OnHitNote += OnHitNote;
        counter.OnMissedNote += OnMissedNote;
    }

    public void Clear()
    {
        _profileParticle.Stop();
        _profileParticle.Clear();

        _confettiParticleLeft.Stop();
        _confettiParticleLeft.Clear();

        _confettiParticleTop.Stop();
        _confettiParticleTop.Clear();

        _confettiParticleRight.Stop();
        _confettiParticleRight.Clear();

        _flipperGroup.alpha = 0;
    }

    public void SetShowProfile(bool show)
    {
        // Sets alpha on the images under the holder, apart from the CanvasGroup alpha that the
        // flip methods fade.
        ColourTools.SetImageAlphaRecursive(_flipperHolder.gameObject, show ? 1 : 0);

        _showProfile = show;
    }

    public void SetToPlayer()
    {
        if(_isShowingPlayer)
        {
            return;
        }

        // Fades in only when no tween is running on the group and it isn't fully visible, so
        // repeated flips don't restart the fade.
        if(!DOTween.IsTweening(_flipperGroup) && _flipperGroup.alpha != 1)
        {
            _flipperGroup.DOFade(1, 0.5f);
        }

        // DOComplete snaps a running rotation to its end before the new one starts. The Y angle of
        // 0 or 180 picks the side.
        _flipper.DOComplete();
        _flipper.DORotate(new Vector3(0, 0, 0), 0.6f);

        _isShowingPlayer = true;
    }

    public void SetToOther()
    {
        if(!_isShowingPlayer)
        {
            return;
        }

        if (!DOTween.IsTweening(_flipperGroup) && _flipperGroup.alpha != 1)
        {
            _flipperGroup.DOFade(1, 0.5f);
        }

        _flipper.DOComplete();
        _flipper.DORotate(new Vector3(0, 180, 0), 0.6f);

        _isShowingPlayer = false;
    }

    public void UpdateProgress(float progress)
    {
        // Image fillAmount is clamped to 0..1, so 0.25 shows a quarter filled.
        _progressImage.fillAmount = progress;
    }
    
    /// <summary>
    /// On a miss the emotion image shows and is hidden again after its punch, the Bad trigger fires
    /// and the profile sparkles stop. All confetti is cleared, then the miss sprite replays the
    /// closeness punch. Grades and note position are ignored.
    /// </summary>
    public void OnMissedNote(int noteId, int absoluteNoteId, KaraokeComboCounter.Grade oldGrade, KaraokeComboCounter.Grade newGrade, DisplayBase.Closeness closeness, Vector3 notePosition)
    {
        if (_showProfile)
        {
            ColourTools.SetAlpha(_emotionImage, 1f);
            _emotionImage.rectTransform.DOComplete();
            _emotionImage.rectTransform.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f).OnComplete(() =>
                {
                    ColourTools.SetAlpha(_emotionImage, 0f);
                });
            _playerAnimator.SetTrigger("Bad");

            _profileParticle.Stop();
            _profileParticle.Clear();
        }
        
        _confettiParticleLeft.Stop();
        _confettiParticleLeft.Clear();
        _confettiParticleRight.Stop();
        _confettiParticleRight.Clear();
        _confettiParticleTop.Stop();
        _confettiParticleTop.Clear();

        _noteClosenessImage.sprite = _missSprite;
        // Completing the old punch fires its OnComplete, which starts a fade on the image. The
        // following DOKill on the image stops that fade, so these two calls must stay in this
        // order.
        _noteClosenessImage.rectTransform.DOKill(true);
        _noteClosenessImage.DOKill();
        ColourTools.SetAlpha(_noteClosenessImage, 1f);
        // Scale is reset to 1 so the punch starts from rest even when an earlier punch was cut
        // short.
        _noteClosenessImage.rectTransform.localScale = new Vector3(1f, 1f, 1f);
        _noteClosenessImage.rectTransform.DOPunchScale(new Vector3(0.7f, 0.7f, 0.7f), 0.5f).OnComplete(() =>
        {
            _noteClosenessImage.DOFade(0f, 0.4f);
        });
    }

    /// <summary>
    /// Restarts the side confetti from empty with the same emit arguments an excellent hit uses.
    /// Top confetti is left alone.
    /// </summary>
    public void ConfettiBurst()
    {
        _confettiParticleLeft.Stop();
        _confettiParticleLeft.Clear();
        _confettiParticleRight.Stop();
        _confettiParticleRight.Clear();

        TweenUtilities.SequentialEmit(_confettiParticleLeft, 8, 8, 0.15f);
        TweenUtilities.SequentialEmit(_confettiParticleRight, 8, 8, 0.15f);
    }

    /// <summary>
    /// Confetti and a shockwave at the note's x and y need both an Excellent grade and Excellent
    /// closeness; an Excellent grade with Great closeness gets only the sprite. Grade reactions run
    /// only on the hit where the grade changes to Good or Average.
    /// </summary>
    public void OnHitNote(int noteId, int absoluteNoteId, KaraokeComboCounter.Grade previousGrade, KaraokeComboCounter.Grade currentGrade, DisplayBase.Closeness closeness, Vector3 notePosition)
    {
        if(currentGrade == KaraokeComboCounter.Grade.Excellent && closeness == DisplayBase.Closeness.Excellent)
        {
            TweenUtilities.SequentialEmit(_confettiParticleLeft, 8, 8, 0.15f);
            TweenUtilities.SequentialEmit(_confettiParticleRight, 8, 8, 0.15f);

            // Spawn shockwave effect at note position.
            GameObject shockwaveObject = EffectPool.Instance.Spawn(EffectPool.EffectType.RoundShockwave, new Vector2(notePosition.x, notePosition.y), Quaternion.identity, 2.5f);
            shockwaveObject.GetComponent<ParticleSystem>().Play();
        }
        
        if (currentGrade != previousGrade && currentGrade == KaraokeComboCounter.Grade.Good)
        {
            if(_showProfile)
            {
                _profileParticle.Play();
                _playerAnimator.SetTrigger("Good");
            }
            
            _confettiParticleTop.Play();
        }
        else if (currentGrade != previousGrade && currentGrade == KaraokeComboCounter.Grade.Average)
        {
            if(_showProfile)
            {
                // Play emotion right away.
                _playerAnimator.SetTrigger("Average");
            }
        }

        // Any other closeness value keeps whichever sprite was shown last.
        if(closeness == DisplayBase.Closeness.Excellent)
        {
            _noteClosenessImage.sprite = _excellentSprite;
        }
        else if(closeness == DisplayBase.Closeness.Great)
        {
            _noteClosenessImage.sprite = _greatSprite;
        }
        else if(closeness == DisplayBase.Closeness.Good)
        {
            _noteClosenessImage.sprite = _goodSprite;
        }

        // Same kill order as in OnMissedNote, for the same reason.
        _noteClosenessImage.rectTransform.DOKill(true);
        _noteClosenessImage.DOKill();
        ColourTools.SetAlpha(_noteClosenessImage, 1f);
        _noteClosenessImage.rectTransform.localScale = new Vector3(1f, 1f, 1f);
        _noteClosenessImage.rectTransform.DOPunchScale(new Vector3(0.7f, 0.7f, 0.7f), 0.5f).OnComplete(() =>
        {
            _noteClosenessImage.DOFade(0f, 0.4f);
        });
    }

    /// <summary>
    /// Visibility here is driven by alpha through Clear, SetShowProfile and the flips, not by these
    /// overrides.
    /// </summary>
    public override void Hide()
    {
        
    }

    public override void Show() 
    {
        
    }

    public override void Close()
    {
        
    }

    public override bool IsOtherInputAllowed()
    {
        // This is a passive display.
        return true;
    }
}
