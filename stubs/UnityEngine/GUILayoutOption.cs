// Stand-in for the Unity engine: GUILayoutOption, a size option of GUILayout.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }
}
