/*
 * Runs a scripted karaoke tutorial that alternates between a dialog sequence and short stretches
 * of gameplay, using one song and its prompt file. PreBegin plays an intro, then Begin loads the
 * song and starts the tutorial dialog. Each dialog step fires a callback that pauses the dialog
 * and hands control to gameplay. KaraokeController events for finished leader and player sequences
 * resume the dialog when the player sang without errors, or open a retry dialog. The retry
 * dialog's callback rewinds song time and dialog position to the part tied to
 * _currentPlayerSequence, so that field must always name the part being played.
 */
using UnityEngine;
using DG.Tweening;

public class KaraokeTutorial : MonoBehaviour
{
    [SerializeField] private GameObject _karaokeMode;
    [SerializeField] private AudioClip _tutorialBgm;

    private const string _songFile = "songs/song_peadance_tutorial";
    private const string _promptFile = "songs/prompt_peadance_tutorial";

    private D_Generic _tutorialDialog;
    private D_Generic _errorDialog;
    /// <summary>
    /// Stays -1 until the first leader segment starts, then holds 0 to 3 for the part in play;
    /// PostFailureDialog reads it to choose the rewind point.
    /// </summary>
    private int _currentPlayerSequence = -1;
    private KaraokeInput _karaokeInput;
    private KaraokeController _kController;
    private DisplayBase _displayBase;
    private KaraokeReader.KaraokeData _tutorialSongData;
    private D_ProtoIntro _prototypeDialog;
    /// <summary>
    /// Each flag lets its leader sequence's completion resume the dialog only once, until a failure
    /// clears it for a replay.
    /// </summary>
    private bool _leaderOneCompleted, _leaderTwoCompleted;
    /// <summary>
    /// Set when a failure sends the player back to the tambourine part; StartPlayerSegment3 reads
    /// it once and clears it.
    /// </summary>
    private bool _postRestart3;

    public System.Action OnGameEnded;

    private void Awake()
    {

        // The dialogs are built at runtime, and their callbacks are registered here before Begin
        // can play them.
        _prototypeDialog = new GameObject("PrototypeDialog", typeof(D_ProtoIntro)).GetComponent<D_ProtoIntro>();
        _tutorialDialog = new GameObject("TutorialDialog").AddComponent<D_Generic>();
        _errorDialog = new GameObject("ErrorDialog").AddComponent<D_Generic>();
        _tutorialDialog.LoadDialog(DialogNames.KaraokeTutorial);
        _errorDialog.LoadDialog(DialogNames.KaraokeTryAgain);

        // Callback ids 1 to 5 tie steps of the tutorial dialog to the tutorial's phases, in the
        // order the dialog reaches them.
        _tutorialDialog.AddCallback(1, StartLeaderSegment1);
        _tutorialDialog.AddCallback(2, StartPlayerSegment1);
        _tutorialDialog.AddCallback(3, StartPlayerSegment2);
        _tutorialDialog.AddCallback(4, StartPlayerSegment3);
        _tutorialDialog.AddCallback(5, StartPlayerSegment4);

        _errorDialog.AddCallback(0, PostFailureDialog);
    }

    private void Start()
    {
        _kController = FindObjectOfType<KaraokeController>();
        _karaokeInput = FindObjectOfType<KaraokeInput>();
        // Input is given the controller here, so Begin and the gameplay toggles assume both exist
        // in the scene when Start runs.
        _karaokeInput.KController = _kController;

        _displayBase = _karaokeMode.GetComponentInChildren<DisplayBase>();
    }

    //this fires the intro dialog
    public void PreBegin()
    {
        SSAnalytics.AddCustomEvent(AnalyticsStrings.BeginKaraokeTutorial);

        // Begin runs only after the intro dialog reports completion.
        _prototypeDialog.OnComplete += delegate 
        {
            Begin();
        };
        _prototypeDialog.Play();

    }

    //this starts the actual tutorial
    public void Begin()
    {
        _kController.BackgroundMusic = _tutorialBgm;
        _kController.LeaderMusic = null;
        // Assigning null before subscribing drops any handlers already on the controller, so only
        // this tutorial reacts to its sequence events.
        _kController.OnSequenceChanged = null;
        _kController.OnLeaderSequenceCompleted = null;
        _kController.OnSequenceChanged += OnSequenceChanged;
        _kController.OnLeaderSequenceCompleted += OnLeaderSequenceCompleted;

        _kController.Initialize(_displayBase, _songFile, _promptFile);
        _kController.KCanvas.BeginGame(_kController.CurrentKData, 0, null);
        
        // The tutorial dialog starts one second after the song display is set up; input stays off
        // until StartLeaderSegment1 turns it on.
        TweenUtilities.RunAfterDelay(() => {
            _tutorialDialog.Play(false);
            _errorDialog.InitCanvas(true);
        }, 1f);
        _karaokeInput.Enabled = false;

        // The controller's end-of-game event is replaced so that finishing the song advances the
        // tutorial dialog instead.
        _kController.OnGameEnded = null;
        _kController.OnGameEnded += TutorialEnded;
    }

