// Stand-in for the Unity engine: UnityEngine.MonoBehaviour, base of the game's scripts.
// Unity's messages (Awake, Start, Update, OnEnable, ...) are not declared here: the player loop finds them by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        // Where the script is in its life: Awake called, OnEnable called (and OnDisable not since), Start called.
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Started;

        // The routine runs at once up to its first yield; the player loop resumes it. As in Unity, an inactive
        // object can't start one.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!PlayerLoop.CanRunCoroutines(this))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            m_Coroutines.Add(c);
            PlayerLoop.Started(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            IEnumerator routine = (IEnumerator)m.Invoke(this, args);
            Coroutine c = StartCoroutine(routine);
            if (c != null)
            {
                c.methodName = methodName;
            }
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
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                c.Stop();
            }
            m_Coroutines.Clear();
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
