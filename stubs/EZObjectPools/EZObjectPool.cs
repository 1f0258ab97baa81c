// Stand-in for EZ Object Pools' pool (EZObjectPools.EZObjectPool): copies of a template, reused when inactive.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        [SerializeField] private GameObject template;
        [SerializeField] private string poolName;
        [SerializeField] private int poolSize;
        [SerializeField] private bool autoResize;
        [SerializeField] private bool shared;
        [SerializeField] private List<GameObject> objects = new List<GameObject>();

        // Shared pools by name: a second request for the same name gets the first pool while it lives.
        static readonly Dictionary<string, EZObjectPool> sharedPools = new Dictionary<string, EZObjectPool>();

        public static EZObjectPool CreateObjectPool(GameObject template, string name, int size, bool autoResize, bool instantiateImmediately, bool shared)
        {
            string key = name ?? string.Empty;
            if (shared && sharedPools.TryGetValue(key, out EZObjectPool existing))
            {
                if (existing != null) return existing;
                sharedPools.Remove(key);
            }

            var go = new GameObject(name);
            EZObjectPool pool = go.AddComponent<EZObjectPool>();
            pool.template = template;
            pool.poolName = name;
            pool.poolSize = size;
            pool.autoResize = autoResize;
            pool.shared = shared;
            if (shared) sharedPools[key] = pool;

            if (instantiateImmediately && template != null)
            {
                for (int i = 0; i < size; i++) pool.MakeCopy();
            }
            return pool;
        }

        // An inactive copy is placed, activated and handed out; without one a new copy is made while the
        // pool is below its size or may grow; otherwise obj is null and the answer false.
        public bool TryGetNextObject(Vector3 pos, Quaternion rot, out GameObject obj)
        {
            if (objects == null) objects = new List<GameObject>();
            objects.RemoveAll(o => o == null);

            foreach (GameObject o in objects)
            {
                if (!o.activeSelf)
                {
                    Hand(o, pos, rot);
                    obj = o;
                    return true;
                }
            }

            if (template != null && (autoResize || objects.Count < poolSize))
            {
                GameObject o = MakeCopy();
                Hand(o, pos, rot);
                obj = o;
                return true;
            }

            obj = null;
            return false;
        }

        static void Hand(GameObject o, Vector3 pos, Quaternion rot)
        {
            o.transform.position = pos;
            o.transform.rotation = rot;
            o.SetActive(true);
        }

        GameObject MakeCopy()
        {
            GameObject o = Instantiate(template);
            o.SetActive(false);
            o.transform.SetParent(transform, false);
            PooledObject[] marks = o.GetComponents<PooledObject>();
            if (marks.Length == 0) marks = new[] { o.AddComponent<PooledObject>() };
            foreach (PooledObject p in marks) p.ParentPool = this;
            objects.Add(o);
            return o;
        }
    }
}
