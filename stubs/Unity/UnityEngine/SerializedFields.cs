// Stand-in for the Unity engine: which fields of a script Unity serializes, copying them for Instantiate, and the
// blank placeholders that stand in for the scene and prefab data that is not written (see DESIGN.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        // Public or [SerializeField] instance fields, not [NonSerialized], readonly, delegates or dictionaries,
        // declared on the type or its bases up to (not including) Object.
        public static List<FieldInfo> Of(Type type)
        {
            List<FieldInfo> result = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f))
                    {
                        result.Add(f);
                    }
                }
            }
            return result;
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
            {
                return false;
            }
            Type t = f.FieldType;
            return !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t);
        }

        // Copies the serialized fields of one component to another; references to objects of the copied
        // hierarchy (in map) point at their copies; arrays and lists are new containers.
        public static void Copy(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Of(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // Listeners added by code are not serialized: a copied event starts without them, with its persistent calls.
            Events.UnityEventBase unityEvent = value as Events.UnityEventBase;
            if (unityEvent != null)
            {
                return unityEvent.CopyPersistent(target => target is Object ? CopyValue(target, map) : target);
            }
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object copy;
                return map.TryGetValue(o, out copy) ? copy : o;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                }
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            return value;
        }

        // ---- placeholders ----

        // Deeper than this (or a component type already being filled further up) a component field stays null.
        private const int MaxDepth = 4;

        // Fills the null serialized fields of every component of the hierarchy that was not filled yet.
        public static void FillTree(GameObject go)
        {
            FillObject(go, 0, new List<Type>());
            foreach (Transform child in go.transform.ChildList())
            {
                FillTree(child.gameObject);
            }
        }

        private static void FillObject(GameObject go, int depth, List<Type> chain)
        {
            foreach (Component c in go.GetComponentList().ToArray())
            {
                if (!c.m_Filled && !(c is Transform))
                {
                    c.m_Filled = true;
                    Fill(c, go, depth, chain);
                }
            }
        }

        // A null string becomes "", a null array or list an empty one, a GameObject a new child, a component a new
        // child carrying it, an asset a blank one named after the field, a [Serializable] class a new instance.
        private static void Fill(object target, GameObject host, int depth, List<Type> chain)
        {
            chain.Add(target.GetType());
            foreach (FieldInfo f in Of(target.GetType()))
            {
                if (f.GetValue(target) == null)
                {
                    object value = Placeholder(f.FieldType, f.Name, host, depth, chain);
                    if (value != null)
                    {
                        f.SetValue(target, value);
                    }
                }
            }
            chain.RemoveAt(chain.Count - 1);
        }

        private static object Placeholder(Type t, string name, GameObject host, int depth, List<Type> chain)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(t);
            }
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                if (host == null || t.IsAbstract || depth >= MaxDepth || chain.Contains(t))
                {
                    return null;
                }
                GameObject go = new GameObject(name);
                go.transform.SetParent(host.transform, false);
                if (t == typeof(GameObject))
                {
                    return go;
                }
                Component c = go.AddComponent(t);
                FillObject(go, depth + 1, chain);
                return c;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return depth < MaxDepth && !chain.Contains(t) ? BlankAsset(t, name, depth + 1, chain) : null;
            }
            if (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && depth < 7 && !chain.Contains(t)
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object o = Activator.CreateInstance(t, true);
                Fill(o, host, depth + 1, chain);
                return o;
            }
            return null;
        }

        // A blank asset of the type, named after the asset (Resources, bundles) or the field; null for a type
        // that can't be made.
        public static Object BlankAsset(Type t, string name)
        {
            return BlankAsset(t, name, 0, new List<Type>());
        }

        private static Object BlankAsset(Type t, string name, int depth, List<Type> chain)
        {
            Object o;
            if (t == typeof(TextAsset))
            {
                o = new TextAsset("");
            }
            else if (t == typeof(Texture2D) || t == typeof(Texture))
            {
                o = new Texture2D(1, 1);
            }
            else if (t == typeof(Sprite))
            {
                o = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
            }
            else if (t.IsAbstract || t == typeof(Object) || typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)
                || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                o = ScriptableObject.CreateInstance(t);
                Fill(o, null, depth, chain);
            }
            else
            {
                o = (Object)Activator.CreateInstance(t, true);
            }
            o.name = name;
            return o;
        }
    }
}
