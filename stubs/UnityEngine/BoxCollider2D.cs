// Stand-in for the Unity engine: BoxCollider2D, a box of size around offset.
namespace UnityEngine
{
    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Bounds localShape() { return new Bounds(offset, size); }
    }
}
