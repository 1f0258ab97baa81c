// Stand-in for the Unity engine's sprite renderer (UnityEngine.SpriteRenderer): keeps sprite, colour and flipX; bounds one unit square times the transform's scale.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        private Sprite _sprite;
        private Color _color = Color.white;
        private bool _flipX;

        public Sprite sprite { get => _sprite; set => _sprite = value; }
        public Color color { get => _color; set => _color = value; }
        public bool flipX { get => _flipX; set => _flipX = value; }

        // Placeholder sprites have no pixels, so every sprite is one unit square, placed by the transform.
        internal override Bounds GetWorldBounds()
        {
            Vector2 min = new Vector2(-0.5f, -0.5f), max = new Vector2(0.5f, 0.5f);
            return Collider2D.ToWorld(transform, min, max);
        }
    }
}
