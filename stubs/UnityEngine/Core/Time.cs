// Stand-in for Unity's Time: the loop's clock, advanced by FrameLoop one fixed step a frame.
namespace UnityEngine
{
    public static class Time
    {
        static float s_Time;
        static float s_UnscaledTime;
        static float s_DeltaTime;
        static float s_UnscaledDeltaTime;
        static int s_FrameCount;

        public static float timeScale { get; set; } = 1f;

        public static float time { get { return s_Time; } }
        public static float unscaledTime { get { return s_UnscaledTime; } }
        /// <summary>
        /// Loop time here, not wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
        public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get { return s_FrameCount; } }

        internal static float s_LevelLoadTime;

        internal static void Advance()
        {
            float step = FrameLoop.Step;
            s_UnscaledDeltaTime = step;
            s_DeltaTime = step * timeScale;
            s_UnscaledTime += step;
            s_Time += s_DeltaTime;
            s_FrameCount++;
        }

        internal static void Reset()
        {
            s_Time = 0f;
            s_UnscaledTime = 0f;
            s_DeltaTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_FrameCount = 0;
            s_LevelLoadTime = 0f;
            timeScale = 1f;
        }
    }
}
