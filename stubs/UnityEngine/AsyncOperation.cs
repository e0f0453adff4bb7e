// Stand-in for the Unity engine: AsyncOperation, the progress of a background load.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction, IYieldWait
    {
        internal bool finished;

        public bool isDone { get { return finished; } }
        public bool allowSceneActivation = true;

        bool IYieldWait.keepWaiting { get { return !finished; } }
    }
}
