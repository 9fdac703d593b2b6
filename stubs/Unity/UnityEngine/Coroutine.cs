// Stand-in for the Unity engine: UnityEngine.Coroutine, a routine started by MonoBehaviour.StartCoroutine.
// The player loop steps it: m_Stack holds the routine and the IEnumerators it yielded, m_Wait what it waits for.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal int m_EndFrame;
        internal float m_ResumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            m_Stack.Push(routine);
        }

        internal MonoBehaviour owner { get; private set; }
        internal IEnumerator routine { get; private set; }
        internal string methodName { get; set; }

        // True once the routine has run to its end or was stopped.
        internal bool isDone { get; set; }

        internal void Stop()
        {
            isDone = true;
            m_Stack.Clear();
        }
    }
}
