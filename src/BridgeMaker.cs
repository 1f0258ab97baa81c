/*
 * Builds a chain of physics segments between two anchor transforms. The segments are spaced evenly
 * from the left anchor's lower right corner toward the bottom of the right anchor. Start performs
 * the first build, and OnValidate rebuilds during play whenever inspector values change,
 * destroying the old segments first. Each segment is hinged to the next, and the first is frozen
 * in place.
 */
using UnityEngine;

public class BridgeMaker : MonoBehaviour
{
    [SerializeField]
    private Transform _left;

    [SerializeField]
    private Transform _right;

    [Range(1, 20)]
    [SerializeField]
    private int _segments;

    [SerializeField]
    private GameObject _segmentPrefab;

    [SerializeField]
    private float _linearDrag;

    [SerializeField]
    private float _mass = 1.0f;

    private GameObject[] _segmentObjects;

    private Vector3 _prevLeft;

    private Vector3 _prevRight;

    private bool _started = false;

    // Use this for initialization
    void Start()
    {
        _started = true;
        ReinitializeBridge();
    }

    public void ReinitializeBridge()
    {
        if (_segmentObjects != null)
        {
            foreach (var segment in _segmentObjects)
            {
                Destroy(segment);
            }
            _segmentObjects = null;
        }
        _prevLeft = _left.localPosition;
        _prevRight = _right.localPosition;
        _segmentObjects = new GameObject[_segments];
        // Example: a start at x 0, an end at x 10 and 5 segments give an offset of 2 and segments
        // at x 0, 2, 4, 6 and 8, so no segment sits on the end point itself.
        Vector3 curPos = _left.position;
        Vector3 endPos = _right.position;
        if (_left.GetComponent<SpriteRenderer>())
        {
            curPos.x += _left.GetComponent<SpriteRenderer>().bounds.extents.x;
            curPos.y -= _left.GetComponent<SpriteRenderer>().bounds.extents.y;
        }
        if (_right.GetComponent<SpriteRenderer>())
        {
            endPos.y -= _right.GetComponent<SpriteRenderer>().bounds.extents.y;
        }
        Vector3 offset = (endPos - curPos) / _segments;
        for (int i = 0; i < _segments; ++i)
        {
            GameObject segment = Instantiate(_segmentPrefab, curPos, Quaternion.identity);
            segment.transform.SetParent(gameObject.transform);
            _segmentObjects[i] = segment;
            Rigidbody2D segmentBody = segment.GetComponent<Rigidbody2D>();
            // set segment initial properties
            if (_mass > 0)
            {
                // A mass of zero or less keeps the prefab's own mass, and a negative drag below
                // likewise keeps the prefab's drag.
                segmentBody.mass = _mass;
            }
            if (_linearDrag >= 0)
            {
                segmentBody.drag = _linearDrag;
            }
            if (i > 0)
            {
                // The previous segment's hinge is connected to this body, so every segment needs a
                // HingeJoint2D for the chain to form; the last segment's hinge gets no connected
                // body.
                _segmentObjects[i - 1].GetComponent<HingeJoint2D>().connectedBody = segmentBody;
            }
            if (i == 0)
            {
                // Freezing the first segment holds the start of the chain at the left anchor.
                segmentBody.constraints = RigidbodyConstraints2D.FreezeAll;
            }
            curPos += offset;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnValidate()
    {
        print("[BM] On validate");
        // _started stops inspector edits from building the bridge before Start has run.
        if (Application.isPlaying && _started)
        {
            ReinitializeBridge();
        }
    }

    private void OnDrawGizmos()
    {
        if (_left && _right)
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(_left.position, _right.position);
        }
    }
}
