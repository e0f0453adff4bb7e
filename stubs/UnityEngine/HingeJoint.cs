// Stand-in for the Unity engine: HingeJoint.
namespace UnityEngine
{
    public sealed class HingeJoint : Joint
    {
        public bool useSpring;
        public bool useLimits;
    }
}
