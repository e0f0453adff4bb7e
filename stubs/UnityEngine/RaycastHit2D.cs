// Stand-in for the Unity engine: RaycastHit2D, one hit of a 2D ray.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Vector2 point;
        public Vector2 normal;
        public float distance;
        public float fraction;
        public Vector2 centroid;
        internal Collider2D hitCollider;

        public Collider2D collider { get { return hitCollider; } }
        public Transform transform { get { return hitCollider != null ? hitCollider.transform : null; } }
        public Rigidbody2D rigidbody { get { return hitCollider != null ? hitCollider.attachedRigidbody : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.hitCollider != null; }
    }
}
