// Shared by the plug-in stand-ins: a hidden object kept across scenes that runs work on later frames,
// as a plug-in's native side answers the game on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

class PluginRunner : MonoBehaviour
{
    static PluginRunner instance;
    readonly List<Action> queued = new List<Action>();

    public static PluginRunner get()
    {
        if (instance == null)
        {
            GameObject go = new GameObject("~PluginRunner");
            go.hideFlags = HideFlags.HideInHierarchy;
            GameObject.DontDestroyOnLoad(go);
            instance = go.AddComponent<PluginRunner>();
        }
        return instance;
    }

    /// <summary>Runs the action during the next frame's Update.</summary>
    public static void later(Action action)
    {
        get().queued.Add(action);
    }

    void Update()
    {
        if (queued.Count == 0)
            return;
        Action[] now = queued.ToArray();
        queued.Clear();
        foreach (Action a in now)
            a();
    }
}
