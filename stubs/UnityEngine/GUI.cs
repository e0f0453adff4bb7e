// Stand-in for the Unity engine: GUI, the immediate-mode debug interface. Draws nothing; no button is ever clicked.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color = Color.white;

        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, string text) { }
        public static bool Button(Rect position, string text) { return false; }
    }
}
