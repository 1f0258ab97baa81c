// Stand-in for the Unity engine's 2D ray cast result (UnityEngine.RaycastHit2D).
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        private Collider2D m_Collider;
        private Vector2 m_Point;
        private Vector2 m_Normal;
        private float m_Distance;
        private float m_Fraction;

        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance, float fraction)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
            m_Fraction = fraction;
        }

        public Collider2D collider => m_Collider;
        public Vector2 point => m_Point;
        public Vector2 normal => m_Normal;
        public float distance => m_Distance;
        public float fraction => m_Fraction;
        public Rigidbody2D rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;

        // True only when something was hit.
        public static implicit operator bool(RaycastHit2D hit) => hit.m_Collider != null;
    }
}
