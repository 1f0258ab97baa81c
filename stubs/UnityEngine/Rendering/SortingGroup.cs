// Stand-in for the Unity engine's sorting group (UnityEngine.Rendering.SortingGroup): keeps its sorting settings.
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        private int _sortingOrder;
        private string _sortingLayerName = "Default";

        public int sortingOrder { get => _sortingOrder; set => _sortingOrder = value; }
        public string sortingLayerName { get => _sortingLayerName; set => _sortingLayerName = value ?? "Default"; }
    }
}
