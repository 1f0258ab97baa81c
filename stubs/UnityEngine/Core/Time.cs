// Stand-in for the Unity engine's clock (UnityEngine.Time), advanced by Engine.Step.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;          // scaled game time
        internal static double s_UnscaledTime;
        internal static double s_Realtime;
        internal static double s_FixedTime;
        internal static float s_DeltaTime;
        internal static float s_UnscaledDeltaTime;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;
        private static float s_TimeScale = 1f;
        private static float s_FixedDeltaTime = 0.02f;

        public static float deltaTime => s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float time => (float)(s_InFixedStep ? s_FixedTime : s_Time);
        public static float unscaledTime => (float)s_UnscaledTime;
        public static float realtimeSinceStartup => (float)s_Realtime;

        public static float fixedDeltaTime
        {
            get => s_FixedDeltaTime;
            set => s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f;
        }

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = value < 0f ? 0f : value;
        }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_Realtime = s_FixedTime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_FrameCount = 0;
            s_InFixedStep = false;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
        }
    }
}
