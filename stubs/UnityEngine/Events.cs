// Stand-in for UnityEngine.Events (UnityAction, UnityEvent): the runtime listeners the game adds with
// AddListener (a clone made by Instantiate starts without them, as in Unity) and, for UnityEvent, the
// listeners set in the editor (m_PersistentCalls of a prefab description), which clones keep.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener set in the editor: the public method of that name on a component of the target,
    /// given the object argument when there is one.</summary>
    [Serializable]
    public class PersistentCall
    {
#pragma warning disable CS0649 // set from the descriptions
        [SerializeField] internal GameObject m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal GameObject m_ObjectArgument;
#pragma warning restore CS0649
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> m_Calls;
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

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

        // The editor's listeners come first, as in Unity; one whose target is destroyed is skipped.
        protected void InvokePersistent()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.m_Target == null) continue;
                object[] args = call.m_ObjectArgument == null ? new object[0] : new object[] { call.m_ObjectArgument };
                Type[] types = call.m_ObjectArgument == null ? Type.EmptyTypes : new[] { typeof(GameObject) };
                foreach (MonoBehaviour b in call.m_Target.GetComponents<MonoBehaviour>())
                {
                    MethodInfo m = b.GetType().GetMethod(call.m_MethodName, BindingFlags.Instance | BindingFlags.Public, null, types, null);
                    if (m == null) continue;
                    m.Invoke(b, args);
                    break;
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }

        public void Invoke()
        {
            InvokePersistent();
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
