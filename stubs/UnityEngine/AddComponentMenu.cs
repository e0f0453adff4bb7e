// Stand-in for the Unity engine: AddComponentMenu, where a script shows in the editor's menu.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public string componentMenu { get; private set; }
        public AddComponentMenu(string menuName) { componentMenu = menuName; }
    }
}
