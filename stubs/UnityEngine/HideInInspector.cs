// Stand-in for the Unity engine: HideInInspector, a field the editor does not show.
using System;

namespace UnityEngine
{
    public sealed class HideInInspector : Attribute
    {
    }
}
