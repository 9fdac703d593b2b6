// Stand-in for the Unity engine: UnityEngine.Events.UnityEventBase, a list of listeners called in the order they were added, after the calls wired in the editor.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_Listeners = new List<Delegate>();
        // The calls wired in the editor: serialized, so a copy of the event keeps them, aimed at the copied targets.
        private readonly List<Delegate> m_Persistent = new List<Delegate>();

        public int GetPersistentEventCount()
        {
            return m_Persistent.Count;
        }

        internal void AddPersistentDelegate(Delegate call)
        {
            m_Persistent.Add(call);
        }

        // A new event of this type with the persistent calls, each target passed through remap.
        internal UnityEventBase CopyPersistent(Func<object, object> remap)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (Delegate call in m_Persistent)
            {
                copy.m_Persistent.Add(Delegate.CreateDelegate(call.GetType(), remap(call.Target), call.Method));
            }
            return copy;
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        protected void AddDelegate(Delegate listener)
        {
            m_Listeners.Add(listener);
        }

        protected void RemoveDelegate(Delegate listener)
        {
            m_Listeners.RemoveAll(d => d.Equals(listener));
        }

        // The persistent calls, then the listeners added by code; a copy, so that a listener may add or remove listeners while the event runs.
        protected List<Delegate> Listeners()
        {
            List<Delegate> all = new List<Delegate>(m_Persistent);
            all.AddRange(m_Listeners);
            return all;
        }
    }
}
