// Stand-in for the Unity engine's lens flare (UnityEngine.LensFlare): keeps brightness and colour.
namespace UnityEngine
{
    public sealed class LensFlare : Behaviour
    {
        private float _brightness = 1f;
        private Color _color = Color.white;

        public float brightness { get => _brightness; set => _brightness = value; }
        public Color color { get => _color; set => _color = value; }
    }
}
