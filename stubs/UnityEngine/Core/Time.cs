// Stand-in for the Unity engine's clock (UnityEngine.Time), advanced by Engine.Step.
namespace UnityEngine
{
    public static class Time
    {
        internal static double _time;          // scaled game time
        internal static double _unscaledTime;
        internal static double _realtime;
        internal static double _fixedTime;
        internal static float _deltaTime;
        internal static float _unscaledDeltaTime;
        internal static int _frameCount;
        internal static bool _inFixedStep;
        private static float _timeScale = 1f;
        private static float _fixedDeltaTime = 0.02f;

        public static float deltaTime => _inFixedStep ? _fixedDeltaTime : _deltaTime;
        public static float unscaledDeltaTime => _unscaledDeltaTime;
        public static float time => (float)(_inFixedStep ? _fixedTime : _time);
        /// <summary>
        /// During a fixed step, unscaledTime and unscaledDeltaTime keep their per-frame values
        /// here, while Unity returns the fixed-step unscaled values inside FixedUpdate.
        /// </summary>
        public static float unscaledTime => (float)_unscaledTime;
        public static float realtimeSinceStartup => (float)_realtime;

        public static float fixedDeltaTime
        {
            get => _fixedDeltaTime;
            set => _fixedDeltaTime = value > 0.0001f ? value : 0.0001f;
        }

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = value < 0f ? 0f : value;
        }

        internal static void Reset()
        {
            _time = _unscaledTime = _realtime = _fixedTime = 0;
            _deltaTime = _unscaledDeltaTime = 0f;
            _frameCount = 0;
            _inFixedStep = false;
            _timeScale = 1f;
            _fixedDeltaTime = 0.02f;
        }
    }
}
