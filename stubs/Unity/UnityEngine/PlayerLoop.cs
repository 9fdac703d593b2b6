// Stand-in for the Unity engine: the player loop. It calls the scripts' messages (found by reflection, private or
// protected too) in Unity's order, steps the coroutines, carries out scene loads and the end-of-frame destroys.
// UnityEngine.StandIn.Engine drives it; time is virtual, one frame is FrameTime seconds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        public const float FrameTime = 1f / 30f;
        private const double FrameStep = 1.0 / 30.0;

        // > 0 while objects are being built (a scene, a clone, placeholders): no messages yet.
        internal static int s_Deferred;
        // > 0 while a clone is made or placeholders are made: AddComponent leaves the serialized fields alone.
        internal static int s_NoFill;
        // > 0 while prefabs (objects in no scene) are made.
        internal static int s_PrefabDepth;

        private static bool s_InEndOfFrame;
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        // ---- messages ----

        private static MethodInfo Message(Type type, string name, Type[] parameters)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo m;
            if (s_Messages.TryGetValue(key, out m))
            {
                return m;
            }
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
            }
            s_Messages[key] = m;
            return m;
        }

        // Calls a message (with its arguments) if the script has it; an exception is logged and the game goes on, as
        // in Unity.
        internal static object Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = Message(mb.GetType(), name, Array.ConvertAll(args, a => a.GetType()));
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void Register(MonoBehaviour mb)
        {
            s_Behaviours.Add(mb);
        }

        // Brings every script of the hierarchy in line with its state: Awake when first active, OnEnable and
        // OnDisable when active-and-enabled changes, coroutines stopped when the object is inactive.
        internal static void Refresh(GameObject go)
        {
            if (s_Deferred == 0)
            {
                RefreshTree(go);
            }
        }

        private static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.GetComponentList().ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    UpdateState(mb);
                }
            }
            foreach (Transform child in go.transform.ChildList())
            {
                RefreshTree(child.gameObject);
            }
        }

        internal static void UpdateState(MonoBehaviour mb)
        {
            if (mb.isDestroyed || s_Deferred > 0)
            {
                return;
            }
            GameObject go = mb.gameObject;
            if (go.inWorld && go.activeInHierarchy && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
            bool active = !mb.isDestroyed && go.inWorld && go.activeInHierarchy;
            bool wanted = active && mb.enabled;
            if (wanted && !mb.m_EnableCalled)
            {
                mb.m_EnableCalled = true;
                Call(mb, "OnEnable");
            }
            else if (!wanted && mb.m_EnableCalled)
            {
                mb.m_EnableCalled = false;
                Call(mb, "OnDisable");
            }
            if (!active)
            {
                mb.StopAllCoroutines();
            }
        }

        // A script going (its own Destroy or its GameObject's): OnDisable, coroutines stopped, OnDestroy.
        internal static void Destroying(MonoBehaviour mb)
        {
            mb.StopAllCoroutines();
            if (mb.m_EnableCalled)
            {
                mb.m_EnableCalled = false;
                Call(mb, "OnDisable");
            }
            if (mb.m_Awoken)
            {
                Call(mb, "OnDestroy");
            }
        }

        // ---- serialized placeholders ----

        // True when AddComponent on this object fills the serialized fields at once: not while a clone is made,
        // and in a scene being built only at the end of the build.
        internal static bool FillsNow(GameObject go)
        {
            return s_NoFill == 0 && (s_Deferred == 0 || !go.inWorld);
        }

        // Fills the null serialized fields of every component of the hierarchy not filled yet.
        internal static void FillTree(GameObject go)
        {
            s_NoFill++;
            s_Deferred++;
            try
            {
                SerializedFields.FillTree(go);
            }
            finally
            {
                s_NoFill--;
                s_Deferred--;
            }
        }

        // ---- coroutines ----

        internal static bool CanRunCoroutines(MonoBehaviour mb)
        {
            return !mb.isDestroyed && !ReferenceEquals(mb.gameObject, null) && mb.gameObject.inWorld && mb.gameObject.activeInHierarchy;
        }

        internal static void Started(Coroutine c)
        {
            s_Coroutines.Add(c);
            c.m_WaitFrame = Time.frameCount;
            Resume(c);
        }

        // Runs the routine up to its next wait; a nested IEnumerator runs at once, as Unity starts it then.
        private static void Resume(Coroutine c)
        {
            while (!c.isDone)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Stop();
                    return;
                }
                if (c.isDone)
                {
                    return;
                }
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0)
                    {
                        c.Stop();
                    }
                    continue;
                }
                object wait = top.Current;
                CustomYieldInstruction custom = wait as CustomYieldInstruction;
                if (custom != null)
                {
                    if (!KeepWaiting(c, custom))
                    {
                        continue;
                    }
                }
                else if (wait is IEnumerator)
                {
                    c.m_Stack.Push((IEnumerator)wait);
                    continue;
                }
                c.m_Wait = wait;
                c.m_WaitFrame = Time.frameCount;
                WaitForSeconds seconds = wait as WaitForSeconds;
                if (seconds != null)
                {
                    c.m_ResumeTime = Time.time + seconds.m_Seconds;
                }
                if (wait is WaitForEndOfFrame)
                {
                    c.m_EndFrame = s_InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                }
                return;
            }
        }

        private static bool KeepWaiting(Coroutine c, CustomYieldInstruction custom)
        {
            try
            {
                return custom.keepWaiting;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.Stop();
                return true;
            }
        }

        private static bool Ready(Coroutine c)
        {
            object wait = c.m_Wait;
            if (wait is WaitForSeconds)
            {
                return Time.time >= c.m_ResumeTime - 1e-4f;
            }
            if (wait is CustomYieldInstruction)
            {
                return !KeepWaiting(c, (CustomYieldInstruction)wait);
            }
            if (wait is Coroutine)
            {
                return ((Coroutine)wait).isDone;
            }
            if (wait is AsyncOperation)
            {
                return ((AsyncOperation)wait).isDone;
            }
            return true;
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            s_InEndOfFrame = endOfFrame;
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.isDone || (c.m_Wait is WaitForEndOfFrame) != endOfFrame)
                {
                    continue;
                }
                if (endOfFrame ? c.m_EndFrame > Time.frameCount : c.m_WaitFrame >= Time.frameCount)
                {
                    continue;
                }
                if (Ready(c) && !c.isDone)
                {
                    Resume(c);
                }
            }
            s_InEndOfFrame = false;
        }

        // ---- the frame ----

        // One frame in Unity's order: time, finished web requests, scene loads, Start, Update, coroutines,
        // LateUpdate, end-of-frame coroutines, destroys.
        internal static void Frame()
        {
            Time.Advance(FrameStep);
            UnityWebRequest.CompletePending();
            SceneManager.LoadPending();
            MonoBehaviour[] behaviours = s_Behaviours.ToArray();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.isDestroyed && mb.m_EnableCalled && !mb.m_Started)
                {
                    mb.m_Started = true;
                    IEnumerator routine = Call(mb, "Start") as IEnumerator;
                    if (routine != null && CanRunCoroutines(mb))
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
            CallStarted(behaviours, "Update");
            StepCoroutines(false);
            CallStarted(s_Behaviours.ToArray(), "LateUpdate");
            StepCoroutines(true);
            Object.DestroyPending();
            s_Coroutines.RemoveAll(c => c.isDone);
            s_Behaviours.RemoveAll(mb => mb.isDestroyed);
        }

        // The player leaves the game: OnApplicationPause(true), then OnApplicationQuit, to every active script.
        internal static void Quit()
        {
            MonoBehaviour[] behaviours = s_Behaviours.ToArray();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.isDestroyed && mb.m_EnableCalled)
                {
                    Call(mb, "OnApplicationPause", true);
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.isDestroyed && mb.m_EnableCalled)
                {
                    Call(mb, "OnApplicationQuit");
                }
            }
        }

        private static void CallStarted(MonoBehaviour[] behaviours, string message)
        {
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.isDestroyed && mb.m_EnableCalled && mb.m_Started)
                {
                    Call(mb, message);
                }
            }
        }

        // Destroys every object, with OnDisable and OnDestroy as when the player quits, and forgets every script and
        // coroutine (Engine.Reset).
        internal static void Reset()
        {
            foreach (GameObject go in GameObject.AllGameObjects())
            {
                go.DestroyNow();
            }
            Object.ClearPendingDestroys();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Deferred = 0;
            s_NoFill = 0;
            s_PrefabDepth = 0;
        }
    }
}
