// Stand-in for the Unity engine: UnityEngine.Object, base of every engine object (names, null-on-destroy, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceID;
        private static readonly List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();

        private int m_InstanceID;
        private string m_Name = "";
        private bool m_Destroyed;

        public Object()
        {
            m_InstanceID = --s_NextInstanceID;
        }

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        // True once the object was destroyed: it then compares equal to null, though its fields stay readable.
        internal bool isDestroyed
        {
            get { return m_Destroyed; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
            {
                return false;
            }
            return CompareBaseObjects(this, o);
        }

        public override int GetHashCode()
        {
            return m_InstanceID;
        }

        public static implicit operator bool(Object exists)
        {
            return IsAlive(exists);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        private static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_Destroyed;
        }

        private static bool CompareBaseObjects(Object x, Object y)
        {
            bool xNull = !IsAlive(x);
            bool yNull = !IsAlive(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Clone(original, null, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Clone(original, parent, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Clone(original, parent, instantiateInWorldSpace);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object clone = Clone(original, null, false);
            // The clone is moved only after Clone has already sent Awake and OnEnable, so in this
            // stub those messages still see the original's position and rotation; Unity places the
            // clone before Awake runs.
            PlaceClone(clone, position, rotation);
            return clone;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            Object clone = Clone(original, parent, false);
            PlaceClone(clone, position, rotation);
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        private static void PlaceClone(Object clone, Vector3 position, Quaternion rotation)
        {
            GameObject go = clone as GameObject;
            Component c = clone as Component;
            Transform t = go != null ? go.transform : (c != null ? c.transform : null);
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
        }

        // A GameObject (or a component's GameObject) is copied with its whole hierarchy: every
        // component is created anew and gets the serialized fields of the original, references
        // inside the copied hierarchy pointing at the copies; fields still null get new placeholders.
        // Other objects are copied field by field. The copy's scripts then get Awake/OnEnable.
        private static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(original, null))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcGo = original as GameObject;
            Component srcComponent = original as Component;
            if (!ReferenceEquals(srcComponent, null))
            {
                srcGo = srcComponent.gameObject;
            }
            if (ReferenceEquals(srcGo, null))
            {
                // In this stub every field, serialized or not, is copied shallowly, so the copy
                // shares lists and other referenced objects with the original; Unity's Instantiate
                // copies only the serialized data and builds nested serializable values anew.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_InstanceID = --s_NextInstanceID;
                copy.m_Destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject cloneGo;
            PlayerLoop.s_Deferred++;
            try
            {
                PlayerLoop.s_NoFill++;
                PlayerLoop.s_PrefabDepth++;
                try
                {
                    cloneGo = CloneHierarchy(srcGo, map);
                    foreach (KeyValuePair<Object, Object> pair in map)
                    {
                        Component from = pair.Key as Component;
                        if (from != null && !(from is Transform))
                        {
                            SerializedFields.Copy(from, (Component)pair.Value, map);
                        }
                    }
                }
                finally
                {
                    PlayerLoop.s_NoFill--;
                    PlayerLoop.s_PrefabDepth--;
                }
                cloneGo.name = srcGo.name + "(Clone)";
                if (parent != null)
                {
                    cloneGo.transform.SetParent(parent, worldPositionStays);
                }
                else
                {
                    cloneGo.m_Scene = PlayerLoop.s_PrefabDepth > 0 ? null : UnityEngine.SceneManagement.SceneManager.SceneForNewObject();
                }
            }
            finally
            {
                PlayerLoop.s_Deferred--;
            }
            if (PlayerLoop.FillsNow(cloneGo))
            {
                PlayerLoop.FillTree(cloneGo);
            }
            PlayerLoop.Refresh(cloneGo);
            return !ReferenceEquals(srcComponent, null) ? map[srcComponent] : cloneGo;
        }

        private static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name);
            map[src] = dst;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.SetActive(src.activeSelf);
            Transform srcT = src.transform;
            if (srcT is RectTransform)
            {
                dst.AddComponent<RectTransform>();
            }
            srcT.CopyLocalTo(dst.transform);
            map[srcT] = dst.transform;
            foreach (Component c in src.GetComponentList())
            {
                if (c is Transform)
                {
                    continue;
                }
                map[c] = dst.AddComponentInternal(c.GetType(), false);
            }
            for (int i = 0; i < srcT.childCount; i++)
            {
                GameObject child = CloneHierarchy(srcT.GetChild(i).gameObject, map);
                child.transform.SetParent(dst.transform, false);
            }
            return dst;
        }

        // ---- Destroy ----

        // As in Unity, the object goes at the end of the current frame (or after t seconds), not at once:
        // the frame loop calls DestroyPending. Until then it still compares unequal to null.
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj))
            {
                return;
            }
            s_PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(t, 0f)));
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsAlive(obj))
            {
                obj.DestroyNow();
            }
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // This stub ignores allowDestroyingAssets and destroys whatever it is given; Unity
            // refuses to destroy an asset unless the flag is true.
            DestroyImmediate(obj);
        }

        internal static void ClearPendingDestroys()
        {
            s_PendingDestroys.Clear();
        }

        // Destroys every pending object whose time has come. Called by the player loop at the end of a frame.
        internal static void DestroyPending()
        {
            float now = Time.time;
            List<KeyValuePair<Object, float>> due = s_PendingDestroys.FindAll(p => p.Value <= now);
            s_PendingDestroys.RemoveAll(p => p.Value <= now);
            foreach (KeyValuePair<Object, float> p in due)
            {
                DestroyImmediate(p.Key);
            }
        }

        internal virtual void DestroyNow()
        {
            m_Destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (c != null)
            {
                go = c.gameObject;
            }
            if (go == null)
            {
                return;
            }
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            }
            GameObject root = go.transform.root.gameObject;
            if (root.m_Scene != null)
            {
                root.m_Scene = UnityEngine.SceneManagement.SceneManager.dontDestroyOnLoadScene;
            }
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] all = FindObjectsOfType(typeof(T));
            T[] result = new T[all.Length];
            Array.Copy(all, result, all.Length);
            return result;
        }

        // Objects of active GameObjects in the loaded scenes (DontDestroyOnLoad ones too), as Unity finds them.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in GameObject.AllGameObjects())
            {
                if (!go.activeInHierarchy || !go.inWorld)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                    continue;
                }
                foreach (Component c in go.GetComponentList())
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }
    }
}
