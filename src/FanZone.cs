/*
 * Pushes rigidbodies in the trigger toward _fanDirection every physics step. Bodies on the ground
 * layer are skipped, and so are bodies whose straight line from the fan is blocked by ground.
 */
using UnityEngine;

public class FanZone : MonoBehaviour
{
    [SerializeField]
    private Transform _fanDirection;

    [SerializeField]
    private float _force;

    private void Start()
    {
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        if(col.gameObject.layer == LayerMask.NameToLayer(Layers.Ground))
        {
            return;
        }
        RaycastHit2D hit = Physics2D.Linecast(transform.position, col.transform.position, LayerMask.GetMask(Layers.Ground));
        if(hit)
        {
            return;
        }

		if (col.attachedRigidbody)
		{
			// diff is not normalized, so the push grows with the marker's distance: a marker 2
			// units away doubles the effect of _force.
			Vector3 diff = _fanDirection.position - transform.position;

			col.attachedRigidbody.AddForce(_force * diff);
			VectorTools.VelocityY(col.attachedRigidbody, 0.0f);
		}
	}
}
