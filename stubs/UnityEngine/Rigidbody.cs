// Stand-in for the Unity engine: Rigidbody (3D). Keeps what is set; Move* place the transform.
namespace UnityEngine
{
    public sealed class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public bool isKinematic;
        public bool useGravity = true;

        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
    }
}
