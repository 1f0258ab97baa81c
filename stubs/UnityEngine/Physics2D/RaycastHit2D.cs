// Stand-in for the Unity engine's 2D ray cast result (UnityEngine.RaycastHit2D).
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        private Collider2D _collider;

        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance, float fraction)
        {
            _collider = collider;
        }

        // True only when something was hit.
        public static implicit operator bool(RaycastHit2D hit) => hit._collider != null;
    }
}
