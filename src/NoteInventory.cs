using System.Linq;
using UnityEngine;

/// <summary>
/// The player's note markers: child i is the marker for key id i as given by Constants.KeyIdMap,
/// as in BlinkOnNote. Also knows which notes the player may sing, saved under
/// PlayerPrefStrings.AvailableNotes (every key when nothing is saved).
/// </summary>
public class NoteInventory : MonoBehaviour
{
    private SpriteRenderer[] _noteDisplays;
    private Sprite[] _originalSprites;

    public SpriteRenderer[] NoteDisplays { get { return _noteDisplays; } }

    void Awake()
    {
        _noteDisplays = new SpriteRenderer[transform.childCount];
        _originalSprites = new Sprite[transform.childCount];
        for (int i = 0; i < transform.childCount; ++i)
        {
            _noteDisplays[i] = transform.GetChild(i).GetComponent<SpriteRenderer>();
            _originalSprites[i] = _noteDisplays[i].sprite;
        }
    }

    /// <summary>
    /// Puts back the sprites the markers had when the inventory woke, e.g. after a hint zone lent
    /// its own.
    /// </summary>
    public void ResetSprites()
    {
        for (int i = 0; i < _noteDisplays.Length; ++i)
        {
            _noteDisplays[i].sprite = _originalSprites[i];
        }
    }

    /// <summary>
    /// Read on each call, so notes saved later count at once.
    /// </summary>
    public bool HasNote(string key)
    {
        string availableNotes = PlayerPrefs.GetString(PlayerPrefStrings.AvailableNotes, new string(Constants.KeyIdMap.Keys.ToArray()));
        return availableNotes.Contains(key);
    }
}
