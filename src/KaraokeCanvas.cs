/*
 * Draws the karaoke note rows on a UI canvas. BeginGame builds a leader row and a player row of
 * note objects for every sequence, each in its own holder with an indicator, and leaves them all
 * hidden and inactive. UpdateNotes is called with the elapsed time. It activates and fades in each
 * row shortly before its notes, moves the row's indicator along it, and fades and clears rows as
 * they end, tracking this in per-sequence flag arrays. SetToTime resets those flags and hides
 * everything after a jump in time. The note arrays are flat, indexed by absolute note id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KaraokeCanvas : DisplayBase
{
    [SerializeField] private bool _showPlayer = true;
    [SerializeField] private bool _showPlayerUi = true;
    [SerializeField] private bool _darkenPlayerNotes = true;
    [SerializeField] private bool _showPlayerBall = true;

    [SerializeField] private Button _startButton;
    [SerializeField] private Image _countdownProgress;
    [SerializeField] private TextMeshProUGUI _elapsedTimeCounter;    
 
    [SerializeField] private RectTransform _leaderNoteHolder;
    [SerializeField] private RectTransform _playerNoteHolder;
    [SerializeField] private GameObject _displayNotePrefab;
    [SerializeField] private GameObject _indicatorPrefab;

    [SerializeField] private RectTransform _leaderNoteIndicator;
    [SerializeField] private RectTransform _playerNoteIndicator;

    [SerializeField] private TextMeshProUGUI _failText;
    [SerializeField] private TextMeshProUGUI _closenessText;

    [SerializeField] private float _noteDisplayOffset;
    /// <summary>
    /// Length in seconds of the indicator's hop before each note; the arc peaks half of this ahead
    /// of the note's start.
    /// </summary>
    [SerializeField] private float _indicatorJumpRunupTime;
    /// <summary>
    /// A row is _noteSeparationDistance units wide per second of note duration, capped at
    /// _maximumHolderWidth.
    /// </summary>
    [SerializeField] private float _maximumHolderWidth;
    [SerializeField] private float _noteSeparationDistance;
    [SerializeField] private Color _leaderTextOverride;

    /// <summary>
    /// Flat arrays indexed by absolute note id; each sequence fills a contiguous slice that starts
    /// after the note counts of all earlier sequences.
    /// </summary>
    private DisplayNote[] _leaderNotes;
    private DisplayNote[] _playerNotes;
    /// <summary>
    /// Per-sequence arrays, indexed by the sequence's position in the data and sized in BeginGame.
    /// </summary>
    private GameObject[] _sequenceLeaderHolders;
    private GameObject[] _sequencePlayerHolders;
    private RectTransform[] _leaderIndicators;
    private RectTransform[] _playerIndicators;
    /// <summary>
    /// Cleared means ClearSequence has been scheduled for that sequence, the Ended flags mean that
    /// row's indicator fade has started, and _leaderSeqCleared means the leader row alone was
    /// cleared early.
    /// </summary>
    private bool[] _clearedSequences;
    private bool[] _leaderSeqEnded;
    private bool[] _playerSeqEnded;
    private bool[] _leaderSeqCleared;

    private float _playerHolderWidth;
    private float _leaderHolderWidth;

    /// <summary>
    /// While set, Update checks the last note of _previousSequence every frame.
    /// </summary>
    private bool _endOfSequence;
    private int _previousNoteId = -1;


    private KaraokeReader.KaraokeSequence _previousSequence;
    private int _lastActiveSequence;

    private Vector2 _leaderStartPosition;
    private Canvas _canvas;

    private KaraokeReactionCanvas _reactionCanvas;

    #region Zero To Hero

    /// <summary>
    /// Opens the reaction canvas here so that later progress and cue calls find it; its progress
    /// starts at 0.
    /// </summary>
    void Awake()
    {
        _canvas = GetComponent<Canvas>();

        _reactionCanvas = CanvasManager.Instance.Open(CanvasNames.KaraokeReactionCanvas).GetComponent<KaraokeReactionCanvas>();
        _reactionCanvas.UpdateProgress(0);
    }

    void Start()
    {
        FreelyUpdate = true;
        // Text and the two scene-placed indicators start fully transparent; BeginGame creates
        // separate indicators for each sequence.
        _failText.SetAlpha(0);
        _closenessText.SetAlpha(0);
		_leaderNoteIndicator.GetComponent<Image>().SetAlpha(0);
		_playerNoteIndicator.GetComponent<Image>().SetAlpha(0);

        _canvas.worldCamera = Camera.main;
        _canvas.sortingLayerName = SortingLayers.UI;
        _canvas.sortingOrder = 100;
    }

    public override void BeginGame(KaraokeReader.KaraokeData currentKData, float elapsedTime, BeginCompleteDelegate beginComplete)
    {
        _startButton.gameObject.SetActive(false);

        // absoluteIdCount is the first flat index for the current sequence: with note counts 3 and
        // 4, the first sequence fills 0 to 2 and the second fills 3 to 6.
        int absoluteIdCount = 0;
        int sequenceIdCount = 0;

        _sequenceLeaderHolders = new GameObject[currentKData.Sequences.Length];
        _sequencePlayerHolders = new GameObject[currentKData.Sequences.Length];

        _leaderIndicators = new RectTransform[currentKData.Sequences.Length];
        _playerIndicators = new RectTransform[currentKData.Sequences.Length];
        _clearedSequences = new bool[currentKData.Sequences.Length];
        _leaderSeqEnded = new bool[currentKData.Sequences.Length];
        _playerSeqEnded = new bool[currentKData.Sequences.Length];
        _leaderSeqCleared = new bool[currentKData.Sequences.Length];

        // Both note arrays are sized to the total across all sequences, so the slices written per
        // sequence have to add up to exactly this count.
        int totalNoteCount = currentKData.GetTotalNoteCount();
        _leaderNotes = new DisplayNote[totalNoteCount];
        _playerNotes = new DisplayNote[totalNoteCount];

        //PARSE DATA FROM KARAOKECONTROLLER
        foreach (var karaokeSequence in currentKData.Sequences)
        {
            // The leader row sits on _leaderNoteHolder's position and uses the leader text colour;
            // the player row is offset 340 right and 180 down from it and keeps each note's own
            // colour.
            PopulateNotesPerSequence(karaokeSequence, absoluteIdCount, sequenceIdCount, _leaderNotes, _sequenceLeaderHolders,
                _leaderIndicators, Vector2.zero, true, _leaderTextOverride);
            PopulateNotesPerSequence(karaokeSequence, absoluteIdCount, sequenceIdCount, _playerNotes,_sequencePlayerHolders,
                _playerIndicators, new Vector2(340f,-180f), false);

            absoluteIdCount += karaokeSequence.NoteCount;
            ++sequenceIdCount;

        }

        print("[BG] complete " + Time.time);

        if (_reactionCanvas)
            _reactionCanvas.Clear();
    }

    /// <summary>
    /// Builds one row for a sequence: a new holder under the same parent as _leaderNoteHolder, one
    /// note object per note placed by its leader time, and an indicator, then hides the whole row.
    /// It writes into displayNoteList from globalNoteIdStart on and into holderList and indicators
    /// at sequenceId, so callers must size those arrays first.
    /// </summary>
    public void PopulateNotesPerSequence(KaraokeReader.KaraokeSequence karaokeSequence, int globalNoteIdStart, int sequenceId,
        DisplayNote[] displayNoteList, GameObject[] holderList, RectTransform[] indicators, Vector2 offset, bool shouldDisplayKey = true, Color textColorOverride = default(Color))
    {
        int noteCount = karaokeSequence.NoteCount;

        GameObject noteHolder = new GameObject
        {
            name = "Holder_" + sequenceId
        };

        holderList[sequenceId] = noteHolder;
        RectTransform noteHolderTransform = noteHolder.AddComponent<RectTransform>();
        // With worldPositionStays false the holder keeps its local layout, so the anchored
        // position copied next lines it up with _leaderNoteHolder.
        noteHolderTransform.SetParent(_leaderNoteHolder.transform.parent, false);
        noteHolderTransform.anchoredPosition = _leaderNoteHolder.anchoredPosition;
        noteHolderTransform.anchoredPosition += offset;

        // Example: 4 s of notes at 100 units per second gives 400, which becomes 300 if
        // _maximumHolderWidth is 300.
        float holderWidth = Mathf.Min(_maximumHolderWidth,
            karaokeSequence.GetTotalNoteDuration() * _noteSeparationDistance);
        _leaderHolderWidth = holderWidth;

        for (var i = 0; i < noteCount; i++)
        {
            //INSTANTIATE NEW GAMEOBJECT BASED ON PREFAB
            var noteObject = Instantiate(_displayNotePrefab, Vector3.zero, Quaternion.identity);
            noteObject.name = "LNote" + i;
            var displayNote = noteObject.GetComponent<DisplayNote>();

            if (displayNote)
            {
                //SET SCRIPT TEXT AND COLOUR TO PASSED PROPERTIES
                displayNote.SetText(karaokeSequence.Notes[i].ToString());
                // Silence entries still get an object and an array slot so absolute ids stay
                // aligned, but they are hidden.
                if (karaokeSequence.Notes[i].ToString() == Constants.Silence)
                {
                    displayNote.Hide();
                }

                // default(Color) is transparent black and means no override, so that exact colour
                // cannot be forced as an override.
                if (textColorOverride != default(Color))
                {
                    displayNote.TextColour = textColorOverride;
                }
            }

            //GET RECTTRANSFORM OF INSTANTIATED NOTE AND SET PARENT TO RENDER AROUND THAT OBJECT
            var noteTransform = noteObject.GetComponent<RectTransform>();
            noteTransform.SetParent(noteHolderTransform, false);

            // Both rows are placed by leader times, so player notes share the leader notes' x.
            // Example: duration 4 s, width 300, a note 2 s after the first lands at x 150; the
            // first note always sits at 0.
            float timeRange = karaokeSequence.GetTotalNoteDuration();
            float currentPos = (karaokeSequence.LeaderNoteTimes[i] - karaokeSequence.LeaderNoteTimes[0]) / timeRange *
                               holderWidth;

            //PLACE NOTE IN RELATION TO HOLDER POSITION
            noteTransform.anchoredPosition = new Vector2(currentPos, 0);

            //ADD NOTE TO ARRAY OF DISPLAY NOTES
            displayNoteList[globalNoteIdStart + i] = displayNote;
        }

        //INSTANTIATE A MOVING INDICATOR FOR THE SEQUENCE TO PLACE ABOVE NOTES
        var indicatorObject = Instantiate(_indicatorPrefab, Vector3.zero, Quaternion.identity);
        // In holder space the indicator starts 200 left of the row and 70 above the note line; its
        // y comes from flat entry 0, which the first sequence's loop has already filled, so that
        // sequence needs at least one note.
        indicatorObject.transform.SetParent(noteHolderTransform, false);
        //ADD COMPONENT TO ARRAY LISTING
        indicators[sequenceId] = indicatorObject.GetComponent<RectTransform>();
        //MOVE TO FIRST SEQUENCE NOTE
        indicatorObject.GetComponent<RectTransform>().anchoredPosition =
            new Vector2(-200f, displayNoteList[0].RectTransform.anchoredPosition.y + 70f);

        //hide all sequence elements
        ColourTools.SetImageAlphaRecursive(noteHolder, 0, false);
        ColourTools.SetTextMeshAlphaRecursive(noteHolder, 0);
        // Alpha 0 plus inactive lets UpdateNotes later activate the holder and fade the notes in
        // from invisible.
        noteHolder.SetActive(false);
    }

    public override void Reset() => ClearAllNotes();

	/// <summary>
	/// Returns at once when no leader notes exist, which is before BeginGame or after
	/// ClearLeaderNotes.
	/// </summary>
	void ClearAllNotes()
	{
		if (_leaderNotes == null)
			return;
		
		int i = 0;
		foreach (var displayNote in _leaderNotes)
		{
			if(displayNote == null)
				continue;

			Destroy(displayNote.gameObject);
			_leaderNotes[i] = null;
			++i;
		}

		foreach (var holderObject in _sequenceLeaderHolders)
		{
			Destroy(holderObject);
		}
		// Player notes and the indicators go with their holders.
		foreach (var holderObject in _sequencePlayerHolders)
		{
			Destroy(holderObject);
		}
		i = 0;
	}

    /// <summary>
    /// Handles a jump to any time. Every sequence is hidden at once, its flags are reset and its
    /// holders are made inactive, so the next UpdateNotes fades in whatever its windows cover. The
    /// sequence whose start-to-end span contains the time becomes active; if several match, the
    /// last one wins.
    /// </summary>
    public override void SetToTime(KaraokeController controller, float time)
    {
        //activeSequence will be the sequence that will stay active AFTER this function
        int activeSequence = -1;

        for (int i = 0; i < controller.CurrentKData.Sequences.Length; i++)
        {
            var karaokeSequence = controller.CurrentKData.Sequences[i];
            // Immediate clear hides notes at once rather than fading them.
            ClearSequence(i, true, true);
            _clearedSequences[i] = false;
            _leaderSeqEnded[i] = false;
            _playerSeqEnded[i] = false;
            _leaderSeqCleared[i] = false;
            _sequenceLeaderHolders[i].SetActive(false);
            _sequencePlayerHolders[i].SetActive(false);

            if (time >= karaokeSequence.StartTime && time <= karaokeSequence.GetEndTime())
            {
                activeSequence = i;
                _lastActiveSequence = i;
            }
        }

        // Sequences before the active one are marked cleared and ended so UpdateNotes won't clear
        // them or fade their indicators again; with no active sequence (-1) this loop doesn't run
        // and every flag stays false.
        for (int i = 0; i < activeSequence; i++)
        {
            _clearedSequences[i] = true;
            _leaderSeqEnded[i] = true;
            _playerSeqEnded[i] = true;
        }
    }

    /// <summary>
    /// A Leader countdown is green, an Interval countdown is yellow, and any other type stays
    /// opaque black.
    /// </summary>
    public override void SetCountdownColour(CountdownType type)
    {
        Color colour = new Color(0, 0, 0, 1);
        switch (type)
        {
            case CountdownType.Leader:
                colour = new Color(0.1f,0.8f, 0.1f, 1);
                break;

            case CountdownType.Interval:
                colour = new Color(0.8f, 0.8f, 0.1f, 1);
                break;
        }

        _countdownProgress.color = colour;
    }

    public override void UpdateCountdown(float progress) => _countdownProgress.fillAmount = progress;

    /// <summary>
    /// Example: 3.14159 is shown as "3.14", and 2 as "2.00".
    /// </summary>
    public override void UpdateElapsedTime(float time) => _elapsedTimeCounter.text = Math.Round(time, 2).ToString("0.00");

    /// <summary>
    /// Polls every frame until the last note of _previousSequence is hit, then emphasises it once
    /// as Good and clears the flag so it isn't repeated.
    /// </summary>
    private void Update()
    {
        if (_endOfSequence && _previousSequence != null)
        {
            if (_previousSequence.HasHitNote(_previousSequence.NoteCount - 1))
            {
                _playerNotes[_previousSequence.NoteCount - 1].EmphasiseImage(Closeness.Good);
                _endOfSequence = false;
            }
        }
    }

    public override void PopulateNotes(KaraokeReader.KaraokeSequence karaokeSequence, bool clearLeaderOnly = false)
    {
    }

    public override void PopulatePlayerNotes(KaraokeReader.KaraokeSequence karaokeSequence)
    {
    }

    public void SetShowPlayer(bool showPlayer)
    {
        _playerNoteHolder.gameObject.SetImageAlphaRecursive(showPlayer ? 1 : 0, false);
        _playerNoteHolder.gameObject.SetTextAlphaRecursive(showPlayer ? 1 : 0);
        _showPlayerUi = showPlayer;
    }

    public void SetDarkenPlayer(bool darken)
    {
        _darkenPlayerNotes = darken;
    }

    public void SetShowPlayerBall(bool showBall)
    {
        _showPlayerBall = showBall;
    }

    /// <summary>
    /// noteId is ignored; the world position comes from the flat player array by absolute id.
    /// </summary>
    public override Vector3 GetNotePosition(int noteId, int absoluteNoteId)
    {
        return _playerNotes[absoluteNoteId].transform.position;
    }

    public override void PlayLastBar(float elapsedTime)
    {
        _reactionCanvas.ConfettiBurst();
    }

    /// <summary>
    /// For each sequence in order it updates the reaction progress, drives the leader row and then
    /// the player row through lead-in, run and end, and schedules clears. The karaokeSequence
    /// argument is overwritten by each sequence in turn.
    /// </summary>
    public override void UpdateNotes(KaraokeReader.KaraokeData currentKData, KaraokeReader.KaraokeSequence karaokeSequence, float elapsedTime)
    {
        // Notes are marked shown 0.2 s before their time.
        float displayInDuration = 0.2f;

        int firstNotPlayed = -1;

        // Sequences whose player row is inside its window this frame; an earlier sequence's leader
        // row is cleared only while that sequence is still listed here.
        List<int> activeElements = new List<int>();

        bool reactionCanvasUpdated = false;

        // We will iterate through each sequence, checking the timings.
        for (int a = 0; a < currentKData.Sequences.Length; a++)
        {
            var leaderIndicatorTransform = _leaderIndicators[a];
            var playerIndicatorTransform = _playerIndicators[a];

            var leaderIndicatorImage = leaderIndicatorTransform.GetComponent<Image>();
            var playerIndicatorImage = playerIndicatorTransform.GetComponent<Image>();

            karaokeSequence = currentKData.Sequences[a];

            bool isActiveElement = false;

            // Progress counts up over the last second before a row's first note: 0.25 s left gives
            // 0.75. The leader check wins when both are in range, and a later sequence overrides
            // an earlier one in the same frame.
            float timeUntilStart = karaokeSequence.LeaderNoteTimes[0] - elapsedTime;
            float timeUntilPlayerStart = karaokeSequence.PlayerNoteTimes[0] - elapsedTime;
            if (timeUntilStart >= 0 && timeUntilStart <= 1)
            {
                if (_reactionCanvas)
                    _reactionCanvas.UpdateProgress(1 - (timeUntilStart / 1));
                reactionCanvasUpdated = true;
            }
            else if (timeUntilPlayerStart >= 0 && timeUntilPlayerStart <= 1)
            {
                if (_reactionCanvas)
                    _reactionCanvas.UpdateProgress(1 - (timeUntilPlayerStart / 1));
                reactionCanvasUpdated = true;
            }

            // The leader row is live from 1 s before StartTime until 0.5 s after its last leader
            // note.
            if (elapsedTime >= karaokeSequence.StartTime - 1 &&
                karaokeSequence.LeaderNoteTimes.Last() + (.5f) >= elapsedTime)
            {
                //activate sequence if its not active
                if (!_sequenceLeaderHolders[a].activeInHierarchy)
                {
                    _sequenceLeaderHolders[a].SetActive(true);
                    if (_reactionCanvas)
                        _reactionCanvas.SetToOther();
                    foreach (var displayNote in _sequenceLeaderHolders[a].GetComponentsInChildren<DisplayNote>())
                    {
                        displayNote.FadeIn(.3f);
                    }
                    _leaderIndicators[a].GetComponent<Image>().SetAlpha(1);
                    _lastActiveSequence = a;
                }

                isActiveElement = true;

                //move to first sequence position
                if (elapsedTime >= karaokeSequence.LeaderNoteTimes[0] - 1 &&
                    elapsedTime <= karaokeSequence.LeaderNoteTimes[0])
                {
                    //move from start position to position in relation to first note
                    Vector2 initialPosition = _leaderNotes[currentKData.GetAbsoluteNoteId(karaokeSequence, 0)]
                        .RectTransform.anchoredPosition; //first note
                    initialPosition.y += 70;

                    float t = 1 - ((karaokeSequence.LeaderNoteTimes[0] - elapsedTime) / 1);
                    leaderIndicatorTransform.anchoredPosition =
                        Vector2.Lerp(initialPosition + new Vector2(0, 100), initialPosition, t);

                    leaderIndicatorTransform.GetComponent<Image>().SetAlpha(t);

                }
                else
                {
                    // currentJump ends as the next note, the one whose start is still ahead while
                    // the previous start (or StartTime for note 0) has passed; it stays -1 when
                    // there is none.
                    int currentJump = -1;
                    //emphasize notes
                    for (int i = 0; i < karaokeSequence.LeaderNoteTimes.Length; i++)
                    {

                        int absoluteNoteId = currentKData.GetAbsoluteNoteId(karaokeSequence, i);

                        if (elapsedTime >= karaokeSequence.LeaderNoteTimes[i] - displayInDuration)
                        {
                            if (!_leaderNotes[absoluteNoteId].IsShown)
                            {
                                _leaderNotes[absoluteNoteId].IsShown = true;
                            }
                        }

                        //set indicator to overlay the next note to be emphasized
                        if (elapsedTime < karaokeSequence.GetNoteStartTime(i, false))
                        {
                            if (i > 0 && elapsedTime >= karaokeSequence.GetNoteStartTime(i - 1, false)
                                      || (i == 0 && elapsedTime >= karaokeSequence.StartTime))
                                currentJump = i;
                        }
                    }
                    {
                        //indicator move inside note
                        Vector2 newPos = new Vector2(0, _leaderNotes[0].RectTransform.anchoredPosition.y + 70);
                        // x moves across the row in proportion to the time since the first leader
                        // note, capped at the row's end: 1 s into 4 s at width 300 gives 75. y is
                        // 70 above the note line, since notes sit at y 0.
                        float holderWidth = Mathf.Min(_maximumHolderWidth,
                            karaokeSequence.GetTotalNoteDuration() * _noteSeparationDistance);
                        newPos.x = (Mathf.Min(1, (elapsedTime - karaokeSequence.LeaderNoteTimes[0]) /
                                                 karaokeSequence.GetTotalNoteDuration())) * holderWidth;

                        if (currentJump >= 0)
                        {
                            // time is 0 exactly half a run-up before the note and reaches 1 a half
                            // run-up to either side, so y gains 40(1 - time²). Example with a 0.4
                            // s run-up and a note at 10 s: at 9.8 s the indicator is 40 up, and at
                            // 9.6 s and at 10 s it is back on the line.
                            float time = Mathf.Clamp(Mathf.Abs(karaokeSequence.GetNoteStartTime(currentJump, false) -
                                                               0.5f * _indicatorJumpRunupTime - elapsedTime) /
                                                     (_indicatorJumpRunupTime * 0.5f), 0, 1);
                            newPos.y += 40 * (-(time * time) + 1);
                        }

                        _leaderIndicators[a].anchoredPosition = newPos;
                    }
                }
            }

            // The player row is live from 1 s before its first player note for as long as the
            // sequence's end-time check passes.
            if (elapsedTime >= karaokeSequence.PlayerNoteTimes[0] - 1 && karaokeSequence.IsBeforeEndTime(elapsedTime))
            {
                //activate sequence if its not active
                if (!_sequencePlayerHolders[a].activeInHierarchy)
                {
                    _sequencePlayerHolders[a].SetActive(true);
                    if (_reactionCanvas)
                        _reactionCanvas.SetToPlayer();
                    foreach (var displayNote in _sequencePlayerHolders[a].GetComponentsInChildren<DisplayNote>())
                    {
                        displayNote.FadeIn(.3f, false);
                        displayNote.HideNote();
                    }
                    _playerIndicators[a].GetComponent<Image>().SetAlpha(1);
                }

                //count all player active sequences
                activeElements.Add(a);

                //move to first sequence position
                if (elapsedTime >= karaokeSequence.PlayerNoteTimes[0] - 1
                    && elapsedTime <= karaokeSequence.PlayerNoteTimes[0])
                {
                    //move from start position to position in relation to first note
                    Vector2 initialPosition = _playerNotes[currentKData.GetAbsoluteNoteId(karaokeSequence, 0)]
                        .RectTransform.anchoredPosition; //first note
                    initialPosition.y += 70;

                    // Same lead-in as the leader row, timed to the first player note.
                    float t = 1 - ((karaokeSequence.PlayerNoteTimes[0] - elapsedTime) / 1);

                    playerIndicatorTransform.anchoredPosition = Vector2.Lerp(initialPosition + new Vector2(0, 100),
                        initialPosition, t);

                    playerIndicatorTransform.GetComponent<Image>().SetAlpha(t);
                }
                else
                {
                    int currentJump = -1;

                    for (int i = 0; i < karaokeSequence.PlayerNoteTimes.Length; i++)
                    {
                        int absoluteNoteId = currentKData.GetAbsoluteNoteId(karaokeSequence, i);

                        if (elapsedTime >= karaokeSequence.PlayerNoteTimes[i] - displayInDuration)
                        {
                            if (!_playerNotes[absoluteNoteId].IsShown)
                            {
                                _playerNotes[absoluteNoteId].IsShown = true;
                            }
                        }

                        // Like the leader loop but using player start times; note 0 counts from
                        // the first player note time.
                        if (elapsedTime < karaokeSequence.GetNoteStartTime(i, true))
                        {
                            if (i > 0 && elapsedTime >= karaokeSequence.GetNoteStartTime(i - 1, true)
                                      || (i == 0 && elapsedTime >= karaokeSequence.PlayerNoteTimes[0]))
                                currentJump = i;
                        }
                    }

                    {
                        Vector2 newPos = new Vector2(0, _playerNotes[0].RectTransform.anchoredPosition.y + 70);

                        float holderWidth = Mathf.Min(_maximumHolderWidth,
                            karaokeSequence.GetTotalNoteDuration() * _noteSeparationDistance);

                        // x is measured from the first player note, over the same total duration
                        // and row width as the leader row.
                        newPos.x = (elapsedTime - karaokeSequence.PlayerNoteTimes[0]) /
                            (karaokeSequence.GetTotalNoteDuration()) * holderWidth;

                        if (currentJump >= 0)
                        {
                            float time = Mathf.Clamp(Mathf.Abs(karaokeSequence.GetNoteStartTime(currentJump, true) -
                                                               0.5f * _indicatorJumpRunupTime - elapsedTime) /
                                                     (_indicatorJumpRunupTime * 0.5f), 0, 1);
                            newPos.y += 40 * (-(time * time) + 1);
                        }

                        _playerIndicators[a].anchoredPosition = newPos;
                    }
                }

            }

            //set sequence of leader indicator to clear alongside active sequences correctly
            //at index -1 nothing will clear :)
            if (isActiveElement && a > 0 && activeElements.Count > 0)
            {
                // The leader row is cleared once; the sequence stays uncleared for the full clear
                // below.
                if (activeElements.Contains(a - 1) && !_clearedSequences[a - 1] && !_leaderSeqCleared[a - 1])
                {
                    // The previous leader row fades only after ClearSequence's delay, and only its
                    // leader notes are touched.
                    ClearSequence(a - 1, false);
                    _clearedSequences[a - 1] = false;
                    _leaderSeqCleared[a - 1] = true;
                }
            }

            //destroy object if out of range
            if (elapsedTime >= karaokeSequence.GetEndTime() + 0.2f && !_clearedSequences[a])
            {
                //false means wont clear player in the function itself
                //we do it down here to avoid cleaning notes that aren't clean from the
                //line up above.
                ClearSequence(a, true);
            }
            // Each indicator fades over 0.3 s once its row's last note time arrives; the flags
            // stop the tween from restarting every frame.
            if (elapsedTime >= karaokeSequence.LeaderNoteTimes.Last() && !_leaderSeqEnded[a])
            {
                _leaderSeqEnded[a] = true;
                leaderIndicatorImage.DOFade(0, 0.3f);
            }

            if (elapsedTime >= karaokeSequence.PlayerNoteTimes.Last() && !_playerSeqEnded[a])
            {
                _playerSeqEnded[a] = true;
                playerIndicatorImage.DOFade(0, 0.3f);
            }
        }

        // No row was in the last second before its start, so progress drops back to 0.
        if (!reactionCanvasUpdated)
            if (_reactionCanvas)
                _reactionCanvas.UpdateProgress(0);
    }


    public override void EmphasiseNote(int noteIndex, bool isPlayer)
    {
        // Returns early before BeginGame or after ClearLeaderNotes.
        if (_leaderNotes == null || _playerNotes == null)
        {
            return;
        }

        if (_leaderNotes.Length <= 0 || _playerNotes.Length <= 0)
            return;

        var notes = isPlayer ? _playerNotes : _leaderNotes;
        // Completing any running tween first restores the scale, so repeated hits don't stack
        // punches.
        notes[noteIndex].RectTransform.DOKill(true);
        notes[noteIndex].RectTransform.DOPunchScale(new Vector3(0.9f, 0.9f, 0.9f), 0.6f, 10);
        return;
    }

    public override void EmphasiseCloseness(Closeness closeness)
    {
	    return;
    }

    public override void EmphasiseFail(bool isMiss)
    {
        if (!isMiss) FailNote(-1, -1);
        return;
    }

    /// <summary>
    /// Marks the sequence cleared at once; an immediate clear hides the notes at once, a fade runs
    /// only after a quarter of the maximum note duration, staggered 0.05 s per note.
    /// </summary>
    public void ClearSequence(int sequenceId, bool clearPlayer = true, bool immediate = false)
    {
        // Set before the delayed work so that UpdateNotes doesn't schedule a second clear in the
        // meantime.
        _clearedSequences[sequenceId] = true;

        TweenUtilities.RunAfterDelay((() =>
        {
            //GET LEADER SEQ HOLDER OBJECT CHILDREN
            var leaderHolder = _sequenceLeaderHolders[sequenceId];

            int id = 0;
            foreach (var displayNote in leaderHolder.GetComponentsInChildren<DisplayNote>())
            {
                if (displayNote == null)
                    continue;

                // Completing tweens on the note and its transform first stops a running fade-in or
                // punch from competing with the hide or fade.
                displayNote.transform.DOKill(true);
                displayNote.DOKill(true);

                float duration = 0.2f;

                if (immediate)
                    displayNote.Hide();
                else
                    displayNote.FadeOut(duration).SetDelay(id * .05f).OnComplete(() =>
                    {
                    });
                // Note k starts fading k × 0.05 s later; for example, the fifth note (id 4) waits
                // 0.2 s.
                ++id;
            }

            // Leader-only clears stop here and leave the player row for the full clear.
            if (!clearPlayer)
                return;

            var playerHolder = _sequencePlayerHolders[sequenceId];

            id = 0;
            foreach (var displayNote in playerHolder.GetComponentsInChildren<DisplayNote>())
            {
                // Player notes that were never shown are skipped and don't advance the stagger.
                if (displayNote == null || !displayNote.IsShown)
                    continue;

                displayNote.transform.DOKill(true);
                displayNote.DOKill(true);

                float duration = 0.2f;

                if (immediate)
                    displayNote.Hide();
                else
                    displayNote.FadeOut(duration).SetDelay(id * .05f).OnComplete(() =>
                    {
                    });
                ++id;
            }
        }), immediate ? 0f : KaraokeReader.MaximumNoteDuration * 0.25f);
    }

    public override void ClearNotes(KaraokeController karaokeController)
    {
    }

    public override void ClearLeaderNotes()
    {
        // The shared leader indicator is moved out first so that destroying the holder's children
        // doesn't take it too. Unity defers Destroy to the end of the frame, so indexing by the
        // saved child count still reaches every child.
        _leaderNoteIndicator.SetParent(transform);
        int noteCount = _leaderNoteHolder.childCount;
        for (int i = 0; i < noteCount; i++)
        {
            Destroy(_leaderNoteHolder.GetChild(i).gameObject);
        }
        // The notes BeginGame built sit in holders beside the leader holder.
        if (_sequenceLeaderHolders != null)
            foreach (var holderObject in _sequenceLeaderHolders)
                Destroy(holderObject);

        // Null makes EmphasiseNote and ClearAllNotes return early.
        _leaderNotes = null;
    }

    public void SetInstrumentDelay(bool hasDelay)
    {
        // Searches the scene for the controller on every call.
        FindObjectOfType<KaraokeController>().HasInstrumentDelay = hasDelay;
    }

    public override void ClearPlayerNotes()
    {
        return;
    }

    public override void HitNote(int noteId, int absoluteNoteId, Closeness closeness) // Common delegate for this and combo customisation
    {
        // Does nothing before BeginGame has built notes, or when the id is past the end of the
        // player array.
        if (_playerNotes != null && _playerNotes.Length > absoluteNoteId)
        {
            _playerNotes[absoluteNoteId].EmphasiseImage(closeness);
        }
    }

	public override void FailNote(int noteId, int absoluteNoteId)
	{
        return;
	}

    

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
        return true;
    }
    #endregion
}
