// Stand-in for the Unity engine: Mesh (vertices and triangles kept; bounds computed from the vertices).
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Bounds box;

        public Vector3[] vertices
        {
            get { return (Vector3[])verts.Clone(); }
            set { verts = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
        }
        /// <summary>
        /// triangles, uv and colors are plain fields here, so reading one gives the stored array
        /// itself rather than a copy as in Unity, and assigned triangles are not checked against
        /// vertexCount.
        /// </summary>
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];

        public int vertexCount { get { return verts.Length; } }

        public Bounds bounds { get { return box; } set { box = value; } }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { box = new Bounds(Vector3.zero, Vector3.zero); return; }
            Bounds b = new Bounds(verts[0], Vector3.zero);
            for (int i = 1; i < verts.Length; i++) b.Encapsulate(verts[i]);
            box = b;
        }

        public void Clear() { verts = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; box = new Bounds(); }

        internal Mesh copy()
        {
            Mesh m = new Mesh();
            m.name = name;
            m.verts = (Vector3[])verts.Clone();
            m.triangles = (int[])triangles.Clone();
            m.uv = (Vector2[])uv.Clone();
            m.colors = (Color[])colors.Clone();
            m.box = box;
            return m;
        }
    }
}
