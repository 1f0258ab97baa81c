using UnityEngine;

/// <summary>
/// Turns note keys (Constants.KeyIdMap) into the player singing, and tells the reactors which note
/// was sung and whether the player has it.
/// </summary>
public class PlatformNoteListener : MonoBehaviour {
	[SerializeField] private PlatformerPlayer _player;

	public static PlatformNoteListener Instance { get; private set; }

	public delegate void NotePlayedDelegate(string key, PlatformerPlayer player, bool isPlayableNote);
	public NotePlayedDelegate OnNotePlayed;

	/// <summary>
	/// Set in Awake so reactors can subscribe from their Start.
	/// </summary>
	private void Awake()
	{
		Instance = this;
	}

	private void Update()
	{
		// Menus and dialogs that hold the input keep the player from singing.
		if (!CanvasManager.Instance.IsOtherInputAllowed())
		{
			return;
		}

		// Every note typed this frame is sung, in the order typed; other characters are ignored.
		foreach (char c in Input.inputString.ToUpper())
		{
			if (!Constants.KeyIdMap.ContainsKey(c))
			{
				continue;
			}

			string key = c.ToString();
			_player.Animation.Sing();

			if (OnNotePlayed != null)
			{
				OnNotePlayed(key, _player, _player.NoteInventory.HasNote(key));
			}
		}
	}
}
