// Scene "p_demo_menu", built as the engine would load it.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Example.SceneParts;

namespace Example
{
    public static class MenuScene
    {
        public static void Build()
        {
            MainCamera(new Vector3(0, 0, -10));

            var script = Add<DemoMenuScript>("DemoMenu");

            // The keyboard menu: one item per choice, its callbacks set in the inspector.
            var canvas = Obj("MenuCanvas", null, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
            canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
            var spawn = Obj("Spawn", canvas.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            // The menu items are spawned from this point, 100 units below the canvas centre.
            spawn.anchoredPosition = new Vector2(0, -100);

            var menu = canvas.AddComponent<ArrowMenu>();
            Set(menu, "_menuItemPrefab", Prefab("MenuItem"));
            Set(menu, "_menuIndicatorPrefab", Prefab("MenuIndicator"));
            Set(menu, "_spawnPosition", spawn);
            // The array order is the menu order: Karaoke, Challenge, Quit. Each lambda calls the
            // captured DemoMenuScript and ignores its event data.
            menu.Options = new[]
            {
                Option("Karaoke", _ => script.StartKaraokeMode()),
                Option("Challenge", _ => script.StartDottyMode()),
                Option("Quit", _ => script.QuitGame()),
            };
        }

        /// <summary>
        /// Wraps a plain call in an EventTrigger.TriggerEvent, which is the callback type the
        /// ArrowMenu options hold.
        /// </summary>
        static ArrowMenu.ArrowMenuOption Option(string name, UnityEngine.Events.UnityAction<BaseEventData> call)
        {
            var callback = new EventTrigger.TriggerEvent();
            callback.AddListener(call);
            return new ArrowMenu.ArrowMenuOption { Name = name, Callback = callback };
        }
    }
}
