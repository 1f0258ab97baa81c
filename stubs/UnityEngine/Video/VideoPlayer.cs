// Stand-in for the Unity engine's video player (UnityEngine.Video): nothing is decoded; preparing, playing time and the end of the clip are kept.
namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip,
        Url
    }

    public sealed class VideoClip : Object
    {
        private double _length;

        public VideoClip()
        {
        }

        // Settable here so hosts can describe a clip (in Unity it comes from the file).
        public double length { get => _length; set => _length = System.Math.Max(0.0, value); }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted;
        public event ErrorEventHandler errorReceived;

        private VideoSource _source = VideoSource.VideoClip;
        private VideoClip _clip;
        private string _url = "";
        private Camera _targetCamera;
        private float _targetCameraAlpha = 1f;
        private AudioSource[] _targetAudioSources = new AudioSource[0];
        private double _time;
        private bool _prepared;
        private bool _playing;
        private bool _preparing;
        private bool _playWhenPrepared;

        public VideoSource source { get => _source; set { _source = value; Unprepare(); } }
        public VideoClip clip { get => _clip; set { _clip = value; Unprepare(); } }
        public string url { get => _url; set { _url = value ?? ""; Unprepare(); } }
        public Camera targetCamera { get => _targetCamera; set => _targetCamera = value; }
        public float targetCameraAlpha { get => _targetCameraAlpha; set => _targetCameraAlpha = Mathf.Clamp01(value); }

        public double time
        {
            get => _time;
            set => _time = System.Math.Max(0.0, value);
        }

        /// <summary>
        /// A URL source reports 0 here, where Unity gives the clip's length once it is prepared, so
        /// a URL video stops on the first update after it starts playing.
        /// </summary>
        public double length => _source == VideoSource.VideoClip && _clip != null ? _clip.length : 0.0;

        public AudioSource GetTargetAudioSource(ushort trackIndex) =>
            trackIndex < _targetAudioSources.Length ? _targetAudioSources[trackIndex] : null;

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
            if (trackIndex >= _targetAudioSources.Length)
            {
                var grown = new AudioSource[trackIndex + 1];
                System.Array.Copy(_targetAudioSources, grown, _targetAudioSources.Length);
                _targetAudioSources = grown;
            }
            _targetAudioSources[trackIndex] = source;
        }

        // The outcome (prepareCompleted or errorReceived) comes in the player's next update.
        public void Prepare()
        {
            if (!_prepared) _preparing = true;
        }

        public void Play()
        {
            if (_prepared)
            {
                _playing = true;
                return;
            }
            _preparing = true;
            _playWhenPrepared = true;
        }

        private bool HasContent => _source == VideoSource.VideoClip ? _clip != null : !string.IsNullOrEmpty(_url);

        private void Unprepare()
        {
            _prepared = false;
            _playing = false;
            _time = 0.0;
        }

        private void Update()
        {
            if (_preparing)
            {
                _preparing = false;
                if (HasContent)
                {
                    _prepared = true;
                    if (_playWhenPrepared) _playing = true;
                    _playWhenPrepared = false;
                    prepareCompleted?.Invoke(this);
                }
                else
                {
                    _playWhenPrepared = false;
                    string what = _source == VideoSource.VideoClip ? "no VideoClip is set" : "no URL is set";
                    errorReceived?.Invoke(this, "VideoPlayer cannot play: " + what);
                }
                return;
            }

            if (!_playing) return;
            // The video clock runs in real time, like the audio clock.
            _time += Time.unscaledDeltaTime;
            double end = length;
            // At the end, play stops with the time held at the length; Unity also raises
            // loopPointReached there, an event this stub does not have.
            if (_time >= end)
            {
                _time = end;
                _playing = false;
            }
        }
    }
}
