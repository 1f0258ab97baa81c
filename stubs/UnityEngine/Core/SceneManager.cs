// Stand-in for the Unity engine's scene loading (UnityEngine.SceneManagement): scenes are built by host-registered code.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string _name;

        internal Scene(string name, int buildIndex) { _name = name; }

        public string name => _name ?? "";
    }

    public static class SceneManager
    {
        // Takes effect at the end of the frame: everything not kept by DontDestroyOnLoad is destroyed, then the scene is built.
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);

        public static Scene GetActiveScene() => Engine._activeScene;
    }
}
