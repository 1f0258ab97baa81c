/*
 * Draws each karaoke sequence as numbered dots joined by curved lines, with a traveller object
 * that moves along the curve between the notes the player must hit. BeginGame builds every note
 * and curve up front, in one hidden holder per sequence. UpdateNotes is then driven with the
 * elapsed time: it shows a sequence's holder when that time falls inside it, fades notes and
 * curves in, moves the traveller and recolours the active curve. After the sequence ends it calls
 * ClearSequence. SetToTime rewinds this shared per-sequence state when playback jumps.
 */
#pragma warning disable 0114

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using BansheeGz.BGSpline.Curve;
using BansheeGz.BGSpline.Components;

using Random = UnityEngine.Random;

public class RandotsDisplay : DisplayBase
{

    #region Exposed Fields
    [SerializeField]
    private Button _startButton;
    [SerializeField]
    private Image _countdownProgress;
    [SerializeField]
    private Text _elapsedTimeCounter;
    [SerializeField]
    private Transform _leaderNoteHolder;
    [SerializeField]
    private GameObject _displayNotePrefab;
    [SerializeField]
    private TextMeshProUGUI _failText;
    [SerializeField]
    private TextMeshProUGUI _closenessText;
    [SerializeField]
    private float _noteDisplayOffset;
    [SerializeField]
    private float _indicatorJumpRunupTime;
    [SerializeField]
    private float _maximumHolderWidth;
    [SerializeField]
    private float _noteSeparationDistance;
    [SerializeField]
    private Material _lineMaterial;
    [SerializeField]
    private GameObject _traveller;
    #endregion

    #region Private Fields
    /// <summary>
    /// One entry per note across all sequences, indexed by absolute note id; entries stay null
    /// where the layout returned no note.
    /// </summary>
    private RandotDisplayNote[] _leaderNotes;
    /// <summary>
    /// Curves that join consecutive notes within a sequence, with none between sequences. A
    /// sequence of n notes adds n - 1 curves, so sequences of 3 and 4 notes give 7 notes and 5
    /// curves.
    /// </summary>
    private BGCurve[] _curves;

    /// <summary>
    /// Marks each sequence already cleared, so the end-of-sequence check in UpdateNotes starts
    /// ClearSequence only once.
    /// </summary>
    private bool[] _clearedSequences;

    private bool[] _leaderSeqEnded;
    private bool[] _playerSeqEnded;

    private PointLayoutBase[] _pointPickers;

    /// <summary>
    /// Where the traveller starts for each sequence; UpdateNotes lerps from here to the first note
    /// during its one-second lead-in.
    /// </summary>
    private Vector3[] _travellerStartPoints;

    /// <summary>
    /// One parent object per sequence holding its notes and curves. Each stays inactive until
    /// UpdateNotes finds the elapsed time inside that sequence.
    /// </summary>
    private GameObject[] _sequenceHolders;
    private bool _gameBegun;

    private float _elapsedTime;

    /// <summary>
    /// Index of the sequence most recently activated by UpdateNotes or matched by SetToTime.
    /// </summary>
    private int _lastActiveSequence;

    private KaraokeReactionCanvas _reactionCanvas;
    #endregion

    #region Properties
    #endregion

    #region Unity Methods
    /// <summary>
    /// Hides the feedback texts, collects every point layout attached to this object for later
    /// random choice, and opens the reaction canvas with no progress and no profile.
    /// </summary>
    private void Awake()
    {
        _failText.SetAlpha(0);
        _closenessText.SetAlpha(0);

        _pointPickers = GetComponents<PointLayoutBase>();

        _leaderNoteHolder.StoreTransform();

        _gameBegun = false;

        FreelyUpdate = false;

        _reactionCanvas = CanvasManager.Instance.Open(CanvasNames.KaraokeReactionCanvas, false, false, null).GetComponent<KaraokeReactionCanvas>();

        _reactionCanvas.UpdateProgress(0.0f);
        _reactionCanvas.SetShowProfile(false);
    }

    void Start ()
    {
        
    }
    #endregion

