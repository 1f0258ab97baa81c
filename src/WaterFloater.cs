/*
 * Makes water act on bodies inside the trigger. Entering and leaving switch a Floatable's gravity
 * through StartFloat and EndFloat. While inside, any rigidbody below the water's top is pushed up
 * with a force that shrinks with depth, and its vertical speed is limited.
 */
using UnityEngine;

public class WaterFloater : MonoBehaviour
{
    [SerializeField]
    private float _floatForce = 100;
    [SerializeField]
    private float _gravityScale = 0.5f;

    private Collider2D _collider2D;
    private float _originalGravity;
    private float _currentFloatVelocity;

    private void Start()
    {
        _collider2D = GetComponent<Collider2D>();
    }

    private void OnTriggerEnter2D(Collider2D hit)
    {
        // A collider without a rigidbody has nothing to float.
        var floatable = hit.attachedRigidbody ? hit.attachedRigidbody.GetComponent<Floatable>() : null;
        if(floatable)
        {
            floatable.StartFloat(_gravityScale);
        }
    }

    private void OnTriggerExit2D(Collider2D hit)
    {
        var floatable = hit.attachedRigidbody ? hit.attachedRigidbody.GetComponent<Floatable>() : null;
        if(floatable)
        {
            floatable.EndFloat();
        }
    }

    public void OnTriggerStay2D(Collider2D collision)
    {
        var floatable = collision.attachedRigidbody ? collision.attachedRigidbody.GetComponent<Floatable>() : null;
        if(floatable)
        {
            floatable.StayFloat();
        }

        if (collision.attachedRigidbody != null)
        {
            Collider2D collider = collision.attachedRigidbody.GetComponent<Collider2D>();

            if (_collider2D.bounds.max.y > collision.attachedRigidbody.transform.position.y)
            {
                var height = _collider2D.bounds.size.y;
                var idealVel = Mathf.Sqrt(2 * collision.attachedRigidbody.gravityScale * (_collider2D.bounds.max.y - collision.attachedRigidbody.transform.position.y));
                // force is _floatForce * (1 - depth / (0.7 * height)). With force 100, height 2
                // and depth 0.7 it is 50; at depth 1.4 it is 0, and deeper it turns negative.
                var force = _floatForce - (_collider2D.bounds.max.y - collision.attachedRigidbody.transform.position.y) / (height * 0.7f) * _floatForce;
                
                // A body falling at 6 units/s or faster is set to 0.45 of its vertical speed
                // before the push, so -10 becomes -4.5.
                if (collision.attachedRigidbody.velocity.y <= -6)
                {
                    VectorTools.VelocityY(collision.attachedRigidbody, (0.45f * collision.attachedRigidbody.velocity.y));
                }

                collision.attachedRigidbody.AddForce(new Vector2(0, force));
                // The vertical speed is then held between -6 and 0.2, which caps how fast the push
                // can lift a body out.
                VectorTools.VelocityY(collision.attachedRigidbody, Mathf.Clamp(collision.attachedRigidbody.velocity.y, -6, 0.2f));
            }
        }
    }    
}
