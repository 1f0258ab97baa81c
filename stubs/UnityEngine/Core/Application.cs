// Stand-in for the Unity engine's application info (UnityEngine.Application, RuntimePlatform).
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer,
        WebGLPlayer
    }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer here; Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        public static string dataPath => Engine.DataPath;

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
    }
}
