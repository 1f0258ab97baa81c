/*
 * Shows every player note of the song at once on a horizontal lane that scrolls left at a steady
 * speed. Each note is placed at a distance from the holder's stored start that is proportional to
 * its player time. Start stores the holder's transform, and GetHolderPositionByTime uses it later.
 * BeginGame builds the notes and then jumps the holder to match the elapsed time; from then on
 * Update moves it every frame. Hits, fails and closeness are shown on the notes and two
 * punch-scaled texts.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DG.Tweening;
using BansheeGz.BGSpline.Curve;

using Random = UnityEngine.Random;

public class RhythmDisplay : DisplayBase
{
    #region Exposed Fields
    [SerializeField]
    private Button _startButton;
    [SerializeField]
    private Image _countdownProgress;
    [SerializeField]
    private Text _elapsedTimeCounter;
    [SerializeField]
    private Transform _playerNoteHolder;
    [SerializeField]
    private GameObject _displayNotePrefab;

    [SerializeField]
    private GameObject _startMarker;

    [SerializeField]
    private Text _failText;
    [SerializeField]
    private Text _closenessText;
    [SerializeField]
    private float _noteDisplayOffset;
    [SerializeField]
    private float _indicatorJumpRunupTime;
    [SerializeField]
    private float _maximumHolderWidth;
    [SerializeField]
    private float _noteSeparationDistance;
    #endregion

    #region Private Fields
    /// <summary>
    /// Indexed by absolute note id, in the same order GenerateAllNotes walks sequences and their
    /// player times.
    /// </summary>
    private RhythmDisplayNote[] _notes;

    private bool _hasBegun;
    /// <summary>
    /// Units per second the holder moves left, set in GenerateAllNotes.
    /// </summary>
    private float _holderMoveSpeed;
    #endregion

    #region Properties
    #endregion

    #region Unity Methods
    private void Start ()
    {
        _failText.SetAlpha(0);
        _closenessText.SetAlpha(0);

        // The stored position is where a note sits at the moment its player time arrives.
        _playerNoteHolder.StoreTransform();

        FreelyUpdate = false;
    }
    #endregion

    #region Overrides
    /// <summary>
    /// Clears any earlier notes, builds the whole lane, then moves the holder to where it would be
    /// at elapsedTime, so a mid-song start lines up.
    /// </summary>
    public override void BeginGame(KaraokeReader.KaraokeData currentKData, float elapsedTime, BeginCompleteDelegate beginComplete)
    {
        _startButton.gameObject.SetActive(false);

        ClearRhythmNotes();

        GenerateAllNotes(currentKData, elapsedTime);

        _playerNoteHolder.X(GetHolderPositionByTime(elapsedTime));
    }

    private float GetHolderPositionByTime(float time)
    {
        float startX = 0.0f;

        TransformTools.TransformData data = _playerNoteHolder.GetStoredTransformData();
        startX = data._position.x;

        // At time 0 the holder is at its stored x, and every second it moves speed units left.
        return startX - (_holderMoveSpeed * time);
    }

    /// <summary>
    /// The speed works out as (maxX - minX) / 3, so the lane from the start marker to the right
    /// screen edge scrolls past in three seconds whatever the song length. For example, with minX
    /// -4, maxX 8 and a last note at 12 s, distance is 48 and speed is 4.
    /// </summary>
    private void GenerateAllNotes(KaraokeReader.KaraokeData data, float startTime)
    {
        int totalNotes = data.GetTotalNoteCount();

        //Set the position of the holder
        float lastNoteTime = data.GetLastNoteTime();

        //Find the two points we'll be working between.
        float minX = _startMarker.transform.position.x;
        float maxX = CameraTools.OrthographicBounds(Camera.main).max.x;

        //Find the time in seconds that our minigame will play for
        float minigameDuration = 3.0f;

        //Proportionately scale the distante we'll need to translate our holder in that time
        float distance = lastNoteTime * (maxX - minX) / minigameDuration;

        //Determine how many units of distance we need to travel per second so that everything works
        _holderMoveSpeed = distance / lastNoteTime;

        //Initialise variables
        int globalNote = 0;

        _notes = new RhythmDisplayNote[totalNotes];

        //Create the notes
        foreach(KaraokeReader.KaraokeSequence sequence in data.Sequences)
        {
            int noteOfSeq = 0;
            foreach(float time in sequence.PlayerNoteTimes)
            {
                // Works out to time × speed. A note at 6 s sits 24 units into the holder, which in
                // the example above has moved 24 units left by 6 s, so the note is back at the
                // holder's stored x.
                float localX = (time / lastNoteTime) * distance;

                GameObject noteObj = Instantiate(_displayNotePrefab, Vector3.zero, Quaternion.identity);
                noteObj.name = "LNote" + globalNote;
                noteObj.transform.SetParent(_playerNoteHolder, false);
                noteObj.transform.localPosition = new Vector3(localX, 0, 0);

                _notes[globalNote] = noteObj.GetComponent<RhythmDisplayNote>();
                // Labels rely on sequence.Notes lining up index by index with PlayerNoteTimes.
                _notes[globalNote].SetText(sequence.Notes[noteOfSeq].ToString());

                globalNote++;
                noteOfSeq++;
            }
        }

        _hasBegun = true;
    }

    /// <summary>
    /// Moves by frame time rather than reading the elapsed time, so after BeginGame the position is
    /// its start x minus accumulated frame steps.
    /// </summary>
    private void Update()
    {
        if(_hasBegun)
        {
            float newPosition = _playerNoteHolder.transform.position.x - Time.deltaTime * _holderMoveSpeed;
            _playerNoteHolder.X(newPosition);
        }
    }

    public override void Reset()
    {
        if(_startButton)
            _startButton.gameObject.SetActive(true);

        // The start button is shown again only if one is assigned.
        ClearRhythmNotes();
    }

    public override void UpdateElapsedTime(float time)
    {
        _elapsedTimeCounter.text = System.Math.Round(time, 2).ToString("0.00");
    }

    public override void SetToTime(KaraokeController controller, float time)
    {
        //No care
    }

    public override void SetCountdownColour(CountdownType type)
    {
        //No care
    }

    public override void UpdateCountdown(float progress)
    {
        //No care
    }

    public override void PopulateNotes(KaraokeReader.KaraokeSequence karaokeSequence, bool clearLeaderOnly = false) {}

    public override void PopulatePlayerNotes(KaraokeReader.KaraokeSequence karaokeSequence) {}

    public override void UpdateNotes(KaraokeReader.KaraokeData currentKData, KaraokeReader.KaraokeSequence karaokeSequence, float elapsedTime) {}

    public override void EmphasiseNote(int noteIndex, bool isPlayer) {}

    /// <summary>
    /// Killing earlier tweens and resetting the scale to 1 lets repeated calls restart the punch
    /// from the same size. The text hides again once the half-second punch ends.
    /// </summary>
    public override void EmphasiseCloseness(Closeness closeness)
    {
        DOTween.Kill(_closenessText.rectTransform);

        _closenessText.SetAlpha(1);

        _closenessText.text = closeness.ToString();

        _closenessText.rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        _closenessText.rectTransform.DOPunchScale(new Vector3(0.7f, 0.7f, 0.7f), 0.5f).OnComplete(delegate
        {
            _closenessText.SetAlpha(0);
        });
    }

    /// <summary>
    /// Picks the message from the kind of failure, then replays the same punch-and-hide animation
    /// as EmphasiseCloseness.
    /// </summary>
    public override void EmphasiseFail(bool isMiss)
    {
        if(isMiss)
        {
            _failText.text = "MISSED!";
        }
        else
        {
            _failText.text = "FAIL!";
        }

        DOTween.Kill(_failText.rectTransform, false);

        _failText.SetAlpha(1);

        _failText.rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        _failText.rectTransform.DOPunchScale(new Vector3(0.7f, 0.7f, 0.7f), 0.5f).OnComplete(delegate
        {
            _failText.SetAlpha(0);
        });
    }

    public override void ClearNotes(KaraokeController karaokeController) {}

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays fixed during the loop.
    /// Child i is note i because GenerateAllNotes parents the notes in id order.
    /// </summary>
    public void ClearRhythmNotes()
    {
        for (int i = 0; i < _playerNoteHolder.childCount; i++)
        {
            if(_playerNoteHolder.GetChild(i).gameObject)
                Destroy(_playerNoteHolder.GetChild(i).gameObject);

            _notes[i] = null;
        }
    }

    public override void ClearLeaderNotes() {}

    public override void ClearPlayerNotes() {}

    public override void HitNote(int noteId, int absoluteNoteId, Closeness closeness)
    {
        print("[RyHit] " + absoluteNoteId);
        // Only null and the upper bound are checked before indexing.
        if (_notes != null && _notes.Length > absoluteNoteId)
            _notes[absoluteNoteId].Hit();
    }

    public override void FailNote(int noteId, int absoluteNoteId)
    {
        print("[RyFail] " + absoluteNoteId);
        if (_notes != null && _notes.Length > absoluteNoteId)
            _notes[absoluteNoteId].Fail();
    }

    public override Vector3 GetNotePosition(int noteId, int absoluteNoteId)
    {
        // Not bounds-checked; the absolute id must name an existing note.
        return _notes[absoluteNoteId].transform.position;
    }

    public override void PlayLastBar(float elapsedTime)
    {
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

    #region Event Handlers

    #endregion

    #region Private Methods

    #endregion

    #region Public Methods

    #endregion
}
