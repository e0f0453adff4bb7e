// Stand-in for the yIRC plug-in's coroutine trigger: a flag that a callback sets and a loop reads.
namespace yIRC.CoroutineUtility
{
    public class Trigger
    {
        bool triggered;

        public void turnOn()
        {
            triggered = true;
        }

        /// <summary>Reading a set flag clears it, so each turnOn is seen once.</summary>
        public bool isOn()
        {
            if (!triggered)
                return false;
            triggered = false;
            return true;
        }
    }
}
