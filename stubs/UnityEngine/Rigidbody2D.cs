// Stand-in for the Unity engine: Rigidbody2D. Keeps what is set; no simulation runs.
namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool isKinematic;
        public bool simulated = true;
        public bool freezeRotation;

        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }

        public void AddForce(Vector2 force) { if (!isKinematic && mass > 0f) velocity += force / mass * Time.fixedDeltaTime; }
        /// <summary>
        /// Moves at once; Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector2 position) { this.position = position; }
    }
}
