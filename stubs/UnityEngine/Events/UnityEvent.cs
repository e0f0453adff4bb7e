// Stand-in for the Unity engine: UnityEvent, a list of callbacks called by Invoke.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [System.Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction a in listeners.ToArray()) a();
        }
    }
}
