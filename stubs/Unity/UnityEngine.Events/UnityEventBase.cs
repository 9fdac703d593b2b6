// Stand-in for the Unity engine: UnityEngine.Events.UnityEventBase, a list of listeners called in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_Listeners = new List<Delegate>();

        public int GetPersistentEventCount()
        {
            return 0;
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

        // A copy, so that a listener may add or remove listeners while the event runs.
        protected List<Delegate> Listeners()
        {
            return new List<Delegate>(m_Listeners);
        }
    }
}
