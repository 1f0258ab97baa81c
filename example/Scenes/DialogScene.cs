// Scene "dialog", built as the engine would load it.
using UnityEngine;
using static Example.SceneParts;

namespace Example
{
    public static class DialogScene
    {
        public static void Build()
        {
        }
    }
}
