/*
 * Drives a dialog panel: it types each line of a DialogSequence into a text field with DOTween,
 * sets portraits and a sound per line, and slides the panel and cinematic bars in and out.
 * PlaySequence resets state and calls PlayNextDialog, which ends the previous line, handles
 * hide-on-end steps, sets up the next line and starts typing. Update then completes typing or
 * advances on a key press, and timed lines advance through a delayed callback. When the index
 * passes the last line, SequenceEnded fires OnComplete once and hides the panel.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class DialogCanvas : CanvasBase
{
    private Canvas _canvas;
    private RectTransform _dialogHolder;
    private Image _portraitLeft;
    private Image _portraitRight;
    private Image _continueArrow;
    private Image _cinematicBarTop;
    private Image _cinematicBarBottom;
    private Animator _portraitLeftController;
    private Animator _portraitRightController;
    private AudioSource _audioSource;
    private TextMeshProUGUI _nameText;
    private TextMeshProUGUI _dialog1;

    /// <summary>
    /// Seconds of typing per character at PlaySpeed 1: a 50-character line takes 0.5 s, or 0.25 s
    /// at PlaySpeed 2.
    /// </summary>
    [SerializeField]
    private float _timePerLetter = 0.01f;
    [SerializeField]
    private float _hiddenYPosition = -270;
    [SerializeField]
    private float _shownYPosition = 33;

    /// <summary>
    /// Index of the next line to play, not the one on screen, because PlayNextDialog increments it
    /// right after setting up a line.
    /// </summary>
    private int _currentDialogId = -1;
    public int CurrentDialogId
    {
        get { return _currentDialogId; }
        set { _currentDialogId = value; }
    }

    private DialogSequence _currentDialogSequence;
    /// <summary>
    /// The line on screen; its end callback runs at the next advance, and Reset drops it without
    /// running the callback.
    /// </summary>
    private Dialog _lastPlayedDialog;

    /// <summary>
    /// Lets a key advance: set for lines with no positive Duration, and by the timer just before
    /// its own advance.
    /// </summary>
    private bool _waitForInput;
    /// <summary>
    /// Gates both Update and PlayNextDialog; Pause, ClearImmediate and SequenceEnded clear it,
    /// while Reset and Unpause set it.
    /// </summary>
    private bool _isPlayingSequence;
    /// <summary>
    /// True after a hideOnEnd line has hidden the panel; the next advance then shows the panel
    /// again and plays on.
    /// </summary>
    private bool _isHidingPrevious;
    public bool IsHidingPrevious
    {
        get { return _isHidingPrevious; }
        set { _isHidingPrevious = value; }
    }
    private bool _isPlayingEvent;

    /// <summary>
    /// True while an animated hide is still moving; IsOtherInputAllowed keeps input blocked until
    /// it ends.
    /// </summary>
    private bool _isHiding;
    /// <summary>
    /// Used for both show and hide tweens.
    /// </summary>
    private float _hideDuration = 0.6f;

    private Tween _dialogTextTween;
    private Coroutine _nextDialogTimer;

    public delegate void DialogCompleteDelegate();
    public DialogCompleteDelegate OnComplete;
    /// <summary>
    /// Runs when an animated hide finishes and is then cleared; the immediate hide path neither
    /// runs nor clears it.
    /// </summary>
    public System.Action FireOnceOnHide;

    private void Awake()
    {
        _canvas = GetComponent<Canvas>();

        // Get children GameObjects
        _dialogHolder = transform.Find("DialogHolder").GetComponent<RectTransform>();

        // DialogHolder and CinematicBars are required here. The holder's children are looked up
        // only if present, but SetupDialog and ClearImmediate read them without checks once a
        // sequence plays.
        Transform dialog1Tr = _dialogHolder.Find("Dialog1");
        if (dialog1Tr)
        {
            _dialog1 = dialog1Tr.GetComponent<TextMeshProUGUI>();
            _continueArrow = dialog1Tr.Find("ContinueArrow").GetComponent<Image>();
        }

        Transform nameTr = _dialogHolder.Find("Name");
        if (nameTr)
        {
            _nameText = nameTr.GetComponent<TextMeshProUGUI>();
        }

        Transform portLeftTr = _dialogHolder.Find("PortraitLeft");
        if (portLeftTr)
        {
            _portraitLeft = portLeftTr.GetComponent<Image>();
            _portraitLeftController = portLeftTr.GetComponent<Animator>();
        }

        Transform portRightTr = _dialogHolder.Find("PortraitRight");
        if (portRightTr)
        {
            _portraitRight = portRightTr.GetComponent<Image>();
            _portraitRightController = portRightTr.GetComponent<Animator>();
        }

        Transform cinematicBarsTr = transform.Find("CinematicBars");
        _cinematicBarBottom = cinematicBarsTr.Find("BottomBar").GetComponent<Image>();
        _cinematicBarTop = cinematicBarsTr.Find("TopBar").GetComponent<Image>();

        _audioSource = GetComponent<AudioSource>();

        // Whatever IsHidden starts as, the first call leaves it true, so the second call takes the
        // immediate branch: it snaps holder and bars to their hidden places and clears _isHiding.
        Hide();
        Hide();
        IsHidden = true;
    }

    private void Start()
    {
        // Sorting order 300 on the UI layer puts the panel above any canvas on that layer with a
        // lower order.
        _canvas.worldCamera = Camera.main;
        _canvas.sortingLayerName = SortingLayers.UI;
        _canvas.sortingOrder = 300;
    }

    /// <summary>
    /// Bars move off screen by their own height: a bar 80 units tall goes to y -80 at the bottom
    /// and y +80 at the top.
    /// </summary>
    public override void Hide()
    {
        // Start hide immediately
        if (IsHidden)
        {
            _dialogHolder.anchoredPosition = new Vector2(_dialogHolder.anchoredPosition.x, _hiddenYPosition);

            _cinematicBarBottom.rectTransform.anchoredPosition = new Vector2(0, -_cinematicBarBottom.rectTransform.sizeDelta.y);
            _cinematicBarTop.rectTransform.anchoredPosition = new Vector2(0, _cinematicBarTop.rectTransform.sizeDelta.y);
            _isHiding = false;
            return;
        }

        // Otherwise just do the normal Tweening down there
        if (DOTween.IsTweening(_dialogHolder))
        {
            // Finishing any running show tween first makes the hide tween start from a settled end
            // position rather than fight the earlier tween.
            DOTween.Complete(_dialogHolder);
        }
        if (DOTween.IsTweening(_cinematicBarBottom.rectTransform))
        {
            DOTween.Complete(_cinematicBarBottom.rectTransform);
        }
        if (DOTween.IsTweening(_cinematicBarTop.rectTransform))
        {
            DOTween.Complete(_cinematicBarTop.rectTransform);
        }

        // The handler is nulled after it runs, so each assigned FireOnceOnHide fires at most once.
        _dialogHolder.DOAnchorPosY(_hiddenYPosition, _hideDuration).OnComplete(() =>
        {
            if (FireOnceOnHide != null)
            {
                FireOnceOnHide();
            }
			FireOnceOnHide = null;

            _isHiding = false;
        });

        _cinematicBarBottom.rectTransform.DOAnchorPos(new Vector2(0, -_cinematicBarBottom.rectTransform.sizeDelta.y), _hideDuration);
        _cinematicBarTop.rectTransform.DOAnchorPos(new Vector2(0, _cinematicBarTop.rectTransform.sizeDelta.y), _hideDuration);

		// IsHidden flips at once, before the tween ends; _isHiding covers the gap until the tween
		// completes.
		IsHidden = true;

        _isHiding = true;
    }

    /// <summary>
    /// Mirrors Hide with the same duration, bringing the bars to y 0; when already shown, it snaps
    /// everything into place.
    /// </summary>
    public override void Show()
    {
        // Start show immediately
        if (!IsHidden)
        {
            _dialogHolder.anchoredPosition = new Vector2(_dialogHolder.anchoredPosition.x, _shownYPosition);
            _cinematicBarBottom.rectTransform.anchoredPosition = new Vector2(0, 0);
            _cinematicBarTop.rectTransform.anchoredPosition = new Vector2(0, 0);
            return;
        }

        // Otherwise just do the normal Tweening down there
        if (DOTween.IsTweening(_dialogHolder))
        {
            DOTween.Complete(_dialogHolder);
        }
        if (DOTween.IsTweening(_cinematicBarBottom.rectTransform))
        {
            DOTween.Complete(_cinematicBarBottom.rectTransform);
        }
        if (DOTween.IsTweening(_cinematicBarTop.rectTransform))
        {
            DOTween.Complete(_cinematicBarTop.rectTransform);
        }

        _dialogHolder.DOAnchorPosY(_shownYPosition, _hideDuration);

        _cinematicBarBottom.rectTransform.DOAnchorPos(new Vector2(0, 0), _hideDuration);
        _cinematicBarTop.rectTransform.DOAnchorPos(new Vector2(0, 0), _hideDuration);

        IsHidden = false;
    }

    public override void Close()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// After an animated hide, input stays blocked for _hideDuration (0.6 s) even though IsHidden
    /// is already true.
    /// </summary>
    public override bool IsOtherInputAllowed()
    {
        // As far as I can find, canvases are generally a blocking input type in that preceeding canvases are not taking input
        // This is incredibly annoying in a dialog-skip scenario because we want to interrupt the scene input to force dialog skip first... :(

        return IsHidden && !_isHiding;
    }

    /// <summary>
    /// Stops key and timed advances, but a running typing tween still finishes and a pending timer
    /// still fires, then returns early in PlayNextDialog.
    /// </summary>
    public void Pause()
    {
        _isPlayingSequence = false;
    }
    public void Unpause()
    {
        _isPlayingSequence = true;
    }

    /// <summary>
    /// OnComplete is cleared after it fires, so callers such as D_Generic.InitCanvas must attach a
    /// handler again for each sequence.
    /// </summary>
    private void RunOnDialogComplete()
    {
        if (OnComplete != null)
        {
            OnComplete();
        }
        OnComplete = null;
    }

    /// <summary>
    /// A null sequence is ignored and leaves the current state alone. LoadAllPortraits hands every
    /// portrait and sound name to ObjectCacher before SetupDialog retrieves them, and play starts
    /// at index 0.
    /// </summary>
    public void PlaySequence(DialogSequence sequence)
    {
        if (sequence == null)
        {
            return;
        }

        Reset();

        _currentDialogSequence = sequence;
        _currentDialogSequence.LoadAllPortraits();
        
        CurrentDialogId = 0;
        PlayNextDialog();
    }

    /// <summary>
    /// ClearImmediate turns _isPlayingSequence off and this method then turns it back on; swapping
    /// the order would leave the canvas paused.
    /// </summary>
    public void Reset()
    {
        ClearImmediate();

        _lastPlayedDialog = null;
        _waitForInput = false;
        _isPlayingSequence = true;
        _isPlayingEvent = false;
        IsHidingPrevious = false;

        // A timed advance still waiting from the earlier sequence must not move this one on.
        if (_nextDialogTimer != null)
        {
            TweenUtilities.DummyMonobehaviour.Instance.StopCoroutine(_nextDialogTimer);
        }
    }

    /// <summary>
    /// Only sets the next index; nothing plays until PlayNextDialog is called. It needs an earlier
    /// PlaySequence because it reads the current sequence. Reset drops the line on screen without
    /// running its end callback.
    /// </summary>
    public void GotoDialog(int dialogId)
    {
        if (dialogId < 0 || dialogId >= _currentDialogSequence.Dialogs.Count)
        {
            return;
        }
        Reset();
        CurrentDialogId = dialogId;
    }

    public void PlayNextDialog()
    {
        // Pause stops both key advances and timed advances; a timed advance that comes during a
        // pause leaves the line waiting for a key once unpaused.
        if (!_isPlayingSequence)
        {
            return;
        }

        // The line on screen ends first, so its OnDialogEnd runs before the next line is chosen;
        // an event line marked hideOnEnd hides the panel here.
        if (_lastPlayedDialog != null)
        {
            _lastPlayedDialog.RunDialogEnd();

            if (_isPlayingEvent && _lastPlayedDialog.ShouldHideOnEnd())
            {
                Hide();
                IsHidingPrevious = false;
            }

            _isPlayingEvent = false;
            _lastPlayedDialog = null;
        }

        // After the last line the index equals Count: with 3 lines, playing index 2 leaves it at
        // 3, and the next call ends the sequence.
        if (CurrentDialogId >= _currentDialogSequence.Dialogs.Count)
        {
            SequenceEnded();
            return;
        }

        // The arrow stays hidden until the new line finishes typing and waits for a key.
        ColourTools.SetAlpha(_continueArrow, 0);

        // Ensure hiding, hide canvas if needed
        if (CurrentDialogId > 0)
        {
            Dialog lastDialog = _currentDialogSequence.Dialogs[CurrentDialogId-1];

            if (lastDialog.ShouldHideOnEnd() && !IsHidingPrevious)
            {
                Hide();
                IsHidingPrevious = true;
                return;
            }
            else if(lastDialog.ShouldHideOnEnd() && IsHidingPrevious)
            {
                Show();
                IsHidingPrevious = false;
            }
        }

        Dialog dialog = _currentDialogSequence.Dialogs[CurrentDialogId];
        
        SetupDialog(dialog);

        _lastPlayedDialog = dialog;

        // Incremented before typing starts, so CurrentDialogId points past the line now on screen.
        CurrentDialogId++;

        // Duration 0 or less waits for a key after typing; a positive Duration advances on a timer
        // instead.
        if (dialog.Duration <= 0)
        {
            _waitForInput = true;
        }
        else
        {
            _waitForInput = false;
        }

        // Typing time is _timePerLetter times the length, divided by PlaySpeed: 40 characters at
        // 0.01 and speed 0.5 give 0.8 s. A PlaySpeed of 0 or less shows the text at once. Speech
        // must not be null.
        float duration = dialog.PlaySpeed <= 0 ? 0.0f : (_timePerLetter*dialog.Speech.Length) / dialog.PlaySpeed;

        // The third argument enables rich text, so markup tags appear at once and are not typed
        // out character by character.
        _dialogTextTween = _dialog1.DOText(dialog.Speech, duration, true).OnComplete(() =>
        {
            if (dialog.Duration > 0)
            {
                // A positive Duration advances on its own that many seconds after typing ends; the
                // arrow stays hidden. Should that advance only hide the panel, or come during a
                // pause, the next key goes on.
                _nextDialogTimer = TweenUtilities.RunAfterDelay(() =>
                {
                    _waitForInput = true;
                    PlayNextDialog();
                }, dialog.Duration);
            }
            else
            {
                ColourTools.SetAlpha(_continueArrow, 1);
            }

            // Update treats a null tween as "typing has ended" when deciding whether a key
            // advances.
            _dialogTextTween = null;
        });
    }

    /// <summary>
    /// Shows one event line, matched by name ignoring case, over the current sequence without
    /// touching CurrentDialogId. Typing here ignores PlaySpeed.
    /// </summary>
    public void PlayEvent(string eventName)
    {
        if (_currentDialogSequence == null || _currentDialogSequence.GetEvent(eventName) == null)
        {
            return;
        }

        Dialog dialog = _currentDialogSequence.GetEvent(eventName);

        SetupDialog(dialog);

        // Replaces the main line on screen, so the next advance runs this event's end callback
        // instead of the interrupted line's.
        _lastPlayedDialog = dialog;

        // Cleared by the next advance or Reset; until then Update does not advance on key presses.
        _isPlayingEvent = true;
        Show();

        if (dialog.Duration <= 0)
        {
            _waitForInput = true;
        }
        else
        {
            _waitForInput = false;
        }

        _dialogTextTween = _dialog1.DOText(dialog.Speech, _timePerLetter*dialog.Speech.Length, true).OnComplete(() =>
        {
            if (dialog.Duration > 0)
            {
            }
            else
            {
                ColourTools.SetAlpha(_continueArrow, 1);
            }

            _dialogTextTween = null;
        });
    }

    /// <summary>
    /// Clears the text and both portraits, then fills the left side from Portrait and the right
    /// side from Portrait2. A Sprite goes on the Image and a RuntimeAnimatorController on the
    /// Animator; any other type, or a lookup that returns null, leaves that side transparent.
    /// </summary>
    private void SetupDialog(Dialog dialog)
    {
        _dialog1.text = string.Empty;
        _nameText.text = dialog.Speaker;

        // Portrait left
        ColourTools.SetAlpha(_portraitLeft, 0);
        _portraitLeftController.runtimeAnimatorController = null;

        // Portrait right
        ColourTools.SetAlpha(_portraitRight, 0);
        _portraitRightController.runtimeAnimatorController = null;

        // Portraits

        if (!string.IsNullOrEmpty(dialog.Portrait))
        {
            System.Type portraitType;
            Object portrait = ObjectCacher.RetrieveObject(dialog.Portrait, out portraitType);
            if (portrait != null)
            {
                if (portrait is Sprite)
                {
                    _portraitLeft.sprite = (Sprite)portrait;
                    ColourTools.SetAlpha(_portraitLeft, 1);
                }
                else if (portrait is RuntimeAnimatorController)
                {
                    _portraitLeftController.runtimeAnimatorController = (RuntimeAnimatorController)portrait;
                    ColourTools.SetAlpha(_portraitLeft, 1);
                }
            }
        }
        
        if (!string.IsNullOrEmpty(dialog.Portrait2))
        {
            System.Type portrait2Type;
            Object portrait2 = ObjectCacher.RetrieveObject(dialog.Portrait2, out portrait2Type);
            if (portrait2 != null)
            {
                if (portrait2 is Sprite)
                {
                    _portraitRight.sprite = (Sprite)portrait2;
                    ColourTools.SetAlpha(_portraitRight, 1);
                }
                else if (portrait2 is RuntimeAnimatorController)
                {
                    _portraitRightController.runtimeAnimatorController = (RuntimeAnimatorController)portrait2;
                    ColourTools.SetAlpha(_portraitRight, 1);
                }
            }
        }

        // Dialog sfx
        if (!string.IsNullOrEmpty(dialog.Sound))
        {
            System.Type soundType;
            Object sound = ObjectCacher.RetrieveObject(dialog.Sound, out soundType);
            // PlayOneShot layers the clip over any sound still playing on the same source instead
            // of cutting it off.
            if (sound != null && sound is AudioClip)
            {
                AudioClip clip = (AudioClip)sound;
                _audioSource.PlayOneShot(clip);
            }
        }
    }

    /// <summary>
    /// Play stops first, so key presses during the hide do nothing; OnComplete fires before Hide
    /// starts the panel moving out.
    /// </summary>
    private void SequenceEnded()
    {
        print("[DC] Sequence ended");
        _isPlayingSequence = false;
        RunOnDialogComplete();
        Hide();
    }

    /// <summary>
    /// Kill stops the typing tween without running its OnComplete, so no timer starts and the arrow
    /// does not appear. It also leaves the canvas paused.
    /// </summary>
    public void ClearImmediate()
    {
        if (_dialogTextTween != null && _dialogTextTween.IsPlaying())
        {
            _dialogTextTween.Kill();
        }
        _dialogTextTween = null;
        _dialog1.text = string.Empty;

        if(_portraitLeftController && _portraitLeftController.runtimeAnimatorController != null)
        {
            _portraitLeftController.StopPlayback();
        }

        if (_portraitRightController && _portraitRightController.runtimeAnimatorController != null)
        {
            _portraitRightController.StopPlayback();
        }
        
        _portraitLeft.sprite = null;
        _portraitRight.sprite = null;

        _isPlayingSequence = false;
    }

    /// <summary>
    /// One key press does one thing. While text is typing, a press completes it and runs its
    /// OnComplete, which shows the arrow or starts the timer. Only a later press advances, and only
    /// for untimed lines outside an event.
    /// </summary>
    private void Update()
    {
        if(!_isPlayingSequence)
        {
            return;
        }

        // last dialog hasn't finish text animating, finish it
        if (_dialogTextTween != null && _dialogTextTween.IsPlaying())
        {
            if (Input.anyKeyDown)
            {
                _dialogTextTween.Complete(true);
                _dialogTextTween = null;
            }
        }
 
        else if(_dialogTextTween == null && _waitForInput && !_isPlayingEvent)
        {
            if (Input.anyKeyDown)
            {
                PlayNextDialog();
            }
        }

    }
}
