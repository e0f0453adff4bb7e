// Stand-in for the Unity engine: MeshFilter, holds the mesh a MeshRenderer draws.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        Mesh shared;
        [System.NonSerialized] bool own;

        public Mesh sharedMesh { get { return shared; } set { shared = value; own = false; } }

        // Like Unity: reading mesh gives this filter its own copy.
        public Mesh mesh
        {
            get
            {
                if (shared == null) { shared = new Mesh(); own = true; }
                else if (!own) { shared = shared.copy(); own = true; }
                return shared;
            }
            set { shared = value; own = true; }
        }
    }
}
