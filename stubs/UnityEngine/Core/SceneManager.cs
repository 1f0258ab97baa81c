// Stand-in for the Unity engine's scene loading (UnityEngine.SceneManagement): scenes are built by host-registered code.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string m_Name;

        internal Scene(string name, int buildIndex) { m_Name = name; }

        public string name => m_Name ?? "";
    }

    public static class SceneManager
    {
        // Takes effect at the end of the frame: everything not kept by DontDestroyOnLoad is destroyed, then the scene is built.
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);

        public static Scene GetActiveScene() => Engine.s_ActiveScene;
    }
}
