using System.Collections.Generic;
using UnityEngine;

public static class DontDestroyManager
{
    private static List<GameObject> _ddolObjects = new List<GameObject>();

    // Call DontDestroyOnLoad on an object, so we can 'delete' all such objects at the end of the game run
    public static void DontDestroyOnLoad(this GameObject go)
    {
        GameObject.DontDestroyOnLoad(go);
        // Objects destroyed elsewhere stay listed until DestroyAll; HasObjects counts them too.
        _ddolObjects.Add(go);
    }

    // Are there objects?
    public static bool HasObjects()
    {
        return _ddolObjects.Count > 0;
    }

    // Destroy all objects
    public static void DestroyAll()
    {
        foreach (GameObject go in _ddolObjects)
        {
            if (go != null)
            {
                // Unity's null check skips objects that are already destroyed.
                GameObject.Destroy(go);
            }
        }
        _ddolObjects.Clear();
    }
}
