using UnityEngine;

namespace EZObjectPools {
	[AddComponentMenu("EZ Object Pools/Pooled Objects/Timed Disable")]
	public class TimedDisable : PooledObject {
		float timer; // The time since the object was enabled.
		public float DisableTime; // The time that is allotted for the object to be alive.
		void OnEnable() {
			// Pooled objects are re-enabled many times, so the timer restarts on each enable.
			timer = 0;
		}

		// Update is called once per frame
		void Update () {
			timer += Time.deltaTime;
			// Disables on the first frame after DisableTime seconds have passed.
			if(timer > DisableTime) {
				transform.parent = ParentPool.transform;
				gameObject.SetActive(false);
			}
	    }
	}
}
