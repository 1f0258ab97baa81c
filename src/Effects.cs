using System.Collections.Generic;
using UnityEngine;

public static class Effects
{

	public enum EffectType
	{
        Splash
	}

    //dictionary of non-instanced effects in scene
	static Dictionary<EffectType, GameObject> _effectCache = new Dictionary<EffectType, GameObject>();

    //dictionary of effects and their asset path
    const string _splashPrefab = "particles/WaterSplash";

    static Dictionary<EffectType, string> _prefabMap = new Dictionary<EffectType, string>
    {
        { EffectType.Splash, _splashPrefab},
    };

    //dictionary of effects and their loaded prefab
    static Dictionary<EffectType, GameObject> _loadedPrefabMap = new Dictionary<EffectType, GameObject>();

	public static void StartEffect(EffectType effect, Vector3 position, Quaternion rot, bool isPersistent, float duration, float speed)
	{
        GameObject effectObject = null;

        // In scene, create it for the first time, or get from cache; a cached object destroyed
        // with its scene is made again
        if (isPersistent && _effectCache.ContainsKey(effect) && _effectCache[effect])
        {
            effectObject = _effectCache[effect];
        }
        else
        {
            // Create it for the first time
            GameObject prefab = _loadedPrefabMap.ContainsKey(effect) ? _loadedPrefabMap[effect] : Resources.Load<GameObject>(_prefabMap[effect]);

            if (!_loadedPrefabMap.ContainsKey(effect))
            {
                _loadedPrefabMap.Add(effect, prefab);
            }

            effectObject = GameObject.Instantiate(prefab, position, rot);

            if (isPersistent)
            {
                // Replaces a destroyed entry left from an earlier scene.
                _effectCache[effect] = effectObject;
            }
        }

        if (effectObject == null)
        {
            return;
        }

        effectObject.transform.position = position;

        if (effectObject.GetComponent<ParticleSystem>())
        {
            // Assume particles are expected to last 0.9*duration, where duration fully overlaps action
            var mainMod = effectObject.GetComponent<ParticleSystem>().main;

            var startSpeed = mainMod.startSpeed;
            // Example: speed 10 gives start speeds from 6.5 to 11.
            startSpeed.constantMin = 0.65f*speed;
            startSpeed.constantMax = 1.1f*speed;
            mainMod.startSpeed = startSpeed;

            // Lifetime is 0.9 × duration, so particles fade before the object is cleaned up at 1.4
            // × duration.
            mainMod.startLifetime = 0.9f*duration;

            effectObject.GetComponent<ParticleSystem>().Play();
        }

        TweenUtilities.RunAfterDelay(delegate
        {
            // Persistent effects are stopped and cleared but kept in the cache; others are
            // destroyed.
            if (isPersistent)
            {
                if(effectObject.GetComponent<ParticleSystem>())
                {
                    effectObject.GetComponent<ParticleSystem>().Stop();
                    effectObject.GetComponent<ParticleSystem>().Clear();
                }
            }
            else
            {
                GameObject.Destroy(effectObject);
            }
        }, duration*1.4f); // Assume particles have died down by 1.4x duration of function call, could be safe to just remove them once it's not visible
    }
}
