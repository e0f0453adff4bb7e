// Stand-in for the Unity engine: Texture, the base of images (nothing is drawn: size and settings only).
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int texWidth;
        internal int texHeight;

        public virtual int width { get { return texWidth; } set { texWidth = value; } }
        public virtual int height { get { return texHeight; } set { texHeight = value; } }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
        public int anisoLevel = 1;
    }
}
