/*
 * Lets background threads add actions to one locked static list. Update, on the object that
 * Initialize makes, runs them on the main thread once per frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions queued from any thread on the main thread, in its Update.
/// </summary>
public class Loom : MonoBehaviour
{
    private static Loom instance;
    private static readonly List<Action> queued = new List<Action>();

    public static void Initialize()
    {
        if (instance == null)
        {
            GameObject go = new GameObject("Loom");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<Loom>();
        }
    }

    public static void QueueOnMainThread(Action action)
    {
        lock (queued)
        {
            queued.Add(action);
        }
    }

    private void Update()
    {
        Action[] actions;
        lock (queued)
        {
            // The list is copied and cleared under the lock and the actions run outside it. Other
            // threads are not blocked while actions run, and an action may queue more, which run
            // on the next frame.
            actions = queued.ToArray();
            queued.Clear();
        }
        foreach (Action action in actions)
        {
            action();
        }
    }
}
