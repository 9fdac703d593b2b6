// Stand-in for the Unity engine: UnityEngine.Events.UnityEvent with 0 to 2 arguments.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (Delegate d in Listeners())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

        /// <summary>
        /// Persistent listeners are not called here, unlike Unity, whose Invoke calls them too.
        /// </summary>
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Listeners())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }

        /// <summary>
        /// This stub also skips persistent listeners for two arguments.
        /// </summary>
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in Listeners())
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }
}
