// Stand-in for the Unity engine's component bases (UnityEngine.Component, UnityEngine.Behaviour).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NotCopied] internal GameObject _gameObject;
        [NotCopied] internal bool _awoken;        // Awake sent
        [NotCopied] internal bool _live;          // OnEnable sent and not yet OnDisable: active in hierarchy and enabled
        [NotCopied] internal bool _started;       // Start sent
        [NotCopied] internal bool _startQueued;
        [NotCopied] internal bool _inAwake;       // its OnEnable waits until Awake returns
        [NotCopied] internal MessageSet _messages;

        internal MessageSet MessagesSet => _messages ??= Messages.For(GetType());

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?._transform;

        internal override string GetName() => _gameObject != null ? _gameObject.name : base.GetName();
        internal override void SetName(string value) { if (_gameObject != null) _gameObject.name = value; else base.SetName(value); }

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        // Enabled state that gates messages: Behaviours have their own flag, other components are always on.
        internal virtual bool IsEnabledForMessages => true;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>(false);
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_gameObject != null) Engine.RefreshComponent(this);
            }
        }

        internal override bool IsEnabledForMessages => _enabled;
    }
}
