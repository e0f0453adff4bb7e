// Stand-in for the Unity engine: Behaviour, a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                Engine.enabledChanged(this, value);
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && !isDestroyed && gameObject != null && gameObject.activeInHierarchy; } }
    }
}
