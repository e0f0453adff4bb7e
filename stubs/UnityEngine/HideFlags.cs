// Stand-in for the Unity engine: HideFlags, editor visibility flags of an object (kept, no effect).
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1
    }
}
