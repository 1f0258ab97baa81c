// Stand-in for Unity UI Extensions' line graphic (UnityEngine.UI.Extensions.UILineRenderer).
namespace UnityEngine.UI.Extensions
{
    // A UI Graphic drawn as a line through Points; keeps its points and thickness.
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] private Vector2[] _points = new Vector2[0];
        [SerializeField] private float lineThickness = 2f;

        public Vector2[] Points
        {
            get { return _points; }
            set { _points = value; }
        }

        public float LineThickness
        {
            get { return lineThickness; }
            set { lineThickness = value; }
        }
    }
}
