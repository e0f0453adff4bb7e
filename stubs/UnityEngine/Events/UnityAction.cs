// Stand-in for the Unity engine: UnityAction, the callback a UnityEvent calls.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
