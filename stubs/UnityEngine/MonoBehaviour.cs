// Stands in for the Unity engine's Behaviour and MonoBehaviour (enabled, coroutines, Invoke) and the
// yield instructions that coroutines return.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool _enabled = true;
        [NonSerialized] internal bool _awoken, _started;

        /// <summary>Turning it on or off in an active object sends OnEnable or OnDisable.</summary>
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_awoken && !_destroyed && _gameObject._inScene && _gameObject.activeInHierarchy)
                    Engine.Message(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine to its first yield now and resumes it on later frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)Engine.Call(this, m, Engine.Args(m, value));
            return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.Stop();
        }

        /// <summary>Stops the coroutines started by this name (not those started from an IEnumerator).</summary>
        public void StopCoroutine(string methodName)
        {
            foreach (var c in Engine.coroutines.ToArray())
                if (c.owner == this && c.methodName == methodName) c.Stop();
        }

        /// <summary>Calls the method of that name after time seconds (also while disabled; not once destroyed).</summary>
        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.PendingInvoke { owner = this, method = methodName, due = Time.time + time, seq = Engine.invokeSeq++ });
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);
        }

        public void CancelInvoke()
        {
            Engine.invokes.RemoveAll(i => i.owner == (object)this);
        }
    }

    public class YieldInstruction { }

    /// <summary>A running coroutine: a stack of enumerators (a yielded IEnumerator runs to its end first).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int waitFrame;
        internal float resumeTime;
        internal Coroutine waitFor;

        internal void Stop()
        {
            done = true;
            Engine.coroutines.Remove(this);
        }

        internal bool Ready { get { return waitFor != null ? waitFor.done : Engine.frame > waitFrame && Engine.Due(resumeTime); } }

        /// <summary>Runs the routine until it yields something to wait for, or ends.</summary>
        internal void Resume()
        {
            waitFor = null;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object cur = top.Current;
                waitFrame = Engine.frame;
                resumeTime = 0f;
                if (cur is WaitForSeconds w) { resumeTime = Time.time + w.seconds; return; }
                if (cur is Coroutine c) { if (c.done) continue; waitFor = c; return; }
                if (cur is IEnumerator e2) { stack.Push(e2); continue; }
                return; // null, WaitForFixedUpdate, AsyncOperation or any other value: the next frame
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Resumes on the next frame (there is no separate physics step).</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>Runs as a nested routine: it goes on waiting a frame at a time until the predicate holds.</summary>
    public sealed class WaitUntil : IEnumerator
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public object Current { get { return null; } }
        public bool MoveNext() { return !predicate(); }
        public void Reset() { }
    }

    /// <summary>Work that the stand-in finishes at once.</summary>
    public class AsyncOperation : YieldInstruction { }
}
