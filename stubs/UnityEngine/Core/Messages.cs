// Stand-in for the Unity engine's script message dispatch (Awake, Update, SendMessage ... found by name, cached per type).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class MessageSet
    {
        public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy;
    }

    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, MessageSet> _sets = new Dictionary<Type, MessageSet>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> _named = new Dictionary<(Type, string), MethodInfo[]>();

        public static MessageSet For(Type type)
        {
            if (!_sets.TryGetValue(type, out MessageSet set))
            {
                set = new MessageSet
                {
                    Awake = Find(type, "Awake", 0),
                    OnEnable = Find(type, "OnEnable", 0),
                    Start = Find(type, "Start", 0),
                    FixedUpdate = Find(type, "FixedUpdate", 0),
                    Update = Find(type, "Update", 0),
                    LateUpdate = Find(type, "LateUpdate", 0),
                    OnDisable = Find(type, "OnDisable", 0),
                    OnDestroy = Find(type, "OnDestroy", 0),
                };
                _sets[type] = set;
            }
            return set;
        }

        // The most derived method of that name and parameter count, any visibility, inherited too.
        private static MethodInfo Find(Type type, string name, int parameters)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameters) return m;
            return null;
        }

        // Calls a message; exceptions are logged (and recorded for the host) as Unity does, not thrown.
        public static void Call(Component target, MethodInfo method, object[] args = null)
        {
            if (method == null) return;
            object result;
            try
            {
                result = method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Engine.ReportException(e.InnerException ?? e);
                return;
            }
            if (result is IEnumerator routine && target is MonoBehaviour mb && !mb._destroyed && mb.gameObject.activeInHierarchy)
                mb.StartCoroutine(routine);
        }

        // SendMessage: every method of that name with no parameter or one that accepts the value.
        public static bool Send(Component target, string name, object value)
        {
            Type type = target.GetType();
            if (!_named.TryGetValue((type, name), out MethodInfo[] candidates))
            {
                var list = new List<MethodInfo>();
                var seen = new HashSet<string>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        int n = m.GetParameters().Length;
                        if (n > 1) continue;
                        // An override hides the base declaration of the same shape.
                        string key = n == 0 ? "" : m.GetParameters()[0].ParameterType.FullName;
                        if (seen.Add(key)) list.Add(m);
                    }
                candidates = list.ToArray();
                _named[(type, name)] = candidates;
            }
            if (candidates.Length == 0) return false;
            MethodInfo chosen = null;
            foreach (MethodInfo m in candidates)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) { chosen = m; break; }
            }
            if (chosen == null)
                foreach (MethodInfo m in candidates)
                    if (m.GetParameters().Length == 0) { chosen = m; break; }
            if (chosen == null)
            {
                MethodInfo m = candidates[0];
                Type pt = m.GetParameters()[0].ParameterType;
                if (value == null && pt.IsValueType) { Call(target, m, new[] { Activator.CreateInstance(pt) }); return true; }
                Debug.LogError("Failed to call function " + name + " of class " + type.Name + ": the argument does not match.");
                return true;
            }
            Call(target, chosen, chosen.GetParameters().Length == 0 ? null : new[] { value });
            return true;
        }
    }
}
