using UnityEngine;

/// <summary>
/// Returns a random child's position, not the closest point, so a RestArea needs at least one
/// child. refPoint is unused.
/// </summary>
[RequireComponent(typeof(PolygonCollider2D))]
public class RestArea : MonoBehaviour
{
    private PolygonCollider2D _collider;

    private void Awake()
    {
        _collider = GetComponent<PolygonCollider2D>();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public Vector3 ClosestPoint(Vector2 refPoint)
    {
        return transform.GetChild(Random.Range(0, transform.childCount)).position;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
