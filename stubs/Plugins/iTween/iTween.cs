// Stand-in for the iTween tween plug-in: each tween is a component on the object it moves, run by the
// engine's frames; it eases the value over its time and then sends its oncomplete message.
// Arguments come in a Hashtable (keys are not case-sensitive), with iTween's defaults: one second,
// no delay, easeOutExpo, no loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// iTween's EaseType has more members, such as easeOutQuad, spring and punch; a name that is
    /// missing here makes Enum.Parse throw an ArgumentException.
    /// </summary>
    public enum EaseType
    {
        linear,
        easeInQuad,
        easeOutCubic,
        easeInOutCubic,
        easeInOutQuart,
        easeOutExpo,
        easeInBack,
        easeOutBack,
        easeOutBounce,
        easeOutElastic,
        easeInOutElastic,
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong,
    }

    enum Kind { Move, Scale, Rotate, Value, Punch }

    static readonly List<iTween> running = new List<iTween>();
    static readonly Dictionary<GameObject, Vector3> moveUpdateVelocity = new Dictionary<GameObject, Vector3>();

    Kind kind;
    Hashtable args;
    float time, delay, elapsed;
    EaseType ease;
    LoopType loop;
    bool started, stopped, reverse, isLocal;
    // Move, scale, rotate: from and to in the space used; path: the points passed through.
    Vector3 from, to;
    Vector3[] path;
    // Value tweens.
    object valueFrom, valueTo;

    // ---- the calls ----

    /// <summary>Pairs of key and value into a Hashtable.</summary>
    public static Hashtable Hash(params object[] pairs)
    {
        var table = new Hashtable(pairs.Length / 2);
        // An odd count drops the last item here; iTween's Hash logs an error and returns null.
        for (int i = 0; i + 1 < pairs.Length; i += 2)
            table[pairs[i]] = pairs[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        launch(target, Kind.Move, args);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        launch(target, Kind.Scale, args);
    }

    /// <summary>Turns by the given degrees on top of the current rotation.</summary>
    public static void RotateAdd(GameObject target, Hashtable args)
    {
        launch(target, Kind.Rotate, args);
    }

    /// <summary>Turns by the given amounts of whole turns (1 = 360 degrees).</summary>
    public static void RotateBy(GameObject target, Hashtable args)
    {
        Hashtable turns = clean(args);
        foreach (string axis in new[] { "x", "y", "z" })
            if (turns.ContainsKey(axis))
                turns[axis] = number(turns[axis]) * 360f;
        if (turns.ContainsKey("amount"))
            turns["amount"] = (Vector3)turns["amount"] * 360f;
        launch(target, Kind.Rotate, turns);
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        launch(target, Kind.Value, args);
    }

    /// <summary>Shakes the scale by amount, settling back to where it was.</summary>
    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        launch(target, Kind.Punch, Hash("amount", amount, "time", time));
    }

    public static void PunchScale(GameObject target, Hashtable args)
    {
        launch(target, Kind.Punch, args);
    }

    /// <summary>Called each frame: moves the object a damped step towards position, arriving in about time.</summary>
    public static void MoveUpdate(GameObject target, Vector3 position, float time)
    {
        Transform t = target.transform;
        Vector3 velocity;
        moveUpdateVelocity.TryGetValue(target, out velocity);
        Vector3 p = t.position;
        p.x = Mathf.SmoothDamp(p.x, position.x, ref velocity.x, time);
        p.y = Mathf.SmoothDamp(p.y, position.y, ref velocity.y, time);
        p.z = Mathf.SmoothDamp(p.z, position.z, ref velocity.z, time);
        moveUpdateVelocity[target] = velocity;
        t.position = p;
    }

    /// <summary>Stops every tween.</summary>
    public static void Stop()
    {
        foreach (iTween tween in running.ToArray())
            tween.dispose();
        moveUpdateVelocity.Clear();
    }

    /// <summary>Stops the tweens on this object.</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in running.ToArray())
            if (tween != null && tween.gameObject == target)
                tween.dispose();
    }

    // ---- setup ----

    static void launch(GameObject target, Kind kind, Hashtable given)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = clean(given);
        tween.time = tween.args.ContainsKey("time") ? number(tween.args["time"]) : 1f;
        tween.delay = tween.args.ContainsKey("delay") ? number(tween.args["delay"]) : 0f;
        tween.ease = tween.args.ContainsKey("easetype") ? parse<EaseType>(tween.args["easetype"]) : EaseType.easeOutExpo;
        tween.loop = tween.args.ContainsKey("looptype") ? parse<LoopType>(tween.args["looptype"]) : LoopType.none;
        tween.isLocal = tween.args.ContainsKey("islocal") && (bool)tween.args["islocal"];
        running.Add(tween);
    }

    static Hashtable clean(Hashtable given)
    {
        var table = new Hashtable();
        foreach (DictionaryEntry e in given)
            table[e.Key.ToString().ToLowerInvariant()] = e.Value;
        return table;
    }

    static float number(object o)
    {
        return Convert.ToSingle(o);
    }

    static T parse<T>(object o) where T : struct
    {
        return o is T ? (T)o : (T)Enum.Parse(typeof(T), o.ToString(), true);
    }

    // ---- running ----

    void Update()
    {
        if (stopped)
            return;
        if (!started)
        {
            // Time.deltaTime is used throughout; iTween's ignoretimescale key, which switches to
            // unscaled time, has no effect here.
            delay -= Time.deltaTime;
            if (delay > 0)
                return;
            // No onstart callback is sent here; iTween sends onstart when a tween begins.
            begin();
        }
        else
        {
            elapsed += Time.deltaTime;
        }

        float percent = time <= 0 ? 1 : Mathf.Clamp01(elapsed / time);
        apply(reverse ? 1 - percent : percent);
        if (percent < 1)
            return;

        switch (loop)
        {
            case LoopType.loop:
                elapsed = 0;
                break;
            case LoopType.pingPong:
                elapsed = 0;
                reverse = !reverse;
                break;
            default:
                dispose();
                callback("oncomplete", "oncompletetarget", args.ContainsKey("oncompleteparams") ? args["oncompleteparams"] : null);
                break;
        }
    }

    void begin()
    {
        started = true;
        elapsed = 0;
        if (kind != Kind.Value)
        {
            // A newer tween of the same kind takes over the object.
            foreach (iTween other in GetComponents<iTween>())
                if (other != this && other.started && !other.stopped && other.kind == kind)
                    other.dispose();
        }

        Transform t = transform;
        switch (kind)
        {
            case Kind.Move:
                from = isLocal ? t.localPosition : t.position;
                if (args.ContainsKey("path"))
                {
                    var points = new List<Vector3>();
                    // Without movetopath set to true, the path here starts at its first point and
                    // the object jumps there; iTween's movetopath defaults to true and adds the
                    // current position.
                    if (args.ContainsKey("movetopath") && (bool)args["movetopath"])
                        points.Add(from);
                    foreach (object p in (IEnumerable)args["path"])
                        points.Add(p is Transform ? (isLocal ? ((Transform)p).localPosition : ((Transform)p).position) : (Vector3)p);
                    path = points.ToArray();
                    to = path[path.Length - 1];
                    break;
                }
                to = target(from, "position");
                break;
            case Kind.Scale:
                from = t.localScale;
                to = target(from, "scale");
                break;
            case Kind.Rotate:
                from = isLocal ? t.localEulerAngles : t.eulerAngles;
                to = from + target(Vector3.zero, "amount");
                break;
            case Kind.Punch:
                from = t.localScale;
                to = args.ContainsKey("amount") ? (Vector3)args["amount"] : target(Vector3.zero, null);
                break;
            case Kind.Value:
                valueFrom = args["from"];
                valueTo = args["to"];
                break;
        }
        if (args.ContainsKey("speed") && kind != Kind.Value)
        {
            float speed = number(args["speed"]);
            time = speed <= 0 ? 0 : Vector3.Distance(from, to) / speed;
        }
    }

    /// <summary>The end value: a whole Vector3 (or a Transform's) under key, else x, y, z one by one over start.</summary>
    Vector3 target(Vector3 start, string key)
    {
        if (key != null && args.ContainsKey(key))
        {
            object v = args[key];
            if (v is Transform)
                return kind == Kind.Scale ? ((Transform)v).localScale : (isLocal ? ((Transform)v).localPosition : ((Transform)v).position);
            return (Vector3)v;
        }
        Vector3 end = start;
        if (args.ContainsKey("x")) end.x = number(args["x"]);
        if (args.ContainsKey("y")) end.y = number(args["y"]);
        if (args.ContainsKey("z")) end.z = number(args["z"]);
        return end;
    }

    void apply(float percent)
    {
        Transform t = transform;
        float eased = easeValue(ease, percent);
        switch (kind)
        {
            case Kind.Move:
                Vector3 p = path != null ? pathPoint(eased) : Vector3.LerpUnclamped(from, to, eased);
                if (isLocal) t.localPosition = p; else t.position = p;
                break;
            case Kind.Scale:
                t.localScale = Vector3.LerpUnclamped(from, to, eased);
                break;
            case Kind.Rotate:
                Vector3 angles = Vector3.LerpUnclamped(from, to, eased);
                if (isLocal) t.localEulerAngles = angles; else t.eulerAngles = angles;
                break;
            case Kind.Punch:
                // A shake that dies away: three swings, the last ending at rest.
                float swing = percent >= 1 ? 0 : Mathf.Sin(percent * Mathf.PI * 6) * (1 - percent);
                // iTween shapes punches with its own exponentially damped curve; this sine swing
                // only approximates it.
                t.localScale = from + to * swing;
                break;
            case Kind.Value:
                // Only value tweens send onupdate here; iTween sends onupdate every frame for
                // moves, scales and rotations too.
                callback("onupdate", "onupdatetarget", currentValue(eased));
                break;
        }
    }

    /// <summary>
    /// Numbers go out as floats, or as ints when both ends were ints; colours and vectors as themselves.
    /// </summary>
    object currentValue(float eased)
    {
        if (valueFrom is Color)
        {
            Color a = (Color)valueFrom, b = (Color)valueTo;
            return new Color(Mathf.LerpUnclamped(a.r, b.r, eased), Mathf.LerpUnclamped(a.g, b.g, eased),
                Mathf.LerpUnclamped(a.b, b.b, eased), Mathf.LerpUnclamped(a.a, b.a, eased));
        }
        if (valueFrom is Vector3)
            return Vector3.LerpUnclamped((Vector3)valueFrom, (Vector3)valueTo, eased);
        // iTween's ValueTo also takes Vector2 and Rect; here they reach Convert.ToSingle, which
        // throws an InvalidCastException.
        float v = Mathf.LerpUnclamped(number(valueFrom), number(valueTo), eased);
        if (valueFrom is int && valueTo is int)
            return (int)Math.Round(v);
        return v;
    }

    /// <summary>A smooth curve through the path's points, each span an equal share of the way.</summary>
    Vector3 pathPoint(float t)
    {
        if (path.Length == 1)
            return path[0];
        int spans = path.Length - 1;
        float scaled = Mathf.Clamp(t, 0, 1) * spans;
        int i = Math.Min((int)scaled, spans - 1);
        float u = scaled - i;
        // At the ends the outer point repeats here; iTween instead extends the path by mirroring
        // its end points, so the curve near the ends differs.
        Vector3 p0 = path[Math.Max(i - 1, 0)], p1 = path[i], p2 = path[i + 1], p3 = path[Math.Min(i + 2, spans)];
        // Catmull-Rom between p1 and p2.
        return 0.5f * ((2 * p1) + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (u * u) + (3 * p1 - p0 - 3 * p2 + p3) * (u * u * u));
    }

    void callback(string nameKey, string targetKey, object value)
    {
        if (!args.ContainsKey(nameKey))
            return;
        object handler = args[nameKey];
        if (handler is Action)
        {
            ((Action)handler)();
            return;
        }
        if (handler is Action<object>)
        {
            ((Action<object>)handler)(value);
            return;
        }
        GameObject receiver = args.ContainsKey(targetKey) ? args[targetKey] as GameObject : null;
        if (receiver == null)
            receiver = gameObject;
        if (receiver == null)
            return;
        if (value == null)
            receiver.SendMessage(handler.ToString(), SendMessageOptions.DontRequireReceiver);
        else
            receiver.SendMessage(handler.ToString(), value, SendMessageOptions.DontRequireReceiver);
    }

    void dispose()
    {
        stopped = true;
        running.Remove(this);
        Destroy(this);
    }

    void OnDestroy()
    {
        running.Remove(this);
    }

    // ---- easing (t from 0 to 1) ----

    static float easeValue(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.easeInQuad:
                return t * t;
            case EaseType.easeOutCubic:
                t -= 1;
                return t * t * t + 1;
            case EaseType.easeInOutCubic:
                return t < 0.5f ? 4 * t * t * t : 1 + 4 * (t - 1) * (t - 1) * (t - 1);
            case EaseType.easeInOutQuart:
                return t < 0.5f ? 8 * t * t * t * t : 1 - 8 * (t - 1) * (t - 1) * (t - 1) * (t - 1);
            case EaseType.easeOutExpo:
                return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
            case EaseType.easeInBack:
                return t * t * (2.70158f * t - 1.70158f);
            case EaseType.easeOutBack:
                t -= 1;
                return 1 + t * t * (2.70158f * t + 1.70158f);
            case EaseType.easeOutBounce:
                return bounceOut(t);
            case EaseType.easeOutElastic:
                if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                return Mathf.Pow(2, -10 * t) * Mathf.Sin((t - 0.075f) * (2 * Mathf.PI) / 0.3f) + 1;
            case EaseType.easeInOutElastic:
                if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                if (t < 0.5f)
                    return -0.5f * Mathf.Pow(2, 20 * t - 10) * Mathf.Sin((20 * t - 11.125f) * (2 * Mathf.PI) / 4.5f);
                return 0.5f * Mathf.Pow(2, -20 * t + 10) * Mathf.Sin((20 * t - 11.125f) * (2 * Mathf.PI) / 4.5f) + 1;
            default:
                return t;
        }
    }

    static float bounceOut(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1 / d) return n * t * t;
        if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }
}
