/*
 * Turns each frame's first typed character, upper-cased, into hit, wrong-hit or free-play calls on
 * the controller. It tries matches in a fixed order: the previous sequence's unhit last note, the
 * current sequence's unhit previous note, then the next playable note. Each match must fall within
 * half of MaximumNoteDuration. Pressing the Pause key appends the record text to a file.
 */
using System.IO;
using System.Linq;
using UnityEngine;

public class KaraokeInput : MonoBehaviour
{
    [SerializeField] KaraokeController _kController;
    /// <summary>
    /// File name relative to Application.dataPath that SaveRecord appends to.
    /// </summary>
    [SerializeField] string _outFile = null;

    public KaraokeController KController { get { return _kController; } set { _kController = value; } }
    public bool Enabled { get; set; }
    KaraokeReader.KaraokeSequence _currentSeq = null;

    /// <summary>
    /// The subscription turns input back on when the controller resumes from WaitForInput.
    /// </summary>
    void Start()
    {
        Enabled = true;
        _kController.OnInputResume += () => { Enabled = true; };
    }

    void Update()
    {
        // && binds tighter than ||, so input is read either during a running round with Enabled
        // set, or while a stopped round waits for input, whatever Enabled is.
        if (CanvasManager.Instance.IsOtherInputAllowed() &&
            _kController && _kController.GameStarted && Enabled ||
            CanvasManager.Instance.IsOtherInputAllowed() &&
            !_kController.GameStarted && _kController.WaitForInput)
        {
            UpdateSequence();
            ProcessInput();
            ProcessSaveInput();
        }
    }

    /// <summary>
    /// Caches the controller's current sequence, which is null when none remains.
    /// </summary>
    void UpdateSequence()
    {
        var playerSequence = _kController.GetCurrentPlayerSequence();
        if (_currentSeq == null || _currentSeq != playerSequence)
        {
            _currentSeq = playerSequence;
            if (_currentSeq == null)
            {
                return;
            }
        }
    }

    void ProcessSaveInput()
    {
        if (Input.GetKeyDown(KeyCode.Pause))
        {
            SaveRecord();
        }
    }

    void SaveRecord()
    {
        // AppendAllText creates the file if it is missing and adds _records to its end.
        File.AppendAllText(Application.dataPath + Path.DirectorySeparatorChar + _outFile, _records);
    }

    string _records = string.Empty;

    void ProcessInput()
    {
        if (Input.anyKeyDown && Input.inputString.Length > 0)
        {
            // Only the first character typed this frame is used, and upper-casing lets lower-case
            // keys match.
            var input = Input.inputString[0].ToString().ToUpper();

            // Always try to hit the note of the previous sequence if it was not hit
            if (_kController.CurrentKData.CurrentSequenceId > 0)
            {
                var prevSeq = _kController.CurrentKData.Sequences[_kController.CurrentKData.CurrentSequenceId - 1];
                // Uses the same grace window as the controller's miss check and is tried first, so
                // a late key for the last sequence's final note is not judged against the new
                // sequence.
                if (!prevSeq.HasHitNote(prevSeq.NoteCount - 1) &&
                    _kController.ElapsedTime - prevSeq.PlayerNoteTimes.Last() <= KaraokeReader.MaximumNoteDuration * 0.5f)
                {
                    if (prevSeq.Notes.Last().ToString() == input)
                    {
                        _kController.RegisterHit(true, input, prevSeq.NoteCount - 1, prevSeq);
                        return;
                    }
                }
            }

            if (_currentSeq != null)
            {
                var noteId = _currentSeq.GetNextPlayableNoteId(_kController.ElapsedTime);
                // A negative id means no playable note, and both branches report a wrong hit with
                // note id -1.
                if (noteId < 0)
                {
                    // Judge as wrong note
                    if (!_kController.WaitForInput)
                    {
                        PlayWrongNote();
                        return;
                    }
                    else
                    {
                        _kController.RegisterHit(false, input, -1);
                        return;
                    }
                }

                // For ambiguous timing, a key within half a note after the previous note's time,
                // when that note is unhit and matches, goes to the previous note.
                if (noteId > 0 && (_kController.ElapsedTime - _currentSeq.PlayerNoteTimes[noteId - 1] <= KaraokeReader.MaximumNoteDuration * 0.5f &&
                    !_currentSeq.HasHitNote(noteId - 1)))
                {
                    if (_currentSeq.Notes[noteId - 1].ToString() == input)
                    {
                        // Give to the previous note (ambiguous cases)
                        _kController.RegisterHit(true, input, noteId - 1);
                        return;
                    }
                }


                // Check if time difference is within half a note
                var noteTime = _currentSeq.PlayerNoteTimes[noteId];
                var note = _currentSeq.Notes[noteId];
                // A hit needs a matching key within half of MaximumNoteDuration on either side of
                // the note time.
                if (Mathf.Abs(noteTime - _kController.ElapsedTime) <= KaraokeReader.MaximumNoteDuration * 0.5f &&
                    note.ToString() == input)
                {
                    // Check if note matches
                    print("[KI] Hit " + noteId + " at " + _kController.ElapsedTime);
                    _kController.RegisterHit(true, note.ToString(), noteId);
                }
                else if (noteTime - _kController.ElapsedTime >= 2 * KaraokeReader.MaximumNoteDuration)
                {
                    _kController.PlayInstrument(input);
                }
                else
                {
                    // Judge as wrong note and show red flashing
                    if (!_kController.WaitForInput)
                    {
                        PlayWrongNote();
                    }
                }
            }
            else
            {
                // Not playing
                _kController.PlayInstrument(input);
            }
        }
    }

    void PlayWrongNote()
    {
        _kController.RegisterHit(false, Input.inputString[0].ToString().ToUpper(), -1);
    }
}
