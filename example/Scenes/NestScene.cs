// Scene "p_platform_demo_nest", built as the engine would load it.
using UnityEngine;
using static Example.SceneParts;

namespace Example
{
    public static class NestScene
    {
        public static void Build()
        {
        }
    }
}
