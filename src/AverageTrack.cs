/*
 * Keeps a sliding window of the most recent Vector3 samples, at most count long, and reports their
 * mean, or zero while the window is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class AverageTrack
{
    private int count;
    private List<Vector3> queue = new List<Vector3>();

    public AverageTrack(int count)
    {
        this.count = count;
    }

    public void add(Vector3 input)
    {
        queue.Add(input);
        // With count 3, adding a, b, c, d leaves b, c, d; a count of zero or less leaves the list
        // empty after each add.
        if (queue.Count > count)
        {
            queue.RemoveAt(0);
        }
    }

    public void clear()
    {
        queue.Clear();
    }

    public Vector3 value()
    {
        if (queue.Count == 0)
        {
            return Vector3.zero;
        }

        Vector3 sum = new Vector3();
        foreach (Vector3 q in queue)
        {
            sum += q;
        }

        return sum / queue.Count;
    }
}
