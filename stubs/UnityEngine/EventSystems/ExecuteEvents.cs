// Stand-in for the Unity engine's event dispatch helper (UnityEngine.EventSystems.ExecuteEvents).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    internal static class ExecuteEvents
    {
        // Handlers on that object only (active and enabled components). True when any got it.
        public static bool Execute<T>(GameObject target, BaseEventData data, Action<T, BaseEventData> functor) where T : class, IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T h in handlers)
            {
                if (h is Object o && o == null) continue; // destroyed by an earlier handler
                functor(h, data);
            }
            return handlers.Count > 0;
        }

        // The first object from root up its parents that has a handler gets the event; returns it.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData data, Action<T, BaseEventData> functor) where T : class, IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler == null) return null;
            Execute(handler, data, functor);
            return handler;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : class, IEventSystemHandler
        {
            if (root == null) return null;
            for (Transform t = root.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            }
            return null;
        }

        private static List<T> Handlers<T>(GameObject go) where T : class, IEventSystemHandler
        {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy) return list;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c == null || !(c is T h)) continue;
                if (c is Behaviour b && !b.enabled) continue;
                list.Add(h);
            }
            return list;
        }
    }
}
