// Scene "dialog", built as the engine would load it.
using UnityEngine;
using static Example.SceneParts;

namespace Example
{
    public static class DialogScene
    {
        public static void Build()
        {
            MainCamera(new Vector3(0, 0, -10));
            Set(Add<DialogLoader>("DialogLoader"), "_dialogFile", "dialog/dialog_demo");
        }
    }
}
