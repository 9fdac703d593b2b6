// Stand-in for the Unity engine: UnityEngine.Time. Time is virtual: the player loop advances it by a fixed step per
// frame (clocks are summed in double, so that N frames of a step make N steps exactly).
namespace UnityEngine
{
    public static class Time
    {
        private static float s_TimeScale = 1f;
        private static double s_Time;
        private static double s_UnscaledTime;
        private static double s_LevelTime;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        // One frame of unscaledStep seconds: scaled clocks move by unscaledStep * timeScale.
        internal static void Advance(double unscaledStep)
        {
            frameCount++;
            unscaledDeltaTime = (float)unscaledStep;
            deltaTime = (float)(unscaledStep * s_TimeScale);
            s_UnscaledTime += unscaledStep;
            s_Time += unscaledStep * s_TimeScale;
            s_LevelTime += unscaledStep * s_TimeScale;
        }

        // Back to the start, before the first frame (Engine.Reset).
        internal static void Reset()
        {
            frameCount = 0;
            s_Time = s_UnscaledTime = s_LevelTime = 0;
            deltaTime = unscaledDeltaTime = 0f;
            s_TimeScale = 1f;
        }

        internal static void ResetLevelTime()
        {
            s_LevelTime = 0;
        }
    }
}
