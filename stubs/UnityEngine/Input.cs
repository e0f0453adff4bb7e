// Stand-in for the Unity engine: Input. No device: nothing is pressed unless the host presses.
// The host calls press(point) / release() (screen pixels, origin bottom-left) as one finger or
// the left mouse button would; Engine.runFrame calls Input.nextFrame() at the start of each frame,
// which applies the host's queued actions, one press or release per frame, so Down/Up last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        struct Action { public bool held; public Vector2 position; }

        static readonly Queue<Action> queued = new Queue<Action>();
        static Vector2 hostPosition;   // where the finger is after the queued actions

        static bool held, wasHeld;     // this frame, previous frame
        static Vector2 position, lastPosition;

        // ---------------- host calls ----------------

        // Puts the finger down at a screen point, or moves it there while it is down.
        public static void press(Vector2 screenPoint)
        {
            lock (queued) { queued.Enqueue(new Action { held = true, position = screenPoint }); hostPosition = screenPoint; }
        }

        // Lifts the finger where it is.
        public static void release()
        {
            lock (queued) { queued.Enqueue(new Action { held = false, position = hostPosition }); }
        }

        // Called by the frame loop before scripts run.
        public static void nextFrame()
        {
            wasHeld = held;
            lastPosition = position;
            lock (queued)
            {
                while (queued.Count > 0)
                {
                    Action a = queued.Peek();
                    if (a.held != held && held != wasHeld) break;   // one change per frame
                    queued.Dequeue();
                    held = a.held;
                    position = a.position;
                }
            }
        }

        // Forgets every press (for tests).
        public static void reset()
        {
            lock (queued) { queued.Clear(); hostPosition = Vector2.zero; }
            held = wasHeld = false;
            position = lastPosition = Vector2.zero;
        }

        // ---------------- game calls ----------------

        public static Vector3 mousePosition { get { return new Vector3(position.x, position.y, 0f); } }

        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }

        public static int touchCount { get { return held || wasHeld ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index != 0 || touchCount == 0) throw new System.ArgumentException("Index out of bounds.");
            Touch t = new Touch();
            t.fingerId = 0;
            t.position = position;
            t.rawPosition = position;
            t.deltaPosition = wasHeld && held ? position - lastPosition : Vector2.zero;
            t.deltaTime = Time.deltaTime;
            t.tapCount = 1;
            if (held && !wasHeld) t.phase = TouchPhase.Began;
            else if (!held) t.phase = TouchPhase.Ended;
            else t.phase = t.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
            return t;
        }

        public static Touch[] touches { get { return touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) }; } }
    }
}
