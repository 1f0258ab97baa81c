/*
 * Loads a target scene when a PlatformerPlayer enters the trigger, first freezing the player and
 * recording the destination and return id through SaveManager. After a one-second fade to black,
 * it either carries the ambient sound object into the next scene or destroys every object kept by
 * DontDestroyManager. It then loads the scene.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SwitchSceneOnTrigger : MonoBehaviour
{
	[SerializeField] private string _targetSceneName;
	[SerializeField] private bool _keepAmbientSounds;
	[SerializeField] private GameObject _returnPoint;
	[SerializeField] private int _returnId = 0;

	public int ReturnId
	{
		get { return _returnId; }
	}

	public GameObject ReturnPoint
	{
		get { return _returnPoint; }
	}

	private void Start()
	{
	}

	private void OnTriggerEnter2D(Collider2D col)
	{
		if (!enabled)
		{
			return;
		}
		
		if (col.gameObject.GetComponent<PlatformerPlayer>())
		{
			PlatformerPlayer player = col.gameObject.GetComponent<PlatformerPlayer>();

			player.Movement.CanMove = false;
			player.Movement.RigidBody.velocity = Vector2.zero;
			
			SwitchScene();
		}
	}

	public void SwitchScene()
	{
		SaveManager.TransitToNextScene(_targetSceneName, _returnId);
		Fader.Instance.FadeToBlack(1f, false).OnComplete(delegate()
		{
			if (_keepAmbientSounds)
			{
				SaveAmbientSounds();
			}
			else
			{
				DontDestroyManager.DestroyAll();
			}
			
			SceneManager.LoadScene(_targetSceneName);
			
		});
	}

	private void SaveAmbientSounds()
	{
		GameObject ambientNode = GameObject.Find("Sounds/Ambient");
		if (ambientNode)
		{
			// Unity keeps only root objects across scene loads, so the node is unparented first,
			// keeping its world position.
			ambientNode.transform.SetParent(null, true);
			ambientNode.name = "AmbientPrevScene";
			DontDestroyManager.DontDestroyOnLoad(ambientNode);
		}
	}
}
