/*
 * While IsMoving and a target is set, smooth-damps each frame toward the target plus an offset.
 * That offset is Offset when nonzero, otherwise a fresh random point in the _spread-scaled unit
 * sphere, so idle followers jitter around the target.
 */
using UnityEngine;

public class Follower : MonoBehaviour
{
    [SerializeField]
    private Transform _target;

    [SerializeField]
    private float _travelTime = 1.3f;

    [SerializeField]
    private Vector3 _spread;

    private Vector3 _velocity;

    private Vector3 _offset = Vector3.zero;

    public Transform Target { get => _target; set => _target = value; }
    public bool IsMoving { get; set; }
    public Vector3 Spread { get => _spread; }
    /// <summary>
    /// Roughly how long SmoothDamp takes to close the gap; smaller values follow more tightly.
    /// </summary>
    public float TravelTime { get => _travelTime; set => _travelTime = value; }
    public Vector3 Offset { get => _offset; set => _offset = value; }

    void Start()
    {
    }

    void Update()
    {
        if(_target != null && IsMoving)
        {
            Vector3 offsetVector = (_offset == Vector3.zero) ? Vector3.Scale(_spread, Random.insideUnitSphere) : _offset;

            // Smooth over to the target
            transform.position = Vector3.SmoothDamp(transform.position, _target.position + offsetVector, ref _velocity, _travelTime);
        }
    }
}
