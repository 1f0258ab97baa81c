using UnityEngine;

public static class SoundTools
{
    /// <summary>
    /// Sets the volume of every active AudioSource; sources made later keep their own volume.
    /// </summary>
    public static void SetAllSoundVolumes(float volume)
    {
        foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>())
        {
            source.volume = volume;
        }
    }
}
