// Stand-in for the Unity engine: UnityEngine.AsyncOperation, an engine task (scene load, unloading) that a coroutine can wait for.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private bool m_IsDone;
        private Action<AsyncOperation> m_Completed;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        // Added after completion, the handler runs at once, as in Unity.
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone)
                {
                    value(this);
                }
                else
                {
                    m_Completed += value;
                }
            }
            remove { m_Completed -= value; }
        }

        internal void Complete()
        {
            if (m_IsDone)
            {
                return;
            }
            m_IsDone = true;
            progress = 1f;
            if (m_Completed != null)
            {
                m_Completed(this);
            }
        }
    }
}