    private void TutorialEnded()
    {
        // Sequence handlers are removed first so that no late sequence event can start a failure
        // or a new dialog step during the final dialog.
        _kController.OnSequenceChanged = null;
        _kController.OnLeaderSequenceCompleted = null;
        _tutorialDialog.Canvas.Unpause();
        _tutorialDialog.Canvas.PlayNextDialog();
        SaveManager.SetKaraokeTutorialDone(true);
    }

    //fires when the player hit an error (misses or mistakes)
    private void PostFailureDialog()
    {
        // The error dialog's canvas is reset half a second later, after this callback has
        // returned, so PlayFromStart can show it again on the next failure.
        TweenUtilities.RunAfterDelay(() => {
            _errorDialog.Canvas.Reset();
        }, 0.5f);

        if(_currentPlayerSequence == 0)
        {
            print("Going back to part 1 (listen to my voice)");

            //reset the first LEADER part status
            _leaderOneCompleted = false;
            //reset the FIRST PLAYER SEQ status
            _kController.CurrentKData.Sequences[0].ResetHitNotes();
            // Clearing hit, missed and played state lets the replayed sequence be scored from
            // scratch.
            _kController.CurrentKData.Sequences[0].ResetMissedNotes();
            _kController.CurrentKData.Sequences[0].ResetPlayedNotes();

            //restart at the first leader dialog : listen to me
            _tutorialDialog.Canvas.CurrentDialogId = 1;
            _tutorialDialog.Canvas.Unpause();            
            _tutorialDialog.Canvas.Show();
            _tutorialDialog.Canvas.IsHidingPrevious = false;
            _tutorialDialog.Canvas.PlayNextDialog();

            // Song time rewinds to the first leader note of sequence 0, so the leader sings it
            // again before the player retries.
            _kController.SetElapsedTime(_kController.CurrentKData.Sequences[0].LeaderNoteTimes[0]);
        }
        else if (_currentPlayerSequence == 1)
        {
            print("Going back to part 2 (before now's your turn again)");
            //restart at the now's your turn again dialog

            //reset the SECOND LEADER part status
            _leaderTwoCompleted = false;

            //reset the SECOND PLAYER SEQ status
            _kController.CurrentKData.Sequences[1].ResetHitNotes();
            _kController.CurrentKData.Sequences[1].ResetMissedNotes();
            _kController.CurrentKData.Sequences[1].ResetPlayedNotes();

            //reset the  dialog
            _tutorialDialog.Canvas.CurrentDialogId = 3;
            // The dialog stays paused while gameplay resumes; when leader sequence 1 completes
            // again, StartLeaderRepeatAfterMe1 continues the dialog from the id set here.
            PauseDialog();
            UnpauseGameplay();

            _kController.SetElapsedTime(_kController.CurrentKData.Sequences[1].LeaderNoteTimes[0]);
        }
        else if(_currentPlayerSequence == 2 || _currentPlayerSequence == 3)
        {
            print("Going back to part 3 (at listen to the tambourine)");

            // Both tambourine sequences are cleared, since a failure in either one replays the
            // pair.
            _kController.CurrentKData.Sequences[2].ResetHitNotes();
            _kController.CurrentKData.Sequences[2].ResetMissedNotes();
            _kController.CurrentKData.Sequences[2].ResetPlayedNotes();

            _kController.CurrentKData.Sequences[3].ResetHitNotes();
            _kController.CurrentKData.Sequences[3].ResetMissedNotes();
            _kController.CurrentKData.Sequences[3].ResetPlayedNotes();

            //trigger the after 3 miss
            _tutorialDialog.Canvas.CurrentDialogId = 4;
            _tutorialDialog.Canvas.IsHidingPrevious = true;
            _tutorialDialog.Canvas.Unpause();
            _tutorialDialog.Canvas.Show();
            _tutorialDialog.Canvas.PlayNextDialog();

            //mark as restart at part3 to not reset the song
            _postRestart3 = true;
        }
    }

    //Segment 1 from Leader
    private void StartLeaderSegment1()
    {
        print("Starting leader segment 1");
        // From here on, a failure sends the player back to the first leader part.
        _currentPlayerSequence = 0;

        PauseDialog();


        _karaokeInput.Enabled = true;
        _kController.BeginGame();
    }

