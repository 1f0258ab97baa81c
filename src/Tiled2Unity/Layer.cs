/*
 * Abstract base component for layers, holding only a 2D Offset that defaults to zero.
 */
using UnityEngine;

namespace Tiled2Unity
{
    public abstract class Layer : MonoBehaviour
    {
        public Vector2 Offset = Vector2.zero;
    }
}
