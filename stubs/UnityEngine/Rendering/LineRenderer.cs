// Stand-in for the Unity engine's line renderer (UnityEngine.LineRenderer): keeps points, widths and colours.
namespace UnityEngine
{
    /// <summary>
    /// Nothing is drawn here; the points, widths and gradient are only stored for reading back,
    /// whereas Unity renders a line from them.
    /// </summary>
    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];
        private float _startWidth = 1f;
        private float _endWidth = 1f;
        private float _widthMultiplier = 1f;
        private Gradient _colorGradient = new Gradient();

        public int positionCount
        {
            get => _positions.Length;
            set
            {
                var resized = new Vector3[Mathf.Max(0, value)];
                System.Array.Copy(_positions, resized, Mathf.Min(_positions.Length, resized.Length));
                _positions = resized;
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= _positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            _positions[index] = position;
        }

        public float startWidth { get => _startWidth; set => _startWidth = value; }
        public float endWidth { get => _endWidth; set => _endWidth = value; }
        public float widthMultiplier { get => _widthMultiplier; set => _widthMultiplier = value; }

        // A copy each way, as in Unity: change the copy and assign it back.
        public Gradient colorGradient
        {
            get => Copy(_colorGradient);
            set => _colorGradient = value == null ? new Gradient() : Copy(value);
        }

        private static Gradient Copy(Gradient source)
        {
            var copy = new Gradient();
            copy.SetKeys(source.colorKeys, source.alphaKeys);
            return copy;
        }
    }
}
