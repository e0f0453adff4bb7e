// Stand-in for the Unity engine: SpriteRenderer. Keeps sprite, color, flips; bounds follow the sprite.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;
        public Vector2 size;

        internal override Bounds localBounds()
        {
            if (sprite == null) return new Bounds(Vector3.zero, Vector3.zero);
            Bounds b = sprite.bounds;
            Vector3 c = b.center;
            if (flipX) c.x = -c.x;
            if (flipY) c.y = -c.y;
            b.center = c;
            return b;
        }
    }
}
