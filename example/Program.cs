// The host program: does the engine's part for the game's scripts. It builds the scene asked for,
// runs its frames headless at 60 a second and presses keys and the mouse from a key script.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        public const float FrameTime = 1f / 60f;

        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: dotnet run --project example -- <scene> [--keys FILE] [--seconds N] [--pref Key=Value ...]");
                Console.WriteLine("scenes: " + string.Join(", ", SceneBuilders.Names));
                return 2;
            }
            string keys = null;
            float seconds = 30f;
            var prefs = new List<string>();
            for (var i = 1; i < args.Length; i++)
            {
                if (args[i] == "--keys") keys = args[++i];
                else if (args[i] == "--seconds") seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--pref") prefs.Add(args[++i]);
                else { Console.WriteLine("unknown option " + args[i]); return 2; }
            }
            Run(args[0], keys == null ? new List<KeyAction>() : KeyScript.Read(File.ReadAllLines(keys)), seconds, prefs);
            return 0;
        }

        /// <summary>
        /// Loads the scene and steps frames until the time is up or the game quits.
        /// </summary>
        public static void Run(string scene, List<KeyAction> actions, float seconds, IEnumerable<string> prefs)
        {
            Engine.Reset();
            SceneBuilders.RegisterAll();
            foreach (var pref in prefs)
            {
                SetPref(pref);
            }
            SceneManager.LoadScene(scene);
            var player = new KeyPlayer(actions);
            var time = 0f;
            string loaded = null;
            while (time < seconds && !Engine.QuitRequested)
            {
                player.Apply(time);
                Engine.Step(FrameTime);
                time += FrameTime;
                // The engine tells which scene is loaded; the log shows each change.
                if (SceneManager.GetActiveScene().name != loaded)
                {
                    loaded = SceneManager.GetActiveScene().name;
                    Debug.Log("[Host] Scene loaded: " + loaded);
                }
            }
        }

        /// <summary>
        /// Key=Value as Unity's saved data would hold it: a whole number as an int, else a string.
        /// </summary>
        public static void SetPref(string pref)
        {
            var split = pref.IndexOf('=');
            var key = pref.Substring(0, split);
            var value = pref.Substring(split + 1);
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
                PlayerPrefs.SetInt(key, number);
            else
                PlayerPrefs.SetString(key, value);
        }
    }
}
