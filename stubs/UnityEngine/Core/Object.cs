// Stand-in for the Unity engine's base object (UnityEngine.Object): identity, null semantics, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Marks engine bookkeeping fields that Instantiate must not copy.
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class NotCopiedAttribute : Attribute { }

    public class Object
    {
        private static int _nextId;

        [NotCopied] internal int _instanceId = ++_nextId;
        [NotCopied] internal bool _destroyed;
        [NotCopied] private string _name = "";

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => _name;
        internal virtual void SetName(string value) => _name = value ?? "";

        public override string ToString() => (_destroyed ? "null" : name) + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && _destroyed);
        public override int GetHashCode() => _instanceId;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null) || x._destroyed;
            bool yNull = ReferenceEquals(y, null) || y._destroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null) && !exists._destroyed;

        internal Object ShallowClone()
        {
            var copy = (Object)MemberwiseClone();
            copy._instanceId = ++_nextId;
            copy._destroyed = false;
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Instantiate(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, true, position, rotation);

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // For a child object this silently marks its whole root, whereas Unity's
            // DontDestroyOnLoad works only for root objects or components on them and logs a
            // warning for others.
            go.transform.root.gameObject._dontDestroy = true;
        }

        // ---- Find ----
        // Objects on active GameObjects of the scene (not assets); disabled components are included, as in Unity.
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.EnumerateSceneObjects(type)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in Engine.EnumerateSceneObjects(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
    }
}
