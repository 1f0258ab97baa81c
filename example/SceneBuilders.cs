// The scenes the game loads, built in code as the engine would load them from its scene files.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
    public static class SceneBuilders
    {
        /// <summary>
        /// Scene name to builder. Names and RegisterAll both read this table, so a single entry
        /// lists a scene in the usage text and registers it. A duplicate name throws when the class
        /// initializes.
        /// </summary>
        public static readonly Dictionary<string, Action> All = new Dictionary<string, Action>
        {
            { "splash", SplashScene.Build },
            { "p_demo_menu", MenuScene.Build },
            { "p_platform_demo_nest", NestScene.Build },
            { "p_platform_demo", PlatformScene.Build },
            { "p_battlesequence", BattleScene.Build },
            { "grid", GridScene.Build },
            { "rhythm", RhythmScene.Build },
            { "selector", SelectorScene.Build },
            { "recorder", RecorderScene.Build },
            { "dialog", DialogScene.Build },
        };

        public static IEnumerable<string> Names => All.Keys;

        /// <summary>
        /// Program calls this before LoadScene, so the requested name already resolves to its
        /// builder.
        /// </summary>
        public static void RegisterAll()
        {
            foreach (var scene in All)
            {
                Engine.RegisterScene(scene.Key, scene.Value);
            }
        }
    }
}
