/*
 * Shows a row of note icons. Each child SpriteRenderer is one note id, reached from a note
 * character through Constants.KeyIdMap, so child order must follow those ids. Awake hides every
 * icon. Start then reveals, with the off sprite, the notes named in the PatternPlayer pattern or
 * else in the listener's keys, and subscribes to note events. Once activation is allowed, Update
 * turns icons on for the note being played. Outlines lit during a loop stay lit until the pattern
 * player reports a new loop, and accepted notes spawn a hit effect over their icon.
 */
using UnityEngine;



public class BlinkOnNote : Activateable
{

    [SerializeField]
    private PatternPlayer _patternPlayer;

    [SerializeField]
    private NoteInputListener _listener;

    [SerializeField]
    private PlayerNoteReactor _reactor;

    [SerializeField]
    private Sprite _offSprite;

    [SerializeField]
    private Sprite _onSprite;

    private SpriteRenderer _spriteRenderer;

    private bool _isOn;

    /// <summary>
    /// Note id that triggers the highlight; -1 highlights on every note.
    /// </summary>
    [SerializeField]
    private int _noteToBlink = -1;

    /// <summary>
    /// When true only the last character of the current note is lit; otherwise every character in
    /// it is lit.
    /// </summary>
    [SerializeField]
    private bool _singleNoteBlinking = true;

    private SpriteRenderer[] _noteDisplays;

    public SpriteRenderer[] NoteDisplays { get { return _noteDisplays; } }

    private SpriteRenderer[] _noteOutline;

    /// <summary>
    /// Each child starts invisible as a note display; its first child, if any, is taken as that
    /// note's outline and also hidden, while children without one leave a null outline slot.
    /// </summary>
    void Awake()
    {
        _noteDisplays = new SpriteRenderer[transform.childCount];
        _noteOutline = new SpriteRenderer[transform.childCount];
        for (int i = 0; i < transform.childCount; ++i)
        {
            _noteDisplays[i] = transform.GetChild(i).GetComponent<SpriteRenderer>();
            ColourTools.SetAlpha(_noteDisplays[i], 0.0f);
            if (_noteDisplays[i].transform.childCount > 0 && _noteDisplays[i].transform.GetChild(0))
            {
                _noteOutline[i] = _noteDisplays[i].transform.GetChild(0).GetComponent<SpriteRenderer>();
                ColourTools.SetAlpha(_noteOutline[i], 0.0f);
            }
        }
    }

    /// <summary>
    /// A pattern player takes priority over the listener; characters missing from KeyIdMap are
    /// skipped and unused notes stay hidden.
    /// </summary>
    private void SetAvailableNotes()
    {
        if (_patternPlayer)
        {
            string pattern = _patternPlayer.Pattern;
            foreach (char c in pattern)
            {
                if (Constants.KeyIdMap.ContainsKey(c))
                {
                    _noteDisplays[Constants.KeyIdMap[c]].sprite = _offSprite;
                    ColourTools.SetAlpha(_noteDisplays[Constants.KeyIdMap[c]], 1.0f);
                }
            }
        }
        else if (_listener)
        {
            string keys = _listener.ActivationKey;
            foreach (char c in keys)
            {
                if (Constants.KeyIdMap.ContainsKey(c))
                {
                    _noteDisplays[Constants.KeyIdMap[c]].sprite = _offSprite;
                    ColourTools.SetAlpha(_noteDisplays[Constants.KeyIdMap[c]], 1.0f);
                }
            }
        }
    }

    void Start()
    {

        SetAvailableNotes();
        SetNoteAcceptedEvent();
    }

    private void SetAllNotesAlpha(float alpha)
    {
        foreach (SpriteRenderer spriteRenderer in _noteDisplays)
        {
            ColourTools.SetAlpha(spriteRenderer, alpha);
        }
    }

    /// <summary>
    /// Runs only when a reactor is set, and then also hooks the pattern player, so a reactor must
    /// be paired with a pattern player.
    /// </summary>
    private void SetNoteAcceptedEvent()
    {
        if (_reactor)
        {
            _reactor.OnNoteAccepted += OnNoteAccepted;
            _patternPlayer.OnNoteChanged += OnNoteChanged;
        }
    }

    /// <summary>
    /// Outlines are cleared only here, so those lit by Update build up over one pass of the
    /// pattern.
    /// </summary>
    private void OnNoteChanged(int noteId, string note, bool isNewLoop)
    {
        if (isNewLoop)
        {
            ResetOutlines();
        }
    }

    /// <summary>
    /// Only the first character of the key picks the display, and it must be a KeyIdMap key.
    /// </summary>
    private void OnNoteAccepted(string key, int noteId, PlatformerPlayer originator)
    {
        SpriteRenderer display = _noteDisplays[Constants.KeyIdMap[key[0]]];
        EffectPool.Instance.Spawn(EffectPool.EffectType.PlatformHitNote, display.transform.position, Quaternion.identity, 1.0f);
    }

    private void ResetOutlines()
    {
        foreach (var outline in _noteOutline)
        {
            if (outline)
            {
                ColourTools.SetAlpha(outline, 0.0f);
            }
        }
    }

    private void SetAllNotesState(bool isOn)
    {
        foreach (SpriteRenderer spriteRenderer in _noteDisplays)
        {
            spriteRenderer.sprite = isOn ? _onSprite : _offSprite;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Until activation is allowed the icons keep the state set in Start.
        if (CannotActivateYet)
        {
            return;
        }
        // With a listener and no pattern player, its keys are revealed once and _isOn stops the
        // repeat; with neither, every icon is revealed once instead.
        if (!_patternPlayer && !_isOn && _listener)
        {
            _isOn = true;
            string keys = _listener.ActivationKey;
            foreach (char c in keys)
            {
                if (Constants.KeyIdMap.ContainsKey(c))
                {
                    ColourTools.SetAlpha(_noteDisplays[Constants.KeyIdMap[c]], 1.0f);
                }
            }
        }
        else if (!_patternPlayer && !_listener && !_isOn)
        {
            _isOn = true;
            SetAllNotesAlpha(1.0f);
        }
        else if (_patternPlayer)
        {
            // While the pattern cannot play, every icon falls back to the off sprite each frame.
            if (!_patternPlayer.CanPlay)
            {
                SetAllNotesState(false);
                _isOn = false;
            }
            if (_patternPlayer.CanPlay)
            {
                if (_patternPlayer.CurrentNoteId == _noteToBlink || _noteToBlink == -1)
                {
                    SetAllNotesState(false);
                    // Example: CurrentNote "ab" with single-note blinking starts at index 1 and
                    // lights only 'b'; without it both 'a' and 'b' are lit.
                    for (int i = _singleNoteBlinking ? _patternPlayer.CurrentNote.Length - 1 : 0; i < _patternPlayer.CurrentNote.Length; ++i)
                    {
                        char c = _patternPlayer.CurrentNote[i];
                        if (Constants.KeyIdMap.ContainsKey(c))
                        {
                            _noteDisplays[Constants.KeyIdMap[c]].sprite = _onSprite;
                            ColourTools.SetAlpha(_noteOutline[Constants.KeyIdMap[c]], 1.0f);
                        }
                    }
                    _isOn = true;
                }
            }
        }
    }

    public override void Activate()
    {

    }

}
