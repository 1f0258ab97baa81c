// Stand-in for TextMesh Pro's text components (TMPro.TMP_Text, TextMeshProUGUI, TextMeshPro).
using UnityEngine.UI;

namespace TMPro
{
    // A UI Graphic that keeps its text; drawing is plain.
    public class TMP_Text : MaskableGraphic
    {
        [UnityEngine.SerializeField] protected string _text = string.Empty;

        public virtual string text
        {
            get { return _text; }
            set { _text = value; }
        }

        // Pushes changed colours/vertices to the mesh; there is no mesh here.
        public virtual void UpdateVertexData()
        {
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
