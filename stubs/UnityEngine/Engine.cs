// Stand-in for the Unity engine: the frame loop and the object registry.
// The host (player/, tests) registers scene builders, loads a scene with SceneManager.LoadScene
// and calls Engine.runFrame() in a loop. Each frame: time step, FixedUpdate, Start, Invoke,
// Update, coroutines, LateUpdate, OnGUI (once), end of frame, destroys, scene load.
// Other engine types may use: createPrefab, findObjects, deliverMessage (SendMessage to one object).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs simulated frames for scripts without the engine: each runFrame advances Time by the
    /// fixed frameStep, walks the phases in the order given above, then compact drops destroyed
    /// objects, finished coroutines and cancelled invokes from its lists. Script methods are found
    /// by name through reflection on each MonoBehaviour subclass and cached per type. Exceptions
    /// from scripts, coroutines and scene builders are caught, appended to scriptExceptions and
    /// logged, and the frame goes on. Flags on each script (awoken, isLive, started, startPending,
    /// destroyCalled) keep Awake, OnEnable/OnDisable, Start and OnDestroy in order. While a scene
    /// builder runs, loadingScene holds back waking and enable changes until the whole scene
    /// exists, and then activeChanged wakes each root tree.
    /// </summary>
    public static class Engine
    {
        // Seconds each frame advances Time (before timeScale).
        public static float frameStep = 1f / 30f;

        // Exceptions thrown by scripts during frames (also logged), in order.
        public static readonly List<Exception> scriptExceptions = new List<Exception>();

        const BindingFlags InstanceAll = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const float TimeEpsilon = 1e-4f;

        sealed class PendingInvoke
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public float rate;
            public bool cancelled;
        }

        sealed class PendingDestroy
        {
            public Object target;
            public float due;
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static readonly List<AsyncOperation> sceneOperations = new List<AsyncOperation>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        static string pendingScene;
        static bool loadingScene;
        static bool inEndOfFrame;
        static float fixedTime;
        internal static string activeSceneName = "";
        internal static int activeSceneIndex = -1;

        // ---------------- host calls ----------------

        // Registers the builder that creates a scene's objects; build index = order of registration.
        public static void registerScene(string name, Action builder)
        {
            if (!sceneOrder.Contains(name)) sceneOrder.Add(name);
            sceneBuilders[name] = builder;
        }

        // A prefab asset: a GameObject outside the scene (not found, never awakened) to Instantiate from.
        public static GameObject createPrefab(string name) { return new GameObject(name, true); }

        // Runs one frame.
        public static void runFrame()
        {
            // Time moves by the fixed frameStep each frame whatever the wall-clock time, unlike
            // Unity, where deltaTime is the measured length of the last frame.
            Time.frameCount++;
            Time.unscaledDeltaTime = frameStep;
            Time.unscaledTime += frameStep;
            Time.deltaTime = frameStep * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.nextFrame();
            AndroidJavaClass.deliverMessages();

            runFixedUpdates();
            runStarts();
            runInvokes();
            callAll("Update");
            resumeCoroutines(false);
            callAll("LateUpdate");
            // OnGUI gets a single call per frame with no GUI events, while Unity calls it once per
            // GUI event, usually several times a frame.
            callAll("OnGUI");
            inEndOfFrame = true;
            resumeCoroutines(true);
            inEndOfFrame = false;
            runDestroys();
            if (pendingScene != null) loadPendingScene();
            compact();
        }

        // Sends OnApplicationQuit to every script, as when the application quits.
        public static void quit() { sendToAll("OnApplicationQuit", null); }

        // Sends OnApplicationFocus(hasFocus) to every script.
        public static void focus(bool hasFocus) { sendToAll("OnApplicationFocus", hasFocus); }

        // Forgets every object, scene and pending call, and restarts Time (for tests).
        public static void reset()
        {
            foreach (GameObject go in objects)
            {
                go.isDestroyed = true;
                foreach (Component c in go.components) c.isDestroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            foreach (Coroutine co in coroutines) co.done = true;
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            sceneBuilders.Clear();
            sceneOrder.Clear();
            sceneOperations.Clear();
            scriptExceptions.Clear();
            Resources.forgetLoaded();
            pendingScene = null;
            loadingScene = false;
            inEndOfFrame = false;
            activeSceneName = "";
            activeSceneIndex = -1;
            frameStep = 1f / 30f;
            fixedTime = 0f;
            Time.frameCount = 0;
            Time.time = Time.unscaledTime = 0f;
            Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
        }

        // ---------------- registry ----------------

        internal static void addObject(GameObject go) { objects.Add(go); }

        internal static IEnumerable<GameObject> sceneObjects()
        {
            for (int i = 0; i < objects.Count; i++)
                if (!objects[i].isDestroyed && !objects[i].isPrefab) yield return objects[i];
        }

        internal static IEnumerable<Object> findObjects(Type type)
        {
            List<Object> found = new List<Object>();
            bool wantsObject = type == typeof(GameObject) || type == typeof(Object);
            foreach (GameObject go in sceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (wantsObject) found.Add(go);
                if (type == typeof(GameObject)) continue;
                foreach (Component c in go.components)
                    if (!c.isDestroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found;
        }

        internal static int rootIndex(Transform t)
        {
            int i = 0;
            foreach (GameObject go in sceneObjects())
            {
                if (go.transform.parentInternal != null) continue;
                if (go.transform == t) return i;
                i++;
            }
            return 0;
        }

        static void compact()
        {
            objects.RemoveAll(o => o.isDestroyed);
            behaviours.RemoveAll(b => b.isDestroyed);
            coroutines.RemoveAll(c => c.done);
            invokes.RemoveAll(i => i.cancelled);
        }

        // ---------------- lifecycle ----------------

        internal static bool live(MonoBehaviour mb) { return mb.awoken && !mb.isDestroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

        internal static void componentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !loadingScene && c.gameObject.activeInHierarchy) awaken(mb);
        }

        internal static void enabledChanged(Behaviour b, bool value)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null && mb.awoken && !loadingScene) sync(mb);
        }

        // The GameObject's activeInHierarchy changed: wakes, enables or disables the scripts below it;
        // the coroutines of scripts now inactive stop.
        internal static void activeChanged(GameObject go)
        {
            if (loadingScene) return;
            List<GameObject> tree = new List<GameObject>();
            collectTree(go, tree);
            bool anyInactive = false;
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.isDestroyed) continue;
                    if (!mb.awoken) { if (g.activeInHierarchy) awaken(mb); }
                    else sync(mb);
                }
                if (!g.activeInHierarchy) anyInactive = true;
            }
            if (!anyInactive) return;
            foreach (Coroutine co in coroutines)
                if (!co.done && (co.owner.isDestroyed || !co.owner.gameObject.activeInHierarchy)) stop(co);
        }

        internal static void collectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.childList.ToArray()) collectTree(child.gameObject, tree);
        }

        // Wakes every script of an active tree (after Instantiate or a scene load).
        internal static void awakenTree(GameObject go)
        {
            if (loadingScene || !go.activeInHierarchy) return;
            List<GameObject> tree = new List<GameObject>();
            collectTree(go, tree);
            foreach (GameObject g in tree)
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.isDestroyed && !mb.awoken) awaken(mb);
                }
            }
        }

        static void awaken(MonoBehaviour mb)
        {
            if (mb.awoken || mb.isDestroyed) return;
            mb.awoken = true;
            behaviours.Add(mb);
            callMethod(mb, "Awake");
            sync(mb);
        }

        // Calls OnEnable/OnDisable when the script's enabled-and-active state changed.
        static void sync(MonoBehaviour mb)
        {
            bool should = live(mb);
            if (should && !mb.isLive)
            {
                mb.isLive = true;
                callMethod(mb, "OnEnable");
                if (!mb.started && !mb.startPending)
                {
                    mb.startPending = true;
                    pendingStart.Add(mb);
                }
            }
            else if (!should && mb.isLive)
            {
                mb.isLive = false;
                callMethod(mb, "OnDisable");
            }
        }

        static void runStarts()
        {
            for (int round = 0; round < 100; round++)
            {
                List<MonoBehaviour> ready = pendingStart.FindAll(mb => mb.isDestroyed || live(mb));
                if (ready.Count == 0) return;
                HashSet<MonoBehaviour> taken = new HashSet<MonoBehaviour>(ready);
                pendingStart.RemoveAll(mb => taken.Contains(mb));
                foreach (MonoBehaviour mb in ready)
                {
                    mb.startPending = false;
                    if (mb.isDestroyed || !live(mb)) { if (!mb.isDestroyed) { mb.startPending = true; pendingStart.Add(mb); } continue; }
                    mb.started = true;
                    IEnumerator routine = callMethod(mb, "Start") as IEnumerator;
                    if (routine != null) startCoroutine(mb, routine, null);
                }
            }
        }

        static void runFixedUpdates()
        {
            if (Time.fixedDeltaTime <= 0f) return;
            int steps = 0;
            // At most 10 FixedUpdate steps run per frame, and after 10 steps the time still owed
            // is dropped by moving fixedTime up to Time.time; Unity limits catch-up through
            // Time.maximumDeltaTime instead.
            while (fixedTime + Time.fixedDeltaTime <= Time.time + TimeEpsilon && steps < 10)
            {
                fixedTime += Time.fixedDeltaTime;
                steps++;
                callAll("FixedUpdate");
            }
            if (steps == 10) fixedTime = Time.time;
        }

        static void callAll(string method)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && live(mb)) callMethod(mb, method);
        }

        static void sendToAll(string method, object arg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.isDestroyed) continue;
                MethodInfo m = findMethod(mb.GetType(), method, arg == null ? 0 : 1);
                if (m != null) invoke(m, mb, arg == null ? null : new object[] { arg });
            }
        }

        // ---------------- reflection ----------------

        static MethodInfo[] methodsNamed(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!methodCache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                methodCache[type] = byName;
            }
            MethodInfo[] found;
            if (!byName.TryGetValue(name, out found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(InstanceAll))
                        if (m.Name == name && !m.IsGenericMethodDefinition) list.Add(m);
                found = list.ToArray();
                byName[name] = found;
            }
            return found;
        }

        // The most derived method of that name taking paramCount parameters, public or private.
        static MethodInfo findMethod(Type type, string name, int paramCount)
        {
            foreach (MethodInfo m in methodsNamed(type, name))
                if (m.GetParameters().Length == paramCount) return m;
            return null;
        }

        static object callMethod(MonoBehaviour mb, string name)
        {
            MethodInfo m = findMethod(mb.GetType(), name, 0);
            return m == null ? null : invoke(m, mb, null);
        }

        static object invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException ?? e;
                scriptExceptions.Add(inner);
                Debug.LogException(inner);
                return null;
            }
        }

        // SendMessage to one GameObject's scripts; true if any had the method.
        internal static bool deliverMessage(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.isDestroyed) continue;
                MethodInfo m;
                object[] args;
                if (!pickMessageMethod(mb.GetType(), methodName, value, out m, out args)) continue;
                received = true;
                IEnumerator routine = invoke(m, mb, args) as IEnumerator;
                if (routine != null) startCoroutine(mb, routine, null);
            }
            return received;
        }

        static bool pickMessageMethod(Type type, string name, object value, out MethodInfo method, out object[] args)
        {
            method = null;
            args = null;
            MethodInfo none = null, one = null;
            foreach (MethodInfo m in methodsNamed(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (none == null) none = m; }
                else if (ps.Length == 1 && one == null)
                {
                    Type pt = ps[0].ParameterType;
                    if (value == null ? true : pt.IsInstanceOfType(value)) one = m;
                }
            }
            if (value != null && one != null) { method = one; args = new object[] { value }; return true; }
            if (none != null) { method = none; return true; }
            if (one != null)
            {
                Type pt = one.GetParameters()[0].ParameterType;
                method = one;
                args = new object[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
                return true;
            }
            return false;
        }

        internal static IEnumerator callForCoroutine(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo m;
            object[] args;
            if (!pickMessageMethod(mb.GetType(), methodName, value, out m, out args))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return invoke(m, mb, args) as IEnumerator;
        }

        // ---------------- coroutines ----------------

        internal static Coroutine startCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (mb.isDestroyed || !mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = mb;
            co.routine = routine;
            co.methodName = methodName;
            coroutines.Add(co);
            step(co);
            return co;
        }

        // Runs the coroutine to its next yield and records what it waits for.
        static void step(Coroutine co)
        {
            if (co.done) return;
            co.waitKind = Coroutine.Wait.Frame;
            co.child = null;
            co.waitingOn = null;
            bool more;
            co.running = true;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                scriptExceptions.Add(e);
                Debug.LogException(e);
                more = false;
            }
            co.running = false;
            if (co.done) return;
            if (!more) { finish(co); return; }
            wait(co, co.routine.Current);
        }

        static void wait(Coroutine co, object y)
        {
            co.resumeFrame = Time.frameCount + 1;
            if (y == null) return;
            if (y is WaitForSeconds)
            {
                co.waitKind = Coroutine.Wait.Seconds;
                co.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
            }
            else if (y is WaitForEndOfFrame)
            {
                co.waitKind = Coroutine.Wait.EndOfFrame;
                co.resumeFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
            }
            else if (y is Coroutine)
            {
                co.waitKind = Coroutine.Wait.Child;
                co.child = (Coroutine)y;
            }
            else if (y is IYieldWait)
            {
                co.waitKind = Coroutine.Wait.Until;
                co.waitingOn = (IYieldWait)y;
            }
            else if (y is IEnumerator)
            {
                Coroutine child = startCoroutine(co.owner, (IEnumerator)y, null);
                if (child == null) return;
                co.waitKind = Coroutine.Wait.Child;
                co.child = child;
                co.nested = child;
            }
        }

        static void finish(Coroutine co)
        {
            co.done = true;
            co.nested = null;
            foreach (Coroutine parent in coroutines.ToArray())
                if (!parent.done && !parent.running && parent.waitKind == Coroutine.Wait.Child && parent.child == co
                    && !parent.owner.isDestroyed && parent.owner.gameObject.activeInHierarchy)
                    step(parent);
        }

        static bool ready(Coroutine co)
        {
            if (co.resumeFrame > Time.frameCount) return false;
            switch (co.waitKind)
            {
                case Coroutine.Wait.Seconds: return Time.time + TimeEpsilon >= co.resumeTime;
                case Coroutine.Wait.Child: return co.child.done;
                case Coroutine.Wait.Until: return !co.waitingOn.keepWaiting;
                default: return true;
            }
        }

        static void resumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.running) continue;
                if ((co.waitKind == Coroutine.Wait.EndOfFrame) != endOfFrame) continue;
                if (co.owner.isDestroyed || !co.owner.gameObject.activeInHierarchy) { stop(co); continue; }
                if (ready(co)) step(co);
            }
        }

        static void stop(Coroutine co)
        {
            if (co.done) return;
            co.done = true;
            if (co.nested != null) stop(co.nested);
        }

        internal static void stopCoroutines(MonoBehaviour mb, IEnumerator routine, Coroutine handle, string methodName)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.owner != mb) continue;
                if ((handle != null && co == handle) || (routine != null && co.routine == routine) || (methodName != null && co.methodName == methodName))
                    stop(co);
            }
        }

        internal static void stopAllCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.owner == mb) stop(co);
        }

        // ---------------- Invoke ----------------

        internal static void addInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            PendingInvoke p = new PendingInvoke();
            p.target = mb;
            p.method = method;
            p.due = Time.time + Math.Max(0f, time);
            p.rate = rate;
            invokes.Add(p);
        }

        internal static void cancelInvoke(MonoBehaviour mb, string method)
        {
            foreach (PendingInvoke p in invokes)
                if (p.target == mb && (method == null || p.method == method)) p.cancelled = true;
        }

        internal static bool isInvoking(MonoBehaviour mb, string method)
        {
            foreach (PendingInvoke p in invokes)
                if (!p.cancelled && p.target == mb && (method == null || p.method == method)) return true;
            return false;
        }

        static void runInvokes()
        {
            foreach (PendingInvoke p in invokes.ToArray())
            {
                if (p.cancelled) continue;
                if (p.target.isDestroyed) { p.cancelled = true; continue; }
                if (Time.time + TimeEpsilon < p.due) continue;
                if (p.rate > 0f) p.due += p.rate;
                else if (p.rate < 0f) p.cancelled = true;
                else p.due = Time.time + frameStep * Time.timeScale;
                MethodInfo m = findMethod(p.target.GetType(), p.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + p.target.GetType().Name + "." + p.method + " couldn't be called.");
                else invoke(m, p.target, null);
            }
        }

        // ---------------- Destroy ----------------

        internal static void scheduleDestroy(Object obj, float delay)
        {
            PendingDestroy d = new PendingDestroy();
            d.target = obj;
            d.due = Time.time + Math.Max(0f, delay);
            destroys.Add(d);
        }

        static void runDestroys()
        {
            for (int round = 0; round < 100; round++)
            {
                List<PendingDestroy> due = destroys.FindAll(d => d.due <= Time.time + TimeEpsilon);
                if (due.Count == 0) return;
                destroys.RemoveAll(d => due.Contains(d));
                foreach (PendingDestroy d in due) destroyNow(d.target);
            }
        }

        internal static void destroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.isDestroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null) destroyGameObject(go);
            else if (comp is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (comp != null)
            {
                MonoBehaviour mb = comp as MonoBehaviour;
                if (mb != null) retire(mb);
                comp.isDestroyed = true;
                comp.gameObject.components.Remove(comp);
                comp.onDestroyed();
            }
            else
            {
                obj.isDestroyed = true;
                obj.onDestroyed();
            }
        }

        static void destroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            collectTree(go, tree);
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour) retire((MonoBehaviour)c);
            Transform parent = go.transform.parentInternal;
            if (parent != null) parent.childList.Remove(go.transform);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components)
                {
                    c.isDestroyed = true;
                    c.onDestroyed();
                }
                g.isDestroyed = true;
                g.onDestroyed();
            }
        }

        // OnDisable and OnDestroy of a script that goes away; its coroutines and invokes end.
        static void retire(MonoBehaviour mb)
        {
            if (mb.isLive)
            {
                mb.isLive = false;
                callMethod(mb, "OnDisable");
            }
            stopAllCoroutines(mb);
            cancelInvoke(mb, null);
            if (mb.awoken && !mb.destroyCalled)
            {
                mb.destroyCalled = true;
                callMethod(mb, "OnDestroy");
            }
        }

        // ---------------- scenes ----------------

        internal static AsyncOperation requestScene(string name)
        {
            pendingScene = name;
            AsyncOperation op = new AsyncOperation();
            sceneOperations.Add(op);
            return op;
        }

        internal static string sceneNameAt(int index) { return index >= 0 && index < sceneOrder.Count ? sceneOrder[index] : null; }

        internal static int sceneIndexOf(string name) { return sceneOrder.IndexOf(name); }

        static void loadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in new List<GameObject>(sceneObjects()))
                if (!go.isDestroyed && go.transform.parentInternal == null && !go.keepOnLoad) destroyNow(go);

            activeSceneName = name;
            activeSceneIndex = sceneOrder.IndexOf(name);
            Action builder;
            if (sceneBuilders.TryGetValue(name, out builder) && builder != null)
            {
                loadingScene = true;
                try
                {
                    builder();
                }
                catch (Exception e)
                {
                    scriptExceptions.Add(e);
                    Debug.LogException(e);
                }
                finally
                {
                    loadingScene = false;
                }
            }
            // Scripts wake once the whole scene exists, as when Unity loads a scene.
            foreach (GameObject go in new List<GameObject>(sceneObjects()))
                if (!go.isDestroyed && go.transform.parentInternal == null) activeChanged(go);

            foreach (AsyncOperation op in sceneOperations) op.finished = true;
            sceneOperations.Clear();
        }
    }
}
