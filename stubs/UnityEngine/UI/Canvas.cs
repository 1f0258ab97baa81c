// Stand-in for the Unity engine's UI canvas (UnityEngine.Canvas, UnityEngine.RenderMode); plain: keeps its settings.
namespace UnityEngine
{
    /// <summary>
    /// Unity also has ScreenSpaceCamera between these two, so WorldSpace has the value 1 here and 2
    /// in Unity.
    /// </summary>
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        WorldSpace
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode _renderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera _camera;
        [SerializeField] private int _sortingOrder;
        [SerializeField] private string _sortingLayerName = "Default";

        public RenderMode renderMode { get { return _renderMode; } set { _renderMode = value; } }
        public Camera worldCamera { get { return _camera; } set { _camera = value; } }
        public int sortingOrder { get { return _sortingOrder; } set { _sortingOrder = value; } }
        public string sortingLayerName { get { return _sortingLayerName; } set { _sortingLayerName = value; } }
    }
}
