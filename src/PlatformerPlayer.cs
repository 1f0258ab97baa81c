using UnityEngine;

/// <summary>
/// The player's root component; world objects recognise the player by it and reach its animation,
/// movement and note markers through it.
/// </summary>
public class PlatformerPlayer : MonoBehaviour {
	[SerializeField] private PlayerAnimation _animation;
	[SerializeField] private PlayerMovement _movement;
	[SerializeField] private NoteInventory _noteInventory;

	public PlayerAnimation Animation
	{
		get { return _animation; }
	}

	public PlayerMovement Movement
	{
		get { return _movement; }
	}

	public NoteInventory NoteInventory
	{
		get { return _noteInventory; }
	}

	private void Awake()
	{
		// The water's floater starts and ends the float; movement and animation read it as InWater.
		Floatable floatable = GetComponent<Floatable>();
		floatable.OnStartFloat += () => _movement.InWater = true;
		floatable.OnEndFloat += () => _movement.InWater = false;
	}
}
