// Stand-in for the Unity engine: Light. Keeps what is set.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
        public float range = 10f;
    }
}
