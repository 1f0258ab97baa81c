using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps assets loaded from Resources by path, so dialogs can load their portraits and sounds
/// before they play.
/// </summary>
public static class ObjectCacher
{
    private static Dictionary<string, Object> _cache = new Dictionary<string, Object>();

    /// <summary>
    /// Loads the first of the types found at the path; a path already kept is not loaded again.
    /// </summary>
    public static void CacheAsType(string path, params System.Type[] types)
    {
        Object cached;
        // A kept asset that has since been destroyed (== null) is loaded afresh.
        if (_cache.TryGetValue(path, out cached) && cached != null)
        {
            return;
        }

        foreach (System.Type type in types)
        {
            Object obj = Resources.Load(path, type);
            if (obj != null)
            {
                _cache[path] = obj;
                return;
            }
        }
    }

    /// <summary>
    /// The kept asset at the path, loaded now if it was not cached, and its type; null and a null
    /// type when there is none.
    /// </summary>
    public static Object RetrieveObject(string path, out System.Type type)
    {
        Object obj;
        if (!_cache.TryGetValue(path, out obj) || obj == null)
        {
            obj = Resources.Load(path);
            if (obj != null)
            {
                _cache[path] = obj;
            }
        }

        type = obj != null ? obj.GetType() : null;
        return obj;
    }
}
