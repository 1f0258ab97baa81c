// Scene "splash", built as the engine would load it.
using UnityEngine;
using static Example.SceneParts;

namespace Example
{
    public static class SplashScene
    {
        public static void Build()
        {
        }
    }
}
