// Stand-in for the Unity engine's 2D collision report (UnityEngine.Collision2D), built by Physics2D.Step.
namespace UnityEngine
{
    public class Collision2D
    {
        private readonly Collider2D _collider;
        private readonly Collider2D _otherCollider;
        private readonly Rigidbody2D _rigidbody;
        private readonly Rigidbody2D _otherRigidbody;
        private readonly Vector2 _relativeVelocity;

        internal Collision2D(Collider2D collider, Collider2D otherCollider, Rigidbody2D rigidbody,
            Rigidbody2D otherRigidbody, Vector2 relativeVelocity)
        {
            _collider = collider;
            _otherCollider = otherCollider;
            _rigidbody = rigidbody;
            _otherRigidbody = otherRigidbody;
            _relativeVelocity = relativeVelocity;
        }

        // The other object's collider and body; otherCollider/otherRigidbody are the receiver's own.
        public Collider2D collider => _collider;
        public Collider2D otherCollider => _otherCollider;
        public Rigidbody2D rigidbody => _rigidbody;
        public Rigidbody2D otherRigidbody => _otherRigidbody;
        public Vector2 relativeVelocity => _relativeVelocity;
        public GameObject gameObject => _rigidbody != null ? _rigidbody.gameObject : (_collider != null ? _collider.gameObject : null);
        public Transform transform => gameObject != null ? gameObject.transform : null;
    }
}
