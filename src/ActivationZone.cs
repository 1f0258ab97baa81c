/*
 * Clears CannotActivateYet on every assigned Activateable, and on each Activateable found under
 * it, the first time a PlatformerPlayer's collider enters this trigger. It then latches, so later
 * entries do nothing.
 */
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

    private void OnTriggerEnter2D(Collider2D col)
    {
        if(_activateables == null || _activateables.Length <=0 || _activated) { return; }

        if(col.gameObject.GetComponent<PlatformerPlayer>())
        {
            foreach (var activateable in _activateables)
            {
                // Null or destroyed entries in the array are skipped.
                if(!activateable) { continue; }

                var children = activateable.GetComponentsInChildren<Activateable>();
                foreach (var child in children)
                {
                    child.CannotActivateYet = false;
                }
                activateable.CannotActivateYet = false;
            }
            _activated = true;
        }
    }
}
