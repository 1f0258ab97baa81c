/*
 * Flips the sprite each LateUpdate by comparing the current x with the previous frame's. Moving
 * left sets flipX, any other frame clears it, and _inverted reverses the result.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class FaceDirection : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _renderer;
    [SerializeField]
    private bool _inverted;

    private Vector2 _previousPoint;

    private void Start()
    {
    }

    private void LateUpdate()
    {
        _renderer.flipX = transform.position.x < _previousPoint.x;
        _renderer.flipX = _inverted ? !_renderer.flipX : _renderer.flipX;
        _previousPoint = transform.position;
    }
}
