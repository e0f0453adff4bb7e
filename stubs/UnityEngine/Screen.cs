// Stand-in for the Unity engine: Screen. Size and dpi are set by the host (a phone in portrait by default).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 720;
        public static int height = 1280;
        public static float dpi = 320f;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }
}
