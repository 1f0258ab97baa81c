/*
 * Pause menu for platformer scenes. CreateSelf opens it through CanvasManager and hides it at
 * once, and Update then toggles it with the Pause button. Show and Hide switch the canvas and
 * ArrowMenu on or off and set Time.timeScale to 0 or 1. Both record unscaled time, so a toggle is
 * ignored for 0.15 seconds after either one. Toggles are also ignored while the Fader is fading or
 * while CanvasManager reports other input blocked.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class PlatformerPauseMenuCanvas : CanvasBase
{
    private Canvas _canvas;
    private ArrowMenu _menu;
    private float _enableUnpauseTimeStart;
    private const float EnableUnpauseCooldown = 0.15f;

    private void Awake()
    {
        _canvas = GetComponent<Canvas>();
        _menu = GetComponent<ArrowMenu>();
    }

    public static PlatformerPauseMenuCanvas CreateSelf()
    {
        PlatformerPauseMenuCanvas canvasComponent = CanvasManager.Instance.Open<PlatformerPauseMenuCanvas>(CanvasNames.PlatformerPauseMenuCanvas, false);

        canvasComponent.Hide();

        return canvasComponent;
    }

    // Use this for initialization
    void Start()
    {
        _canvas.worldCamera = Camera.main;
    }

    public void Resume()
    {
        Hide();
    }

    public void Pause()
    {
        Show();
    }

    public void ExitToMenu()
    {
        SSAnalytics.AddCustomEvent(AnalyticsStrings.ClickQuit);

		// Application.Quit has no effect in WebGL, so a message box asks the player to close the
		// tab. Its option returns true, which closes the box.
		if (Application.platform == RuntimePlatform.WebGLPlayer) {
			MessageBox.Show ("Quit", "Close the tab to quit the game!", new MessageBox.MessageBoxOption ("Ok!", (box) => {
				return true;
			}));
		} else {
			// SetUpdate(true) runs the fade on unscaled time, so it still plays while timeScale is
			// 0.
			Fader.Instance.FadeToBlack (1f).OnComplete (() => {
				Application.Quit ();
				Time.timeScale = 1f;
			}).SetUpdate (true);
		}
    }

    public override void Hide()
    {
        _canvas.enabled = false;
        _menu.enabled = false;

        // Resume the game.
        Time.timeScale = 1f;

        _enableUnpauseTimeStart = Time.unscaledTime;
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
        // The open menu blocks other input.
        return !_canvas.enabled;
    }

    private void Update()
    {
		if (CanvasManager.Instance.IsOtherInputAllowed (this) && Input.GetButtonDown ("Pause") && 
            Time.unscaledTime - _enableUnpauseTimeStart >= EnableUnpauseCooldown && !Fader.Instance.IsFading() )
        {
            if(_canvas.enabled)
            {
                Resume();
            }
            else
            {
                Pause();
            }
        }
    }
}
