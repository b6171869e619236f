/*
 * Routes events by name through one static table of delegates that lives until Cleanup. Every
 * AddListener and RemoveListener overload, for zero to four arguments, funnels into Add or Remove,
 * which store plain Delegates, so one name can hold listeners of mixed signatures. Each Broadcast
 * overload takes a snapshot of the name's listeners and casts each one to the Action type matching
 * its own arguments: a match is called, and anything else goes to LogSignatureError.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Global event hub: listeners register under an event name and are called by Broadcast with the
/// same argument types. A broadcast without listeners does nothing; a listener of another
/// signature is logged and skipped.
/// </summary>
public static class Messenger
{
    /// <summary>
    /// One list per event name. A name stays in the table only while it has listeners, because
    /// Remove drops emptied lists. Duplicates are kept: adding the same handler twice stores it
    /// twice, so each broadcast calls it twice.
    /// </summary>
    static Dictionary<string, List<Delegate>> eventTable = new Dictionary<string, List<Delegate>>();

    #region add / remove

    static void Add(string eventType, Delegate handler)
    {
        List<Delegate> listeners;
        if (!eventTable.TryGetValue(eventType, out listeners))
        {
            listeners = new List<Delegate>();
            eventTable.Add(eventType, listeners);
        }
        listeners.Add(handler);
    }

    static void Remove(string eventType, Delegate handler)
    {
        List<Delegate> listeners;
        if (eventTable.TryGetValue(eventType, out listeners))
        {
            // List.Remove drops only the first equal delegate, so a handler added twice needs two
            // removals. Removing a handler or name that was never added does nothing.
            listeners.Remove(handler);
            if (listeners.Count == 0)
            {
                // Keeps the table free of empty lists, so a later Add starts a fresh list.
                eventTable.Remove(eventType);
            }
        }
    }

    public static void AddListener(string eventType, Action handler) { Add(eventType, handler); }
    public static void AddListener<T>(string eventType, Action<T> handler) { Add(eventType, handler); }
    public static void AddListener<T, U>(string eventType, Action<T, U> handler) { Add(eventType, handler); }
    public static void AddListener<T, U, V>(string eventType, Action<T, U, V> handler) { Add(eventType, handler); }
    public static void AddListener<T, U, V, W>(string eventType, Action<T, U, V, W> handler) { Add(eventType, handler); }

    public static void RemoveListener(string eventType, Action handler) { Remove(eventType, handler); }
    public static void RemoveListener<T>(string eventType, Action<T> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U>(string eventType, Action<T, U> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U, V>(string eventType, Action<T, U, V> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U, V, W>(string eventType, Action<T, U, V, W> handler) { Remove(eventType, handler); }

    /// <summary>
    /// Removes every listener of every event.
    /// </summary>
    public static void Cleanup()
    {
        eventTable.Clear();
    }

    #endregion

    #region broadcast

    /// <summary>
    /// A copy is returned, so listeners may add or remove listeners while they are called.
    /// </summary>
    static Delegate[] GetListeners(string eventType)
    {
        List<Delegate> listeners;
        if (eventTable.TryGetValue(eventType, out listeners))
        {
            return listeners.ToArray();
        }
        // An unknown name yields an empty array, so the broadcast loops run zero times.
        return new Delegate[0];
    }

    static void LogSignatureError(string eventType, Delegate listener, Type expected)
    {
        // Names the event, the listener's delegate type and the expected type, so the mismatched
        // AddListener call can be found.
        Debug.LogError("Messenger: listener of \"" + eventType + "\" has the signature " + listener.GetType() + " but the broadcast sends " + expected);
    }

    public static void Broadcast(string eventType)
    {
        foreach (Delegate listener in GetListeners(eventType))
        {
            // A listener registered with arguments fails this cast and is logged instead of
            // called, even though its name matches.
            Action callback = listener as Action;
            if (callback != null)
                callback();
            else
                LogSignatureError(eventType, listener, typeof(Action));
        }
    }

    public static void Broadcast<T>(string eventType, T arg1)
    {
        foreach (Delegate listener in GetListeners(eventType))
        {
            // T comes from the call site, so Broadcast("x", 5) expects Action<int>. A listener
            // added as Action<long> fails the cast and is logged, because variance does not apply
            // to value types.
            Action<T> callback = listener as Action<T>;
            if (callback != null)
                callback(arg1);
            else
                LogSignatureError(eventType, listener, typeof(Action<T>));
        }
    }

    public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
    {
        foreach (Delegate listener in GetListeners(eventType))
        {
            Action<T, U> callback = listener as Action<T, U>;
            if (callback != null)
                callback(arg1, arg2);
            else
                LogSignatureError(eventType, listener, typeof(Action<T, U>));
        }
    }

    public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3)
    {
        foreach (Delegate listener in GetListeners(eventType))
        {
            Action<T, U, V> callback = listener as Action<T, U, V>;
            if (callback != null)
                callback(arg1, arg2, arg3);
            else
                LogSignatureError(eventType, listener, typeof(Action<T, U, V>));
        }
    }

    public static void Broadcast<T, U, V, W>(string eventType, T arg1, U arg2, V arg3, W arg4)
    {
        foreach (Delegate listener in GetListeners(eventType))
        {
            Action<T, U, V, W> callback = listener as Action<T, U, V, W>;
            if (callback != null)
                callback(arg1, arg2, arg3, arg4);
            else
                LogSignatureError(eventType, listener, typeof(Action<T, U, V, W>));
        }
    }

    #endregion
}
