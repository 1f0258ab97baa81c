// Scene "grid", built as the engine would load it.
using UnityEngine;
using UnityEngine.UI;
using static Example.SceneParts;

namespace Example
{
    /// <summary>
    /// Builds the grid scene in order: camera and event system, an origin marker, a looping music
    /// source, a canvas whose sequence text goes to its GridGameCanvas, then one object holding
    /// both GridGameController and GridGameInput. Each serialized field is filled through Set,
    /// which reaches private fields as the inspector would. The controller gets the origin, three
    /// prefabs, the instrument, the music source, the grid size and the key letters; the input gets
    /// the controller.
    /// </summary>
    public static class GridScene
    {
        public static void Build()
        {
            MainCamera(new Vector3(0, 0, -10));
            EventSystem();

            // The tiles start one separation right of the origin: they land at x -3..3, y 3..-3.
            var origin = Obj("GridOrigin");
            origin.transform.position = new Vector3(-5f, 3f, 0);

            // Background music: one two-second bar, looped; the drag beat is its last 0.6 s.
            var bgm = Add<AudioSource>("BGM");
            bgm.clip = AudioClip.Create("grid_bar", 2 * 44100, 1, 44100, false);
            bgm.loop = true;

            var canvas = Obj("GridCanvas", null, typeof(Canvas), typeof(GridGameCanvas));
            var sequenceText = Add<Text>("SequenceText", canvas.transform);
            sequenceText.rectTransform.anchoredPosition = new Vector2(0, 4.5f);
            Set(canvas.GetComponent<GridGameCanvas>(), "_sequenceText", sequenceText);

            var game = Obj("GridGame", null, typeof(GridGameController), typeof(GridGameInput));
            var controller = game.GetComponent<GridGameController>();
            Set(controller, "_originObject", origin);
            Set(controller, "_gridItemPrefab", Prefab("GridTile"));
            Set(controller, "_playerPrefab", Prefab("GridToken"));
            Set(controller, "_endIndicatorPrefab", Prefab("GridExit"));
            Set(controller, "_instrumentPlayer", RhythmScene.Instrument("Instrument"));
            Set(controller, "_bgmSource", bgm);
            // With the origin at x -5 and separation 2, the four columns land at x -3, -1, 1 and
            // 3.
            Set(controller, "_rows", 4);
            Set(controller, "_columns", 4);
            Set(controller, "_separation", 2f);
            Set(controller, "_possibleKeys", "ASDZXC");
            Set(controller, "_gridCanvas", canvas.GetComponent<GridGameCanvas>());
            Set(game.GetComponent<GridGameInput>(), "_controller", controller);
        }
    }
}
