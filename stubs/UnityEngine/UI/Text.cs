// Stand-in for the Unity engine's legacy UI text (UnityEngine.UI.Text); plain: keeps its string.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] private string _text = string.Empty;

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }
    }
}
