// Scene "grid", built as the engine would load it.
using UnityEngine;
using static Example.SceneParts;

namespace Example
{
    public static class GridScene
    {
        public static void Build()
        {
        }
    }
}
