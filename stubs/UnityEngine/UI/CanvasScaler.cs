// Stand-in for the Unity engine's canvas scaler (UnityEngine.UI.CanvasScaler); plain: keeps its settings.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private Vector2 _referenceResolution = new Vector2(800, 600);

        public Vector2 referenceResolution { get { return _referenceResolution; } set { _referenceResolution = value; } }
    }
}
