// Part of the engine stand-in: what Unity's serializer leaves in a script's serialized fields when it creates the object.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // A new MonoBehaviour or ScriptableObject (added, or read from an asset) never holds null in a serialized field of
    // a string, array, List<T> or [Serializable] class: Unity's serializer gives "", an empty array or list, or a new
    // instance (filled the same way, to its depth limit). A field is serialized when it is public or [SerializeField],
    // not static, readonly or [NonSerialized].
    internal static class SerializedDefaults
    {
        const int MaxDepth = 7;

        internal static void Fill(object o)
        {
            Fill(o, 0);
        }

        static void Fill(object o, int depth)
        {
            if (depth > MaxDepth)
                return;
            for (Type t = o.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(o) != null)
                        continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string))
                        f.SetValue(o, "");
                    else if (ft.IsArray)
                        f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(o, Activator.CreateInstance(ft));
                    else if (ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(ft)
                        && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        object v = Activator.CreateInstance(ft);
                        Fill(v, depth + 1);
                        f.SetValue(o, v);
                    }
                }
            }
        }
    }
}
