/*
 * Pause menu for song battles. Show freezes Time.timeScale and records the unscaled time. Update
 * handles only unpausing: once 0.15 seconds have passed since Show, the Pause button resumes.
 * Resuming unpauses ParentController, starts its pause cooldown and hides the menu. Restart and
 * exit fade to black on unscaled time, load a scene, then set timeScale back to 1.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SongBattlePauseMenuCanvas : CanvasBase
{
    private Canvas _canvas;
    private ArrowMenu _menu;

    private float _enableUnpauseTimeStart;
    private const float EnableUnpauseCooldown = 0.15f;

    public KaraokeController ParentController { get; set; }

    private void Awake()
    {
        _canvas = GetComponent<Canvas>();
        _menu = GetComponent<ArrowMenu>();
    }

    // Use this for initialization
    void Start()
    {
        _canvas.worldCamera = Camera.main;
    }

    public void RestartSong()
    {
        Fader.Instance.FadeToBlack(1f).OnComplete(() =>
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            // timeScale persists across scene loads, so it is reset here or the reloaded scene
            // would start frozen.
            Time.timeScale = 1f;
        }).SetUpdate(true);
    }

    public void Resume()
    {
        // ParentController may be unset; the menu still hides.
        if(ParentController)
        {
            ParentController.Unpause();
            ParentController.StartPauseCooldown();
        }

        Hide();
    }

    public void ExitToMenu()
    {
        Fader.Instance.FadeToBlack(1f).OnComplete(() =>
        {
            SceneManager.LoadScene(Scenes.DemoMenu);
            Time.timeScale = 1f;
        }).SetUpdate(true);
    }

    public override void Hide()
    {
        // Unlike the platformer menu, Hide records no time; only Show starts the cooldown.
        _canvas.enabled = false;
        _menu.enabled = false;

        // Resume the game.
        Time.timeScale = 1f;
    }

    public override void Show()
    {
        _canvas.enabled = true;
        _menu.enabled = true;

        // Pause the game.
        Time.timeScale = 0f;

        _enableUnpauseTimeStart = Time.unscaledTime;
    }

    public override void Close()
    {

    }

    public override bool IsOtherInputAllowed()
    {
        return !_canvas.enabled;
    }

    private void Update()
    {
        if (_canvas.enabled && Time.unscaledTime - _enableUnpauseTimeStart >= EnableUnpauseCooldown && Input.GetButtonDown("Pause"))
        {
            Resume();
        }
    }
}
