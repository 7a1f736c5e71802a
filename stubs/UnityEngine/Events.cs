// Stand-in for UnityEngine.Events (UnityAction, UnityEvent): runtime listeners only, the ones the
// game adds with AddListener. A clone made by Instantiate starts without them, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> m_Calls;

        private List<Delegate> Calls
        {
            get { return m_Calls ?? (m_Calls = new List<Delegate>()); }
        }

        protected void AddCall(Delegate call)
        {
            Calls.Add(call);
        }

        // Removes every registration of the same method on the same target.
        protected void RemoveCall(Delegate call)
        {
            Calls.RemoveAll(c => c.Equals(call));
        }

        public void RemoveAllListeners()
        {
            Calls.Clear();
        }

        // The listeners as they were when Invoke began: adding or removing during the call takes
        // effect from the next Invoke.
        protected Delegate[] Snapshot()
        {
            return Calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            foreach (Delegate call in Snapshot())
                ((UnityAction)call)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Snapshot())
                ((UnityAction<T0>)call)(arg0);
        }
    }
}
