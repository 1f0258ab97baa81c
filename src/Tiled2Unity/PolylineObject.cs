/*
 * Empty subclass of TmxObject; it declares no members of its own.
 */
using UnityEngine;

namespace Tiled2Unity
{
    public class PolylineObject : TmxObject
    {
    }
}
