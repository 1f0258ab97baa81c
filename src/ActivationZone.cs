using UnityEngine;

public class ActivationZone : MonoBehaviour
{
    [SerializeField]
    private Activateable[] _activateables;

    private bool _activated;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Fires at most once. The first player entry unlocks each listed object and every Activateable
    /// beneath it.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D col)
    {
        if(_activateables == null || _activateables.Length <=0 || _activated) { return; }

        if(col.gameObject.GetComponent<PlatformerPlayer>())
        {
            foreach (var activated in _activateables)
            {
                // Null entries in the serialized array are skipped.
                if(!activated) { continue; }

                var activateables = activated.GetComponentsInChildren<Activateable>();
                foreach (var item in activateables)
                {
                    item.CannotActivateYet = false;
                }
                activated.CannotActivateYet = false;
            }
            _activated = true;
        }
    }
}
