// Stand-in for the Unity engine's component bases (UnityEngine.Component, UnityEngine.Behaviour).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NotCopied] internal GameObject m_GameObject;
        [NotCopied] internal bool m_Awoken;        // Awake sent
        [NotCopied] internal bool m_Live;          // OnEnable sent and not yet OnDisable: active in hierarchy and enabled
        [NotCopied] internal bool m_Started;       // Start sent
        [NotCopied] internal bool m_StartQueued;
        [NotCopied] internal bool m_InAwake;       // its OnEnable waits until Awake returns
        [NotCopied] internal MessageSet m_Messages;

        internal MessageSet MessagesSet => m_Messages ??= UnityEngine.Messages.For(GetType());

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;

        internal override string GetName() => m_GameObject != null ? m_GameObject.name : base.GetName();
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }

        public string tag
        {
            get => m_GameObject.tag;
            set => m_GameObject.tag = value;
        }

        // Enabled state that gates messages: Behaviours have their own flag, other components are always on.
        internal virtual bool IsEnabledForMessages => true;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null) Engine.RefreshComponent(this);
            }
        }

        internal override bool IsEnabledForMessages => m_Enabled;
    }
}
