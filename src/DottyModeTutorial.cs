/*
 * Runs the Dotty mode tutorial on the scene's karaoke controller as a dialog-driven script. Awake
 * builds the tutorial and retry dialogs and links their callbacks to tutorial steps, and Start
 * finds the controller, input and display. Begin loads the tutorial song, takes over the
 * controller's callbacks and plays the dialog, whose first callback starts the leader segment. A
 * sequence that ends with any miss or wrong hit shows the retry dialog. The game's end resumes the
 * dialog, and its second callback fades to black and raises OnGameEnded.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DottyModeTutorial : MonoBehaviour {

    [SerializeField]
    private GameObject _karaokeMode;

    [SerializeField]
    private AudioClip _tutorialBgm;

    private const string _songFile = "songs/song_peadance_dotty_tutorial";

    private const string _promptFile = "songs/prompt_peadance_dotty_tutorial";

    private D_Generic _tutorialDialog;
    private D_Generic _errorDialog;

    private KaraokeInput _karaokeInput;
    private KaraokeController _kController;
    private DisplayBase _displayBase;

    private KaraokeReader.KaraokeData _tutorialSongData;

    private D_ProtoIntro _prototypeDialog;

    /// <summary>
    /// Set to 0 when the leader segment starts and to 1 in StartPlayerSegment2; -1 means no segment
    /// has begun.
    /// </summary>
    private int _currentPlayerSequence = -1;

    private bool _leaderOneCompleted = false;
    private bool _leaderTwoCompleted = false;

    private bool _postRestart3 = false;

    public System.Action OnGameEnded;

    private void Awake() {
        _prototypeDialog = new GameObject("PrototypeDialog", typeof(D_ProtoIntro)).GetComponent<D_ProtoIntro>();

        _tutorialDialog = new GameObject("TutorialDialog").AddComponent<D_Generic>();
        _errorDialog = new GameObject("ErrorDialog").AddComponent<D_Generic>();

        _tutorialDialog.LoadDialog(DialogNames.DottyTutorial);
        _errorDialog.LoadDialog(DialogNames.KaraokeTryAgain);

        // Callbacks are keyed by index within each loaded dialog: tutorial callback 0 starts play,
        // tutorial callback 1 ends the tutorial, and retry callback 0 handles the rewind.
        _tutorialDialog.AddCallback(0, StartLeaderSegment1);
        _tutorialDialog.AddCallback(1, StartEndDialog);
        _errorDialog.AddCallback(0, PostFailureDialog);
    }

	// Use this for initialization
	void Start(){
        _kController = FindObjectOfType<KaraokeController>();
        _karaokeInput = FindObjectOfType<KaraokeInput>();
        _karaokeInput.KController = _kController;

        _displayBase = _karaokeMode.GetComponentInChildren<DisplayBase>();
    }
    
    public void PreBegin() {
        SSAnalytics.AddCustomEvent(AnalyticsStrings.BeginDottyTutorial);
        Begin();
    }

    public void Begin() {
        _kController.BackgroundMusic = _tutorialBgm;
        _kController.LeaderMusic = null;

        // Assigning null first drops any handlers left from an earlier run, so only this class's
        // handlers are called; OnGameEnded is replaced the same way.
        _kController.OnSequenceChanged = null;
        _kController.OnLeaderSequenceCompleted = null;

        _kController.OnSequenceChanged += OnSequenceChanged;
        _kController.OnLeaderSequenceCompleted += OnLeaderSequenceCompleted;

        _kController.Initialize(_displayBase, _songFile, _promptFile);
        _kController.KCanvas.BeginGame(_kController.CurrentKData, 0, null);

        TweenUtilities.RunAfterDelay(()=> {
            _tutorialDialog.Play(false);
            _errorDialog.InitCanvas(true);
        }, 1.0f);
        
        _karaokeInput.Enabled = false;
        _kController.OnGameEnded = null;
        _kController.OnGameEnded += TutorialEnded;
    }

    private void TutorialEnded() {
        _kController.OnSequenceChanged = null;
        _kController.OnLeaderSequenceCompleted = null;

        // The controller's game end resumes the paused tutorial dialog and saves the done flag.
        // The sequence callbacks were cleared just before, so no late failure check fires.
        _tutorialDialog.Canvas.Unpause();
        _tutorialDialog.Canvas.PlayNextDialog();

        SaveManager.SetDottyTutorialDone(true);
    }

    private void PostFailureDialog() {
        TweenUtilities.RunAfterDelay(() => {
            _errorDialog.Canvas.Reset();
        }, 0.5f);
        

        // Only a failure while _currentPlayerSequence is 0 rewinds. The leader-one flag and
        // sequence 0's hit, missed and played notes are reset, the tutorial dialog is set back to
        // id 0 and shown again, and the song moves to sequence 0's first leader note time.
        if (_currentPlayerSequence == 0) {
            Debug.Log("Going back to part 1 (listen to my voice)");
            _leaderOneCompleted = false;
            _kController.CurrentKData.Sequences[0].ResetHitNotes();
            _kController.CurrentKData.Sequences[0].ResetMissedNotes();
            _kController.CurrentKData.Sequences[0].ResetPlayedNotes();

            _tutorialDialog.Canvas.CurrentDialogId = 0;
            _tutorialDialog.Canvas.Unpause();
            _tutorialDialog.Canvas.Show();
            _tutorialDialog.Canvas.IsHidingPrevious = false;
            _tutorialDialog.Canvas.PlayNextDialog();

            _kController.SetElapsedTime(_kController.CurrentKData.Sequences[0].LeaderNoteTimes[0]);
        }
    }

    private void StartLeaderSegment1() {
        Debug.Log("Starting leader segment 1");
        _currentPlayerSequence = 0;

        PauseDialog();
        _karaokeInput.Enabled = true;
        _kController.BeginGame(false);
    }
    
    private void OnSequenceChanged(KaraokeReader.KaraokeSequence prevSeq, KaraokeReader.KaraokeSequence newSeq) {
        // Just ended Leader segment 1
        if (prevSeq.Id == 0) {
            // Sequences 0 to 3 all use the same test. For example, one miss and no wrong hits give
            // 1 + 0 > 0, which shows the failure; other ids are not checked.
            if (_kController.KScorer.MissedHits + _kController.KScorer.WrongHits > 0) {
                ShowFailure();
            }
        }
        // Just ended Interval segment 1
        else if (prevSeq.Id == 1) {
            if (_kController.KScorer.MissedHits + _kController.KScorer.WrongHits > 0) {
                ShowFailure();
            }
        }
        // Just ended Player segment 1 or 2
        else if (prevSeq.Id == 2 || prevSeq.Id == 3) {
            if (_kController.KScorer.MissedHits + _kController.KScorer.WrongHits > 0) {
                ShowFailure();
            }
        }
    }

    private void OnLeaderSequenceCompleted(KaraokeReader.KaraokeSequence seq) {
        if (seq.Id == 0) {
            Debug.Log("Leader 0 completed");
            // Only the first completion of each leader sequence sets its flag, and repeats return
            // early until PostFailureDialog clears the leader-one flag.
            if (_leaderOneCompleted) return;
            _leaderOneCompleted = true;
        }
        else if (seq.Id == 1) {
            Debug.Log("Leader 1 completed");
            if (_leaderTwoCompleted) return;
            _leaderTwoCompleted = true;
            
        }
    }

    private void StartLeaderRepeatAfterMe1() {
        TweenUtilities.RunAfterDelay(() => {
            _karaokeInput.Enabled = false;
            UnpauseDialog();
        }, 0.5f);
    }

    private void StartPlayerSegment1() {
        // Input is turned on from the canvas hide handler, not here, so it stays off while the
        // dialog is visible.
        _tutorialDialog.Canvas.FireOnceOnHide += () => {
            _karaokeInput.Enabled = true;
        };

        PauseDialog();
    }

    private void StartPlayerSegment2() {
        _currentPlayerSequence = 1;

        _tutorialDialog.Canvas.FireOnceOnHide += () => {
            _karaokeInput.Enabled = true;
        };

        PauseDialog();
    }

    private void StartEndDialog() {
        // After dialog, end and move to actual level
        Fader.Instance.FadeToBlack(0.6f).OnComplete(() => {
            if (OnGameEnded != null)
            OnGameEnded();
        });
    }

    private void PauseGameplay() {
        _kController.Pause(false);
        _karaokeInput.Enabled = false;
    }

    private void UnpauseGameplay() {
        _karaokeInput.Enabled = true;
        _kController.Unpause();
    }

    private void UnpauseDialog() {
        _tutorialDialog.Canvas.Unpause();
        _tutorialDialog.Canvas.PlayNextDialog();
    }

    private void PauseDialog() {
        _tutorialDialog.Canvas.Pause();
    }

    private void ShowFailure() {
        Debug.Log("FAILUREEEEEEEEEEEEEEEEE");
        // The counters are zeroed so the next sequence check counts only new misses, and scheduled
        // sounds are cleared before gameplay pauses. The retry dialog's callback then leads to
        // PostFailureDialog.
        _kController.KScorer.MissedHits = 0;
        _kController.KScorer.WrongHits = 0;

        _kController.ClearScheduledSounds();

        _errorDialog.PlayFromStart();
        PauseGameplay();
    }

    // Update is called once per frame
    void Update () {
        if (_currentPlayerSequence < 0 || _currentPlayerSequence >= 3) return;
	}
}
