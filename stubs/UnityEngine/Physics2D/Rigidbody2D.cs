// Stand-in for the Unity engine's 2D rigid body (UnityEngine.Rigidbody2D), integrated by Physics2D.Step.
namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    [System.Flags]
    public enum RigidbodyConstraints2D
    {
        /// <summary>
        /// Unity's enum also has FreezeRotation = 4, which is absent here, although FreezeAll keeps
        /// Unity's value of 7.
        /// </summary>
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeAll = 7
    }

    /// <summary>
    /// Every body here acts as dynamic, because the stub has no body type, while Unity's
    /// Rigidbody2D can also be kinematic or static and has angular motion.
    /// </summary>
    public class Rigidbody2D : Component
    {
        private Vector2 _velocity;
        private float _gravityScale = 1f;
        private float _mass = 1f;
        private float _drag;
        private bool _simulated = true;
        private RigidbodyConstraints2D _constraints = RigidbodyConstraints2D.None;
        private Vector2 _force;
        private bool _hasMoveTarget;
        private Vector2 _moveTarget;

        public Vector2 velocity { get => _velocity; set => _velocity = value; }
        public float gravityScale { get => _gravityScale; set => _gravityScale = value; }
        public float mass { get => _mass; set => _mass = value > 0f ? value : 0.0001f; }
        public float drag { get => _drag; set => _drag = Mathf.Max(0f, value); }
        public bool simulated { get => _simulated; set => _simulated = value; }
        public RigidbodyConstraints2D constraints { get => _constraints; set => _constraints = value; }

        public Vector2 position
        {
            get => transform.position;
            set
            {
                Vector3 p = transform.position;
                transform.position = new Vector3(value.x, value.y, p.z);
            }
        }

        // Force is gathered until the next physics step; an impulse changes the velocity at once.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
            {
                _velocity += force / _mass;
            }
            else
            {
                _force += force;
            }
        }

        // The body goes there in the next physics step.
        public void MovePosition(Vector2 position)
        {
            _hasMoveTarget = true;
            _moveTarget = position;
        }

        internal bool PositionFrozen =>
            (_constraints & RigidbodyConstraints2D.FreezePosition) == RigidbodyConstraints2D.FreezePosition;

        // One physics step for this body: returns how far it moved.
        internal Vector2 Integrate(float dt, Vector2 gravity)
        {
            Vector2 force = _force;
            _force = Vector2.zero;
            if (!_simulated)
            {
                _hasMoveTarget = false;
                return Vector2.zero;
            }

            Vector2 start = position;
            if (_hasMoveTarget)
            {
                _hasMoveTarget = false;
                position = _moveTarget;
                return _moveTarget - start;
            }

            _velocity += (gravity * _gravityScale + force / _mass) * dt;
            if (_drag > 0f) _velocity *= 1f / (1f + _drag * dt);
            if ((_constraints & RigidbodyConstraints2D.FreezePositionX) != 0) _velocity.x = 0f;
            if ((_constraints & RigidbodyConstraints2D.FreezePositionY) != 0) _velocity.y = 0f;

            Vector2 delta = _velocity * dt;
            if (delta.x != 0f || delta.y != 0f) position = start + delta;
            return delta;
        }
    }
}
