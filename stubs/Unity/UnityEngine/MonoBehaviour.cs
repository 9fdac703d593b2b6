// Stand-in for the Unity engine: UnityEngine.MonoBehaviour, base of the game's scripts.
// Unity's messages (Awake, Start, Update, OnEnable, ...) are not declared here: the engine finds them by reflection.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        // The coroutine is recorded here; stepping it through its yields is the frame loop's business (a later issue).
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            Coroutine c = new Coroutine(this, routine);
            m_Coroutines.Add(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            System.Reflection.MethodInfo m = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            Coroutine c = StartCoroutine((IEnumerator)m.Invoke(this, args));
            c.methodName = methodName;
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
                m_Coroutines.Remove(routine);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_Coroutines.FindAll(c => c.routine == routine))
            {
                StopCoroutine(c);
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in m_Coroutines.FindAll(c => c.methodName == methodName))
            {
                StopCoroutine(c);
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_Coroutines)
            {
                c.Stop();
            }
            m_Coroutines.Clear();
        }

        // The coroutines started on this behaviour and not finished or stopped.
        internal List<Coroutine> GetCoroutines()
        {
            m_Coroutines.RemoveAll(c => c.isDone);
            return m_Coroutines;
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
