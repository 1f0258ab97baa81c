// Scene "recorder", built as the engine would load it.
using UnityEngine;
using static Example.SceneParts;

namespace Example
{
    public static class RecorderScene
    {
        public static void Build()
        {
        }
    }
}
