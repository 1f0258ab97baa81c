// Scene "p_battlesequence", built as the engine would load it.
using UnityEngine;
using static Example.SceneParts;

namespace Example
{
    public static class BattleScene
    {
        public static void Build()
        {
        }
    }
}
