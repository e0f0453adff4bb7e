// Stand-in for the Unity engine: TextMesh, 3D text. Keeps what is set; draws nothing.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
        public float characterSize = 1f;
        public float lineSpacing = 1f;
        public TextAnchor anchor = TextAnchor.UpperLeft;
        public TextAlignment alignment = TextAlignment.Left;
        public bool richText = true;
        public Font font;
    }
}
