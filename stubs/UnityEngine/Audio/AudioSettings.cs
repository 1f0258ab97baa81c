// Stand-in for the Unity engine's audio settings (UnityEngine.AudioSettings): the audio clock follows real time.
namespace UnityEngine
{
    public sealed class AudioSettings
    {
        public static double dspTime => Time.realtimeSinceStartup;
    }
}
