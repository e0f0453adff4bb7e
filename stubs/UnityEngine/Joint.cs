// Stand-in for the Unity engine: Joint (3D). Keeps what is set; no simulation runs.
namespace UnityEngine
{
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor;
        public Vector3 connectedAnchor;
        public Vector3 axis = Vector3.right;
        public bool autoConfigureConnectedAnchor = true;
    }
}