    #region Overrides
    /// <summary>
    /// Arrays are sized from the whole song before any sequence is populated. Each sequence is then
    /// laid out with the absolute id of its first note, which is the sum of the earlier sequences'
    /// note counts. Sequence ids run 0, 1, 2 in order, and the curve index formula relies on that.
    /// </summary>
    public override void BeginGame(KaraokeReader.KaraokeData currentKData, float elapsedTime, BeginCompleteDelegate beginComplete)
    {
        _startButton.gameObject.SetActive(false);

        int noteCount = currentKData.GetTotalNoteCount();
        _leaderNotes = new RandotDisplayNote[noteCount];
        // Each sequence has one fewer curve than notes, so the curve count is the total note count
        // minus the number of sequences.
        _curves = new BGCurve[noteCount - currentKData.Sequences.Length];

        _sequenceHolders = new GameObject[currentKData.Sequences.Length];
        _travellerStartPoints = new Vector3[currentKData.Sequences.Length];

        _clearedSequences = new bool[currentKData.Sequences.Length];

        int absoluteNoteCount = 0;
        int sequenceId = 0;
        foreach (KaraokeReader.KaraokeSequence sequence in currentKData.Sequences)
        {
            PopulateNotesPerSequence(sequence, absoluteNoteCount, sequenceId);
            absoluteNoteCount += sequence.NoteCount;
            sequenceId++;
        }

        _gameBegun = true;

        if(beginComplete != null)
        {
            // The callback runs after every holder exists and _gameBegun is set, so the caller can
            // start driving UpdateNotes straight away.
            beginComplete(this);
        }

        _reactionCanvas.Clear();
    }

    public override void Reset()
    {
        ClearAllNotes();
    }

    /// <summary>
    /// Keeps the time both as text and in _elapsedTime. For example, 3.456 is shown as "3.46".
    /// </summary>
    public override void UpdateElapsedTime(float time)
    {
        _elapsedTimeCounter.text = System.Math.Round(time, 2).ToString("0.00");
        _elapsedTime = time;
    }

    /// <summary>
    /// Resets every sequence to its unplayed state after a jump in playback. All sequences are
    /// cleared with no delay and their holders hidden. Sequences before the one containing the new
    /// time are then marked cleared so they won't be cleared again. If no sequence contains the
    /// time, none are marked; if several do, the last one wins.
    /// </summary>
    public override void SetToTime(KaraokeController controller, float time)
    {
        int currentSequence = -1;
        for (int i = 0; i < controller.CurrentKData.Sequences.Length; i++)
        {
            KaraokeReader.KaraokeSequence sequence = controller.CurrentKData.Sequences[i];
            // ClearSequence itself sets the cleared flag, so the flag is put back to false
            // straight afterwards.
            ClearSequence(i, true, true);
            _clearedSequences[i] = false;

            _sequenceHolders[i].SetActive(false);

            if(time >= sequence.StartTime && time <= sequence.GetEndTime())
            {
                currentSequence = i;
                _lastActiveSequence = i;
            }
        }

        for(int i = 0; i < currentSequence; i++)
        {
            _clearedSequences[i] = true;
        }
    }

