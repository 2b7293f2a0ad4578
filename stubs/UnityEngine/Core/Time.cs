// Stand-in for UnityEngine.Time (the Unity engine is not part of this project): the clock of the
// stand-in's player loop, advanced one frame at a time.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>The loop's unscaled clock: the stand-in runs on game time, not the wall clock.</summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
    }
}
