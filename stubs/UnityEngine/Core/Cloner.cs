// Stand-in for the Unity engine's Instantiate: deep copy of a hierarchy with references inside it remapped to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> _plainStruct = new Dictionary<Type, bool>();

        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (parent == null) parent = null;
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.ShallowClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = Shell(source, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map);

            Transform rt = root._transform;
            Transform st = source._transform;
            Vector3 worldPos = st.position;
            Quaternion worldRot = st.rotation;
            Vector3 worldScale = st.lossyScale;
            if (parent != null)
            {
                rt._parent = parent;
                parent._children.Add(rt);
            }
            if (position.HasValue)
            {
                rt.rotation = rotation ?? Quaternion.identity;
                rt.position = position.Value;
            }
            else if (parent == null || worldPositionStays)
            {
                rt.rotation = worldRot;
                rt.position = worldPos;
                if (parent != null)
                {
                    Vector3 ps = parent.lossyScale;
                    rt._localScale = new Vector3(ps.x == 0f ? 0f : worldScale.x / ps.x, ps.y == 0f ? 0f : worldScale.y / ps.y, ps.z == 0f ? 0f : worldScale.z / ps.z);
                }
            }

            bool asAsset = parent != null && parent._gameObject._isAsset;
            RegisterTree(rt, asAsset);
            Engine.Refresh(root);
            return original is GameObject ? root : (Object)map[original];
        }

        private static GameObject Shell(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var t = (Transform)Engine.CreateComponentInstance(src._transform.GetType());
            var go = new GameObject(src.name, t)
            {
                _tag = src._tag,
                _layer = src._layer,
                _activeSelf = src._activeSelf
            };
            map[src] = go;
            map[src._transform] = t;
            pairs.Add(new KeyValuePair<Component, Component>(src._transform, t));
            for (int i = 1; i < src._components.Count; i++)
            {
                Component c = src._components[i];
                if (c._destroyed) continue;
                Component copy = Engine.CreateComponentInstance(c.GetType());
                copy._gameObject = go;
                go._components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src._transform._children)
            {
                if (child._destroyed) continue;
                GameObject cg = Shell(child._gameObject, map, pairs);
                cg._transform._parent = t;
                t._children.Add(cg._transform);
            }
            return go;
        }

        private static void RegisterTree(Transform t, bool asAsset)
        {
            if (asAsset) t._gameObject._isAsset = true;
            else Engine.Register(t._gameObject);
            foreach (Transform child in t._children) RegisterTree(child, asAsset);
        }

        // Instance fields of the type and its bases, except engine bookkeeping.
        private static FieldInfo[] FieldsOf(Type type)
        {
            if (!_fields.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Flags))
                        if (!f.IsDefined(typeof(NotCopiedAttribute), false)) list.Add(f);
                fields = list.ToArray();
                _fields[type] = fields;
            }
            return fields;
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            // Every instance field is copied here, including private fields without
            // SerializeField; Unity copies only serialized fields, and the rest keep the values
            // the copy's constructor gave.
            foreach (FieldInfo f in FieldsOf(src.GetType()))
            {
                // Unity serializes no dictionaries, sets, queues or stacks: the copy keeps the one its
                // constructor made rather than sharing the original's.
                if (IsUnserializedCollection(f.FieldType) && f.GetValue(dst) != null) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        private static bool IsUnserializedCollection(Type t)
        {
            if (!t.IsGenericType) return false;
            Type d = t.GetGenericTypeDefinition();
            return d == typeof(Dictionary<,>) || d == typeof(HashSet<>) || d == typeof(Queue<>) || d == typeof(Stack<>);
        }

        private static bool IsPlainStruct(Type t)
        {
            if (_plainStruct.TryGetValue(t, out bool plain)) return plain;
            _plainStruct[t] = true; // guards recursion
            plain = true;
            foreach (FieldInfo f in FieldsOf(t))
            {
                Type ft = f.FieldType;
                if (ft.IsPrimitive || ft.IsEnum || ft.IsPointer) continue;
                if (ft.IsValueType && IsPlainStruct(ft)) continue;
                plain = false;
                break;
            }
            _plainStruct[t] = plain;
            return plain;
        }

        private static bool IsUserSerializable(Type t) =>
            t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (value is Delegate) return null;
            if (t.IsValueType)
            {
                if (IsPlainStruct(t)) return value;
                object box = value; // GetValue gave a fresh box
                foreach (FieldInfo f in FieldsOf(t)) f.SetValue(box, CopyValue(f.GetValue(box), map));
                return box;
            }
            if (map.TryGetValue(value, out object done)) return done;
            if (value is Array array)
            {
                // Multi-dimensional arrays, which Unity does not serialize, are cloned shallowly
                // here rather than left at the copy's own value.
                if (array.Rank != 1) return array.Clone();
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                map[value] = copy;
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (IsUserSerializable(t))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            // Any other reference, including an instance of a class without Serializable, is
            // shared with the original here; Unity would not copy it, so the clone keeps its own
            // constructor value.
            return value;
        }
    }
}
