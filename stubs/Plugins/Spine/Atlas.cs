// Stand-in for the Spine runtime's texture atlas: pages and the regions cut from them, as set.
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// Spine's Format, TextureFilter and TextureWrap enums have more members, such as Linear and
    /// Repeat; here each has one.
    /// </summary>
    public enum Format
    {
        RGBA8888,
    }

    public enum TextureFilter
    {
        Nearest,
    }

    public enum TextureWrap
    {
        ClampToEdge,
    }

    public class AtlasPage
    {
        public string name;
        public Format format;
        public TextureFilter minFilter, magFilter;
        public TextureWrap uWrap, vWrap;
        public object rendererObject;
        public int width, height;
    }

    public class AtlasRegion
    {
        public AtlasPage page;
        public string name;
        public int x, y, width, height;
        public float u, v, u2, v2;
        public float offsetX, offsetY;
        public int originalWidth, originalHeight;
        public int index;
        public bool rotate;
        public int[] splits, pads;
    }

    public class Atlas
    {
        public List<AtlasPage> pages;
        public List<AtlasRegion> regions;

        public Atlas(List<AtlasPage> pages, List<AtlasRegion> regions)
        {
            this.pages = pages;
            this.regions = regions;
        }
    }
}
