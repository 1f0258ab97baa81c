// Stand-in for the Unity engine's 2D joints (UnityEngine.Joint2D, HingeJoint2D): a hinge keeps its body at a fixed distance from the connected body, or pinned where it started when there is none; rotation is not simulated.
namespace UnityEngine
{
    public class Joint2D : Behaviour
    {
        private Rigidbody2D _connectedBody;
        // Taken at the first physics step after the connection is set.
        private bool _configured;
        private float _restLength;
        private Vector2 _worldAnchor;

        public Rigidbody2D connectedBody
        {
            get => _connectedBody;
            set { _connectedBody = value; _configured = false; }
        }

        internal Rigidbody2D Body => GetComponent<Rigidbody2D>();

        internal void Configure(Rigidbody2D body)
        {
            if (_configured) return;
            _configured = true;
            _worldAnchor = body.position;
            _restLength = _connectedBody != null ? Vector2.Distance(body.position, _connectedBody.position) : 0f;
        }

        internal float RestLength => _restLength;
        internal Vector2 WorldAnchor => _worldAnchor;
    }

    public class HingeJoint2D : Joint2D
    {
    }
}
