// Stand-in for the Unity engine's 3D text component (UnityEngine.TextMesh): keeps text and colour.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        private string _text = "";
        private Color _color = Color.white;

        public string text { get => _text; set => _text = value; }
        public Color color { get => _color; set => _color = value; }
    }
}
