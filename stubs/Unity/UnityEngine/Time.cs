// Stand-in for the Unity engine: UnityEngine.Time. Time is virtual: the frame loop advances it by a fixed step per frame.
namespace UnityEngine
{
    public static class Time
    {
        private static float s_TimeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        // One frame of unscaledStep seconds: scaled clocks move by unscaledStep * timeScale.
        internal static void Advance(float unscaledStep)
        {
            frameCount++;
            unscaledDeltaTime = unscaledStep;
            deltaTime = unscaledStep * s_TimeScale;
            unscaledTime += unscaledStep;
            realtimeSinceStartup += unscaledStep;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void ResetLevelTime()
        {
            timeSinceLevelLoad = 0f;
        }
    }
}
