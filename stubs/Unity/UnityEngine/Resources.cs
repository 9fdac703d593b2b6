// Stand-in for the Unity engine: UnityEngine.Resources, assets built into the player. A path the host registered
// (Engine.RegisterResource) gives a prefab carrying the components it named; another path gives a placeholder prefab
// carrying T when T is a component, a blank GameObject prefab, or a blank asset of T. The same path gives the same
// object each time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Type[]> s_Registered = new Dictionary<string, Type[]>();
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type t = systemTypeInstance ?? typeof(Object);
            string name = path.Substring(path.LastIndexOf('/') + 1);
            bool isComponent = typeof(Component).IsAssignableFrom(t);
            Object found;
            if (isComponent || t == typeof(GameObject) || t == typeof(Object) || s_Registered.ContainsKey(path))
            {
                if (!s_Loaded.TryGetValue(path, out found))
                {
                    Type[] components;
                    if (!s_Registered.TryGetValue(path, out components))
                    {
                        components = isComponent && !t.IsAbstract ? new Type[] { t } : new Type[0];
                    }
                    found = MakePrefab(name, components);
                    s_Loaded[path] = found;
                }
                GameObject go = (GameObject)found;
                return isComponent ? go.GetComponent(t) : (t.IsInstanceOfType(go) ? go : null);
            }
            string key = path + "|" + t.FullName;
            if (!s_Loaded.TryGetValue(key, out found))
            {
                found = SerializedFields.BlankAsset(t, name);
                s_Loaded[key] = found;
            }
            return found;
        }

        // A prefab (in no scene, gets no messages) carrying the components; their serialized fields get placeholders.
        internal static GameObject MakePrefab(string name, Type[] components)
        {
            PlayerLoop.s_PrefabDepth++;
            try
            {
                GameObject go = new GameObject(name);
                foreach (Type c in components)
                {
                    go.AddComponent(c);
                }
                return go;
            }
            finally
            {
                PlayerLoop.s_PrefabDepth--;
            }
        }

        internal static void Register(string path, Type[] components)
        {
            s_Registered[path] = components;
            s_Loaded.Remove(path);
        }

        internal static void Reset()
        {
            s_Registered.Clear();
            s_Loaded.Clear();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        // Nothing is held in memory apart from the objects themselves: the operation is done at once.
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
