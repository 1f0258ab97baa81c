/*
 * Runs the level's intro. On a fresh visit it plays a teaser video with the camera moved away,
 * then shows the logo and waits for any key; on a return visit (return id 1) it skips straight to
 * the player. VideoTimeChecker and the error fallback both end by fading in the logo and prompt
 * and setting _canBegin, which Update reads to call BeginMainGame once. The player's exit
 * animation then plays the nest dialog, and when the dialog completes, camera focus goes back to
 * the player.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class NestLevelScript : MonoBehaviour
{
    [SerializeField]
    private string _exitNestDialogue;

    [SerializeField]
    private PlatformerPlayer _playerBirb;

    [SerializeField]
    private AudioSource _videoSoundSource;
    [SerializeField]
    private VideoPlayer _videoPlayer;
    [SerializeField]
    private SpriteRenderer _gameLogo;
    [SerializeField]
    private TextMeshPro _pressAnyKeyText;
    [SerializeField]
    private PlatformerInitializer _platformInitializer;
    [SerializeField]
    private AudioClip _trailerAudioClip;

    private bool _canBegin;
    private D_Generic _exitNestDialog;

    private void Awake()
    {
        // Setting the background here, before Start runs, keeps it black for the video path.
        int returnId = SaveManager.GetReturnId(SceneManager.GetActiveScene().name);
        if (returnId != 1)
        {
            Camera.main.backgroundColor = Color.black;
        }

        // The dialog is created and loaded up front so it is ready when WalkOutComplete plays it.
        _exitNestDialog = new GameObject("ExitNestDialog", typeof(D_Generic)).GetComponent<D_Generic>();
        _exitNestDialog.LoadDialog(_exitNestDialogue);
    }

    private void Start()
    {
        int returnId = SaveManager.GetReturnId(SceneManager.GetActiveScene().name);
        if (returnId != 1)
        {
            SSAnalytics.AddSceneLoadEvent(SceneManager.GetActiveScene().name);
            SaveManager.SetSongBattleMode(SongBattleModes.Karaoke);
            SaveManager.SetKaraokeTutorialDone(false);
            BeginIntroVideo();
        }
        else
        {
            SkipToMainGame();
        }
    }

    public void BeginIntroVideo()
    {
        _platformInitializer.FadeInEnabled = false;
        _platformInitializer.CreateUi = false;
        // The camera transform is stored before the camera is moved 1000 units away, so the level
        // stays out of view behind the video; both video paths restore it.
        TransformTools.StoreTransform(Camera.main.transform);
        Camera.main.transform.position += new Vector3(1000, 1000);

        Fader.Instance.SetColour(Color.black);
        Fader.Instance.SetAlpha(0.0f);
        _playerBirb.Animation.PlayerSprite.sortingLayerName = SortingLayers.Background;
        // The player starts on the background layer, and BeginMainGame moves it back to the
        // default layer.
        _playerBirb.Animation.OnExitAnimationComplete += WalkOutComplete;

        ColourTools.SetAlpha(_gameLogo, 0.0f);
        ColourTools.SetAlpha(_pressAnyKeyText, 0.0f);

        // All sounds are muted, but the video's own source keeps its volume because that volume is
        // saved first and restored after.
        float musicPrevVol = _videoSoundSource.volume;
        SoundTools.SetAllSoundVolumes(0.0f);
        _videoSoundSource.volume = musicPrevVol;
        
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            _videoPlayer.source = VideoSource.Url;
            _videoPlayer.url = "ingame_teaser.mp4";
        }
        else
        {
            _videoPlayer.source = VideoSource.VideoClip;
        }

        // Fallback for when the video fails: it plays the trailer clip from 13.4 s on the video's
        // audio source and runs the same reveal as VideoTimeChecker, without the video.
        System.Action videoCannotPlay = delegate
        {
            Debug.Log("Can't start video");

            AudioSource audioSource = _videoPlayer.GetTargetAudioSource(0);

            audioSource.Stop();
            audioSource.clip = _trailerAudioClip;
            audioSource.time = 13.4f;
            audioSource.Play();

            TransformTools.RestoreTransform(Camera.main.transform);
            Fader.Instance.FadeFromBlack();
            Camera.main.backgroundColor = ColourTools.HexToColor("43CAFBFF");
            _gameLogo.DOFade(1.0f, 1.0f);
            _pressAnyKeyText.DOFade(1.0f, 1.0f).SetDelay(0.5f).OnComplete(() =>
            {
                SSAnalytics.AddCustomEvent(AnalyticsStrings.IntroVideoPlayed);
                _canBegin = true;
            });
        };

        TweenUtilities.RunAfterDelay(delegate
        {
            // Both handlers are subscribed before Prepare, so neither the ready signal nor the
            // error signal is missed; playback starts only after preparation completes.
            _videoPlayer.prepareCompleted += delegate
            {
                _videoPlayer.Play();
                StartCoroutine(VideoTimeChecker());
            };

            _videoPlayer.errorReceived += delegate
            {
                videoCannotPlay();
            };

            _videoPlayer.Prepare();
        }, 0.5f);
    }

    public void BeginMainGame()
    {
        SSAnalytics.AddCustomEvent(AnalyticsStrings.IntroBeginInteraction);

        _gameLogo.DOFade(0.0f, 0.5f);
        _pressAnyKeyText.DOFade(0.0f, 0.5f);
        PlatformerPauseMenuCanvas.CreateSelf();
        
        TweenUtilities.RunAfterDelay(delegate
        {
            Fader.Instance.FadeSound();
        }, 1.0f);

        _playerBirb.Movement.CanMove = false;
        TweenUtilities.RunAfterDelay(delegate
        {
            _playerBirb.Animation.PlayerSprite.sortingLayerName = SortingLayers.Default;
        }, 0.5f);

        _playerBirb.GetComponent<PlayerCamera>().FocusTransform = null;

        Camera.main.transform.DOMoveY(Camera.main.transform.position.y - 1.0f, 1.0f);
        _playerBirb.gameObject.SetActive(true);
    }

    public void SkipToMainGame()
    {
        ColourTools.SetAlpha(_gameLogo, 0.0f);
        ColourTools.SetAlpha(_pressAnyKeyText, 0.0f);
        _playerBirb.gameObject.SetActive(true);

        this.enabled = false; // update function should be disabled at this point
    }

    /// <summary>
    /// Subscribed to the player's exit animation in BeginIntroVideo. It plays the nest dialog and
    /// restores the camera's focus on the player once the dialog completes.
    /// </summary>
    private void WalkOutComplete()
    {
        _exitNestDialog.OnComplete += delegate
        {
            _playerBirb.GetComponent<PlayerCamera>().FocusTransform = _playerBirb.transform;
        };

        _exitNestDialog.Play();
    }

    private IEnumerator VideoTimeChecker()
    {
        // Polled once per frame against video time: fade to black at 10 s, scene restored and
        // video faded out at 11.5 s, logo shown at 14.2 s.
        while(_videoPlayer.time < 10.0f)
        {
            yield return null;
        }
        Fader.Instance.FadeToBlack();

        while(_videoPlayer.time < 11.5f)
        {
            yield return null;
        }
        TransformTools.RestoreTransform(Camera.main.transform);
        TweenUtilities.DOFade(_videoPlayer, 0.0f, 0.5f);
        Fader.Instance.FadeFromBlack();
        Camera.main.backgroundColor = ColourTools.HexToColor("43CAFBFF");
        
        while(_videoPlayer.time < 14.2f)
        {
            yield return null;
        }


        _gameLogo.DOFade(1.0f, 1.0f);
        // The prompt fades in over 1 s after a 0.5 s delay, and input is accepted only once that
        // fade finishes.
        _pressAnyKeyText.DOFade(1.0f, 1.0f).SetDelay(0.5f).OnComplete(() =>
        {
            SSAnalytics.AddCustomEvent(AnalyticsStrings.IntroVideoPlayed);
            _canBegin = true;
        });
    }

    private void Update()
    {
        if (_canBegin && Input.anyKeyDown)
        {
            // Clearing _canBegin and disabling the component keep BeginMainGame from running
            // twice.
            _canBegin = false;
            BeginMainGame();
            this.enabled = false;
        }
    }
}
