// Stand-in for Unity: UnityEngine.Time (advanced by the frame driver).
namespace UnityEngine
{
    /// <summary>
    /// Time moves only when the frame driver calls Advance, and deltaTime has no maximumDeltaTime
    /// cap. Unlike Unity, a timeScale above 100 is accepted.
    /// </summary>
    public static class Time
    {
        private static float s_timeScale = 1f;

        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup => FrameDriver.RealTime;

        public static float timeScale
        {
            get { return s_timeScale; }
            set
            {
                if (value < 0f)
                {
                    Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100.");
                    return;
                }
                s_timeScale = value;
            }
        }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            unscaledTime = 0f;
            unscaledDeltaTime = 0f;
            frameCount = 0;
            s_timeScale = 1f;
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * s_timeScale;
            time += deltaTime;
        }
    }
}
