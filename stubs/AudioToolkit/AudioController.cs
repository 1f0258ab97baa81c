// Stand-in for Audio Toolkit's sound controller (AudioController, AudioItem, AudioSubItem); plays are written to the log.
using System.Collections.Generic;
using UnityEngine;

// The audio items by id; an item asked for is made with one sub item (there is no sound set-up here).
public class AudioController : MonoBehaviour
{
    static AudioController instance;

    readonly Dictionary<string, AudioItem> items = new Dictionary<string, AudioItem>();

    public static AudioController Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("[AudioController]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<AudioController>();
            }
            return instance;
        }
    }

    public static void Play(string audioID)
    {
        Debug.Log("[Audio] Play " + audioID);
    }

    public static AudioItem GetAudioItem(string audioID)
    {
        Dictionary<string, AudioItem> known = Instance.items;
        if (!known.TryGetValue(audioID ?? string.Empty, out AudioItem item))
        {
            item = new AudioItem { Name = audioID };
            item.subItems = new[] { new AudioSubItem { item = item } };
            known[audioID ?? string.Empty] = item;
        }
        return item;
    }

    public void PlayAudioSubItem(AudioSubItem subItem, float volume, Vector3 worldPosition)
    {
        string itemName = subItem != null && subItem.item != null ? subItem.item.Name : "?";
        int index = subItem != null && subItem.item != null ? System.Array.IndexOf(subItem.item.subItems, subItem) : -1;
        Debug.Log("[Audio] Play " + itemName + " sub item " + index + " volume " + volume.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
}

public class AudioItem
{
    public string Name;
    public AudioSubItem[] subItems;
}

public class AudioSubItem
{
    public float Volume = 1f;
    internal AudioItem item;
}
