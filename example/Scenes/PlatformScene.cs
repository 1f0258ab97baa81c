// Scene "p_platform_demo", built as the engine would load it.
using UnityEngine;
using static Example.SceneParts;

namespace Example
{
    public static class PlatformScene
    {
        public static void Build()
        {
        }
    }
}