    //this catches a sequence completion
    private void OnSequenceChanged(KaraokeReader.KaraokeSequence prevSeq, KaraokeReader.KaraokeSequence newSeq)
    {
        // A sequence counts as failed when MissedHits plus WrongHits is above zero, because
        // ShowFailure resets both counters at each failure. A clean sequence 0 does nothing here,
        // because the next dialog step comes from leader 1's completion.
        if (prevSeq.Id == 0)
        {
            if (_kController.KScorer.MissedHits + _kController.KScorer.WrongHits > 0)
            {
                ShowFailure();
            }
        }
        else if (prevSeq.Id == 1)
        {
            if (_kController.KScorer.MissedHits + _kController.KScorer.WrongHits > 0)
            {
                ShowFailure();
            }
            else
            {
                StartTamTutorial1();
            }
        }
        else if (prevSeq.Id == 2 || prevSeq.Id == 3)
        {
            if (_kController.KScorer.MissedHits + _kController.KScorer.WrongHits > 0)
            {
                ShowFailure();
            }
            else
            {
                // Once the last tambourine sequence is passed, _currentPlayerSequence becomes 3; a
                // failure at 3 still rewinds to part 3.
                if(prevSeq.Id == 3)
                    _currentPlayerSequence = 3;
            }
        }
    }

    //This catches when the "leader" sequence is completed
    private void OnLeaderSequenceCompleted(KaraokeReader.KaraokeSequence seq)
    {
        if (seq.Id == 0)
        {
            print("Leader 0 completed");
            // The early return keeps a repeated completion event from advancing the dialog a
            // second time.
            if (_leaderOneCompleted)
                return;

            _leaderOneCompleted = true;

            StartLeaderRepeatAfterMe1();
        }
        else if (seq.Id == 1)
        {
            print("Leader 1 completed");
            if (_leaderTwoCompleted)
                return;

            _leaderTwoCompleted = true;

            StartLeaderRepeatAfterMe1();

        }
    }

    //this resets the dialog DOM to start after "your turn to sing"
    private void StartLeaderRepeatAfterMe1()
    {
        // After a 0.5 s delay, input is turned off before the dialog resumes, so taps during the
        // dialog are not scored.
        TweenUtilities.RunAfterDelay(() => {
            _karaokeInput.Enabled = false;
            UnpauseDialog();
        }, 0.5f );
    }

    //Segment2 from Player
    private void StartPlayerSegment1()
    {

        // Input comes back only when the dialog canvas is hidden, so the player cannot sing while
        // the instruction is on screen.
        _tutorialDialog.Canvas.FireOnceOnHide += () =>
        {
            _karaokeInput.Enabled = true;
        };
        PauseDialog();
    }

    //Segment3 from LEADER
    private void StartPlayerSegment2()
    {

        _currentPlayerSequence = 1;

        _tutorialDialog.Canvas.FireOnceOnHide += () =>
        {
            _karaokeInput.Enabled = true;
        };

        PauseDialog();
    }

    //Segment 4 from Player
    private void StartPlayerSegment3()
    {
        print("Starting player segment 3");
        _currentPlayerSequence = 2;

        // After a failure in part 3, song time jumps back to sequence 2's first leader note before
        // gameplay resumes.
        if(_postRestart3)
        {
            _postRestart3 = false;

            float nextStartTime = _kController.CurrentKData.Sequences[2].LeaderNoteTimes[0];
            _kController.SetElapsedTime(nextStartTime);
        }
        UnpauseGameplay();
        

        PauseDialog();
    }

    private void StartPlayerSegment4()
    {
        // A 0.6 s fade to black runs before OnGameEnded is raised, so listeners act on a black
        // screen.
        Fader.Instance.FadeToBlack(0.6f).OnComplete(() => {
            if (OnGameEnded != null)
            {
                OnGameEnded();
            }
        });
    }

    private void StartTamTutorial1()
    {
        // This check repeats the caller's error test, so the dialog advances only when neither
        // counter is above zero.
        if (_kController.KScorer.MissedHits > 0 || _kController.KScorer.WrongHits > 0)
            return;

        _karaokeInput.Enabled = false;
        UnpauseDialog();

    }

    private void PauseGameplay()
    {
        // Input is disabled together with the controller pause, so no note is scored while a
        // dialog is showing.
        _kController.Pause(false);
        _karaokeInput.Enabled = false;
    }

    private void UnpauseGameplay()
    {

        _karaokeInput.Enabled = true;
        _kController.Unpause();
    }

    private void UnpauseDialog()
    {
        _tutorialDialog.Canvas.Unpause();
        _tutorialDialog.Canvas.PlayNextDialog();
    }

    private void PauseDialog()
    {
        _tutorialDialog.Canvas.Pause();
    }

    private void ShowFailure()
    {
        print("FAILUREEEEEEEEEEEEEEEEE");

        // The counters are zeroed so the retried sequence is judged only on its own misses and
        // wrong hits.
        _kController.KScorer.MissedHits = 0;
        _kController.KScorer.WrongHits = 0;

        // Sounds already scheduled for upcoming notes are cleared, so they don't play over the
        // failure dialog.
        _kController.ClearScheduledSounds();

        _errorDialog.PlayFromStart();
        PauseGameplay();
    }

    private void Update()
    {
        if (_currentPlayerSequence < 0 || _currentPlayerSequence >= 3)
            return;

        if (_kController.KScorer.MissedHits > 0 || _kController.KScorer.WrongHits > 0)
        {
        }
    }
}
