// Stand-in for the Unity engine's 2D collider base class (UnityEngine.Collider2D).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        private bool _isTrigger;
        private Vector2 _offset;

        public bool isTrigger { get => _isTrigger; set => _isTrigger = value; }

        public Vector2 offset { get => _offset; set => _offset = value; }

        // The body on this object or the nearest parent that has one.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                Transform t = transform;
                while (t != null)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                    t = t.parent;
                }
                return null;
            }
        }

        // World axis-aligned bounds of the shape, following the transform's position, rotation and scale.
        public Bounds bounds
        {
            get
            {
                GetLocalRect(out Vector2 min, out Vector2 max);
                return ToWorld(transform, min + _offset, max + _offset);
            }
        }

        // The shape's local rectangle before the offset; a bare collider is a point.
        internal virtual void GetLocalRect(out Vector2 min, out Vector2 max)
        {
            min = Vector2.zero;
            max = Vector2.zero;
        }

        internal static Bounds ToWorld(Transform t, Vector2 min, Vector2 max)
        {
            Vector3 a = t.TransformPoint(new Vector3(min.x, min.y, 0f));
            Vector3 b = t.TransformPoint(new Vector3(max.x, min.y, 0f));
            Vector3 c = t.TransformPoint(new Vector3(min.x, max.y, 0f));
            Vector3 d = t.TransformPoint(new Vector3(max.x, max.y, 0f));
            float minX = Mathf.Min(Mathf.Min(a.x, b.x), Mathf.Min(c.x, d.x));
            float maxX = Mathf.Max(Mathf.Max(a.x, b.x), Mathf.Max(c.x, d.x));
            float minY = Mathf.Min(Mathf.Min(a.y, b.y), Mathf.Min(c.y, d.y));
            float maxY = Mathf.Max(Mathf.Max(a.y, b.y), Mathf.Max(c.y, d.y));
            float z = t.position.z;
            return new Bounds(new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, z),
                new Vector3(maxX - minX, maxY - minY, 0f));
        }
    }
}
