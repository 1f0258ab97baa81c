// Stand-in for the Unity engine's audio clip asset (UnityEngine.AudioClip): no samples, only its length and format.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private int _samples;
        private int _frequency = 44100;

        // A blank clip, as the Resources loader makes.
        public AudioClip()
        {
        }

        public float length => _frequency > 0 ? _samples / (float)_frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, _samples = Mathf.Max(0, lengthSamples), _frequency = Mathf.Max(1, frequency) };
        }
    }
}
