// Stand-in for the Unity engine: TouchScreenKeyboard, the phone's on-screen keyboard.
// Nothing types unless the host does: TouchScreenKeyboard.visible is the keyboard open now;
// the host calls typeText(text) to change its text, submit(text) to finish, or cancel().
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        public static bool hideInput;

        // Host side: the keyboard open now (null when none).
        public static TouchScreenKeyboard visible { get; private set; }

        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; private set; }
        public bool wasCanceled { get; private set; }
        public TouchScreenKeyboardType type { get; private set; }

        TouchScreenKeyboard(string text, TouchScreenKeyboardType type)
        {
            this.text = text ?? "";
            this.type = type;
            active = true;
        }

        public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default); }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
        {
            if (visible != null) visible.active = false;
            visible = new TouchScreenKeyboard(text, keyboardType);
            return visible;
        }

        // ---------------- host calls ----------------

        public void typeText(string newText) { text = newText ?? ""; }

        public void submit(string newText)
        {
            text = newText ?? "";
            done = true;
            active = false;
            if (visible == this) visible = null;
        }

        public void cancel()
        {
            wasCanceled = true;
            active = false;
            if (visible == this) visible = null;
        }
    }
}
