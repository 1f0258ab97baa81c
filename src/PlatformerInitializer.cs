using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Sets up a platformer scene once every Start has run, so scene scripts (NestLevelScript) can
/// still turn parts off: puts the player at the return point matching the saved return id, fades
/// in from the previous scene's colour and creates the pause menu.
/// </summary>
public class PlatformerInitializer : MonoBehaviour {
	[SerializeField] private bool _fadeInEnabled = true;
	[SerializeField] private bool _createUi = true;

	public bool FadeInEnabled
	{
		get { return _fadeInEnabled; }
		set { _fadeInEnabled = value; }
	}

	public bool CreateUi
	{
		get { return _createUi; }
		set { _createUi = value; }
	}

	private void Start()
	{
		StartCoroutine(Initialize());
	}

	private IEnumerator Initialize()
	{
		// One frame, so every object's Start has run first.
		yield return null;

		// The scene was entered through a switch trigger that saved its return id; the trigger here
		// with the same id is the way back, and the player starts at its return point. With no
		// saved id (-1) the player stays where the scene put it.
		int returnId = SaveManager.GetReturnId(SceneManager.GetActiveScene().name);
		foreach (SwitchSceneOnTrigger trigger in FindObjectsOfType<SwitchSceneOnTrigger>())
		{
			if (trigger.ReturnId == returnId)
			{
				FindObjectOfType<PlatformerPlayer>().transform.position = trigger.ReturnPoint.transform.position;
				break;
			}
		}

		if (_fadeInEnabled)
		{
			Fader.Instance.FadeFromPreviousColour();
		}

		if (_createUi)
		{
			PlatformerPauseMenuCanvas.CreateSelf();
		}
	}
}
