// Stand-in for the Unity engine: Collider (3D). Keeps what is set.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }
}
