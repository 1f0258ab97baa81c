/*
 * Works out this object's velocity from how far its transform moved since the last physics step
 * and damps the vertical part to 0.3. It then adds that velocity to every rigidbody touching it,
 * so riders follow motion driven by something else.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    private Vector2 _previousPos;
    private Vector2 _currentVelocity;
    private List<Rigidbody2D> _otherBodies;

    private void Start()
    {
        _otherBodies = new List<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        Vector2 thisPos = transform.position;
        
        _currentVelocity = (thisPos - _previousPos) / Time.deltaTime;
        _currentVelocity.y *= 0.3f;
        _previousPos = transform.position;

        // Steps of 0.01 units/s or less add nothing. A 0.1 unit x move in a 0.02 s step adds 5
        // units/s to each rider for that step.
        if (_otherBodies != null && _otherBodies.Count > 0 && _currentVelocity.magnitude > 0.01f)
        {
            foreach(Rigidbody2D rigidbody in _otherBodies)
            {
                rigidbody.velocity += _currentVelocity;
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.rigidbody)
        {
            _otherBodies.Add(collision.rigidbody);
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.rigidbody)
        {
            _otherBodies.Remove(collision.rigidbody);
        }
    }
}
