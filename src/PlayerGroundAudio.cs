/*
 * Plays footstep, jump and landing sounds by subscribing to the callbacks of the PlayerMovement on
 * the same object one second after Start, so events in that first second make no sound. Step and
 * landing sounds are chosen by ground tag, and only dirt and log have sounds. Nothing plays in
 * water, and steps are silent below the speed threshold.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerGroundAudio : MonoBehaviour {
	private PlayerMovement _movement;
	[SerializeField] private float _xVelocityThreshold = 0.2f;

	// Use this for initialization
	private void Start () {
		_movement = GetComponent<PlayerMovement>();

		TweenUtilities.RunAfterDelay(delegate()
		{
			if (_movement)
			{
				_movement.OnMoveCallback += OnMoveCallback;
				_movement.OnLandCallback += OnLandCallback;
				_movement.OnJumpCallback += OnJumpCallback;
			}
		}, 1f);
	}

	private void OnMoveCallback(Vector2 velocity, string groundTag, bool inWater)
	{
		if (Mathf.Abs(velocity.x) < _xVelocityThreshold || inWater)
		{
			return;
		}

		if (groundTag == GroundTags.Dirt)
		{
			AudioController.Play("Footsteps_Dirt");
		}
		else if (groundTag == GroundTags.Log)
		{
			AudioController.Play("Footsteps_Log");
		}
	}

	private void OnJumpCallback()
	{
		AudioController.Play("Jump_Woosh");
	}

	private void OnLandCallback(Vector2 velocity, string groundTag, bool inWater)
	{
		if (inWater)
		{
			return;
		}

		if (groundTag == GroundTags.Dirt)
		{
			AudioController.Play("Footsteps_Dirt_Landing");
		}
		else if (groundTag == GroundTags.Log)
		{
			AudioController.Play("Footsteps_Log_Landing");
		}
	}
}
