// Stand-in for the Unity engine's scroll view (UnityEngine.UI.ScrollRect); plain: keeps its content.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform _content;

        public RectTransform content { get { return _content; } set { _content = value; } }
    }
}
