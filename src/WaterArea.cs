/*
 * Simulates a 2D water surface as a row of spring nodes laid out between four marker transforms.
 * SpawnWater builds the nodes, one filled mesh, a line renderer and a trigger box per edge, and a
 * trigger over the whole surface. Start calls it with the markers' positions. Each FixedUpdate
 * pulls node heights toward the rest height, spreads the motion to neighbours and redraws lines
 * and mesh. Splash injects motion by setting one node's velocity. The node arrays share one index,
 * and edge i joins node i to node i+1.
 */
using UnityEngine;

public class WaterArea : MonoBehaviour
{
    /// <summary>
    /// Scales how strongly a node's offset from the rest height becomes acceleration each physics
    /// step.
    /// </summary>
    [SerializeField]
    private float _springConstant = .02f;

    /// <summary>
    /// Fraction of a node's velocity removed each step as damping.
    /// </summary>
    [SerializeField]
    private float _damping = 0.04f;

    /// <summary>
    /// Fraction of the height difference with each neighbour passed to that neighbour per spreading
    /// pass.
    /// </summary>
    [SerializeField]
    private float _spread = 0.05f;

    private float[] _xPositions;

    private float[] _yPositions;

    private float[] _velocities;

    private float[] _accelerations;

    private LineRenderer _body;

    private GameObject[] _meshObjects;

    private Mesh[] _meshes;

    private LineRenderer[] _lineRenderers;

    private GameObject[] _colliders;

    [SerializeField]
    private GameObject _splashPrefab;

    [SerializeField]
    private Material _material;

    [SerializeField]
    private GameObject _waterMeshPrefab;

    private const float Z = -1f;

    /// <summary>
    /// Rest height of the surface, set to top in SpawnWater.
    /// </summary>
    private float _baseHeight;

    [SerializeField]
    private float _left;

    [SerializeField]
    private float _width;

    [SerializeField]
    private float _top;

    [SerializeField]
    private float _bottom;

    [SerializeField]
    private Transform _leftPoint;

    [SerializeField]
    private Transform _rightPoint;

    [SerializeField]
    private Transform _topPoint;

    [SerializeField]
    private Transform _bottomPoint;

    [SerializeField]
    private float _waterLineWidth;

    /// <summary>
    /// Edges per unit of rounded width.
    /// </summary>
    [SerializeField]
    private int _edgeCountMultiplier;

    /// <summary>
    /// Frozen end nodes keep their height; their velocity is still updated but never applied to it.
    /// </summary>
    [SerializeField]
    private bool _freezeLeftMost;

    [SerializeField]
    private bool _freezeRightMost;

    private Collider2D _wholeWaterCollider;

    private int _edgeCount;

    private void Start()
    {
        SpawnWater(_leftPoint.position.x,
                   _rightPoint.position.x - _leftPoint.position.x,
                   _topPoint.position.y,
                   _bottomPoint.position.y
                  );
    }

