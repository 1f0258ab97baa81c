// Stand-in for the Unity engine's audio source (UnityEngine.AudioSource): silent; keeps its settings and a play position that runs in real time.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private AudioClip _clip;
        private float _volume = 1f;
        /// <summary>
        /// Pitch has no setter here and stays 1, unlike Unity's settable pitch.
        /// </summary>
        private float _pitch = 1f;
        private bool _loop;
        private bool _playOnAwake = true;
        private float _time;
        private bool _playing;
        private bool _paused;
        private double _delay;

        public AudioClip clip { get => _clip; set => _clip = value; }
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public bool loop { get => _loop; set => _loop = value; }
        public bool playOnAwake { get => _playOnAwake; set => _playOnAwake = value; }

        // Seconds into the clip; a start position can be set before Play.
        public float time
        {
            get => _time;
            set => _time = _clip != null ? Mathf.Clamp(value, 0f, _clip.length) : Mathf.Max(0f, value);
        }

        public bool isPlaying => _playing && !_paused;

        public void Play()
        {
            if (_clip == null) return;
            if (_playing && !_paused) _time = 0f;
            _playing = true;
            _paused = false;
            _delay = 0;
        }

        // The start is given on the AudioSettings.dspTime clock.
        public void PlayScheduled(double time)
        {
            Play();
            if (_playing) _delay = System.Math.Max(0.0, time - AudioSettings.dspTime);
        }

        // A one-shot plays over whatever the source plays and changes none of its state.
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        /// <summary>
        /// The body is empty, so nothing is played or timed; Unity plays the clip once at volume
        /// times volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Pause()
        {
            if (_playing) _paused = true;
        }

        public void UnPause()
        {
            _paused = false;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _delay = 0;
            _time = 0f;
        }

        private void OnEnable()
        {
            if (_playOnAwake && _clip != null && !_playing) Play();
        }

        private void OnDisable()
        {
            Stop();
        }

        private void Update()
        {
            if (!_playing || _paused) return;
            double dt = Time.unscaledDeltaTime;
            if (_delay > 0)
            {
                if (dt <= _delay)
                {
                    _delay -= dt;
                    return;
                }
                dt -= _delay;
                _delay = 0;
            }
            if (_clip == null)
            {
                Stop();
                return;
            }
            _time += (float)dt * Mathf.Abs(_pitch);
            float length = _clip.length;
            if (_time >= length)
            {
                if (_loop && length > 0f)
                {
                    _time %= length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}
