// Stand-in for the Unity engine's legacy UI text (UnityEngine.UI.Text); plain: keeps its string and size.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private int m_FontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (v == m_Text) return;
                m_Text = v;
                SetVerticesDirty();
            }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set
            {
                if (value == m_FontSize) return;
                m_FontSize = value;
                SetVerticesDirty();
            }
        }
    }
}
