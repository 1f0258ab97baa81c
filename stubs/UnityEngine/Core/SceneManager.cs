// Stand-in for the Unity engine's scene loading (UnityEngine.SceneManagement): scenes are built by host-registered code.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string m_Name;
        private readonly int m_BuildIndex;

        internal Scene(string name, int buildIndex) { m_Name = name; m_BuildIndex = buildIndex; }

        public string name => m_Name ?? "";
        public int buildIndex => m_Name == null ? -1 : m_BuildIndex;
        public bool isLoaded => m_Name != null;
        public bool IsValid() => m_Name != null;
    }

    public static class SceneManager
    {
        // Takes effect at the end of the frame: everything not kept by DontDestroyOnLoad is destroyed, then the scene is built.
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);

        public static void LoadScene(int sceneBuildIndex)
        {
            string name = Engine.SceneNameAt(sceneBuildIndex);
            if (name == null) Debug.LogError("Cannot load scene: Invalid scene build index " + sceneBuildIndex);
            else Engine.RequestScene(name);
        }

        public static Scene GetActiveScene() => Engine.s_ActiveScene;
    }
}
