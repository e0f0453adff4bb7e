// Stand-in for the Unity engine: coroutine handles and the things a coroutine can wait on.
// For the other engine types: a coroutine that yields any object implementing IYieldWait
// (WWW, AsyncOperation, CustomYieldInstruction...) resumes once keepWaiting is false.
using System.Collections;

namespace UnityEngine
{
    public interface IYieldWait
    {
        bool keepWaiting { get; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Child, Until }

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;     // set when started by name
        internal bool done;
        internal bool running;          // inside MoveNext
        internal Wait waitKind;
        internal int resumeFrame;       // earliest frame to resume on
        internal float resumeTime;      // for WaitForSeconds
        internal Coroutine child;       // the coroutine this one waits for
        internal Coroutine nested;      // a child started from a yielded IEnumerator (stops with this one)
        internal IYieldWait waitingOn;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }


    public abstract class CustomYieldInstruction : IEnumerator, IYieldWait
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
}
