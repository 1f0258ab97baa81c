// Scene "p_demo_menu", built as the engine would load it.
using UnityEngine;
using static Example.SceneParts;

namespace Example
{
    public static class MenuScene
    {
        public static void Build()
        {
        }
    }
}
