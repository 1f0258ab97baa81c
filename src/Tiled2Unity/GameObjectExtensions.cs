/*
 * Extension that returns the existing component of type T and adds one only when GetComponent
 * finds none, so repeated calls never add a duplicate.
 */
using UnityEngine;

namespace Tiled2Unity
{
    public static class GameObjectExtensions
    {
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component != null)
            {
                return component;
            }

            return gameObject.AddComponent<T>();
        }
    }
}
