// Stand-in for the Unity engine's EventTrigger (UnityEngine.EventSystems.EventTrigger): only its event type, which scripts use as a callback.
using System;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class EventTrigger
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }
    }
}
