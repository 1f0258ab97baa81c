/*
 * Singleton that keeps one object pool per configured effect and hands out pooled effect objects
 * at a position. Awake builds the pools so that _pools[i] pairs with _effectList[i]. Spawn finds
 * the first entry for the type, takes its next object, stores its transform and, given a positive
 * duration, restores that transform and deactivates the object after the delay.
 */
using UnityEngine;
using EZObjectPools;

public class EffectPool : MonoBehaviour
{
	public enum EffectType
	{
		Dust,
		PlayedNote,
		PlatformHitNote,
		NoteGoodEffect,
		NoteExcellentEffect,
		RoundShockwave,
		WaterSplash
	}

	[System.Serializable]
	public class EffectToPrefab
	{
		public EffectType _effectType;
		public GameObject _prefab;
		public int _poolSize;
	}

	static EffectPool _instance = null;

	public static EffectPool Instance
	{
		get { return _instance; }
	}

	[SerializeField]
	EffectToPrefab[]	_effectList;

	EZObjectPool[] _pools;

	void Awake()
	{
		// A later instance destroys its own GameObject and keeps the first one as Instance.
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}

		_instance = this;

		_pools = new EZObjectPool[_effectList.Length];
		for (int i=0; i<_effectList.Length; ++i)
		{
			// Each pool is named after its enum value, for example Dust, and sized by _poolSize.
			_pools[i] = EZObjectPool.CreateObjectPool(_effectList[i]._prefab
				, _effectList[i]._effectType.ToString()
				, _effectList[i]._poolSize
				, true
				, true
				, true
				);
		}
	}

	/// <summary>
	/// The default duration of -1 starts no timer, so the object stays active until the caller
	/// releases it. Returns null when the type has no entry or the pool returns no object.
	/// </summary>
	public GameObject Spawn(EffectType effect,Vector3 position,Quaternion rotation,float duration = -1)
	{
		for (int i=0; i<_effectList.Length; ++i)
		{
			if (_effectList[i]._effectType == effect)
			{
				GameObject effectObject;
				_pools[i].TryGetNextObject(position,rotation,out effectObject);
				
                if (effectObject)
                {
                    // Stored before use so that the delayed release can undo any move, rotation or
                    // scale made while the object was out.
                    TransformTools.StoreTransform(effectObject.transform);

                    if (duration > 0)
                    {
                        TweenUtilities.RunAfterDelay(delegate ()
                        {
                            TransformTools.RestoreTransform(effectObject.transform);
                            effectObject.SetActive(false);
                        }, duration);

                    }
                }

				return effectObject;
			}
		}
		
		return null;
	}

	void Start() {}

}