    public void SpawnWater(float left, float width, float top, float bottom)
    {
        // Example: width 4.4 and multiplier 3 give 4 × 3 = 12 edges and 13 nodes spaced 4.4 / 12
        // apart.
        _edgeCount = Mathf.RoundToInt(width) * _edgeCountMultiplier;
        int nodeCount = _edgeCount + 1;
        _xPositions = new float[nodeCount];
        _yPositions = new float[nodeCount];
        _velocities = new float[nodeCount];
        _accelerations = new float[nodeCount];

        _meshObjects = new GameObject[_edgeCount];
        _meshes = new Mesh[_edgeCount];
        _lineRenderers = new LineRenderer[_edgeCount];
        _colliders = new GameObject[_edgeCount];

        _baseHeight = top;

        for (int i = 0; i < nodeCount; i++)
        {
            _yPositions[i] = top;
            _xPositions[i] = left + width * i / (_edgeCount);
            _accelerations[i] = 0;
            _velocities[i] = 0;
        }

        _meshes[0] = new Mesh();
        _meshObjects[0] = Instantiate(_waterMeshPrefab, Vector3.zero, Quaternion.identity);
        _meshObjects[0].GetComponent<MeshRenderer>().sortingOrder = -2;
        _meshObjects[0].transform.SetParent(transform);

        // Node i's surface point goes at index 2i and its bottom point at 2i+1; each edge gets two
        // triangles from its four corners.
        Vector3[] vertices = new Vector3[(_edgeCount + 1) * 2];
        int[] triangles = new int[_edgeCount * 2 * 3];
        vertices[_edgeCount + 1 + 2 - 1] = new Vector3(_xPositions[nodeCount - 1], bottom, Z);
        for (int i = 0; i < _edgeCount; i++)
        {
            if (i == 0)
            {
                vertices[1] = new Vector3(_xPositions[i], bottom, Z);
                vertices[0] = new Vector3(_xPositions[i], _yPositions[i], Z);
            }
            vertices[i * 2 + 2] = new Vector3(_xPositions[i + 1], _yPositions[i + 1], Z);
            vertices[i * 2 + 3] = new Vector3(_xPositions[i + 1], bottom, Z);
            _lineRenderers[i] = new GameObject("Line" + i).AddComponent<LineRenderer>();
            _lineRenderers[i].transform.SetParent(transform);
            _lineRenderers[i].sharedMaterial = _material;
            _lineRenderers[i].sharedMaterial.renderQueue = 3000;
            _lineRenderers[i].positionCount = 2;
            _lineRenderers[i].startWidth = _waterLineWidth;
            _lineRenderers[i].endWidth = _waterLineWidth;
            _lineRenderers[i].sortingOrder = -1;
            _lineRenderers[i].SetPosition(0, new Vector3(_xPositions[i], _yPositions[i], Z));
            _lineRenderers[i].SetPosition(1, new Vector3(_xPositions[i + 1], _yPositions[i + 1], Z));
            Vector2[] uv = new Vector2[4];
            uv[0] = new Vector2(0, 1);
            uv[1] = new Vector2(1, 1);
            uv[2] = new Vector2(0, 0);
            uv[3] = new Vector2(1, 0);

            triangles[i * 6 + 0] = i * 2 + 1;
            triangles[i * 6 + 1] = i * 2 + 0;
            triangles[i * 6 + 2] = i * 2 + 2;
            triangles[i * 6 + 3] = i * 2 + 2;
            triangles[i * 6 + 4] = i * 2 + 3;
            triangles[i * 6 + 5] = i * 2 + 1;
            _colliders[i] = new GameObject();
            _colliders[i].name = "Trigger";
            _colliders[i].AddComponent<BoxCollider2D>();
            _colliders[i].transform.SetParent(transform);
            // Each trigger is centred on its edge half a unit below the surface and scaled to the
            // edge width, so its box covers the top unit of water under that edge.
            _colliders[i].transform.position = new Vector3(left + width * (i + 0.5f) / _edgeCount, top - 0.5f, 0f);
            _colliders[i].transform.localScale = new Vector3(width / _edgeCount, 1f, 1f);
            _colliders[i].GetComponent<BoxCollider2D>().isTrigger = true;
            _colliders[i].AddComponent<WaterDetector>();
        }

        _meshes[0].vertices = vertices;
        _meshes[0].triangles = triangles;
        _meshObjects[0].GetComponent<MeshFilter>().mesh = _meshes[0];
        _wholeWaterCollider = new GameObject("WholeWater").AddComponent<BoxCollider2D>();
        _wholeWaterCollider.transform.SetParent(transform);
        // One box spanning the whole width carries the WaterFloater.
        _wholeWaterCollider.transform.position = new Vector3(left + width * 0.5f, top - 0.5f, 0f);
        _wholeWaterCollider.transform.localScale = new Vector3(width, 1f, 1f);
        _wholeWaterCollider.isTrigger = true;
        _wholeWaterCollider.gameObject.AddComponent<WaterFloater>();
        UpdateMeshes(forced: true);
    }

