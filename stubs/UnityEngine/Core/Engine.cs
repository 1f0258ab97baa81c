// Stand-in for the Unity engine's player loop: the host API (Step, Reset, scenes, prefab files) and the frame order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> _allObjects = new List<GameObject>();
        internal static readonly List<Component> _allComponents = new List<Component>();
        internal static int AssetDepth;
        internal static bool InEndOfFrame;
        internal static Scene _activeScene;

        private static int _deferDepth;
        private static readonly Dictionary<GameObject, bool> _deferred = new Dictionary<GameObject, bool>();
        private static readonly List<Component> _startQueue = new List<Component>();
        private static readonly List<KeyValuePair<Object, double>> _pendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly List<KeyValuePair<string, Action>> _scenes = new List<KeyValuePair<string, Action>>();
        private static string _pendingScene;
        private static bool _resetting;
        private static string _dataPath;

        // Raised at the end of Reset, for other parts' static state.
        internal static event Action Resetting;

        // ================= host API =================

        // Set by Application.Quit; the host reads (and may clear) it.
        public static bool QuitRequested { get; set; }

        // Exceptions thrown by messages and coroutines: logged as Unity does and kept here for the host.
        public static List<Exception> Exceptions { get; } = new List<Exception>();

        // Application.dataPath: the repo's src folder (the one that holds Game.csproj), unless the host sets another.
        public static string DataPath
        {
            get => _dataPath ??= FindDataPath();
            set => _dataPath = value;
        }

        private static string FindDataPath()
        {
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "src", "Game.csproj"))) return Path.Combine(d.FullName, "src");
            return Path.Combine(Directory.GetCurrentDirectory(), "src");
        }

        public static void RegisterScene(string name, Action build)
        {
            for (int i = 0; i < _scenes.Count; i++)
                if (_scenes[i].Key == name) { _scenes[i] = new KeyValuePair<string, Action>(name, build); return; }
            _scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        // Runs host code that builds objects; their Awake/OnEnable wait until it returns, as in a scene load.
        public static void Build(Action build)
        {
            _deferDepth++;
            try { build(); }
            finally
            {
                _deferDepth--;
                if (_deferDepth == 0) FlushDeferred();
            }
        }

        // A prefab file as an asset (outside the scene); a relative path is taken under Application.dataPath, ".prefab" optional.
        public static GameObject LoadPrefabFile(string path)
        {
            string full = path;
            if (!Path.IsPathRooted(full)) full = Path.Combine(DataPath, path);
            if (!File.Exists(full) && File.Exists(full + ".prefab")) full += ".prefab";
            return PrefabLoader.LoadAsset(Path.GetFullPath(full));
        }

        // Sets a script's serialized field or property (any visibility, inherited), as the inspector does.
        public static void SetMember(object target, string name, object value)
        {
            if (!PrefabLoader.SetValue(target, name, value)) throw new MissingMemberException(target.GetType().Name, name);
        }

        // One frame of that length.
        public static void Step(float seconds)
        {
            if (seconds < 0f || float.IsNaN(seconds)) seconds = 0f;
            Time._frameCount++;
            Time._unscaledDeltaTime = seconds;
            Time._unscaledTime += seconds;
            Time._realtime += seconds;
            // Here deltaTime is not capped. Unity limits it to Time.maximumDeltaTime. So a long
            // Step here runs every fixed step that its span covers.
            float dt = seconds * Time.timeScale;
            Time._deltaTime = dt;
            Time._time += dt;

            RunStarts();
            while (Time._fixedTime + Time.fixedDeltaTime <= Time._time + 1e-7)
            {
                float fdt = Time.fixedDeltaTime;
                Time._fixedTime += fdt;
                Time._inFixedStep = true;
                try
                {
                    Tick(2);
                    try { Physics2D.Step(fdt); }
                    catch (Exception e) { ReportException(e); }
                }
                finally { Time._inFixedStep = false; }
            }
            RunStarts();
            Tick(0);
            Coroutines.RunFrame();
            Tick(1);

            InEndOfFrame = true;
            try
            {
                Coroutines.RunEndOfFrame();
                ProcessDestroys();
            }
            finally { InEndOfFrame = false; }
            if (_pendingScene != null)
            {
                string scene = _pendingScene;
                _pendingScene = null;
                DoLoadScene(scene);
            }
            Compact();
            Input.EndFrame();
        }

        // Empties the world for the next test; registered scenes stay.
        public static void Reset()
        {
            _resetting = true;
            try
            {
                foreach (GameObject go in _allObjects)
                {
                    go._destroyed = true;
                    foreach (Component c in go._components) { c._destroyed = true; c._live = false; }
                }
                _allObjects.Clear();
                _allComponents.Clear();
                _startQueue.Clear();
                _deferred.Clear();
                _pendingDestroy.Clear();
                foreach (Coroutine co in Coroutines._all) co._done = true;
                Coroutines.Clear();
                _pendingScene = null;
                _deferDepth = 0;
                AssetDepth = 0;
                InEndOfFrame = false;
                Time.Reset();
                Input.Reset();
                // Unity keeps PlayerPrefs between runs. Here Reset deletes them, so each test
                // starts with none.
                PlayerPrefs.DeleteAll();
                // Unity seeds Random differently on each start. Here every Reset seeds it with 0,
                // so each test sees the same random sequence.
                Random.InitState(0);
                Resources.ClearCache();
                QuitRequested = false;
                _activeScene = default;
                Exceptions.Clear();
            }
            finally { _resetting = false; }
            Resetting?.Invoke();
        }

        // ================= internals =================

        internal static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void Register(GameObject go)
        {
            go._registered = true;
            _allObjects.Add(go);
            foreach (Component c in go._components) _allComponents.Add(c);
        }

        internal static void RegisterComponent(Component c) => _allComponents.Add(c);

        internal static Component CreateComponentInstance(Type type)
        {
            try { return (Component)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return (Component)RuntimeHelpers.GetUninitializedObject(type); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        }

        // Brings messages up to date after an object's active state, parent or components changed:
        // Awake and OnEnable for what became active, OnDisable (and the end of coroutines) for what did not.
        internal static void Refresh(GameObject go, bool recurse = true)
        {
            if (ReferenceEquals(go, null) || go._isAsset || !go._registered || go._destroyed || _resetting) return;
            if (_deferDepth > 0)
            {
                _deferred.TryGetValue(go, out bool r);
                _deferred[go] = r || recurse;
                return;
            }
            RefreshNode(go, recurse);
        }

        private static void RefreshNode(GameObject go, bool recurse)
        {
            if (go._destroyed) return;
            Component[] comps = go._components.ToArray();
            if (go.activeInHierarchy)
            {
                foreach (Component c in comps)
                {
                    if (c._destroyed) continue;
                    if (!go.activeInHierarchy) break;
                    Activate(c);
                }
            }
            else
            {
                foreach (Component c in comps)
                {
                    if (c._live)
                    {
                        c._live = false;
                        Messages.Call(c, c.MessagesSet.OnDisable);
                    }
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                }
            }
            if (!recurse) return;
            foreach (Transform child in go._transform._children.ToArray())
                RefreshNode(child._gameObject, true);
        }

        // Awake (once), then OnEnable if enabled, for a component of an active object.
        private static void Activate(Component c)
        {
            GameObject go = c._gameObject;
            if (c._destroyed || !go.activeInHierarchy) return;
            if (!c._awoken)
            {
                c._awoken = true;
                c._inAwake = true;
                try { Messages.Call(c, c.MessagesSet.Awake); }
                finally { c._inAwake = false; }
            }
            if (!c._destroyed && !c._live && !c._inAwake && c.IsEnabledForMessages && go.activeInHierarchy)
            {
                c._live = true;
                Messages.Call(c, c.MessagesSet.OnEnable);
                QueueStart(c);
            }
        }

        // A component just added.
        internal static void ActivateComponent(Component c)
        {
            GameObject go = c._gameObject;
            if (ReferenceEquals(go, null) || go._isAsset || !go._registered || c._destroyed || _resetting) return;
            if (_deferDepth > 0) { Refresh(go, false); return; }
            Activate(c);
        }

        internal static void RefreshComponent(Component c)
        {
            GameObject go = c._gameObject;
            if (ReferenceEquals(go, null) || go._isAsset || !go._registered || c._destroyed || _resetting) return;
            if (_deferDepth > 0) { Refresh(go, false); return; }
            if (!c._awoken || c._inAwake) { Activate(c); return; }
            bool shouldBeLive = c.IsEnabledForMessages && go.activeInHierarchy;
            if (shouldBeLive && !c._live)
            {
                c._live = true;
                Messages.Call(c, c.MessagesSet.OnEnable);
                QueueStart(c);
            }
            else if (!shouldBeLive && c._live)
            {
                c._live = false;
                Messages.Call(c, c.MessagesSet.OnDisable);
            }
        }

        private static void FlushDeferred()
        {
            if (_deferred.Count == 0) return;
            var pending = new Dictionary<GameObject, bool>(_deferred);
            _deferred.Clear();
            foreach (GameObject go in _allObjects.ToArray())
                if (pending.TryGetValue(go, out bool recurse)) RefreshNode(go, recurse);
        }

        private static void QueueStart(Component c)
        {
            if (c._started || c._startQueued) return;
            c._startQueued = true;
            _startQueue.Add(c);
        }

        private static void RunStarts()
        {
            while (_startQueue.Count > 0)
            {
                Component[] batch = _startQueue.ToArray();
                _startQueue.Clear();
                foreach (Component c in batch)
                {
                    c._startQueued = false;
                    if (c._destroyed || !c._live || c._started) continue;
                    c._started = true;
                    Messages.Call(c, c.MessagesSet.Start);
                }
            }
        }

        // 0 = Update, 1 = LateUpdate, 2 = FixedUpdate; only started components that are live.
        private static void Tick(int which)
        {
            Component[] snapshot = _allComponents.ToArray();
            foreach (Component c in snapshot)
            {
                if (!c._live || !c._started || c._destroyed) continue;
                MessageSet set = c.MessagesSet;
                MethodInfo m = which == 0 ? set.Update : which == 1 ? set.LateUpdate : set.FixedUpdate;
                if (m != null) Messages.Call(c, m);
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            double due = t <= 0f ? double.NegativeInfinity : Time._time + t;
            _pendingDestroy.Add(new KeyValuePair<Object, double>(obj, due));
        }

        private static void ProcessDestroys()
        {
            for (int guard = 0; guard < 1000 && _pendingDestroy.Count > 0; guard++)
            {
                var due = new List<Object>();
                for (int i = 0; i < _pendingDestroy.Count; i++)
                {
                    if (_pendingDestroy[i].Value <= Time._time + 1e-7)
                    {
                        due.Add(_pendingDestroy[i].Key);
                        _pendingDestroy.RemoveAt(i);
                        i--;
                    }
                }
                if (due.Count == 0) break;
                foreach (Object o in due) DestroyNow(o, true);
            }
        }

        internal static void DestroyNow(Object obj, bool sendMessages)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go, sendMessages);
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component c:
                    DestroyComponent(c, sendMessages);
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        private static void CollectTree(Transform t, List<GameObject> list)
        {
            list.Add(t._gameObject);
            foreach (Transform child in t._children) CollectTree(child, list);
        }

        private static void DestroyGameObject(GameObject go, bool sendMessages)
        {
            var tree = new List<GameObject>();
            CollectTree(go._transform, tree);
            bool messages = sendMessages && go._registered && !go._isAsset && !_resetting;
            if (messages)
            {
                foreach (GameObject node in tree)
                    foreach (Component c in node._components.ToArray())
                        if (c._live && !c._destroyed)
                        {
                            c._live = false;
                            Messages.Call(c, c.MessagesSet.OnDisable);
                        }
                foreach (GameObject node in tree)
                    foreach (Component c in node._components.ToArray())
                        if (c._awoken && !c._destroyed)
                        {
                            c._awoken = false;
                            Messages.Call(c, c.MessagesSet.OnDestroy);
                        }
            }
            if (go._transform._parent != null)
            {
                go._transform._parent._children.Remove(go._transform);
                go._transform._parent = null;
            }
            foreach (GameObject node in tree)
            {
                node._destroyed = true;
                foreach (Component c in node._components)
                {
                    c._destroyed = true;
                    c._live = false;
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                }
            }
        }

        private static void DestroyComponent(Component c, bool sendMessages)
        {
            GameObject go = c._gameObject;
            if (sendMessages && go != null && go._registered && !go._isAsset && !_resetting)
            {
                if (c._live)
                {
                    c._live = false;
                    Messages.Call(c, c.MessagesSet.OnDisable);
                }
                if (c._awoken && !c._destroyed)
                {
                    c._awoken = false;
                    Messages.Call(c, c.MessagesSet.OnDestroy);
                }
            }
            if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            go?._components.Remove(c);
            c._destroyed = true;
            c._live = false;
        }

        private static void Compact()
        {
            _allObjects.RemoveAll(o => o._destroyed);
            _allComponents.RemoveAll(c => c._destroyed);
            Coroutines.Compact();
        }

        // ---- scenes ----
        internal static void RequestScene(string name) => _pendingScene = name;

        private static void DoLoadScene(string name)
        {
            int index = _scenes.FindIndex(e => e.Key == name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in _allObjects.ToArray())
                if (!go._destroyed && go._transform._parent == null && !go._dontDestroy) DestroyNow(go, true);
            for (int i = _pendingDestroy.Count - 1; i >= 0; i--)
                if (_pendingDestroy[i].Key._destroyed) _pendingDestroy.RemoveAt(i);
            _activeScene = new Scene(name, index);
            Build(_scenes[index].Value);
        }

        private static bool IsActive(Component c) => c._live || c._gameObject.activeInHierarchy;

        internal static IEnumerable<Object> EnumerateSceneObjects(Type type)
        {
            if (type == typeof(GameObject))
            {
                for (int i = 0; i < _allObjects.Count; i++)
                {
                    GameObject go = _allObjects[i];
                    if (!go._destroyed && go.activeInHierarchy) yield return go;
                }
                yield break;
            }
            for (int i = 0; i < _allComponents.Count; i++)
            {
                Component c = _allComponents[i];
                if (!c._destroyed && type.IsInstanceOfType(c) && IsActive(c)) yield return c;
            }
        }

        internal static GameObject FindGameObject(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') < 0)
            {
                for (int i = 0; i < _allObjects.Count; i++)
                {
                    GameObject go = _allObjects[i];
                    if (!go._destroyed && go.name == name && go.activeInHierarchy) return go;
                }
                return null;
            }
            bool rooted = name.StartsWith("/");
            string trimmed = name.Trim('/');
            int slash = trimmed.IndexOf('/');
            string first = slash < 0 ? trimmed : trimmed.Substring(0, slash);
            string rest = slash < 0 ? "" : trimmed.Substring(slash + 1);
            for (int i = 0; i < _allObjects.Count; i++)
            {
                GameObject go = _allObjects[i];
                if (go._destroyed || go.name != first || (rooted && go._transform._parent != null)) continue;
                Transform t = rest.Length == 0 ? go._transform : go._transform.Find(rest);
                if (t != null && t._gameObject.activeInHierarchy) return t._gameObject;
            }
            return null;
        }
    }
}
