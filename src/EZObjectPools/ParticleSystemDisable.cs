using UnityEngine;

namespace EZObjectPools {
	/// <summary>
	/// Returns itself to its pool once every particle has died: it is re-parented under the pool,
	/// then deactivated.
	/// </summary>
	[AddComponentMenu("EZ Object Pool/Pooled Objects/Particle System Disable")]
	public class ParticleSystemDisable : PooledObject {
		public ParticleSystem Particles;
		// Use this for awaking.
		void Awake() {
			if (Particles == null) {
				// Falls back to the first ParticleSystem on this object or its children.
				Particles = GetComponentInChildren<ParticleSystem>();
			}
		}
		// Use this for enabling.
		void OnEnable() {
			if (Particles == null) {
				Debug.LogError("ParticleSystemDisable " + gameObject.name + " could not find any particle systems!");
			}
		}
		
		// Update is called once per frame
		void Update () {
	    	if(!Particles.IsAlive()) {
	    		transform.parent = ParentPool.transform;
	    		gameObject.SetActive(false);
	    	}
	    }
	}
}