    /// <summary>
    /// Sets the cleared flag at once, even though the visual clearing is deferred. Notes are reset
    /// rather than destroyed, so the same objects can be shown again after SetToTime.
    /// </summary>
    public void ClearSequence(int sequenceId, bool clearPlayer = true, bool immediate = false)
    {
        _clearedSequences[sequenceId] = true;

        // Delayed by the same quarter of the maximum note duration as the trigger in UpdateNotes,
        // unless immediate. Example: a maximum of 2 seconds gives a 0.5 second wait.
        TweenUtilities.RunAfterDelay(delegate
        {
            GameObject holder = _sequenceHolders[sequenceId];

            int counter = 0;

            print("[RD] Clearing sequence " + sequenceId);

            foreach (RandotDisplayNote note in holder.GetComponentsInChildren<RandotDisplayNote>())
            {
                if (note == null) continue;
                RandotDisplayNote cNote = note;

                if(immediate)
                {
                    // Immediate clearing resets each note at once with no fade.
                    cNote.Reset();
                }
                else
                {
                    // Running tweens on the note's transform are killed before it fades out. Each
                    // note then fades 0.15 s after the one before, and is reset when its fade
                    // ends.
                    note.transform.DOKill(false);
                    cNote.FadeOut(0.4f).SetDelay(counter * 0.15f).OnComplete(delegate { cNote.Reset(); });
                }
                

                counter++;
            }

            counter = 0;

            foreach (LineRenderer line in holder.GetComponentsInChildren<LineRenderer>())
            {
                if (line == null) continue;

                // Completes any fade still running on the line, then puts back the same starting
                // gradient PopulateNotesPerSequence gives it. This drops any progress marker
                // UpdateNotes has moved before the line fades out with the same stagger as the
                // notes.
                line.DOComplete(true);
                Gradient lG = line.colorGradient;
                lG.SetKeys(new GradientColorKey[]
                {
                    new GradientColorKey(Color.yellow, 0.00f),
                    new GradientColorKey(Color.white, 0.01f),
                    new GradientColorKey(Color.white, 1.00f)
                },
                new GradientAlphaKey[]
                {
                    new GradientAlphaKey(0.0f, 0.00f),
                    new GradientAlphaKey(0.0f, 1.00f)
                });
                line.colorGradient = lG;

                line.DOFade(0.0f, 0.4f, true).SetDelay(counter * 0.15f).OnComplete(delegate {});

                counter++;
            }
        }, immediate ? 0f : 0.25f * KaraokeReader.MaximumNoteDuration);
    }

    /// <summary>
    /// Leader countdowns are green and interval countdowns yellow; any other type leaves the bar
    /// black.
    /// </summary>
    public override void SetCountdownColour(CountdownType type)
    {
        Color color = new Color(0, 0, 0, 1);

        switch(type)
        {
            case CountdownType.Leader:
                color = new Color(0.1f, 0.8f, 0.1f, 1.0f);
                break;
            case CountdownType.Interval:
                color = new Color(0.8f, 0.8f, 0.1f, 1.0f);
                break;
        }

        _countdownProgress.color = color;
    }

    public override void UpdateCountdown(float progress)
    {
        _countdownProgress.fillAmount = progress;
    }

    /// <summary>
    /// Returns the point at the given row and column of a grid laid over a bounded volume
    /// </summary>
    private Vector2 GetPointInGrid(Bounds bound, int rows, int columns, int row, int col)
    {
        // The volume is split into equal cells from its minimum corner. For example, min (0,0),
        // max (10,6), 3 rows and 5 columns give row 1, column 2 at (4, 2).
        float x = ((bound.max.x - bound.min.x) / columns) * col + bound.min.x;
        float y = ((bound.max.y - bound.min.y) / rows) * row + bound.min.y;

        return new Vector2(x, y);
    }

    public override void PopulateNotes(KaraokeReader.KaraokeSequence karaokeSequence, bool clearLeaderOnly = false) {}

