/*
 * Runs one round of a timed note game: it loads song and prompt-beat data, plays the background
 * and leader audio tracks together, and each frame advances an elapsed-time clock that the
 * display, scorer and combo counter all read. Update calls PlayPrompts, ProcessSequenceState and
 * ProcessNonStateActions in that order. ProcessSequenceState passes the current sequence to
 * ProcessIndividualSequence, which steps it through its leader, player and interval phases and
 * moves to the next sequence once time passes its end. Prompt beats wait as timed callbacks in
 * _scheduledSounds, and key hits arrive from outside through RegisterHit, which grades their
 * timing. The round ends when elapsed time reaches the background clip's length, which sends
 * analytics and fires OnGameEnded once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class KaraokeController : MonoBehaviour
{
    /// <summary>
    /// Each value is its own bit, so a phase can be combined with PlayerPlaying using | and tested
    /// with &amp;, as ProcessIndividualSequence does.
    /// </summary>
    [Flags]
    public enum PlayState
    {
        Idle = 1,
        LeaderPlaying = 2,
        Interval = 4,
        PlayerPlaying = 8
    }

    [SerializeField] string _testDataFilename = null;
    [SerializeField] string _promptBeatFilename = null;
    [SerializeField] bool _doNotLoadSongs = false;
    /// <summary>
    /// Seconds before a sequence's start during which the leader countdown fills; with 0.5 and 0.25
    /// s left, UpdateCountdown receives 1 - 0.25 / 0.5 = 0.5.
    /// </summary>
    [SerializeField] float _nextSeqCountdownThres = 0.5f;
    [SerializeField] DisplayBase _kCanvas = null;
    [SerializeField] AudioSource _audioSource = null;
    [SerializeField] AudioSource _leaderSource;
    [SerializeField] InstrumentPlayer _instrumentPlayer = null;
    [SerializeField] KaraokeScorer _kScorer = null;

    /// <summary>
    /// Grading limits, as percentages of half of MaximumNoteDuration: an error at or below 25
    /// grades Excellent, at or below 55 Great, and at or below 100 Good.
    /// </summary>
    [SerializeField] float _excellentStart = 25;
    [SerializeField] float _greatStart = 55;
    [SerializeField] float _goodStart = 100;

    KaraokeReader.KaraokeData _currentKData = null;
    KaraokeReader.KaraokeData _promptBeatData = null;
    bool _gameStarted = false;
    bool _nextSequenceStarted = false;
    PlayState _currentPlayState = PlayState.Idle;
    bool _pauseEnabled = true;

    public bool HasInstrumentDelay { get; set; }
    public bool WaitForInput { get; set; }
    public DisplayBase KCanvas { get { return _kCanvas; } set { _kCanvas = value; } }
    public KaraokeScorer KScorer { get { return _kScorer; } set { _kScorer = value; } }
    public bool GameStarted { get { return _gameStarted; } }
    /// <summary>
    /// Mirrors _onEndCalled, which RunOnEnd sets and only BeginGame clears.
    /// </summary>
    public bool GameEnded { get { return _onEndCalled; } }
    public float ElapsedTime { get { return _elapsedTime; } }
    public float StartTime { get; set; }
    public KaraokeReader.KaraokeData CurrentKData { get { return _currentKData; } set { _currentKData = value; } }
    public AudioClip BackgroundMusic { get { return _audioSource.clip; } set { _audioSource.clip = value; } }
    public AudioClip LeaderMusic { get { return _leaderSource.clip; } set { _leaderSource.clip = value; } }
    public float SongLength { get { return _audioSource.clip.length; } }
    public KaraokeComboCounter ComboCounter { get { return _comboCounter; } }

    /// <summary>
    /// Runs before Start. It gives the scorer its canvas and creates the combo counter that Reset,
    /// PlayMissedNote and RegisterHit use, so _kScorer must already be assigned.
    /// </summary>
    private void Awake () 
    {
        var scoreCanvas = CanvasManager.Instance.Open<KaraokeScoreCanvas>(CanvasNames.KaraokeScoreCanvas);
        KScorer.ScoreCanvas = scoreCanvas;
        _comboCounter = gameObject.AddComponent<KaraokeComboCounter>();
    }

    /// <summary>
    /// When _doNotLoadSongs is set, neither song data nor end behaviour is set up here, and a
    /// caller must use Initialize and SetDefaultEndBehaviour instead.
    /// </summary>
    void Start()
    {
        HasInstrumentDelay = true;

        if (_doNotLoadSongs) return;
        SetDefaultEndBehaviour();
        LoadSongFromDefaults();
    }

    public void SetDefaultEndBehaviour()
    {
        // Assigning null first drops every earlier handler, so after this call UpdateUI is the
        // only end handler.
        OnGameEnded = null;
        OnGameEnded += _kScorer.UpdateUI;
    }

    public void SetElapsedTime(float elapsedTime)
    {
        _elapsedTime = elapsedTime;

        // Find the current sequence: the one holding the time, or else the next to start
        var foundSeq = false;
        for (var i = 0; i < CurrentKData.Sequences.Length; i++)
        {
            var currentSeq = CurrentKData.Sequences[i];
            // Takes the first sequence in array order whose end is still ahead. That is the
            // sequence in progress or the next to start only if the sequences are stored in time
            // order.
            if (currentSeq.IsBeforeEndTime(elapsedTime))
            {
                foundSeq = true;
                CurrentKData.CurrentSequenceId = i;
                CurrentKData.SetToSequenceId(i);
                break;
            }
        }

        // A time past the last sequence leaves none to play.
        if (!foundSeq)
        {
            // The id becomes one past the last index, which marks that no sequence remains.
            CurrentKData.CurrentSequenceId = CurrentKData.Sequences.Length;
            CurrentKData.SetToSequenceId(CurrentKData.Sequences.Length);
        }

        // Both sources move, so the leader track stays in step with the background.
        if (_audioSource)
        {
            _audioSource.time = _elapsedTime;
        }
        if (_leaderSource)
        {
            _leaderSource.time = _elapsedTime;
        }

        // The queue is rebuilt with only the prompt beats at or after the new time, because
        // ScheduleNotes skips any note whose time minus the offset is negative.
        ClearScheduledSounds();
        ScheduleNotes(_promptBeatData, _elapsedTime);

        _kCanvas.SetToTime(this, _elapsedTime);
    }

    /// <summary>
    /// When the menu flag is 1, filenames come from PlayerPrefs, with the serialized names as
    /// fallbacks. Deleting the flag makes a later load without the menu use the serialized names.
    /// </summary>
    public void LoadSongFromDefaults()
    {
        // Check for prefs
        if (PlayerPrefs.GetInt(Constants.Save_CameFromMenu, 0) == 1)
        {
            _currentKData = KaraokeReader.ReadKaraokeFile(PlayerPrefs.GetString(Constants.Save_BeatMapToLoad, _testDataFilename), false);
            _promptBeatData = KaraokeReader.ReadKaraokeFile(PlayerPrefs.GetString(Constants.Save_PreBeatsToLoad, _promptBeatFilename), false);
            PlayerPrefs.DeleteKey(Constants.Save_CameFromMenu);
        }
        else
        {
            _currentKData = KaraokeReader.ReadKaraokeFile(_testDataFilename, false);
            _promptBeatData = KaraokeReader.ReadKaraokeFile(_promptBeatFilename, false);
        }
    }

    /// <summary>
    /// Replaces the song data, prompt data and display, but leaves the audio clips and the end
    /// handlers as they are.
    /// </summary>
    public void Initialize(DisplayBase canvas, string songDataFilename, string promptDataFilename)
    {
        _currentKData = KaraokeReader.ReadKaraokeFile(songDataFilename, false);
        _promptBeatData = KaraokeReader.ReadKaraokeFile(promptDataFilename, false);
        _kCanvas = canvas;
    }

    /// <summary>
    /// Clears the round's flags and rewinds both audio sources and the sequence data before the
    /// display, scorer and prompt queue are set up. Music starts last, and StartTime is taken right
    /// after it. Passing setupCanvas as false leaves the display as it is.
    /// </summary>
    public void BeginGame(bool setupCanvas = true)
    {
        _gameStarted = true;
        _onEndCalled = false;
        _hasPlayedLastBar = false;
        _elapsedTime = 0;
        _audioSource.time = _elapsedTime;
        _leaderSource.time = _elapsedTime;
        _currentPlayState = PlayState.Idle;
        CurrentKData.Reset();

        if (setupCanvas)
        {
            _kCanvas.BeginGame(CurrentKData, 0, canvas => { });
        }

        _kScorer.Reset();
        ClearScheduledSounds();
        ScheduleNotes(_promptBeatData);
        PlayMusic();
        print("[KC] Playing music " + Time.time);
        StartTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Clears the display, the combo counter and the scorer UI; time, audio and sequence data are
    /// left unchanged.
    /// </summary>
    public void Reset()
    {
        _kCanvas.Reset();
        _comboCounter.Reset();
        _kScorer.HideUI();
    }

    public void BackToMenu()
    {
        // Stops every coroutine on TweenUtilities' shared DummyMonobehaviour instance before the
        // menu scene loads.
        TweenUtilities.DummyMonobehaviour.Instance.StopAllCoroutines();
        SceneManager.LoadScene(Scenes.DemoMenu);
    }

    #region Update and Controls

    /// <summary>
    /// The clock advances by scaled deltaTime only while GameStarted is true, so Pause and EndGame
    /// stop it. The Pause button and fast-forward are checked even when no round is running.
    /// </summary>
    void Update()
    {
        if (_appPaused) return;

        if (GameStarted)
        {
            _elapsedTime += Time.deltaTime;

            // Cleared before any of this frame's processing. PlayMissedNote sets it, and
            // RegisterHit ignores hits while it is set.
            _hasMissedThisFrame = false;
            PlayPrompts();
            ProcessSequenceState();
            ProcessNonStateActions();
        }

        CheckPauseButton();
        UpdateFastForward();
    }

    bool _appPaused = false;
    /// <summary>
    /// While paused, Update returns early. On resume, if the background track is playing, the clock
    /// is reset to the audio position so play continues from where the sound is.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        _appPaused = paused;

        if (paused)
        {
            print("Paused: Orig-" + _elapsedTime + ", Audio-" + _audioSource.time + ", Delta-" + Time.deltaTime);
        }

        if (!paused && _audioSource && _audioSource.isPlaying)
        {
            print("Resumed: Orig-" + _elapsedTime + ", Audio-" + _audioSource.time + ", Delta-" + Time.deltaTime);
            _elapsedTime = _audioSource.time;
        }
    }

    /// <summary>
    /// Runs at most one due callback per frame, and only the one at the front of the queue, so two
    /// beats due in the same frame play on consecutive frames.
    /// </summary>
    public void PlayPrompts()
    {
        if (_scheduledSounds != null && _scheduledSounds.Count > 0)
        {
            if (_scheduledSounds.Peek()._executeTime <= _elapsedTime)
                _scheduledSounds.Dequeue()._callback();
        }
    }

    /// <summary>
    /// OpenPauseMenu clears _pauseEnabled, and only StartPauseCooldown sets it again, so repeated
    /// presses cannot open the menu twice.
    /// </summary>
    public void CheckPauseButton()
    {
        if (!Input.GetButtonDown("Pause")) return;
        if (!_pauseEnabled) return;
        if (!CanvasManager.Instance.IsOtherInputAllowed()) return;
        if (GameEnded) return;

        OpenPauseMenu();
    }

    /// <summary>
    /// Does nothing unless a round is running. Clearing _gameStarted stops Update from advancing
    /// the clock, and freezeTime set to false leaves Time.timeScale untouched.
    /// </summary>
    public void Pause(bool freezeTime = true)
    {
        if (_gameStarted)
        {
            if (freezeTime)
                Time.timeScale = 0;

            _gameStarted = false;

            if (_audioSource && _audioSource.isPlaying)
            {
                _audioSource.Pause();
            }

            if (_leaderSource && _leaderSource.isPlaying)
            {
                _leaderSource.Pause();
            }
        }
    }

    /// <summary>
    /// Sets _gameStarted and a time scale of 1 whatever the earlier state was, and resumes both
    /// sources.
    /// </summary>
    public void Unpause()
    {
        _gameStarted = true;
        Time.timeScale = 1;

        if (_audioSource)
        {
            _audioSource.UnPause();
        }

        if (_leaderSource)
        {
            _leaderSource.UnPause();
        }
    }

    public void OpenPauseMenu()
    {
        _pauseEnabled = false;
        Pause();

        var pauseScreen = CanvasManager.Instance.Open<SongBattlePauseMenuCanvas>(CanvasNames.SongBattlePauseMenuCanvas);
        pauseScreen.ParentController = this;
        pauseScreen.Show();
    }

    #endregion

    bool _hasPlayedLastBar = false;

    // Other stuff which might be called every frame
    public void UpdateFastForward()
    {
    }

    /// <summary>
    /// Ends the round once elapsed time reaches the background clip length. EndGame clears
    /// _gameStarted, so Update stops calling this, and RunOnEnd ignores any repeat call.
    /// </summary>
    public void ProcessNonStateActions()
    {
        _kCanvas.UpdateElapsedTime(ElapsedTime);
        if (ElapsedTime >= _audioSource.clip.length)
        {
            EndGame();
        }
    }

    /// <summary>
    /// Rejects only the silence constant, so silent slots never count as misses.
    /// </summary>
    public static bool IsValidNote(string note)
    {
        if (note == Constants.Silence) return false;
        return true;
    }

    /// <summary>
    /// Holds a scheduled callback and the elapsed time, in seconds from round start, at which
    /// PlayPrompts should run it.
    /// </summary>
    public class ActionTime
    {
        public float _executeTime;
        public Action _callback;
    }

    void PlayMusic()
    {
        if (_audioSource)
        {
            _audioSource.Play();
        }

        if (_leaderSource)
        {
            _leaderSource.Play();
        }
    }

    /// <summary>
    /// A fresh queue is created even when the old one was null, so ScheduleNotes can enqueue into
    /// it straight after this call.
    /// </summary>
    public void ClearScheduledSounds()
    {
        if (_scheduledSounds != null)
        {
            _scheduledSounds.Clear();
        }

        _scheduledSounds = new Queue<ActionTime>();
    }

    Queue<ActionTime> _scheduledSounds;
    /// <summary>
    /// The offset is used only to skip past notes, and _executeTime stays absolute. With offset 10,
    /// a note at 12.5 gets playTime 2.5 and is kept with _executeTime 12.5, while a note at 9 is
    /// skipped. The queue must already exist.
    /// </summary>
    void ScheduleNotes(KaraokeReader.KaraokeData data, float timeOffset = 0)
    {
        print("[KC] Scheduling from " + timeOffset);
        if (data == null) return;
        for (var i = 0; i < data.Sequences.Length; i++)
        {
            var sequence = data.Sequences[i];
            for (var j = 0; j < sequence.NoteCount; j++)
            {
                var playTime = sequence.LeaderNoteTimes[j] - timeOffset;
                print("[KC] Scheduled for " + playTime + " from now " + _elapsedTime);
                if (playTime < 0) continue;

                // A C# for loop shares one j across all iterations, so each callback captures its
                // own copy here; otherwise every callback would read the final value of j.
                var noteIndex = j;
                _scheduledSounds.Enqueue(new ActionTime
                                         {
                                             _callback = () =>
                                                 {
                                                     print("Playing at " + _elapsedTime + ", supposed to be at " + sequence.LeaderNoteTimes[noteIndex]);
                                                     _instrumentPlayer.PlaySound(sequence.Notes[noteIndex].ToString());
                                                 },
                                             _executeTime = sequence.LeaderNoteTimes[j]
                                         });
            }
        }
    }

    public void PlayInstrument(string key)
    {
        _instrumentPlayer.PlaySound(key);
    }

    // Gets called for each sequence
    void ProcessIndividualSequence(KaraokeReader.KaraokeSequence currentSequence, bool isPreviousPlaying = false)
    {
        // Inside the sequence's time span, its phases are handled. Once past its end, play moves
        // to the next sequence. Before its start, nothing happens. The first frame inside the span
        // marks the sequence as begun, sets LeaderPlaying and fills the display with its notes.
        if (currentSequence.IsTimeWithinSequence(ElapsedTime))
        {
            if (!currentSequence.HasBegun)
            {
                // This is the start of the sequence
                currentSequence.HasBegun = true;
                _currentPlayState = PlayState.LeaderPlaying;
                if (isPreviousPlaying)
                    _currentPlayState |= PlayState.PlayerPlaying;
                
                // Populate with notes
                _kCanvas.PopulateNotes(currentSequence, isPreviousPlaying);
            }

            // Work out what is on
            var noteIndex = -1;
            var isPlayerNote = false;
            // Gives the note at this time, its index, and whether it falls in the player's part.
            var currentNote = currentSequence.GetCurrentNote(ElapsedTime, out noteIndex, out isPlayerNote);

            // A "-" note means a gap, so the state becomes Interval.
            if (currentNote == "-")
            {
                _currentPlayState = PlayState.Interval;
                if (isPreviousPlaying)
                    _currentPlayState |= PlayState.PlayerPlaying;
            }
            else if (isPlayerNote)
            {
                // Reset all notes if not already playing
                if ((_currentPlayState & PlayState.PlayerPlaying) == 0)
                    currentSequence.ResetPlayedNotes();

                _currentPlayState = PlayState.PlayerPlaying;
            }

            // During leader time, each note index is marked played once. The delayed action here
            // only logs when the note's leader time arrives, so any leader sound comes from the
            // leader audio track.
            if (currentSequence.IsInLeaderTime(ElapsedTime))
            {
                // Let the computer play the note
                if (noteIndex >= 0 && !currentSequence.HasPlayedNote(noteIndex))
                {
                    Debug.Log("[KAOK] Leader playing note: " + currentNote); 
                    currentSequence.SetPlayedNote(noteIndex, true);
                    TweenUtilities.RunAfterDelay(() =>
                    {
                        Debug.Log("[KAOK] Leader playing note: " + noteIndex + " at " + ElapsedTime);
                    }, (currentSequence.LeaderNoteTimes[noteIndex] - ElapsedTime));
                }
            }
            else if (currentSequence.IsInPlayerTime(ElapsedTime))
            {
                // Process missed notes
                DetectMissedNote();

                // Player do hit check
                if (noteIndex >= 0 && !currentSequence.HasPlayedNote(noteIndex))
                {
                    Debug.Log("[KAOK] Player should play note: " + currentNote + ", " + noteIndex + ", " + ElapsedTime);
                    currentSequence.SetPlayedNote(noteIndex, true);
                }
            }
            else if (currentSequence.IsInInterval(ElapsedTime))
            {
                // The per-sequence flag makes OnLeaderSequenceCompleted fire once for each
                // sequence until the flag is cleared.
                if (!_currentKData.LeaderSequencePlayed[currentSequence.Id])
                {
                    _currentKData.LeaderSequencePlayed[currentSequence.Id] = true;
                    RunOnLeaderSequenceCompleted(currentSequence);
                }

                _kCanvas.SetCountdownColour(DisplayBase.CountdownType.Interval);
                // The fill fraction is time into the interval over its length; an interval
                // starting at 20 s with PostLeaderInterval 2 gives 0.5 at 21 s.
                _kCanvas.UpdateCountdown((ElapsedTime - currentSequence.GetIntervalStartTime()) / currentSequence.PostLeaderInterval);
            }

            // A display that does not update freely is refreshed here only while time is inside a
            // sequence; ProcessSequenceState refreshes free-updating displays every frame.
            if (!_kCanvas.FreelyUpdate)
            {
                _kCanvas.UpdateNotes(CurrentKData, currentSequence, ElapsedTime);
            }
        }
        else if (!currentSequence.IsBeforeEndTime(ElapsedTime)) // Changing to new sequence
        {
            // Process missed notes
            DetectMissedNote();

            _currentPlayState = PlayState.Idle;
            var prevSeq = currentSequence;
            CurrentKData.SetCurrentSequenceId(CurrentKData.CurrentSequenceId + 1);
            currentSequence = CurrentKData.GetCurrentSequence();
            RunOnSequenceChanged(prevSeq, currentSequence);

            _kCanvas.UpdateCountdown(0);
            if (_nextSequenceStarted)
            {
                // Remove all the notes for the player from the previous sequence, while preserving computer's notes
                _kCanvas.ClearPlayerNotes();
                _kCanvas.PopulatePlayerNotes(currentSequence);
            }
            else
            {
                _kCanvas.ClearNotes(this);
            }
        }
    }

    /// <summary>
    /// Both handlers receive the old and new sequence, OnSequenceChanged first;
    /// SetDefaultEndBehaviour clears neither of them.
    /// </summary>
    public delegate void SequenceChangedDelegate(KaraokeReader.KaraokeSequence prevSeq, KaraokeReader.KaraokeSequence newSeq);
    public SequenceChangedDelegate OnSequenceChanged;
    public SequenceChangedDelegate PermanentSequenceChanged;
    void RunOnSequenceChanged(KaraokeReader.KaraokeSequence previousSeq, KaraokeReader.KaraokeSequence newSequence)
    {
        if (OnSequenceChanged != null)
        {
            OnSequenceChanged(previousSeq, newSequence);
        }

        if (PermanentSequenceChanged != null)
        {
            PermanentSequenceChanged(previousSeq, newSequence);
        }
    }

    public delegate void LeaderSequenceCompletedDelegate(KaraokeReader.KaraokeSequence seq);
    public LeaderSequenceCompletedDelegate OnLeaderSequenceCompleted;
    void RunOnLeaderSequenceCompleted(KaraokeReader.KaraokeSequence sequence)
    {
        if (OnLeaderSequenceCompleted != null)
        {
            OnLeaderSequenceCompleted(sequence);
        }
    }

    /// <summary>
    /// Returns the same sequence the controller is processing; KaraokeInput uses it to match keys.
    /// </summary>
    public KaraokeReader.KaraokeSequence GetCurrentPlayerSequence()
    {
        return CurrentKData.GetCurrentSequence();
    }

    // Gets called once per frame, right before display updates
    void ProcessSequenceState()
    {
        var currentSequence = CurrentKData.GetCurrentSequence();
        // The last-bar cue fires once, two seconds before the background clip ends; BeginGame
        // resets the flag.
        if (_elapsedTime >= SongLength - 2 && !_hasPlayedLastBar)
        {
            _hasPlayedLastBar = true;
            _kCanvas.PlayLastBar(_elapsedTime);
        }

        // With no current sequence, only a free-updating display is refreshed. Sequence processing
        // is skipped, so the round ends through ProcessNonStateActions.
        if (currentSequence == null)
        {
            if (_kCanvas.FreelyUpdate)
            {
                _kCanvas.UpdateNotes(CurrentKData, currentSequence, ElapsedTime);
            }
            return;
        }

        // Check the last note of the previous sequence
        if (CurrentKData.CurrentSequenceId > 0)
        {
            var prevSeq = CurrentKData.Sequences[CurrentKData.CurrentSequenceId - 1];
            if (!prevSeq.HasHitNote(prevSeq.NoteCount - 1) &&
                _elapsedTime - prevSeq.PlayerNoteTimes.Last() <= KaraokeReader.MaximumNoteDuration * 0.5f)
            {
                // Do nothing
            }
            else if (!prevSeq.HasHitNote(prevSeq.NoteCount - 1) && !prevSeq.NoteMissed.Get(prevSeq.NoteCount - 1) &&
                     _elapsedTime - prevSeq.PlayerNoteTimes.Last() > KaraokeReader.MaximumNoteDuration * 0.5f &&
                     IsValidNote(prevSeq.Notes[prevSeq.NoteCount - 1].ToString()))
            {
                Debug.Log("[KAOK] Player missed note " + prevSeq.Notes[prevSeq.NoteCount - 1] + ", " +
                          (prevSeq.NoteCount - 1) + ", " + ElapsedTime);
                PlayMissedNote(prevSeq, prevSeq.NoteCount - 1);
            }
        }

        // This call may advance CurrentSequenceId, which is why the current sequence is read again
        // below.
        ProcessIndividualSequence(currentSequence);

        // Check if next sequence is about to start and update countdown timer accordingly
        currentSequence = CurrentKData.GetCurrentSequence();
        if (currentSequence != null)
        {
            var timeToSeq = currentSequence.GetTimeToSequence(ElapsedTime);
            // The leader countdown shows only inside the threshold and before the start time has
            // passed.
            if (timeToSeq <= _nextSeqCountdownThres && !currentSequence.HasExceededStartTime(ElapsedTime))
            {
                _kCanvas.SetCountdownColour(DisplayBase.CountdownType.Leader);
                _kCanvas.UpdateCountdown(1 - (currentSequence.StartTime - ElapsedTime) / _nextSeqCountdownThres);
            }
        }

        if (_kCanvas.FreelyUpdate)
        {
            _kCanvas.UpdateNotes(CurrentKData, currentSequence, ElapsedTime);
        }
    }

    /// <summary>
    /// Set by RunOnEnd so the end steps run once per round; BeginGame clears it.
    /// </summary>
    bool _onEndCalled;

    void RunOnEnd()
    {
        // Returns at once on any repeat call. Each analytics value falls back to an empty string
        // or zero, or to 1 for the average response time, when its source is null, and OnGameEnded
        // fires after the event is sent.
        if (_onEndCalled) return;
        _onEndCalled = true;

// Karaoke scorer end stats
        var key = AnalyticsStrings.SongBattleEnd;
        var songBattleEndData = new Dictionary<string, object>
        {
            {"songName", _currentKData != null ? _currentKData.Filename : string.Empty},
            {"songBattleMode", _kCanvas != null ? _kCanvas.name : string.Empty},
            {"correctHits", _kScorer != null ? _kScorer.CorrectHits : 0},
            {"wrongHits", _kScorer != null ? _kScorer.WrongHits : 0},
            {"missedHits", _kScorer != null ? _kScorer.MissedHits : 0},
            {"excellentHits", _kScorer != null ? _kScorer.ExcellentHits : 0},
            {"greatHits", _kScorer != null ? _kScorer.GreatHits : 0},
            {"goodHits", _kScorer != null ? _kScorer.GoodHits : 0},
            {"averageResponseTime", _kScorer != null ? _kScorer.GetAverageResponseTime() : 1}
        };

        SSAnalytics.AddCustomEvent(key, songBattleEndData);
        
        if (OnGameEnded != null)
        {
            OnGameEnded();
        }
    }

    /// <summary>
    /// Clears _gameStarted first so Update stops advancing the clock. A second call only clears the
    /// flag again.
    /// </summary>
    public void EndGame()
    {
        print("[KAOK] Game Ended");
        _gameStarted = false;
        RunOnEnd();
    }

    // Determines whether the user missed a note in the current sequence
    public void DetectMissedNote()
    {
        // A note is missed once elapsed time passes its player start plus half of
        // MaximumNoteDuration, provided it is not hit, not already marked missed, and not silence.
        // NoteMissed keeps this to once per note. A current sequence must exist.
        for (var i = 0; i < CurrentKData.GetCurrentSequence().NoteCount; i++)
        {
            var note = CurrentKData.GetCurrentSequence().Notes[i].ToString();
            if (ElapsedTime > CurrentKData.GetCurrentSequence().GetNoteStartTime(i, true) + KaraokeReader.MaximumNoteDuration * 0.5f
                && !CurrentKData.GetCurrentSequence().HasHitNote(i) && !CurrentKData.GetCurrentSequence().NoteMissed.Get(i)
                && IsValidNote(note))
            {
                Debug.Log("[KAOK] Player missed note " + note + ", " + i + ", " + ElapsedTime);
                PlayMissedNote(CurrentKData.GetCurrentSequence(), i);
            }
        }
    }

    void PlayMissedNote(KaraokeReader.KaraokeSequence sequence, int noteId)
    {
        // Marking the note first stops DetectMissedNote and the previous-sequence check from
        // recording it again.
        sequence.NoteMissed.Set(noteId, true);

        _kScorer.AddMissedNote();
        _kScorer.MissedHits++;

        _kCanvas.EmphasiseFail(true);

        // The display, the note position and the combo counter each receive both the index within
        // the sequence and the id from GetAbsoluteNoteId.
        var absNoteId = CurrentKData.GetAbsoluteNoteId(sequence, noteId);
        _kCanvas.FailNote(noteId, absNoteId);

        var notePosition = _kCanvas.GetNotePosition(noteId, absNoteId);
        _comboCounter.FailNote(noteId, absNoteId, notePosition);

        PlayInstrument(Constants.WrongSound);

        // Makes RegisterHit discard any hits for the rest of this frame, until Update clears the
        // flag.
        _hasMissedThisFrame = true;
    }

    bool _hasMissedThisFrame = false;
    KaraokeComboCounter _comboCounter = null;
    /// <summary>
    /// Seconds since the round began. Update advances it; BeginGame, SetElapsedTime,
    /// SkipToFirstEvent and app resume set it directly.
    /// </summary>
    public float _elapsedTime;

    /// <summary>
    /// Acts only when data is loaded and a round is running, and it needs at least one sequence. It
    /// jumps to two seconds before the first sequence, clamped at zero: a start at 10 gives 8, and
    /// a start at 1.5 gives 0. StartTime is moved back so that real time minus StartTime equals the
    /// new elapsed time.
    /// </summary>
    public void SkipToFirstEvent()
    {
        if (CurrentKData != null && GameStarted)
        {
            var firstSeq = CurrentKData.Sequences[0];
            _currentPlayState = PlayState.Idle;
            CurrentKData.Reset();

            var time = Mathf.Max(0, firstSeq.StartTime - 2);
            if (_audioSource)
            {
                _audioSource.time = time;
            }

            if (_leaderSource)
            {
                _leaderSource.time = time;
            }

            _elapsedTime = time;

            _kCanvas.Reset();
            _kCanvas.BeginGame(CurrentKData, _elapsedTime, canvas => { });

            ClearScheduledSounds();
            StartTime = Time.realtimeSinceStartup - time;
            ScheduleNotes(_promptBeatData, _elapsedTime);
        }
    }

    public void RegisterHit(bool isCorrectHit, string key, int noteId, KaraokeReader.KaraokeSequence sequenceToUse = null)
    {
        if (sequenceToUse == null)
        {
            sequenceToUse = CurrentKData.GetCurrentSequence();
        }
        // Hits in a frame that already recorded a miss are dropped, after the default sequence has
        // been chosen.
        if (_hasMissedThisFrame)
        {
            return;
        }

        // A correct key on a note that is already hit does nothing. While WaitForInput is set, the
        // first new correct hit clears it, fires OnInputResume and unpauses.
        if (isCorrectHit && !sequenceToUse.HasHitNote(noteId))
        {
            // Resume game if input is missing before correct hit
            if (WaitForInput)
            {
                WaitForInput = false;

                if (OnInputResume != null)
                {
                    OnInputResume();
                }

                Unpause();
            }

            var noteStart = sequenceToUse.GetNoteStartTime(noteId, true);
            var absoluteNoteId = CurrentKData.GetAbsoluteNoteId(sequenceToUse, noteId);
            sequenceToUse.SetHitNote(noteId, true);
            // The delay is positive when the key is early. With the note at 12.0, a key at 11.95
            // and a half-duration of 0.2, the delay is 0.05 and the error is 25%, which grades
            // Excellent.
            var delay = noteStart - ElapsedTime;

            _kScorer.AddNoteToBucket(delay, absoluteNoteId);

            var timingError = Mathf.Abs(delay);
            var closePercent = (timingError / (KaraokeReader.MaximumNoteDuration * 0.5f)) * 100;
            Debug.Log("[KAOK] Closeness: " + closePercent);
            
            _kScorer.CorrectHits++;
            // Above 100% the hit still counts in CorrectHits and shows as Good, but none of the
            // three grade counters increases.
            var closeness = DisplayBase.Closeness.Good;
            if (closePercent <= _excellentStart)
            {
                closeness = DisplayBase.Closeness.Excellent;
                _kScorer.ExcellentHits++;
            }
            else if (closePercent <= _greatStart)
            {
                closeness = DisplayBase.Closeness.Great;
                _kScorer.GreatHits++;
            }
            else if (closePercent <= _goodStart)
            {
                closeness = DisplayBase.Closeness.Good;
                _kScorer.GoodHits++;
            }

            _kCanvas.EmphasiseCloseness(closeness);
            _kCanvas.HitNote(noteId, absoluteNoteId, closeness);

            var notePosition = _kCanvas.GetNotePosition(noteId, absoluteNoteId);
            _comboCounter.IncreaseComboCount(noteId, absoluteNoteId, closeness, notePosition);

            _kCanvas.EmphasiseNote(absoluteNoteId, true);

            // With the delay on, an early hit sounds after that delay, which is at the note's own
            // time.
            if (HasInstrumentDelay)
            {
                // Schedule to play after a delay
                TweenUtilities.RunAfterDelay(() => { PlayInstrument(key); }, delay);
            }
            else
            {
                PlayInstrument(key);
            }
        }
        else if (!isCorrectHit)
        {
            _kScorer.WrongHits++;
            _kCanvas.EmphasiseFail(false);
            _comboCounter.FailNote(noteId, 0, Vector3.zero);
            PlayInstrument(Constants.WrongSound);
        }
    }

    /// <summary>
    /// KaraokeInput subscribes to this to turn its input back on.
    /// </summary>
    public Action OnInputResume;

    /// <summary>
    /// Until this runs after OpenPauseMenu, CheckPauseButton ignores Pause presses; it re-enables
    /// them after 0.15 s.
    /// </summary>
    public void StartPauseCooldown()
    {
        TweenUtilities.RunAfterDelay(() =>
        {
            _pauseEnabled = true;
        }, 0.15f);
    }

    /// <summary>
    /// Fired once per round by RunOnEnd; SetDefaultEndBehaviour replaces its handlers with the
    /// scorer's UpdateUI.
    /// </summary>
    public Action OnGameEnded;
}
