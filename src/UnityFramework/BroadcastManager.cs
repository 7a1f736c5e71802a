/*
 * Routes events by numeric key. Listeners register a delegate taking zero, one or two arguments
 * under a key, all delegates of one key are combined into a single multicast delegate, and
 * Broadcast looks the key up and invokes that delegate with the payload. A key with no listeners
 * is ignored. A broadcast whose argument types differ from the registered delegate type logs an
 * error and calls nobody.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);

namespace UnityFramework
{
    /// <summary>
    /// 消息广播: listeners are kept per ushort key (BroadcastKeys.cs). A broadcast calls the listeners
    /// registered when it starts, so a listener may add or remove listeners while it runs.
    /// </summary>
    public static class BroadcastManager
    {
        static readonly Dictionary<ushort, Delegate> _listeners = new Dictionary<ushort, Delegate>();

        public static void AddListener(ushort key, Callback handler)
        {
            Add(key, handler);
        }

        public static void AddListener<T>(ushort key, Callback<T> handler)
        {
            Add(key, handler);
        }

        public static void AddListener<T, U>(ushort key, Callback<T, U> handler)
        {
            Add(key, handler);
        }

        public static void RemoveListener(ushort key, Callback handler)
        {
            Remove(key, handler);
        }

        public static void RemoveListener<T>(ushort key, Callback<T> handler)
        {
            Remove(key, handler);
        }

        public static void RemoveListener<T, U>(ushort key, Callback<T, U> handler)
        {
            Remove(key, handler);
        }

        public static void Broadcast(ushort key)
        {
            Callback cb = Get<Callback>(key);
            if (cb != null)
            {
                cb();
            }
        }

        public static void Broadcast<T>(ushort key, T arg1)
        {
            Callback<T> cb = Get<Callback<T>>(key);
            if (cb != null)
            {
                cb(arg1);
            }
        }

        public static void Broadcast<T, U>(ushort key, T arg1, U arg2)
        {
            Callback<T, U> cb = Get<Callback<T, U>>(key);
            if (cb != null)
            {
                cb(arg1, arg2);
            }
        }

        static void Add(ushort key, Delegate handler)
        {
            Delegate cur;
            // For a new key TryGetValue leaves cur null, and Combine(null, handler) returns
            // handler itself.
            _listeners.TryGetValue(key, out cur);
            // Listeners of one key must share one payload type; Combine throws otherwise.
            _listeners[key] = Delegate.Combine(cur, handler);
        }

        static void Remove(ushort key, Delegate handler)
        {
            Delegate cur;
            if (!_listeners.TryGetValue(key, out cur))
            {
                return;
            }
            // Delegate.Remove drops only the last matching registration, so a handler added twice
            // must be removed twice. When nothing is left the key is deleted, which lets a later
            // Add of another payload type succeed.
            cur = Delegate.Remove(cur, handler);
            if (cur == null)
            {
                _listeners.Remove(key);
            }
            else
            {
                _listeners[key] = cur;
            }
        }

        static D Get<D>(ushort key) where D : Delegate
        {
            Delegate cur;
            if (!_listeners.TryGetValue(key, out cur))
            {
                return null;
            }
            // The cast is exact: a key registered with Callback<int> and broadcast as
            // Broadcast<long>(key, 1) finds a Callback<int>, the cast yields null, and the error
            // is logged.
            D cb = cur as D;
            if (cb == null)
            {
                Debug.LogError("Broadcast " + key + ": listeners take " + cur.GetType().Name + ", not " + typeof(D).Name);
            }
            return cb;
        }
    }
}
