// Stand-in for the Unity engine's 2D polygon collider (UnityEngine.PolygonCollider2D).
namespace UnityEngine
{
    public class PolygonCollider2D : Collider2D
    {
        // A unit square until points are given.
        private Vector2[] _points =
        {
            new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f)
        };

        // Bounds cover every point; the shape inside is not tested.
        internal override void GetLocalRect(out Vector2 min, out Vector2 max)
        {
            if (_points == null || _points.Length == 0)
            {
                min = Vector2.zero;
                max = Vector2.zero;
                return;
            }
            min = _points[0];
            max = _points[0];
            foreach (Vector2 p in _points)
            {
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
        }
    }
}
