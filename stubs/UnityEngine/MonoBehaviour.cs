// Stand-in for the Unity engine: MonoBehaviour, the base of the game's scripts.
// Engine calls Awake/OnEnable/Start/Update/LateUpdate/FixedUpdate/OnDisable/OnDestroy by name, public or private.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool startPending;
        internal bool isLive;           // OnEnable called, OnDisable not since
        internal bool destroyCalled;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.startCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Engine.callForCoroutine(this, methodName, value);
            if (routine == null) return null;
            return Engine.startCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Engine.stopCoroutines(this, routine, null, null); }
        public void StopCoroutine(Coroutine routine) { Engine.stopCoroutines(this, null, routine, null); }
        public void StopCoroutine(string methodName) { Engine.stopCoroutines(this, null, null, methodName); }
        public void StopAllCoroutines() { Engine.stopAllCoroutines(this); }

        public void Invoke(string methodName, float time) { Engine.addInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.addInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.cancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Engine.cancelInvoke(this, methodName); }
        public bool IsInvoking() { return Engine.isInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Engine.isInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
