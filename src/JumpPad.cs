/*
 * Launches any rigidbody entering the trigger toward _jumpTarget by replacing its velocity with
 * the normalized direction times _force; a target offset of (3, 4) with force 10 gives velocity
 * (6, 8).
 */
using UnityEngine;

public class JumpPad : MonoBehaviour
{
    [SerializeField]
    private Transform _jumpTarget;
    [SerializeField]
    private float _force;
    [SerializeField]
    private Animator _animator;

    private Collider2D _jumpZone;

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if(_jumpTarget == null)
        {
            return;
        }

        if (col.attachedRigidbody != null)
        {
            Vector2 diff = (_jumpTarget.position - transform.position).normalized;

            col.attachedRigidbody.velocity = diff * _force;

            // The bounce sound plays only when an animator is assigned.
            if (_animator)
            {
                _animator.SetTrigger("Bounce");
                AudioController.Play("Jumppad_One");
            }
        }
    }
}
