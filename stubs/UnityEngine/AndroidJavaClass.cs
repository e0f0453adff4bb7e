// Stand-in for the Unity engine: AndroidJavaClass, a Java class on the phone's side.
// Host/stand-in side: register(className, side) binds a class name to its IJavaSide;
// UnitySendMessage queues an answer to the game, delivered by deliverMessages() (called each frame
// by the frame loop) as SendMessage on the GameObject of that name, as Unity does.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        static readonly Dictionary<string, IJavaSide> sides = new Dictionary<string, IJavaSide>();
        static readonly Queue<string[]> messages = new Queue<string[]>();

        public AndroidJavaClass(string className) : base(className) { }

        // ---------------- phone side ----------------

        public static void register(string className, IJavaSide side)
        {
            lock (sides)
            {
                if (side == null) sides.Remove(className);
                else sides[className] = side;
            }
        }

        internal static IJavaSide handlerFor(string className)
        {
            lock (sides)
            {
                IJavaSide s;
                return className != null && sides.TryGetValue(className, out s) ? s : null;
            }
        }

        // What com.unity3d.player.UnityPlayer.UnitySendMessage does: an answer to the game, delivered on a later frame.
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            lock (messages) messages.Enqueue(new[] { gameObjectName, methodName, message ?? "" });
        }

        // Delivers the queued answers (the frame loop calls this once a frame).
        public static void deliverMessages()
        {
            while (true)
            {
                string[] m;
                lock (messages)
                {
                    if (messages.Count == 0) return;
                    m = messages.Dequeue();
                }
                GameObject target = GameObject.Find(m[0]);
                if (target == null)
                {
                    Debug.LogWarning("UnitySendMessage: no object " + m[0] + " for " + m[1]);
                    continue;
                }
                target.SendMessage(m[1], m[2], SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
