/*
 * Plays sounds looked up by key string from a table that Start builds out of the inspector's key
 * and clip pairs; unknown keys are ignored. ScheduleSound assigns its clip to the one AudioSource
 * and starts it after a delay, and ClearSchedule stops that source.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InstrumentPlayer : MonoBehaviour
{
    [SerializeField] private AudioSource _audioSource;
    
    [SerializeField] private KeySoundPair[] _keySounds;
    [SerializeField] private Dictionary<string, AudioClip> _keySoundDict;

    [Serializable]
    public struct KeySoundPair
    {
        public string Key;
        public AudioClip Sound;
    }

    public void PlaySound(string key)
    {
        if (_keySoundDict.ContainsKey(key))
        {
            _audioSource.PlayOneShot(_keySoundDict[key]);
        }
    }

    /// <summary>
    /// scheduledTime is a delay in seconds added to the current DSP clock.
    /// </summary>
    public void ScheduleSound(string key, float scheduledTime)
    {
        if (_keySoundDict.ContainsKey(key))
        {
            var scheduled = AudioSettings.dspTime + scheduledTime;
            Debug.Log("[IP] Scheduling " + key + " for " + scheduled + ", current time " + AudioSettings.dspTime);
            _audioSource.clip = _keySoundDict[key];
            _audioSource.PlayScheduled(AudioSettings.dspTime + scheduledTime);
        }
    }

    public void ClearSchedule()
    {
        _audioSource.Stop();
    }

    private void LoadClips()
    {
        _keySoundDict = new Dictionary<string, AudioClip>();
        
        foreach (var pair in _keySounds)
        {
            // Keys must be unique, since Dictionary.Add throws on a repeated key.
            _keySoundDict.Add(pair.Key, pair.Sound);
        }
    }

    private void Start()
    {
        LoadClips();
    }
}
