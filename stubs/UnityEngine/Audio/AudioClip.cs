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
            var clip = new AudioClip { name = name };
            clip.SetFormat(lengthSamples, channels, frequency);
            return clip;
        }

        // Called by the Resources loader with the clip's file.
        internal void LoadFromFile(string path) => ReadWavHeader(System.IO.File.ReadAllBytes(path));

        // Takes the format and length from a WAV file's header; false if it is not one.
        internal bool ReadWavHeader(byte[] data)
        {
            if (data == null || data.Length < 12) return false;
            if (System.Text.Encoding.ASCII.GetString(data, 0, 4) != "RIFF" || System.Text.Encoding.ASCII.GetString(data, 8, 4) != "WAVE") return false;
            int channels = 0, frequency = 0, blockAlign = 0;
            int pos = 12;
            while (pos + 8 <= data.Length)
            {
                string id = System.Text.Encoding.ASCII.GetString(data, pos, 4);
                int size = System.BitConverter.ToInt32(data, pos + 4);
                int body = pos + 8;
                if (id == "fmt " && body + 16 <= data.Length)
                {
                    channels = System.BitConverter.ToInt16(data, body + 2);
                    frequency = System.BitConverter.ToInt32(data, body + 4);
                    blockAlign = System.BitConverter.ToInt16(data, body + 12);
                }
                else if (id == "data" && blockAlign > 0)
                {
                    int bytes = Mathf.Min(size, data.Length - body);
                    SetFormat(bytes / blockAlign, channels, frequency);
                    return true;
                }
                if (size < 0) return false;
                pos = body + size + (size & 1);
            }
            return false;
        }

        // For loaders that know the clip's format.
        internal void SetFormat(int lengthSamples, int channels, int frequency)
        {
            _samples = Mathf.Max(0, lengthSamples);
            _frequency = Mathf.Max(1, frequency);
        }
    }
}
