// Scene "rhythm", built as the engine would load it.
using UnityEngine;
using static Example.SceneParts;

namespace Example
{
    public static class RhythmScene
    {
        public static void Build()
        {
        }
    }
}
