// Scene "selector", built as the engine would load it.
using UnityEngine;
using static Example.SceneParts;

namespace Example
{
    public static class SelectorScene
    {
        public static void Build()
        {
        }
    }
}
