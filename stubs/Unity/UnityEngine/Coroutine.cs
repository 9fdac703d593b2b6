// Stand-in for the Unity engine: UnityEngine.Coroutine, a routine started by MonoBehaviour.StartCoroutine.
// It holds the routine and its owner; the frame loop (a later issue) steps it.
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal MonoBehaviour owner { get; private set; }
        internal IEnumerator routine { get; private set; }
        internal string methodName { get; set; }

        // True once the routine has run to its end or was stopped.
        internal bool isDone { get; set; }

        internal void Stop()
        {
            isDone = true;
        }
    }
}
