/*
 * Menu buttons record the chosen song battle mode through SaveManager, then fade to black and load
 * the matching scene. On wake the screen fades back in from the previous colour after a one-second
 * delay.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DemoMenuScript : MonoBehaviour
{
	void Awake()
	{
		Fader.Instance.FadeFromPreviousColour(1f, false).SetDelay(1f);
	}

	// Use this for initialization
	void Start () {
	}

	public void StartKaraokeMode()
	{
		SaveManager.SetSongBattleMode(SongBattleModes.Karaoke);
		EnterNest();
	}

	public void StartDottyMode()
	{
		SaveManager.SetSongBattleMode(SongBattleModes.Dotty);
		EnterDemoPeaBattle();
	}
	
	public void QuitGame()
	{
		Application.Quit();
	}

	void EnterNest()
	{
		// The scene loads from the fade's completion callback, so the screen is fully black before
		// the switch.
		Fader.Instance.FadeToBlack(1f, true).OnComplete(delegate()
		{
			SceneManager.LoadScene(Scenes.DemoNest);
		});
	}
	
	void EnterDemoPeaBattle()
	{
		Fader.Instance.FadeToBlack(1f, true).OnComplete(delegate()
		{
			SceneManager.LoadScene(Scenes.SongBattle);
		});
	}
}