    /// <summary>
    /// Replaces only vertex positions and keeps the triangles from SpawnWater, so the edge count
    /// must not change in between. Bottom vertices follow the current _bottomPoint height, not the
    /// bottom passed to SpawnWater.
    /// </summary>
    private void UpdateMeshes(bool forced = false)
    {
        Vector3[] vertices = new Vector3[(_edgeCount + 1) * 2];
        for (int i = 0; i < _edgeCount; i++)
        {
            if (i == 0)
            {
                vertices[1] = new Vector3(_xPositions[i], _bottomPoint.position.y, Z);
                vertices[0] = new Vector3(_xPositions[i], _yPositions[i], Z);
            }
            vertices[i * 2 + 3] = new Vector3(_xPositions[i + 1], _bottomPoint.position.y, Z);
            vertices[i * 2 + 2] = new Vector3(_xPositions[i + 1], _yPositions[i + 1], Z);
        }

        _meshes[0].vertices = vertices;
    }

    /// <summary>
    /// Per node, acceleration = -(k × offset + damping × velocity), and height moves by the old
    /// velocity before the velocity is updated; e.g. k 0.02, damping 0.04 and a node 1 above rest
    /// at velocity 0 give acceleration -0.02.
    /// </summary>
    private void FixedUpdate()
    {
        for (int i = 0; i < _xPositions.Length; i++)
        {
            float force = _springConstant * (_yPositions[i] - _baseHeight) + _velocities[i] * _damping;
            _accelerations[i] = -force; //Force and Acceleration are proportional, f=ma if m=1, f=a
            if ((i == 0 && !_freezeLeftMost) ||
                (i == _xPositions.Length - 1 && !_freezeRightMost) ||
                (i > 0 && i < _xPositions.Length - 1))
            {
                _yPositions[i] += _velocities[i];
            }
            _velocities[i] += _accelerations[i];
            if (i < _xPositions.Length - 1)
            {
                _lineRenderers[i].SetPosition(0, new Vector3(_xPositions[i], _yPositions[i], Z));
                _lineRenderers[i].SetPosition(1, new Vector3(_xPositions[i + 1], _yPositions[i + 1], Z));
            }
        }

        // Deltas are collected in one loop and applied to heights in the next, so within a pass
        // every delta is computed from the heights before that pass.
        float[] leftDeltas = new float[_xPositions.Length];
        float[] rightDeltas = new float[_xPositions.Length];

        // Spread the wave a little
        for (int j = 0; j < 8; ++j)
        {
            for (int i = 0; i < _xPositions.Length; i++)
            {
                if (i > 0)
                {
                    // Example: spread 0.05 with node i 1 above node i-1 adds 0.05 to that
                    // neighbour's velocity now and to its height in the second loop.
                    leftDeltas[i] = _spread * (_yPositions[i] - _yPositions[i - 1]);
                    _velocities[i - 1] += leftDeltas[i];
                }
                if (i < _xPositions.Length - 1)
                {
                    rightDeltas[i] = _spread * (_yPositions[i] - _yPositions[i + 1]);
                    _velocities[i + 1] += rightDeltas[i];
                }
            }

            // Each pass moves the heights, so the next pass spreads from where they now are;
            // frozen end nodes keep their height.
            for (int i = 0; i < _xPositions.Length; i++)
            {
                // i > 1 skips the leftmost node as a target only when it is frozen; the right-side
                // condition mirrors this for the last node.
                if (i > 0 && (i > 1 || !_freezeLeftMost))
                {
                    _yPositions[i - 1] += leftDeltas[i];
                }
                if (i < _xPositions.Length - 1 && (i < _xPositions.Length - 2 || !_freezeRightMost))
                {
                    _yPositions[i + 1] += rightDeltas[i];
                }
            }
        }

        UpdateMeshes();
    }

    /// <summary>
    /// Maps xPos to the nearest node by its fraction of the span and replaces that node's velocity,
    /// ignoring positions outside the surface; e.g. 13 nodes from x 0 to 4 and xPos 1 give 12 ×
    /// 0.25 = node 3.
    /// </summary>
    public void Splash(float xPos, float velocity)
    {
        if (xPos >= _xPositions[0] && xPos <= _xPositions[_xPositions.Length - 1])
        {
            xPos -= _xPositions[0];

            int index = Mathf.RoundToInt((_xPositions.Length - 1) * (xPos / (_xPositions[_xPositions.Length - 1] - _xPositions[0])));
            _velocities[index] = velocity;
        }
    }

    private void Update()
    {
    }
}
