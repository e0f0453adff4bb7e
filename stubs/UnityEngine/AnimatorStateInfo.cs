// Stand-in for the Unity engine: AnimatorStateInfo, the state an Animator is in.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public int shortNameHash { get; internal set; }
        public int nameHash { get { return fullPathHash; } }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }

        // A short name or a full path ("Base Layer.Name").
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == fullPathHash || h == shortNameHash;
        }
    }
}
