/*
 * While a player stands in the trigger, copies the sprites of _blinkHelper's note displays onto
 * the player's inventory displays each frame. When the player leaves, the player's own sprites are
 * reset.
 */
using UnityEngine;

public class NoteHintTrigger : MonoBehaviour
{
    [SerializeField]
    private BlinkOnNote _blinkHelper;

    private bool _isPlayerInZone;
    private PlatformerPlayer _playerInZone;

    private void Start()
    {
        
    }

    private void Update()
    {
        if(_isPlayerInZone && _playerInZone && _blinkHelper)
        {
            // Only the shorter of the two display arrays is copied. With 4 player displays and 3
            // helper displays, indices 0 to 2 are copied.
            for(int i = 0; i < Mathf.Min(_playerInZone.NoteInventory.NoteDisplays.Length, _blinkHelper.NoteDisplays.Length); i++)
            {
                _playerInZone.NoteInventory.NoteDisplays[i].sprite = _blinkHelper.NoteDisplays[i].sprite;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if(col.gameObject.GetComponent<PlatformerPlayer>())
        {
            _isPlayerInZone = true;
            _playerInZone = col.gameObject.GetComponent<PlatformerPlayer>();
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.gameObject.GetComponent<PlatformerPlayer>())
        {
            _isPlayerInZone = false;
            _playerInZone.NoteInventory.ResetSprites();
            _playerInZone = null;
        }
    }
}
