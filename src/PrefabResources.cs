/*
 * Prefab path for the sound player under the "sfx/" prefix.
 */
using UnityEngine;

public class PrefabResources
{
    public const string SoundPlayer = "sfx/SoundPlayer";
}
