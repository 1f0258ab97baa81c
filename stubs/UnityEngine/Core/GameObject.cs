// Stand-in for the Unity engine's scene object (UnityEngine.GameObject).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal string _tag = "Untagged";
        internal int _layer;
        internal bool _isAsset;       // part of a loaded prefab asset: outside the scene, gets no messages
        internal bool _registered;    // listed in the engine's scene
        internal bool _dontDestroy;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, (Type[])null) { }

        public GameObject(string name, params Type[] components)
        {
            base.SetName(name);
            bool rect = false;
            if (components != null) foreach (Type t in components) if (t == typeof(RectTransform)) rect = true;
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (Engine.AssetDepth > 0) _isAsset = true;
            else Engine.Register(this);
            if (components != null)
                foreach (Type t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        // Used by Instantiate: no registration, no components yet.
        internal GameObject(string name, Transform transform)
        {
            base.SetName(name);
            _transform = transform;
            _transform._gameObject = this;
            _components.Add(_transform);
        }

        public Transform transform => _transform;

        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !_isAsset && _registered && !_destroyed && ActiveInChain;

        // Active ignoring the asset flag: used by component searches so prefab assets can be inspected.
        internal bool ActiveInChain
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                    if (!t._gameObject._activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Engine.Refresh(this);
        }

        public string tag
        {
            get => _tag;
            // Any string is accepted as a tag here, and null or empty becomes "Untagged". Unity
            // rejects a tag that is not defined in its tag manager.
            set => _tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public int layer
        {
            get => _layer;
            // Any int is stored here. Unity accepts only layers 0 to 31 and logs an error for
            // others.
            set => _layer = value;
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
            if (componentType == typeof(Transform)) return _transform;
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (!componentType.IsInstanceOfType(_transform)) ReplaceTransform((Transform)Activator.CreateInstance(componentType, true));
                return _transform;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.required) == null) AddComponent(req.required);
            }
            Component c = Engine.CreateComponentInstance(componentType);
            c._gameObject = this;
            _components.Add(c);
            if (_registered) Engine.RegisterComponent(c);
            Engine.ActivateComponent(c);
            return c;
        }

        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = _transform;
            replacement._gameObject = this;
            replacement._localPosition = old._localPosition;
            replacement._localRotation = old._localRotation;
            replacement._localScale = old._localScale;
            replacement._parent = old._parent;
            if (old._parent != null)
            {
                int i = old._parent._children.IndexOf(old);
                old._parent._children[i] = replacement;
            }
            replacement._children.AddRange(old._children);
            foreach (Transform child in replacement._children) child._parent = replacement;
            old._children.Clear();
            old._parent = null;
            _components[0] = replacement;
            _transform = replacement;
            old._destroyed = true;
            if (_registered) Engine.RegisterComponent(replacement);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in _components)
                if (!c._destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !ActiveInChain) return null;
            return FindInChildren(_transform, type, includeInactive);
        }

        private static Component FindInChildren(Transform t, Type type, bool includeInactive)
        {
            GameObject go = t._gameObject;
            if (!includeInactive && !go._activeSelf) return null;
            Component found = go.GetComponent(type);
            if (found != null) return found;
            foreach (Transform child in t._children)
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
            if (includeInactive || ActiveInChain) CollectInChildren(_transform, includeInactive, list);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> list)
        {
            GameObject go = t._gameObject;
            if (!includeInactive && !go._activeSelf) return;
            foreach (Component c in go._components)
                if (!c._destroyed && c is T item) list.Add(item);
            foreach (Transform child in t._children) CollectInChildren(child, includeInactive, list);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in _components.ToArray())
            {
                if (c._destroyed) continue;
                if (Messages.Send(c, methodName, value)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- finding ----
        public static GameObject Find(string name) => Engine.FindGameObject(name);
    }
}
