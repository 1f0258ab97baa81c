// Stand-in for Tiled2Unity's base of imported map objects (Tiled2Unity.TmxObject).
using UnityEngine;

namespace Tiled2Unity
{
    public class TmxObject : MonoBehaviour
    {
    }
}
