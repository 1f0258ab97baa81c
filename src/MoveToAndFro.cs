/*
 * Moves between two transforms once activated, heading first to _startLocation, and carries
 * colliding rigidbodies along. Each fixed step advances by _speed times the step time and reverses
 * on arrival. Every rider in _otherBodies is shifted by the same displacement, and riders are
 * tracked through collision enter and exit.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveToAndFro : Activateable
{
    [SerializeField]
    private Transform _startLocation;
    [SerializeField]
    private Transform _endLocation;
    [SerializeField]
    private float _speed;

    private Rigidbody2D _rigidbody;
    private Vector2 _previousPos;
    private Vector2 _currentVelocity;
    private List<Rigidbody2D> _otherBodies;

    private bool _movingToStart = true;

    private void Start()
    {
          _otherBodies = new List<Rigidbody2D>();
        _rigidbody = GetComponent<Rigidbody2D>();
        _previousPos = transform.position;
    }

    public override void Activate()
    {
        // FixedUpdate only checks that the count is at least 1, so the first call starts the
        // motion and later calls change nothing here.
        _activationCount++;
    }

    private void FixedUpdate()
    {
        if (_activationCount >= 1)
        {
            Vector3 targetLocation = _movingToStart ? _startLocation.position : _endLocation.position;
            // MoveTowards never overshoots, so the target is reached exactly, which the <= 0
            // distance checks below rely on. With speed 2 and a 0.02 s step, each step covers 0.04
            // units.
            Vector2 newPos = Vector2.MoveTowards(transform.position, targetLocation, _speed * Time.deltaTime);
            // _previousPos starts where the object stands, so the first step moves from there.
            _currentVelocity = (newPos - _previousPos) / Time.deltaTime;
            
            if(_rigidbody)
            {
                // With a rigidbody, MovePosition lets physics move the body; without one, the
                // transform is set directly.
                _rigidbody.MovePosition(newPos);
            }
            else
            {
                transform.position = newPos;
            }
            
            if(_movingToStart && Vector2.Distance(_startLocation.position, transform.position) <= 0.0f)
            {
                _movingToStart = false;
            }
            else if(!_movingToStart && Vector2.Distance(_endLocation.position, transform.position) <= 0.0f)
            {
                _movingToStart = true;
            }
            
            _previousPos = transform.position;

            if (_otherBodies != null && _otherBodies.Count > 0)
            {
                foreach (Rigidbody2D rigidbody in _otherBodies)
                {
                    // Moves riders by the platform's step, so they ride at its speed and keep their
                    // own velocity.
                    rigidbody.position += _currentVelocity * Time.deltaTime;
                }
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