    /// <summary>
    /// Builds one sequence into a new holder, using a point layout picked at random for that
    /// sequence. The layout places each note and, from the second note on, the curve back to the
    /// previous note. It is handed the shared note array by reference, so it can read the notes
    /// already placed.
    /// </summary>
    public void PopulateNotesPerSequence(KaraokeReader.KaraokeSequence karaokeSequence, int globalNoteIdStart, int sequenceId)
    {
        int noteCount = karaokeSequence.NoteCount;

        PointLayoutBase pickerBase = _pointPickers[Random.Range(0, _pointPickers.Length)];
        // The chosen layout is prepared once per sequence, before its first CreatePoint call.
        pickerBase.PreInitialize();

        GameObject sequenceHolder = new GameObject("Holder_" + sequenceId);
        _sequenceHolders[sequenceId] = sequenceHolder;

        for (int i = 0; i < noteCount; i++)
        {
            pickerBase.CreatePoint(globalNoteIdStart + i, i, _displayNotePrefab, karaokeSequence, ref _leaderNotes, out RandotDisplayNote note, out BGCurve curve);

            if(note)
            {
                note.gameObject.transform.SetParent(sequenceHolder.transform, true);
                note.SetText(karaokeSequence.Notes[i].ToString());
            }

            //Populate the notes
            _leaderNotes[globalNoteIdStart + i] = note;

            // Only notes after the first come with a curve, matching the n - 1 curves counted in
            // BeginGame.
            if (i > 0)
            {
                curve.gameObject.transform.SetParent(sequenceHolder.transform, true);

                LineRenderer line = curve.GetComponent<LineRenderer>();
                line.material = _lineMaterial;
                line.sortingLayerName = SortingLayers.Background;
                line.sortingOrder = -1;
                // The line starts invisible, and its gradient keeps alpha 0 at both ends. A thin
                // yellow band at the start lies before the white, and UpdateNotes slides it along
                // to show progress.
                line.SetAlpha(0);

                Gradient lG = line.colorGradient;
                lG.SetKeys(new GradientColorKey[]
                {
                    new GradientColorKey(Color.yellow, 0.00f),
                    new GradientColorKey(Color.white, 0.01f),
                    new GradientColorKey(Color.white, 1.00f)
                },
                new GradientAlphaKey[]
                {
                    new GradientAlphaKey(0.0f, 0.00f),
                    new GradientAlphaKey(0.0f, 1.00f)
                });
                line.colorGradient = lG;

                // Maps the sequence-local note to a curve slot by dropping one per earlier
                // sequence. With sequences of 3 and 4 notes, sequence 1 starts at note 3, so its
                // notes 1 to 3 fill slots 2 to 4.
                _curves[globalNoteIdStart + i - 1 - sequenceId] = curve;
            }
        }

        // Kept hidden until UpdateNotes reaches this sequence's time.
        sequenceHolder.SetActive(false);

        Vector3 pointPosition = pickerBase.GenerateStartPoint(ref _leaderNotes, globalNoteIdStart);
        _traveller.transform.position = pointPosition;
        // The traveller is moved here for every sequence in turn, so after BeginGame it sits at
        // the last sequence's start; the stored points give each sequence its own start.
        _travellerStartPoints[sequenceId] = pointPosition;
    }

    private Vector3 GetRandomPositionInScreen()
    {
        Bounds bound = CameraTools.OrthographicBounds(Camera.main);

        print("[RD] bound.min: " + bound.min);
        print("[RD] bound.max: " + bound.max);

        return Vector3.zero;
    }

    public override void PopulatePlayerNotes(KaraokeReader.KaraokeSequence karaokeSequence) {}

    private void Update()
    {
        
    }

