// Stand-in for the Unity engine's 2D collision report (UnityEngine.Collision2D), built by Physics2D.Step.
namespace UnityEngine
{
    public class Collision2D
    {
        private readonly Rigidbody2D _rigidbody;

        internal Collision2D(Collider2D collider, Collider2D otherCollider, Rigidbody2D rigidbody,
            Rigidbody2D otherRigidbody, Vector2 relativeVelocity)
        {
            _rigidbody = rigidbody;
        }

        public Rigidbody2D rigidbody => _rigidbody;
    }
}
