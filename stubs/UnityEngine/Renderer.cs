// Stand-in for the Unity engine: Renderer. Keeps what is set on it; draws nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material shared;
        Material instance;
        Material[] sharedList;
        MaterialPropertyBlock block;

        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        public bool receiveShadows;

        /// <summary>
        /// True whenever the renderer is enabled and its object is active; Unity makes it true only
        /// while some camera sees the renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

        public Material sharedMaterial
        {
            get { return shared; }
            set { shared = value; instance = null; sharedList = null; }
        }

        // Like Unity: the first read makes this renderer's own copy of the shared material.
        public Material material
        {
            get
            {
                if (instance == null)
                {
                    instance = shared != null ? new Material(shared) : new Material((Shader)null);
                    if (shared != null) instance.name = shared.name + " (Instance)";
                    shared = instance;
                    // Clearing the list leaves this one copy as the only material; Unity copies
                    // the first material and keeps the others.
                    sharedList = null;
                }
                return instance;
            }
            set { shared = value; instance = value; sharedList = null; }
        }

        public Material[] sharedMaterials
        {
            get { return sharedList != null ? (Material[])sharedList.Clone() : (shared != null ? new[] { shared } : new Material[0]); }
            set
            {
                sharedList = value == null ? null : (Material[])value.Clone();
                shared = sharedList != null && sharedList.Length > 0 ? sharedList[0] : null;
                instance = null;
            }
        }

        public Material[] materials
        {
            // Gives the shared materials without copying them; Unity makes the renderer its own
            // copy of each one.
            get { return sharedMaterials; }
            set { sharedMaterials = value; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (block == null) block = new MaterialPropertyBlock();
            block.copyFrom(properties);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.copyFrom(block);
        }

        // World bounds: local bounds of what is drawn, placed by the transform.
        public Bounds bounds
        {
            get
            {
                Bounds local = localBounds();
                Transform t = transform;
                if (t == null) return local;
                Vector3 c = local.center, e = local.extents;
                Bounds world = new Bounds(t.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    world.Encapsulate(t.TransformPoint(c + corner));
                }
                return world;
            }
        }

        internal virtual Bounds localBounds()
        {
            MeshFilter mf = gameObject == null ? null : gameObject.GetComponent<MeshFilter>();
            if (mf != null && mf.sharedMesh != null) return mf.sharedMesh.bounds;
            return new Bounds(Vector3.zero, Vector3.zero);
        }
    }
}