    /// <summary>
    /// Scans every sequence on each call, ignoring the passed-in sequence, and works only on those
    /// whose time range contains elapsedTime.
    /// </summary>
    public override void UpdateNotes(KaraokeReader.KaraokeData currentKData, KaraokeReader.KaraokeSequence karaokeSequence, float elapsedTime)
    {
        // Zero, so a leader note appears exactly at its leader time.
        float preShowTime = 0.0f;

        for (int s = 0; s < currentKData.Sequences.Length; s++)
        {
            karaokeSequence = currentKData.Sequences[s];

            if (karaokeSequence.IsTimeWithinSequence(elapsedTime))
            {
                //activate the holder
                if (!_sequenceHolders[s].activeInHierarchy)
                {
                    _sequenceHolders[s].SetActive(true);
                    _lastActiveSequence = s;
                }

                // During the second before the first player note, both the first note's countdown
                // and the traveller's glide follow the same fraction. For example, with the first
                // note at 5 s and time 4.25 s, the fraction is 0.25.
                if (elapsedTime >= (karaokeSequence.PlayerNoteTimes[0] - 1.0f) && elapsedTime <= karaokeSequence.PlayerNoteTimes[0])
                {
                    _leaderNotes[currentKData.GetAbsoluteNoteId(karaokeSequence, 0)].SetCountdown(1.0f - (karaokeSequence.PlayerNoteTimes[0] - elapsedTime) / 1.0f);

                    _traveller.transform.position = Vector3.Lerp(_travellerStartPoints[s], _leaderNotes[currentKData.GetAbsoluteNoteId(karaokeSequence, 0)].transform.position, 1.0f - (karaokeSequence.PlayerNoteTimes[0] - elapsedTime) / 1.0f);
                }

                for (int i = 0; i < karaokeSequence.LeaderNoteTimes.Length; i++)
                {
                    int globalNoteId = currentKData.GetAbsoluteNoteId(karaokeSequence, i);
                    // Same absolute-id-minus-sequence mapping as in PopulateNotesPerSequence,
                    // shifted by one. Slot curveId + 1 is the curve from note i to note i + 1; for
                    // note 0 of a sequence it is that sequence's first curve.
                    int curveId = currentKData.GetAbsoluteNoteId(karaokeSequence, i) - s - 1;

                    // Fades in each note not yet shown once its leader time is reached, together
                    // with the curve arriving at it. Only a note already shown can fall through to
                    // the progress branch below.
                    if (elapsedTime >= karaokeSequence.LeaderNoteTimes[i] - preShowTime && _leaderNotes[globalNoteId].IsShown == false)
                    {
                        _leaderNotes[globalNoteId].FadeIn(1.0f);
                        if (i > 0)
                        {
                            _curves[curveId].GetComponent<LineRenderer>().DOFade(1.0f, 0.8f, true);
                        }
                    }
                    else if (i < karaokeSequence.NoteCount - 1 && elapsedTime >= karaokeSequence.PlayerNoteTimes[i] && elapsedTime <= karaokeSequence.PlayerNoteTimes[i + 1])
                    {
                        // The fraction of the gap to the next player note still remaining. For
                        // player times 2 s and 4 s at 3 s, this gives 0.5, so progress 1 - 0.5 is
                        // halfway.
                        float interpolant = (karaokeSequence.PlayerNoteTimes[i + 1] - elapsedTime) / (karaokeSequence.PlayerNoteTimes[i + 1] - karaokeSequence.PlayerNoteTimes[i]);

                        if (_curves[curveId + 1] != null)
                        {
                            BGCcMath math = _curves[curveId + 1].GetComponent<BGCcMath>();

                            LineRenderer curveLine = _curves[curveId + 1].GetComponent<LineRenderer>();

                            Gradient gradient = curveLine.colorGradient;

                            GradientColorKey[] colorKeys = gradient.colorKeys;
                            // Moving the yellow key to the progress point, with white starting
                            // 0.01 later, colours the part of the curve already covered yellow.
                            colorKeys[0].time = Mathf.Clamp((1.0f - interpolant), 0.0f, 1.0f);
                            colorKeys[1].time = Mathf.Clamp((1.0f - interpolant) + 0.01f, 0.0f, 1.0f);

                            gradient.SetKeys(colorKeys, gradient.alphaKeys);

                            _curves[curveId + 1].GetComponent<LineRenderer>().colorGradient = gradient;

                            // The traveller rides the curve by distance ratio, so its speed along
                            // the curve is even however the curve bends.
                            Vector3 point = math.CalcPositionByDistanceRatio(1.0f - interpolant);
                            _traveller.transform.position = point;
                        }

                        // Countdown on the next note rises from 0 to 1 as its player time
                        // approaches.
                        _leaderNotes[globalNoteId + 1].SetCountdown(1.0f - interpolant);
                    }
                }

                // Clearing starts a quarter of the maximum note duration after the sequence ends,
                // which matches ClearSequence's own delay.
                if (elapsedTime >= (karaokeSequence.GetEndTime() + (0.25f * KaraokeReader.MaximumNoteDuration)) && _clearedSequences[s] == false)
                {
                    ClearSequence(s, true, false);
                }
            }
        }
    }

    public override void EmphasiseNote(int noteIndex, bool isPlayer) {}

    public override void EmphasiseCloseness(Closeness closeness)
    {
    }

