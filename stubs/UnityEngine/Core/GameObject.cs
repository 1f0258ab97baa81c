// Stand-in for the Unity engine's scene object (UnityEngine.GameObject).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal string m_Tag = "Untagged";
        internal int m_Layer;
        internal bool m_IsAsset;       // part of a loaded prefab asset: outside the scene, gets no messages
        internal bool m_Registered;    // listed in the engine's scene
        internal bool m_DontDestroy;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, (Type[])null) { }

        public GameObject(string name, params Type[] components)
        {
            base.SetName(name);
            bool rect = false;
            if (components != null) foreach (Type t in components) if (t == typeof(RectTransform)) rect = true;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (Engine.AssetDepth > 0) m_IsAsset = true;
            else Engine.Register(this);
            if (components != null)
                foreach (Type t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        // Used by Instantiate: no registration, no components yet.
        internal GameObject(string name, Transform transform)
        {
            base.SetName(name);
            m_Transform = transform;
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
        }

        public Transform transform => m_Transform;

        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !m_IsAsset && m_Registered && !m_Destroyed && ActiveInChain;

        // Active ignoring the asset flag: used by component searches so prefab assets can be inspected.
        internal bool ActiveInChain
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Engine.Refresh(this);
        }

        public string tag
        {
            get => m_Tag;
            set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public int layer
        {
            get => m_Layer;
            set => m_Layer = value;
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (componentType == typeof(Transform)) return m_Transform;
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (!componentType.IsInstanceOfType(m_Transform)) ReplaceTransform((Transform)Activator.CreateInstance(componentType, true));
                return m_Transform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.required) == null) AddComponent(req.required);
            }
            Component c = Engine.CreateComponentInstance(componentType);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (m_Registered) Engine.RegisterComponent(c);
            Engine.ActivateComponent(c);
            return c;
        }

        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = m_Transform;
            replacement.m_GameObject = this;
            replacement.m_LocalPosition = old.m_LocalPosition;
            replacement.m_LocalRotation = old.m_LocalRotation;
            replacement.m_LocalScale = old.m_LocalScale;
            replacement.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                int i = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[i] = replacement;
            }
            replacement.m_Children.AddRange(old.m_Children);
            foreach (Transform child in replacement.m_Children) child.m_Parent = replacement;
            old.m_Children.Clear();
            old.m_Parent = null;
            m_Components[0] = replacement;
            m_Transform = replacement;
            old.m_Destroyed = true;
            if (m_Registered) Engine.RegisterComponent(replacement);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !ActiveInChain) return null;
            return FindInChildren(m_Transform, type, includeInactive);
        }

        private static Component FindInChildren(Transform t, Type type, bool includeInactive)
        {
            GameObject go = t.m_GameObject;
            if (!includeInactive && !go.m_ActiveSelf) return null;
            Component found = go.GetComponent(type);
            if (found != null) return found;
            foreach (Transform child in t.m_Children)
            {
                found = FindInChildren(child, type, includeInactive);
                if (found != null) return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            if (includeInactive || ActiveInChain) CollectInChildren(m_Transform, includeInactive, list);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> list)
        {
            GameObject go = t.m_GameObject;
            if (!includeInactive && !go.m_ActiveSelf) return;
            foreach (Component c in go.m_Components)
                if (!c.m_Destroyed && c is T item) list.Add(item);
            foreach (Transform child in t.m_Children) CollectInChildren(child, includeInactive, list);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c.m_Destroyed) continue;
                if (Messages.Send(c, methodName, value)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- finding ----
        public static GameObject Find(string name) => Engine.FindGameObject(name);
    }
}
