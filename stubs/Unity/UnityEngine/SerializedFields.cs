// Stand-in for the Unity engine: which fields of a script Unity serializes, and copying them for Instantiate.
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
    }
}
