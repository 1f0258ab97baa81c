/*
 * Plays the player's exit animation and freezes its movement the first time a player body enters
 * this trigger; _hasExited, also settable through HasExited, blocks any repeat.
 */
using UnityEngine;

public class ExitDoor : MonoBehaviour
{
    private bool _hasExited;

    public bool HasExited { get => _hasExited; set => _hasExited = value; }

    private void Start()
    {
    }

	void OnTriggerEnter2D(Collider2D col)
	{
		var player = col.attachedRigidbody.GetComponent<PlatformerPlayer>();
		if(player && !_hasExited)
		{
			player.GetComponentInChildren<SpriteRenderer>().flipX = false;
			player.Animation.PlayExitAnimation();
			player.Movement.CanMove = false;
            _hasExited = true;
		}
	}
}
