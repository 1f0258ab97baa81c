// Stand-in for the Unity engine's resource loading (UnityEngine.Resources): files under Application.dataPath/Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

        private static readonly string[] TextExt = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".md" };
        private static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".gif", ".bmp" };
        private static readonly string[] AudioExt = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };
        private static readonly string[] VideoExt = { ".mp4", ".webm", ".mov" };

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            if (typeof(Component).IsAssignableFrom(type))
                return (Load(path, typeof(GameObject)) as GameObject)?.GetComponent(type);
            string requestKey = "?" + path + "|" + type.FullName;
            if (_cache.TryGetValue(requestKey, out Object known) && known != null) return known;
            Object found = Find(path, type);
            if (found != null) _cache[requestKey] = found;
            return found;
        }

        private static Object Find(string path, Type type)
        {
            string basePath = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(basePath);
            string file = Path.GetFileName(basePath);
            if (!Directory.Exists(dir)) return null;
            var candidates = new List<string>();
            foreach (string f in Directory.GetFiles(dir))
                if (Path.GetFileNameWithoutExtension(f) == file && !f.EndsWith(".meta")) candidates.Add(f);
            // A path that names the file with its extension also loads here, since the exact file
            // is added as a candidate; Unity expects the extension to be left off, and such a path
            // returns null there.
            if (File.Exists(basePath) && !candidates.Contains(basePath)) candidates.Add(basePath);
            candidates.Sort(StringComparer.Ordinal);
            foreach (string f in candidates)
            {
                Type assetType = AssetTypeFor(Path.GetExtension(f).ToLowerInvariant(), type);
                if (assetType != null) return LoadFile(f, assetType);
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var result = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T))) result.Add((T)o);
            return result.ToArray();
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var result = new List<Object>();
            string dir = Path.Combine(Root, (path ?? "").Replace('/', Path.DirectorySeparatorChar));
            if (!Directory.Exists(dir)) return result.ToArray();
            var files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            bool component = typeof(Component).IsAssignableFrom(systemTypeInstance);
            foreach (string f in files)
            {
                if (f.EndsWith(".meta")) continue;
                Type assetType = AssetTypeFor(Path.GetExtension(f).ToLowerInvariant(), component ? typeof(GameObject) : systemTypeInstance);
                if (assetType == null) continue;
                Object o = LoadFile(f, assetType);
                if (component) o = (o as GameObject)?.GetComponent(systemTypeInstance);
                if (o != null) result.Add(o);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Only the Resources folder directly under Application.dataPath is searched, while Unity
        /// searches every folder named Resources anywhere under Assets.
        /// </summary>
        internal static string Root => Path.Combine(Application.dataPath, "Resources");

        internal static void ClearCache()
        {
            _cache.Clear();
            PrefabLoader.ClearCache();
        }

        private static Type StubType(string name) => typeof(Object).Assembly.GetType("UnityEngine." + name) ?? typeof(Object).Assembly.GetType("UnityEngine.Video." + name);

        private static bool Is(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType) if (t.Name == name) return true;
            return false;
        }

        // The asset type a file of that extension gives for a request of that type, or null if it does not fit.
        private static Type AssetTypeFor(string ext, Type requested)
        {
            Type natural;
            if (ext == ".prefab") natural = typeof(GameObject);
            else if (Array.IndexOf(TextExt, ext) >= 0) natural = typeof(TextAsset);
            else if (Array.IndexOf(ImageExt, ext) >= 0) natural = typeof(Texture2D);
            else if (Array.IndexOf(AudioExt, ext) >= 0) natural = StubType("AudioClip");
            else if (ext == ".controller" || ext == ".overridecontroller") natural = StubType("RuntimeAnimatorController");
            else if (ext == ".anim") natural = StubType("AnimationClip");
            else if (ext == ".mat") natural = StubType("Material");
            else if (Array.IndexOf(VideoExt, ext) >= 0) natural = StubType("VideoClip");
            else natural = null;

            if (requested == typeof(Object)) return natural;
            if (natural != null && requested.IsAssignableFrom(natural)) return natural;
            // Images serve as sprites and textures.
            if (Array.IndexOf(ImageExt, ext) >= 0 && (requested == typeof(Sprite) || typeof(Texture).IsAssignableFrom(requested))) return requested;
            if (natural == null && !requested.IsAbstract && ext != ".cs") return requested;
            if (natural != null && Is(natural, requested.Name)) return requested;
            return null;
        }

        private static Object LoadFile(string file, Type assetType)
        {
            string key = file + "|" + assetType.FullName;
            if (_cache.TryGetValue(key, out Object cached) && cached != null) return cached;
            Object asset;
            if (assetType == typeof(GameObject)) asset = PrefabLoader.LoadAsset(file);
            else if (assetType == typeof(TextAsset)) asset = new TextAsset(File.ReadAllText(file));
            else asset = (Object)Activator.CreateInstance(assetType, true);
            if (asset == null) return null;
            if (!(asset is GameObject)) asset.name = Path.GetFileNameWithoutExtension(file);
            _cache[key] = asset;
            return asset;
        }
    }
}
