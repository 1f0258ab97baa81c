// Stand-in for the Unity engine's pointer handler interfaces (UnityEngine.EventSystems.I*Handler) that game scripts implement.
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }

    // Implemented, but the stand-in has no dragging: it is never called.
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
}
