// Stand-in for the Unity engine: UnityEngine.GameObject, a named holder of components in a Transform hierarchy.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class GameObject : Object
    {
        private static readonly List<GameObject> s_All = new List<GameObject>();

        private readonly List<Component> m_Components = new List<Component>();
        private Transform m_Transform;
        private bool m_ActiveSelf = true;
        private string m_Tag = "Untagged";
        private int m_Layer;

        // The scene of a root object (null: a prefab, in no scene); a child is in its root's scene.
        internal SceneData m_Scene;
        // Set while the object is being destroyed.
        internal bool m_Dying;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_Scene = PlayerLoop.s_PrefabDepth > 0 ? null : SceneManager.SceneForNewObject();
            m_Transform = (Transform)CreateComponent(typeof(Transform));
            m_Components.Add(m_Transform);
            s_All.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = m_Transform.parent;
                return m_ActiveSelf && (ReferenceEquals(parent, null) || parent.gameObject.activeInHierarchy);
            }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is stored here; Unity throws a UnityException when the tag is not defined
            // in the Tag Manager.
            set { m_Tag = value; }
        }

        public int layer
        {
            get { return m_Layer; }
            // Any int is stored here; Unity accepts only layers 0 to 31 and logs an error for any
            // other value.
            set { m_Layer = value; }
        }

        public Scene scene
        {
            get { return new Scene(m_Transform.root.gameObject.m_Scene); }
        }

        // In a loaded scene (not a prefab) and not destroyed or being destroyed: the player loop runs its scripts.
        internal bool inWorld
        {
            get
            {
                Transform t = m_Transform;
                while (true)
                {
                    GameObject go = t.gameObject;
                    if (go.m_Dying || go.isDestroyed)
                    {
                        return false;
                    }
                    if (ReferenceEquals(t.parent, null))
                    {
                        return go.m_Scene != null && go.m_Scene.loaded;
                    }
                    t = t.parent;
                }
            }
        }

        // Scripts below get Awake/OnEnable or OnDisable when this changes whether they are active.
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            PlayerLoop.Refresh(this);
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponentInternal(componentType, true);
        }

        internal Component AddComponentInternal(Type componentType, bool addRequired)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (!componentType.IsInstanceOfType(m_Transform))
                {
                    ReplaceTransform(componentType);
                }
                return m_Transform;
            }
            if (addRequired)
            {
                foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    {
                        if (t != null && GetComponent(t) == null)
                        {
                            AddComponentInternal(t, true);
                        }
                    }
                }
            }
            // No DisallowMultipleComponent check is made here, so a second copy of such a
            // component is always added; Unity refuses it and returns null.
            Component c = CreateComponent(componentType);
            m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                PlayerLoop.Register(mb);
            }
            if (PlayerLoop.FillsNow(this))
            {
                PlayerLoop.FillTree(this);
            }
            PlayerLoop.Refresh(this);
            return c;
        }

        private Component CreateComponent(Type componentType)
        {
            GameObject previous = Component.s_Constructing;
            Component.s_Constructing = this;
            try
            {
                Component c = (Component)Activator.CreateInstance(componentType, true);
                c.AttachTo(this);
                return c;
            }
            finally
            {
                Component.s_Constructing = previous;
            }
        }

        // A UI object's Transform is a RectTransform: adding one swaps it in, keeping place and children.
        private void ReplaceTransform(Type transformType)
        {
            Transform old = m_Transform;
            Transform t = (Transform)CreateComponent(transformType);
            old.MoveHierarchyTo(t);
            m_Components[m_Components.IndexOf(old)] = t;
            m_Transform = t;
            old.MarkDestroyed();
        }

        internal List<Component> GetComponentList()
        {
            return m_Components;
        }

        internal void RemoveComponent(Component c)
        {
            m_Components.Remove(c);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.isDestroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.isDestroyed && c.GetType().Name == type)
                {
                    return c;
                }
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            CollectComponents(result);
            return result.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            CollectComponents(results);
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> result = new List<Component>();
            foreach (Component c in m_Components)
            {
                if (!c.isDestroyed && type.IsInstanceOfType(c))
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        // Depth first, this object first; only active objects unless includeInactive.
        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        // The object itself is always searched (as in Unity); its children only while active, unless includeInactive.
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component c = GetComponent(type);
            if (c != null)
            {
                return c;
            }
            foreach (Transform child in m_Transform.ChildList())
            {
                if (!includeInactive && !child.gameObject.activeInHierarchy)
                {
                    continue;
                }
                c = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            CollectInChildren(result, includeInactive);
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren(false, results);
        }

        // This object first, then its parents; only active objects unless includeInactive.
        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Component c = t.gameObject.GetComponent(typeof(T));
                if (c != null)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            for (Transform t = m_Transform; !ReferenceEquals(t, null); t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    t.gameObject.CollectComponents(result);
                }
            }
            return result.ToArray();
        }

        private void CollectComponents<T>(List<T> result)
        {
            foreach (Component c in m_Components)
            {
                if (!c.isDestroyed && c is T)
                {
                    result.Add((T)(object)c);
                }
            }
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            CollectComponents(result);
            foreach (Transform child in m_Transform.ChildList())
            {
                child.gameObject.CollectInChildren(result, includeInactive);
            }
        }

        // ---- finding ----

        // Every GameObject that exists and is not destroyed, prefabs too.
        internal static List<GameObject> AllGameObjects()
        {
            return new List<GameObject>(s_All);
        }

        // The root objects of a scene, in the order they were made.
        internal static List<GameObject> RootsIn(SceneData scene)
        {
            return s_All.FindAll(go => go.m_Scene == scene && ReferenceEquals(go.m_Transform.parent, null));
        }

        // By name, or by a path "a/b/c" from a root object; active objects only, as in Unity.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in s_All)
                {
                    if (!ReferenceEquals(go.m_Transform.parent, null) || go.name != rootName || !go.activeInHierarchy || !go.inWorld)
                    {
                        continue;
                    }
                    Transform found = slash < 0 ? go.m_Transform : go.m_Transform.Find(path.Substring(slash + 1));
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in s_All)
            {
                if (go.name == name && go.activeInHierarchy && go.inWorld)
                {
                    return go;
                }
            }
            return null;
        }

        // ---- destruction ----

        // Children first, then the components (scripts get OnDisable and OnDestroy), then this object, which
        // leaves its parent.
        internal override void DestroyNow()
        {
            if (isDestroyed || m_Dying)
            {
                return;
            }
            m_Dying = true;
            foreach (Transform child in m_Transform.ChildList())
            {
                child.gameObject.DestroyNow();
            }
            for (int i = m_Components.Count - 1; i >= 0; i--)
            {
                if (i < m_Components.Count && !(m_Components[i] is Transform))
                {
                    Component c = m_Components[i];
                    if (c is MonoBehaviour)
                    {
                        PlayerLoop.Destroying((MonoBehaviour)c);
                    }
                    c.MarkDestroyed();
                }
            }
            m_Transform.DetachFromParent();
            m_Transform.MarkDestroyed();
            s_All.Remove(this);
            base.DestroyNow();
        }
    }
}
