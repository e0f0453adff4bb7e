// Stand-in for the Unity engine: Time. Engine.runFrame advances it by a fixed step;
// realtimeSinceStartup is the unscaled clock of those frames.
namespace UnityEngine
{
    public static class Time
    {
        internal static float scale = 1f;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }
    }
}
