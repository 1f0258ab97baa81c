// What the scene builders share: objects, prefabs from src/Prefabs, and the inspector's part of
// setting a script's serialized fields.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Example
{
    public static class SceneParts
    {
        /// <summary>
        /// A new object under the parent (or at the root), with the components given.
        /// </summary>
        public static GameObject Obj(string name, Transform parent = null, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            return Obj(name, parent).AddComponent<T>();
        }

        /// <summary>
        /// A prefab asset of src/Prefabs, as a scene's field would reference it.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            return Engine.LoadPrefabFile("Prefabs/" + name);
        }

        public static GameObject Spawn(string prefab, Vector3 position, Transform parent = null)
        {
            var go = UnityEngine.Object.Instantiate(Prefab(prefab), position, Quaternion.identity);
            if (parent != null) go.transform.SetParent(parent, true);
            return go;
        }

        public static Camera MainCamera(Vector3 position, float size = 5f)
        {
            var go = Obj("Main Camera", null, typeof(Camera));
            go.tag = "MainCamera";
            go.transform.position = position;
            var camera = go.GetComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = size;
            return camera;
        }

        public static EventSystem EventSystem()
        {
            return Add<EventSystem>("EventSystem");
        }

        /// <summary>
        /// Sets a field (any visibility, base classes too) or property, as the inspector would.
        /// </summary>
        public static T Set<T>(T target, string member, object value) where T : class
        {
            Engine.SetMember(target, member, value);
            return target;
        }
    }
}
