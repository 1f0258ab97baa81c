/*
 * Flies a butterfly between RestArea zones. When a PlatformerPlayer enters its trigger while it
 * rests, it picks a random other RestArea in the scene, takes a point from it and builds a
 * jittered Bezier path to that point with BGCurve. Update advances a distance ratio along the path
 * at _moveSpeed, flips the sprite to face its travel, and returns to idle on arrival.
 */
using UnityEngine;
using BansheeGz.BGSpline.Components;
using BansheeGz.BGSpline.Curve;

public class ButterflyMovement : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;


    [SerializeField]
    private RestArea _currentRestArea;

    [SerializeField]
    private float _moveSpeed = 3.0f;

    [SerializeField]
    private SpriteRenderer _renderer;

    

    private bool _flyingToNextArea;

    private Vector2 _restPoint = Vector2.zero;
    private Vector2 _previousPoint;

    private BGCurve _path;
    private bool _endDirectionLeft = false;

    float _movementProgress = 0.0f;
    float _pathDistance;

    void Awake()
    {
        // Replaces any Inspector-assigned renderer with the one on this object.
        _renderer = GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        _currentRestArea.ClosestPoint(transform.position);
    }

    // Update is called once per frame
    void Update()
    {
        if (_flyingToNextArea)
        {
            // Increase until we get where we want to be:
            _movementProgress += Time.deltaTime / (_pathDistance / _moveSpeed);
            transform.position = _path.GetComponent<BGCcMath>().CalcPositionByDistanceRatio(_movementProgress);

            _renderer.flipX = transform.position.x < _previousPoint.x;

            // Arrival needs exact equality with the rest point, which is the curve's final point.
            if (new Vector2(transform.position.x, transform.position.y) == _restPoint)
            {
                _flyingToNextArea = false;

                _animator.SetTrigger("Idle");
                _renderer.flipX = _endDirectionLeft;
            }

            _previousPoint = transform.position;
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.GetComponent<PlatformerPlayer>() && !_flyingToNextArea)
        {
            // Select a restArea
            RestArea[] restAreas = FindObjectsOfType<RestArea>();
            // Indices of every rest area except the current one, so the scene needs at least two
            // RestAreas and the current one must be among them.
            int[] areasAllowed = new int[restAreas.Length - 1];
            int index = 0;
            int allIndex = 0;
            foreach (var restArea in restAreas)
            {
                if (restArea == _currentRestArea) allIndex++;
                else
                {
                    areasAllowed[index] = allIndex;
                    ++allIndex;
                    index++;
                }

            }
            
            RestArea nextArea = restAreas[areasAllowed[Random.Range(0, areasAllowed.Length)]];

            _currentRestArea = nextArea;

            _restPoint = _currentRestArea.ClosestPoint(transform.position);

            // The facing on arrival depends on which side of the area's centre the rest point
            // lies.
            if (_restPoint.x > _currentRestArea.transform.position.x)
            {
                _endDirectionLeft = true;
            }
            else
            {
                _endDirectionLeft = false;
            }

            // Start moving that way
            _animator.SetTrigger("Flying");
            _flyingToNextArea = true;

            // Reset path progress
            _movementProgress = 0.0f;

            if(_path == null)
            {
                // Created once and reused; each flight clears it before adding points.
                _path = new GameObject("ButterflyPath", new System.Type[] { typeof(BGCurve) }).GetComponent<BGCurve>();
                _path.transform.position = transform.position;
                _path.gameObject.AddComponent<BGCcMath>();
            }

            _path.Clear();

            // Determine main points
            Vector2 startPoint = transform.position;

            // The start control point is a unit step in a random direction within the positive x/y
            // quadrant.
            Vector2 controlPoint = startPoint + new Vector2(Random.value, Random.value).normalized;
            _path.AddPoint(new BGCurvePoint(_path, transform.position, BGCurvePoint.ControlTypeEnum.BezierSymmetrical, controlPoint, controlPoint, true));

            // Add mid-point
            for (int i = 0; i < 10; ++i)
            {
                // Ten points evenly spaced from the start, beginning at the start itself. A
                // 10-unit trip gives points at 0, 1, …, 9 units, each then shifted up or down by
                // up to 1.7 with its own random unit control offset.
                Vector2 midPoint = startPoint + ((_restPoint - startPoint).normalized * ((i)*((_restPoint-startPoint).magnitude / 10.0f)));

                controlPoint = midPoint + new Vector2(Random.value - 0.5f, Random.value - 0.5f).normalized;

                float yJitter = 1.7f * Random.value * ((Random.value > 0.5) ? -1 : 1);
                midPoint.y += (yJitter);
                _path.AddPoint(new BGCurvePoint(_path, midPoint, BGCurvePoint.ControlTypeEnum.BezierSymmetrical, controlPoint, controlPoint, true));
            }

            // The end point reuses the control point computed for the last mid-point.
            _path.AddPoint(new BGCurvePoint(_path, _restPoint, BGCurvePoint.ControlTypeEnum.BezierSymmetrical, controlPoint, controlPoint, true));

            // The cached length turns speed into ratio progress in Update.
            _pathDistance = _path.GetComponent<BGCcMath>().GetDistance();
        }
    }
}
