// Stand-in for the Unity engine's UI coordinate helpers (UnityEngine.RectTransformUtility), with the identity camera: screen point = world x,y.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // The camera is the identity here (any camera, or none for an overlay canvas): screen = world units.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return new Vector2(worldPoint.x, worldPoint.y);
        }

        // Where the view ray through the screen point (along +z) meets the rect's plane.
        internal static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null) return false;
            Vector3 normal = rect.rotation * Vector3.forward;
            if (Mathf.Abs(normal.z) < 1e-6f) return false;
            Vector3 origin = rect.position;
            float z = origin.z - (normal.x * (screenPoint.x - origin.x) + normal.y * (screenPoint.y - origin.y)) / normal.z;
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, z);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world)) return false;
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
