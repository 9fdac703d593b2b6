// Stand-in for the Unity engine: UnityEngine.Events.UnityEventBase, a list of listeners called in the order they were added.
// Listeners wired in the editor (persistent: a target object, its method and a fixed argument, as a scene or prefab
// holds them) are called first; Instantiate copies them with the target pointing at its copy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_Listeners = new List<Delegate>();
        private readonly List<KeyValuePair<Object, KeyValuePair<MethodInfo, object[]>>> m_Persistent = new List<KeyValuePair<Object, KeyValuePair<MethodInfo, object[]>>>();

        internal void AddPersistent(Delegate call, object[] arguments)
        {
            m_Persistent.Add(new KeyValuePair<Object, KeyValuePair<MethodInfo, object[]>>((Object)call.Target, new KeyValuePair<MethodInfo, object[]>(call.Method, arguments)));
        }

        // The persistent listeners of this event on another, each target mapped (to its copy).
        internal void CopyPersistentTo(UnityEventBase to, Func<Object, Object> map)
        {
            foreach (KeyValuePair<Object, KeyValuePair<MethodInfo, object[]>> call in m_Persistent)
            {
                to.m_Persistent.Add(new KeyValuePair<Object, KeyValuePair<MethodInfo, object[]>>(map(call.Key), call.Value));
            }
        }

        // The persistent listeners whose target still exists.
        protected void InvokePersistent()
        {
            foreach (KeyValuePair<Object, KeyValuePair<MethodInfo, object[]>> call in m_Persistent.ToArray())
            {
                if (call.Key != null)
                {
                    call.Value.Key.Invoke(call.Key, call.Value.Value);
                }
            }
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
