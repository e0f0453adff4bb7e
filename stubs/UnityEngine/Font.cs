// Stand-in for the Unity engine: Font (a placeholder asset).
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }
}
