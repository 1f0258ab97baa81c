// Stand-in for the Unity engine's 2D box collider (UnityEngine.BoxCollider2D).
namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        private Vector2 _size = new Vector2(1f, 1f);

        public Vector2 size { get => _size; set => _size = value; }

        /// <summary>
        /// Unlike Unity, no edgeRadius widens this box's bounds.
        /// </summary>
        internal override void GetLocalRect(out Vector2 min, out Vector2 max)
        {
            Vector2 half = new Vector2(Mathf.Abs(_size.x) * 0.5f, Mathf.Abs(_size.y) * 0.5f);
            min = -half;
            max = half;
        }
    }
}
