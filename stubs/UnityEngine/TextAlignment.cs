// Stand-in for the Unity engine: TextAlignment of a TextMesh.
namespace UnityEngine
{
    public enum TextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }
}
