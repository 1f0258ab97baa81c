// Stand-in for the Unity engine's editor gizmos (UnityEngine.Gizmos): there is no scene view, so drawing does nothing.
namespace UnityEngine
{
    public sealed class Gizmos
    {
        private static Color _color = Color.white;

        public static Color color { get => _color; set => _color = value; }

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
