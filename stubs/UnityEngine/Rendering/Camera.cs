// Stand-in for the Unity engine's camera (UnityEngine.Camera): an orthographic 16:9 view whose screen units are world units.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private const float DefaultAspect = 16f / 9f;

        private static Camera _main;

        private bool _orthographic = true;
        private float _orthographicSize = 5f;
        private float _aspect = DefaultAspect;
        private Color _backgroundColor = Color.black;

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                if (_main != null && IsMain(_main)) return _main;
                _main = null;
                foreach (Camera cam in FindObjectsOfType<Camera>())
                {
                    if (IsMain(cam))
                    {
                        _main = cam;
                        break;
                    }
                }
                return _main;
            }
        }

        private static bool IsMain(Camera cam) =>
            cam.enabled && cam.gameObject.activeInHierarchy && cam.gameObject.tag == "MainCamera";

        public bool orthographic { get => _orthographic; set => _orthographic = value; }
        public float orthographicSize { get => _orthographicSize; set => _orthographicSize = value; }
        public float aspect { get => _aspect; set => _aspect = value; }
        public Color backgroundColor { get => _backgroundColor; set => _backgroundColor = value; }

        // Nothing is rendered, so the matrices and sort settings have nothing to reset.
        public void ResetCullingMatrix() { }
        public void ResetProjectionMatrix() { }
        public void ResetTransparencySortSettings() { }
    }
}
