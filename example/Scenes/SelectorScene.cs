// Scene "selector", built as the engine would load it.
using UnityEngine;
using UnityEngine.UI;
using static Example.SceneParts;

namespace Example
{
    public static class SelectorScene
    {
        public static void Build()
        {
            MainCamera(new Vector3(0, 0, -10));
            EventSystem();

            var canvas = Obj("PrototypeSelectorCanvas", null, typeof(Canvas), typeof(PrototypeSelectorCanvas));
            var selector = canvas.GetComponent<PrototypeSelectorCanvas>();

            // The song list: buttons stack down from the content's top edge (y -30, -110, ...).
            var scroll = Obj("SongScroll", canvas.transform, typeof(RectTransform), typeof(ScrollRect));
            var content = Obj("Content", scroll.transform, typeof(RectTransform));
            scroll.GetComponent<ScrollRect>().content = (RectTransform)content.transform;
            Set(selector, "_songScrollRect", scroll.GetComponent<ScrollRect>());
            Set(selector, "_songButtonPrefab", Prefab("SongButton"));

            // The Go button above the list; its persistent call is GotoScene("rhythm"), the prototype
            // scene whose karaoke controller reads the pick.
            var go = Obj("GoButton", canvas.transform, typeof(RectTransform), typeof(Image), typeof(BoxCollider2D), typeof(Button));
            ((RectTransform)go.transform).sizeDelta = new Vector2(200, 80);
            go.GetComponent<BoxCollider2D>().size = new Vector2(200, 80);
            go.transform.localPosition = new Vector3(0, 100, 0);
            Add<Text>("Text", go.transform).text = "Go";
            go.GetComponent<Button>().onClick.AddListener(() => selector.GotoScene("rhythm"));
        }
    }
}
