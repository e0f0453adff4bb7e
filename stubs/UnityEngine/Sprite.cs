// Stand-in for the Unity engine: Sprite, a rectangle of a texture (size in world units = pixels / pixelsPerUnit).
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Texture2D tex;
        Rect spriteRect;
        Vector2 pivotPixels;
        float ppu = 100f;

        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        // pivot is relative to the rect (0..1), as Unity takes it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.tex = texture;
            s.spriteRect = rect;
            s.pivotPixels = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.ppu = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
            if (texture != null) s.name = texture.name;
            return s;
        }

        public Texture2D texture { get { return tex; } }
        public Rect rect { get { return spriteRect; } }
        public Rect textureRect { get { return spriteRect; } }
        public Vector2 pivot { get { return pivotPixels; } }
        public float pixelsPerUnit { get { return ppu; } }

        // Local bounds around the pivot.
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(spriteRect.width / ppu, spriteRect.height / ppu, 0f);
                Vector3 center = new Vector3((spriteRect.width / 2f - pivotPixels.x) / ppu, (spriteRect.height / 2f - pivotPixels.y) / ppu, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
