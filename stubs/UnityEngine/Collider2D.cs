// Stand-in for the Unity engine: Collider2D, a 2D shape in world space. bounds and OverlapPoint are real;
// Physics2D tests against the enabled colliders of active objects.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody { get { return gameObject == null ? null : gameObject.GetComponentInParent<Rigidbody2D>(); } }

        // The shape's local axis-aligned box (before the transform).
        internal virtual Bounds localShape() { return new Bounds(offset, Vector3.zero); }

        public Bounds bounds
        {
            get
            {
                Bounds local = localShape();
                Transform t = transform;
                Vector3 c = local.center, e = local.extents;
                Bounds world = new Bounds(t.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 4; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, 0f);
                    world.Encapsulate(t.TransformPoint(c + corner));
                }
                Vector3 wc = world.center;
                wc.z = t.position.z;
                world.center = wc;
                Vector3 ex = world.extents;
                ex.z = 0f;
                world.extents = ex;
                return world;
            }
        }

        // Point test in the collider's own space.
        internal virtual bool containsLocal(Vector2 local)
        {
            Bounds b = localShape();
            return local.x >= b.min.x && local.x <= b.max.x && local.y >= b.min.y && local.y <= b.max.y;
        }

        public bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled) return false;
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return containsLocal(local);
        }
    }
}
