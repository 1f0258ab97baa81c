// Stand-in for the Unity engine's prefab deserialiser: reads the XML prefab files described in DESIGN.md into prefab assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<string, GameObject> _cache = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        private static bool _gameLoadTried;

        internal static void ClearCache() => _cache.Clear();

        private sealed class Context
        {
            public string File;
            public GameObject Root;
            public readonly List<KeyValuePair<object, XElement>> Members = new List<KeyValuePair<object, XElement>>();
        }

        public static GameObject LoadAsset(string file)
        {
            if (_cache.TryGetValue(file, out GameObject cached) && cached != null) return cached;
            if (!File.Exists(file))
            {
                Debug.LogError("Prefab file not found: " + file);
                return null;
            }
            XDocument doc = XDocument.Load(file);
            var ctx = new Context { File = file };
            Engine.AssetDepth++;
            try
            {
                ctx.Root = BuildObject(doc.Root, null, ctx);
                _cache[file] = ctx.Root;
                foreach (var m in ctx.Members) ApplyElement(m.Key, m.Value, ctx);
            }
            finally { Engine.AssetDepth--; }
            return ctx.Root;
        }

        private static void Error(Context ctx, string message) => Debug.LogError("Prefab " + Path.GetFileName(ctx.File) + ": " + message);

        // ---------- pass 1: objects and components ----------
        private static GameObject BuildObject(XElement e, Transform parent, Context ctx)
        {
            if (e.Name.LocalName != "GameObject") Error(ctx, "expected <GameObject>, found <" + e.Name.LocalName + ">");
            var go = new GameObject((string)e.Attribute("name") ?? "GameObject");
            string active = (string)e.Attribute("active");
            if (active != null) go._activeSelf = ParseBool(active);
            string tag = (string)e.Attribute("tag");
            if (tag != null) go.tag = tag;
            string layer = (string)e.Attribute("layer");
            if (layer != null) go._layer = ParseLayer(layer, ctx);
            if (parent != null)
            {
                go._transform._parent = parent;
                parent._children.Add(go._transform);
            }
            var claimed = new HashSet<Component>();
            foreach (XElement child in e.Elements())
            {
                string name = child.Name.LocalName;
                if (name == "GameObject")
                {
                    BuildObject(child, go._transform, ctx);
                    continue;
                }
                Type type = ResolveType(name, typeof(Component));
                if (type == null)
                {
                    Error(ctx, "unknown component type " + name);
                    continue;
                }
                Component c;
                if (typeof(Transform).IsAssignableFrom(type))
                {
                    if (!type.IsInstanceOfType(go._transform)) go.ReplaceTransform((Transform)Engine.CreateComponentInstance(type));
                    c = go._transform;
                }
                else
                {
                    // A component added earlier through [RequireComponent] takes this element's values.
                    c = null;
                    foreach (Component existing in go._components)
                        if (existing.GetType() == type && !claimed.Contains(existing) && !(existing is Transform)) { c = existing; break; }
                    if (c == null) c = go.AddComponent(type);
                    if (c == null) continue;
                }
                claimed.Add(c);
                ctx.Members.Add(new KeyValuePair<object, XElement>(c, child));
            }
            return go;
        }

        // ---------- pass 2: values and references ----------
        private static void ApplyElement(object target, XElement e, Context ctx)
        {
            foreach (XAttribute a in e.Attributes())
                SetMember(target, a.Name.LocalName, a.Value, ctx);
            ApplyChildElements(target, e, ctx);
        }

        // Child elements of a component (or entry): entries of arrays/lists of [Serializable] classes or structs,
        // named by the class (<ArrowMenuOption .../>), or grouped under an element named by the field; or a single
        // serializable value named by its field.
        private static void ApplyChildElements(object target, XElement e, Context ctx)
        {
            var lists = new Dictionary<MemberInfo, List<object>>();
            var order = new List<MemberInfo>();
            foreach (XElement child in e.Elements())
            {
                string n = child.Name.LocalName;
                MemberInfo member = FindMember(target.GetType(), n);
                if (member != null)
                {
                    Type mt = MemberType(member);
                    Type et = ElementType(mt);
                    if (et != null)
                    {
                        if (!lists.ContainsKey(member)) { lists[member] = new List<object>(); order.Add(member); }
                        foreach (XElement entry in child.Elements()) lists[member].Add(BuildEntry(et, entry, ctx));
                        continue;
                    }
                    object value = GetMember(target, member) ?? CreateInstance(mt);
                    ApplyElement(value, child, ctx);
                    SetMemberValue(target, member, value);
                    continue;
                }
                member = FindCollectionOf(target.GetType(), n);
                if (member == null)
                {
                    Error(ctx, target.GetType().Name + " has no field for <" + n + ">");
                    continue;
                }
                if (!lists.ContainsKey(member)) { lists[member] = new List<object>(); order.Add(member); }
                lists[member].Add(BuildEntry(ElementType(MemberType(member)), child, ctx));
            }
            foreach (MemberInfo member in order)
                SetMemberValue(target, member, MakeCollection(MemberType(member), lists[member]));
        }

        private static object BuildEntry(Type type, XElement e, Context ctx)
        {
            object entry = CreateInstance(type);
            ApplyElement(entry, e, ctx);
            return entry;
        }

        private static object CreateInstance(Type t)
        {
            if (t == typeof(string)) return "";
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        private static object MakeCollection(Type t, List<object> items)
        {
            Type et = ElementType(t);
            if (t.IsArray)
            {
                Array a = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                return a;
            }
            var list = (IList)Activator.CreateInstance(t);
            foreach (object item in items) list.Add(item);
            return list;
        }

        private static MemberInfo FindCollectionOf(Type type, string elementTypeName)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    Type et = ElementType(f.FieldType);
                    if (et != null && (et.Name == elementTypeName || et.FullName?.Replace('+', '.') == elementTypeName)) return f;
                }
            }
            return null;
        }

        // Fields first (any visibility, inherited), then properties with a setter.
        private static MemberInfo FindMember(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Flags);
                // Any field of any visibility matches here with no attribute check, whereas
                // Unity's serializer fills only public fields and those marked [SerializeField],
                // and skips [NonSerialized] ones.
                if (f != null && !f.IsInitOnly) return f;
            }
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, Flags);
                // Properties with a setter are written through that setter here; Unity's
                // serializer never writes properties.
                if (p != null && p.GetIndexParameters().Length == 0 && p.SetMethod != null) return p;
            }
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Flags);
                // As a last resort a readonly field is returned and later set by reflection, which
                // Unity's serializer never does.
                if (f != null) return f;
                PropertyInfo p = t.GetProperty(name, Flags);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        private static Type MemberType(MemberInfo m) => m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;

        private static object GetMember(object target, MemberInfo m) =>
            m is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)m).GetValue(target);

        private static void SetMemberValue(object target, MemberInfo m, object value)
        {
            if (m is FieldInfo f) f.SetValue(target, value);
            else if (((PropertyInfo)m).SetMethod != null) ((PropertyInfo)m).SetValue(target, value);
        }

        // The host's part of the inspector: sets a field or property found as a prefab attribute is; false when there is none.
        internal static bool SetValue(object target, string name, object value)
        {
            MemberInfo member = FindMember(target.GetType(), name);
            if (member == null) return false;
            SetMemberValue(target, member, value);
            return true;
        }

        private static void SetMember(object target, string name, string value, Context ctx)
        {
            MemberInfo member = FindMember(target.GetType(), name);
            if (member == null)
            {
                Error(ctx, target.GetType().Name + " has no field or property " + name);
                return;
            }
            Type type = MemberType(member);
            try
            {
                if (IsUnityEvent(type))
                {
                    object ev = GetMember(target, member);
                    if (ev == null)
                    {
                        ev = CreateInstance(type);
                        SetMemberValue(target, member, ev);
                    }
                    AddEventCalls(ev, value, ctx);
                    return;
                }
                object converted = Convert(value, type, ctx, out bool ok);
                if (ok) SetMemberValue(target, member, converted);
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                Error(ctx, "cannot set " + target.GetType().Name + "." + name + " to '" + value + "': " + (ex is TargetInvocationException t && t.InnerException != null ? t.InnerException.Message : ex.Message));
            }
        }

        private static bool IsUnityEvent(Type type) => typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(type);

        // "path:Type.Method(argpath);..." -> UnityEventBase.AddPersistentCall(target, method, argument).
        private static void AddEventCalls(object ev, string value, Context ctx)
        {
            var unityEvent = (UnityEngine.Events.UnityEventBase)ev;
            foreach (string raw in value.Split(';'))
            {
                string entry = raw.Trim();
                if (entry.Length == 0) continue;
                int colon = entry.IndexOf(':');
                if (colon < 0) { Error(ctx, "event entry '" + entry + "' lacks 'path:'"); continue; }
                string path = entry.Substring(0, colon).Trim();
                string rest = entry.Substring(colon + 1).Trim();
                string argPath = null;
                int paren = rest.IndexOf('(');
                if (paren >= 0 && rest.EndsWith(")"))
                {
                    argPath = rest.Substring(paren + 1, rest.Length - paren - 2).Trim();
                    rest = rest.Substring(0, paren).Trim();
                }
                int dot = rest.LastIndexOf('.');
                if (dot < 0) { Error(ctx, "event entry '" + entry + "' lacks 'Type.Method'"); continue; }
                string typeName = rest.Substring(0, dot);
                string method = rest.Substring(dot + 1);
                GameObject go = FindPath(path, ctx);
                if (go == null) continue;
                Object target;
                Type targetType;
                if (typeName == "GameObject") { target = go; targetType = typeof(GameObject); }
                else
                {
                    targetType = ResolveType(typeName, typeof(Object));
                    target = targetType == null ? null : go.GetComponent(targetType);
                    if (target == null) { Error(ctx, "no " + typeName + " on '" + path + "' for event call " + method); continue; }
                }
                Object argument = null;
                if (!string.IsNullOrEmpty(argPath))
                {
                    Type argType = typeof(GameObject);
                    foreach (MethodInfo m in AllMethods(targetType))
                        if (m.Name == method && m.GetParameters().Length == 1 && typeof(Object).IsAssignableFrom(m.GetParameters()[0].ParameterType))
                        { argType = m.GetParameters()[0].ParameterType; break; }
                    argument = ObjectValue(argPath, argType, ctx);
                }
                unityEvent.AddPersistentCall(target, method, argument);
            }
        }

        private static IEnumerable<MethodInfo> AllMethods(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags)) yield return m;
        }

        // ---------- values ----------
        private static object Convert(string s, Type type, Context ctx, out bool ok)
        {
            ok = true;
            CultureInfo inv = CultureInfo.InvariantCulture;
            string v = s.Trim();
            if (type == typeof(string)) return s;
            if (type == typeof(bool)) return ParseBool(v);
            if (type == typeof(int)) return int.Parse(v, inv);
            if (type == typeof(float)) return float.Parse(v, inv);
            if (type.IsEnum) return Enum.Parse(type, v.Replace('|', ','), true);
            if (type == typeof(Vector2)) { float[] f = Floats(v, 2); return new Vector2(f[0], f[1]); }
            if (type == typeof(Vector3)) { float[] f = Floats(v, 3); return new Vector3(f[0], f[1], f[2]); }
            if (type == typeof(Color)) return ParseColor(v);
            if (type == typeof(Gradient)) return ParseGradient(v);
            if (typeof(Object).IsAssignableFrom(type)) return ObjectValue(v, type, ctx);
            Type et = ElementType(type);
            if (et != null)
            {
                var items = new List<object>();
                if (v.Length > 0)
                    foreach (string part in s.Split(';'))
                    {
                        object item = Convert(part, et, ctx, out bool itemOk);
                        if (itemOk) items.Add(item);
                    }
                return MakeCollection(type, items);
            }
            Error(ctx, "values of type " + type.Name + " cannot be written as attributes");
            ok = false;
            return null;
        }

        private static bool ParseBool(string v)
        {
            v = v.Trim();
            if (v == "1") return true;
            if (v == "0") return false;
            return bool.Parse(v);
        }

        private static float[] Floats(string v, int n)
        {
            string[] parts = v.Split(',');
            var f = new float[n];
            for (int i = 0; i < n && i < parts.Length; i++) f[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
            return f;
        }

        // "r,g,b[,a]" in 0..1 or "#RRGGBB[AA]".
        private static Color ParseColor(string v)
        {
            if (v.StartsWith("#"))
            {
                string hex = v.Substring(1);
                float Byte(int i) => System.Convert.ToInt32(hex.Substring(i, 2), 16) / 255f;
                return new Color(Byte(0), Byte(2), Byte(4), hex.Length >= 8 ? Byte(6) : 1f);
            }
            string[] parts = v.Split(',');
            float[] f = Floats(v, 4);
            return new Color(f[0], f[1], f[2], parts.Length >= 4 ? f[3] : 1f);
        }

        // "time:colour;time:colour..." (alpha keys from the colours' alpha).
        private static Gradient ParseGradient(string v)
        {
            var colors = new List<GradientColorKey>();
            var alphas = new List<GradientAlphaKey>();
            foreach (string part in v.Split(';'))
            {
                string p = part.Trim();
                if (p.Length == 0) continue;
                int colon = p.IndexOf(':');
                float time = float.Parse(p.Substring(0, colon), CultureInfo.InvariantCulture);
                Color c = ParseColor(p.Substring(colon + 1).Trim());
                colors.Add(new GradientColorKey(c, time));
                alphas.Add(new GradientAlphaKey(c.a, time));
            }
            var g = new Gradient();
            g.SetKeys(colors.ToArray(), alphas.ToArray());
            return g;
        }

        // A layer by its name (LayerMask's table).
        private static int ParseLayer(string v, Context ctx)
        {
            int layer = LayerMask.NameToLayer(v.Trim());
            if (layer < 0) { Error(ctx, "unknown layer " + v); return 0; }
            return layer;
        }

        // "" / "null" -> null; "@path" -> an asset; otherwise a path in this prefab ("." is the root).
        private static Object ObjectValue(string v, Type type, Context ctx)
        {
            if (v.Length == 0 || v == "null") return null;
            if (v.StartsWith("@")) return AssetValue(v.Substring(1), type, ctx);
            GameObject go = FindPath(v, ctx);
            if (go == null) return null;
            Object result = ObjectOn(go, type);
            if (result == null) Error(ctx, "no " + type.Name + " on '" + v + "'");
            return result;
        }

        private static Object ObjectOn(GameObject go, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object)) return go;
            // Interface types are answered with GetComponent here; Unity's serializer does not
            // store references in interface-typed fields.
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface) return go.GetComponent(type);
            return null;
        }

        private static Object AssetValue(string path, Type type, Context ctx)
        {
            string prefabFile = Path.GetFullPath(Path.Combine(Application.dataPath, path.Replace('/', Path.DirectorySeparatorChar) + ".prefab"));
            Object result;
            if (File.Exists(prefabFile))
            {
                GameObject asset = LoadAsset(prefabFile);
                result = asset == null ? null : ObjectOn(asset, type);
            }
            else result = Resources.Load(path, type);
            if (result == null) Error(ctx, "asset @" + path + " (" + type.Name + ") not found");
            return result;
        }

        private static GameObject FindPath(string path, Context ctx)
        {
            path = path.Trim();
            if (path == "." || path == "" || path == "/") return ctx.Root;
            if (path.StartsWith("./")) path = path.Substring(2);
            Transform t = ctx.Root._transform.Find(path);
            if (t == null) Error(ctx, "no object at path '" + path + "'");
            return t?._gameObject;
        }

        // ---------- types ----------
        // A type by name: simple or full name, searched in every loaded assembly (the Game assembly is loaded if needed).
        // Among several, the game's own (global namespace) comes first, then UnityEngine's.
        internal static Type ResolveType(string name, Type baseType)
        {
            string key = name + "|" + baseType.FullName;
            if (_types.TryGetValue(key, out Type cached)) return cached;
            if (!_gameLoadTried)
            {
                _gameLoadTried = true;
                if (!AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "Game"))
                {
                    try { Assembly.Load("Game"); } catch (Exception) { }
                }
            }
            var found = new List<Type>();
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                {
                    if (t.Name != name && t.FullName != name && t.FullName?.Replace('+', '.') != name) continue;
                    if (baseType.IsAssignableFrom(t)) found.Add(t);
                }
            }
            Type best = found
                .OrderBy(t => t.FullName == name ? 0 : 1)
                .ThenBy(t => t.Assembly.GetName().Name == "Game" ? 0 : t.Namespace == "UnityEngine" ? 1 : t.Namespace != null && t.Namespace.StartsWith("UnityEngine") ? 2 : 3)
                .FirstOrDefault();
            _types[key] = best;
            return best;
        }
    }
}
