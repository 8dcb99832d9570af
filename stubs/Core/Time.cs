// Stand-in for UnityEngine.Time (Unity engine): simulated frame and fixed-step clocks driven by StandIn.Step.
namespace UnityEngine
{
    public static class Time
    {
        // Kept in double so that long runs of 1/60 s frames and 0.02 s steps stay in step.
        internal static double s_Time, s_Unscaled, s_FixedTime;
        internal static float s_Delta = 1f / 60f, s_UnscaledDelta = 1f / 60f;
        internal static bool s_InFixed;
        static float s_TimeScale = 1f;

        // Inside FixedUpdate and the physics step, time and deltaTime are the fixed ones, as in Unity.
        public static float time => (float)(s_InFixed ? s_FixedTime : s_Time);
        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_Delta;
        public static float unscaledTime => (float)s_Unscaled;
        public static float unscaledDeltaTime => s_UnscaledDelta;
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static float fixedTime => (float)s_FixedTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        // The frame step the host runs at (default 1/60 s).
        public static float captureDeltaTime { get; set; } = 1f / 60f;

        public static float timeScale
        {
            get => s_TimeScale;
            set
            {
                if (value < 0f || value > 100f) Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100.");
                else s_TimeScale = value;
            }
        }

        internal static void BeginFrame()
        {
            frameCount++;
            s_UnscaledDelta = captureDeltaTime;
            s_Delta = captureDeltaTime * s_TimeScale;
            s_Unscaled += s_UnscaledDelta;
            s_Time += s_Delta;
        }

        // True (and inside the step) while another fixed step fits into the time passed.
        internal static bool BeginFixedStep()
        {
            if (fixedDeltaTime <= 0f || s_FixedTime + fixedDeltaTime > s_Time + 1e-6) return false;
            s_FixedTime += fixedDeltaTime;
            s_InFixed = true;
            return true;
        }

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_FixedTime = 0;
            s_Delta = s_UnscaledDelta = 1f / 60f;
            s_InFixed = false;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
            captureDeltaTime = 1f / 60f;
            frameCount = 0;
        }
    }
}
