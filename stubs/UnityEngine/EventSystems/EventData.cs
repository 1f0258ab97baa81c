// Stand-in for the Unity engine's event data (UnityEngine.EventSystems.BaseEventData, PointerEventData): what handlers and callbacks are given; nothing reads it.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }
}
