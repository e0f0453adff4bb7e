// Stand-in for the Unity engine: SerializeField, a private field that Unity saves (and Instantiate copies).
using System;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute
    {
    }
}
