/*
 * Runs the demo pea battle scene from load to the end-of-demo screen. Start gathers the scene's
 * karaoke components, creates the two prototype dialogs and loads the lyrics. After one frame it
 * either runs the tutorial for the saved battle mode, if that tutorial is not done, or calls
 * BeginMainSequence directly; the tutorial's OnGameEnded also leads there. BeginMainSequence
 * prepares the controller for Karaoke or Dotty mode, then Begin fades in and BeginSong starts
 * play. Closing the score canvas plays the post-game dialog, and its completion calls FinishDemo.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class DemoPeaBattleSequence : MonoBehaviour {

    [SerializeField]
    private GameObject _karaokeMode;

    [SerializeField]
    private GameObject _dottyMode;

    [SerializeField]
    private GameObject _peaDancer;

    [SerializeField]
    private AudioClip _battleBgm;

    [SerializeField]
    private AudioClip _leaderBgmKaraoke;

    [SerializeField]
    private AudioClip _leaderBgmDotty;

    private const string _lyricFile = "songs/lyric_peadance";

    private const string _songFileKaraoke = "songs/song_peadance_easy";
    private const string _songFileDotty = "songs/song_3b_easy";
    
    private const string _promptFile = "songs/prompt_peadance_easy";

    private LyricsDisplay _lyricsDisplay;

    private D_ProtoIntro _prototypeDialog;
    private D_ProtoPostGame _prototypePostgameDialog;

    private KaraokeController _kController;
    private KaraokeScoreCanvas _karaokeScoreCanvas;
    private KaraokeScorer _kScorer;

    private KaraokeInput _karaokeInput;

    private KaraokeTutorial _karaokeTutorial;
    private DottyModeTutorial _dottyTutorial;
    
	// Use this for initialization
	void Start() {
        // Each lookup takes the first active instance in the scene and is null if there is none,
        // so these components must exist when Start runs.
        _lyricsDisplay = FindObjectOfType<LyricsDisplay>();

        _kController = FindObjectOfType<KaraokeController>();
        _karaokeScoreCanvas = FindObjectOfType<KaraokeScoreCanvas>();
        _kScorer = FindObjectOfType<KaraokeScorer>();
        _karaokeInput = FindObjectOfType<KaraokeInput>();
        _karaokeTutorial = FindObjectOfType<KaraokeTutorial>();
        _dottyTutorial = FindObjectOfType<DottyModeTutorial>();

        // Passing a component type to new GameObject adds that component, so each dialog lives on
        // its own new object.
        _prototypeDialog = new GameObject("PrototypeDialog", typeof(D_ProtoIntro)).GetComponent<D_ProtoIntro>();
        _prototypePostgameDialog = new GameObject("PrototypePostgameDialog", typeof(D_ProtoPostGame)).GetComponent<D_ProtoPostGame>();
        _prototypeDialog.OnComplete += BeginSong;
        _prototypePostgameDialog.OnComplete += FinishDemo;

        KaraokeReader.KaraokeData data = KaraokeReader.ReadKaraokeFile(_lyricFile, true);
        _lyricsDisplay.SetSequence(data);

        // Closing the score canvas is the hand-off from the song to the post-game dialog.
        _karaokeScoreCanvas.AddCloseCallback(BeginPostSong);

        SSAnalytics.AddSceneLoadEvent(SceneManager.GetActiveScene().name);

        Fader.Instance.SetColour(Color.black);

        // Wait for the next frame for display to be ready
        TweenUtilities.RunAfterFrame(() => {
            // Only the saved mode's own tutorial flag is checked, so a finished Dotty tutorial
            // does not skip the Karaoke one. Each tutorial branch fades in over two seconds
            // itself, while the last branch leaves the fade to Begin.
            if (SaveManager.GetSongBattleMode() == SongBattleModes.Karaoke && !SaveManager.GetKaraokeTutorialDone()) {
                Fader.Instance.FadeFromBlack(2.0f, false);
                _karaokeMode.SetActive(true);
                _karaokeTutorial.OnGameEnded += BeginMainSequence;
                _karaokeTutorial.PreBegin();
            }
            else if (SaveManager.GetSongBattleMode() == SongBattleModes.Dotty && !SaveManager.GetDottyTutorialDone()) {
                Fader.Instance.FadeFromBlack(2.0f, false);
                _dottyMode.SetActive(true);
                _dottyTutorial.OnGameEnded += BeginMainSequence;
                _dottyTutorial.PreBegin();
            }
            else {
                BeginMainSequence();
            }
        });
	}

    public void BeginMainSequence() {
        // Scorer and combo counter are cleared so that points from an earlier run on this
        // controller, such as a tutorial, are not carried in.
        _kController.BackgroundMusic = _battleBgm;
        _kScorer.Reset();
        _kController.ComboCounter.Reset();

        GameObject modeRoot = null;
        string songFile = _songFileKaraoke;
        if (SaveManager.GetSongBattleMode() == SongBattleModes.Karaoke) {
            modeRoot = _karaokeMode;
            songFile = _songFileKaraoke;
            _kController.LeaderMusic = _leaderBgmKaraoke;
            _karaokeMode.SetActive(true);
        }
        else {
            modeRoot = _dottyMode;
            songFile = _songFileDotty;
            _kController.LeaderMusic = _leaderBgmDotty;
            _dottyMode.SetActive(true);
        }

        

        _kController.SetDefaultEndBehaviour();

        _kController.Initialize(modeRoot.GetComponentInChildren<DisplayBase>(), songFile, _promptFile);

        // The screen is forced black again because a tutorial ends on FadeToBlack. The display
        // then starts at elapsed time 0 behind the black screen, and Begin fades in one second
        // later.
        Fader.Instance.SetColour(Color.black);

        TweenUtilities.RunAfterDelay(Begin, 1.0f);
        _kController.KCanvas.BeginGame(_kController.CurrentKData, 0, null);
    }

    public void Begin() {
        Fader.Instance.FadeFromBlack(1.0f).OnComplete(() => BeginSong());
    }

    private void BeginSong() {
        // DOTween slides the dancer to x = 5.5 over one second while input, song and lyrics start
        // together.
        _peaDancer.transform.DOMoveX(5.5f, 1.0f);
        _karaokeInput.Enabled = true;
        _kController.BeginGame(false);
        _lyricsDisplay.Play();
    }

    private void BeginPostSong() {
        _prototypePostgameDialog.Play();
    }

    private void FinishDemo() {
        // The completion flag is saved before the fade, and the end canvas opens only when the
        // screen reaches 60% opaque black.
        SaveManager.SetDemoComplete(true);
        Fader.Instance.FadeToColor(new Color(0.0f, 0.0f, 0.0f, 0.6f)).OnComplete(() => {
            CanvasManager.Instance.Open(CanvasNames.EndDemoCanvas);
        });
    }
    
}
