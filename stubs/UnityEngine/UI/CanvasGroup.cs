// Stand-in for the Unity engine's UI canvas group (UnityEngine.CanvasGroup); plain: keeps its alpha and flags.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;
        [SerializeField] private bool _interactable = true;

        public float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return _interactable; } set { _interactable = value; } }

        // Whether the groups on this object's hierarchy let buttons be used: an enabled group
        // that is not interactable blocks its children.
        internal static bool AllowInteraction(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable) return false;
                }
            }
            return true;
        }
    }
}