    /// <summary>
    /// Reacts only to fails, not misses. It passes -1, which the guard in FailNote turns away, so
    /// no note changes here.
    /// </summary>
    public override void EmphasiseFail(bool isMiss)
    {
        if(isMiss == false)
        {
            FailNote(-1, -1);
        }
    }

    public override void ClearNotes(KaraokeController karaokeController) {}

    /// <summary>
    /// Fades out every stored note and curve, staggered by 0.15 s, and destroys each one when its
    /// fade ends. Because _leaderNotes is null before BeginGame, calling this first does nothing.
    /// </summary>
    private void ClearAllNotes()
    {
        if (_leaderNotes == null) { return; }

        int counter = 0;

        foreach (RandotDisplayNote note in _leaderNotes)
        {
            if (note == null) continue;
            RandotDisplayNote cNote = note;

            cNote.FadeOut(0.4f).SetDelay(counter * 0.15f).OnComplete(delegate { Destroy(cNote.gameObject); });

            _leaderNotes[counter] = null;

            counter++;
        }

        counter = 0;

        foreach (BGCurve curve in _curves)
        {
            if (curve == null) continue;

            LineRenderer line = curve.GetComponent<LineRenderer>();

            BGCurve cCurve = curve;

            line.DOFade(0.0f, 0.4f, true).SetDelay(counter * 0.15f).OnComplete(delegate { Destroy(cCurve.gameObject); });
            counter++;
        }
    }

    /// <summary>
    /// Does the same fade-out and destroy as ClearAllNotes, over both notes and curves.
    /// </summary>
    public override void ClearLeaderNotes()
    {
        if (_leaderNotes == null) { return; }

        int counter = 0;

        foreach (RandotDisplayNote note in _leaderNotes)
        {
            if (note == null) continue;
            RandotDisplayNote cNote = note;

            cNote.FadeOut(0.4f).SetDelay(counter * 0.15f).OnComplete(delegate { Destroy(cNote.gameObject); });

            _leaderNotes[counter] = null;

            counter++;
        }

        counter = 0;

        foreach (BGCurve curve in _curves)
        {
            if (curve == null) continue;

            LineRenderer line = curve.GetComponent<LineRenderer>();

            BGCurve cCurve = curve;

            line.DOFade(0.0f, 0.4f, true).SetDelay(counter * 0.15f).OnComplete(delegate { Destroy(cCurve.gameObject); });
            counter++;
        }
    }

    public override void ClearPlayerNotes() {}

    /// <summary>
    /// Only an upper bound is checked before indexing, and the hit passes the closeness on to the
    /// note.
    /// </summary>
    public override void HitNote(int noteId, int absoluteNoteId, Closeness closeness)
    {
        if(_leaderNotes != null && _leaderNotes.Length > absoluteNoteId)
            _leaderNotes[absoluteNoteId].Hit(closeness);
    }

    public override void FailNote(int noteId, int absoluteNoteId)
    {
        // Rejects negative ids as well as ids past the end, so FailNote(-1, -1) changes nothing.
        if (_leaderNotes != null && _leaderNotes.Length > absoluteNoteId && absoluteNoteId >= 0)
            _leaderNotes[absoluteNoteId].Fail();
    }

    /// <summary>
    /// Not bounds-checked, so the absolute id must be valid and the note present.
    /// </summary>
    public override Vector3 GetNotePosition(int noteId, int absoluteNoteId)
    {
        return _leaderNotes[absoluteNoteId].transform.position;
    }

    /// <summary>
    /// The final bar is marked only by a confetti burst on the reaction canvas.
    /// </summary>
    public override void PlayLastBar(float elapsedTime)
    {
        _reactionCanvas.ConfettiBurst();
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

    /// <summary>
    /// Always allows other input while this display is active.
    /// </summary>
    public override bool IsOtherInputAllowed()
    {
        return true;
    }
    #endregion

    #region Event Handlers

    #endregion

    #region Private Methods

    #endregion

    #region Public Methods

    #endregion
}
