// Stand-in for Unity's Instantiate: copies an object tree with its components' serialized fields (public and
// [SerializeField], serializable types only), remapping references inside the copied tree to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        const int MaxDepth = 10;
        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Action<GameObject> placeRoot)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject srcRoot = original as GameObject;
            if (srcRoot == null && original is Component)
                srcRoot = ((Component)original).gameObject;

            if (srcRoot != null)
            {
                GameObject dstRoot = CloneTree(srcRoot, null, map);
                dstRoot.m_Name = srcRoot.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                {
                    Component sc = pair.Key as Component;
                    if (sc != null && !(sc is Transform))
                        CopyObjectFields(sc, (Component)pair.Value, map);
                }
                if (placeRoot != null)
                    placeRoot(dstRoot);
                SceneRegistry.ActivateNew(dstRoot);
                object result;
                return map.TryGetValue(original, out result) ? (Object)result : dstRoot;
            }

            Type t = original.GetType();
            Object clone;
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
                clone = (Object)ctor.Invoke(null);
            else
                clone = (Object)Activator.CreateInstance(t, true);
            map[original] = clone;
            CopyObjectFields(original, clone, map);
            clone.m_Name = original.name + "(Clone)";
            ScriptableObject so = clone as ScriptableObject;
            if (so != null)
                so.RunCreated();
            return clone;
        }

        // Builds the copy's objects and components (lifecycle held back until the fields are in place).
        static GameObject CloneTree(GameObject src, Transform dstParent, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.m_Name, false);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            Transform st = src.transform, dt = dst.transform;
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            if (dstParent != null)
            {
                dt.m_Parent = dstParent;
                dstParent.m_Children.Add(dt);
            }
            map[src] = dst;
            map[st] = dt;
            foreach (Component sc in src.m_Components)
            {
                if (sc is Transform || sc.m_Destroyed)
                    continue;
                Component dc = SceneRegistry.CreateComponent(dst, sc.GetType());
                dst.m_Components.Add(dc);
                SceneRegistry.RegisterScript(dc);
                Behaviour sb = sc as Behaviour;
                if (sb != null)
                    ((Behaviour)dc).m_Enabled = sb.m_Enabled;
                map[sc] = dc;
            }
            foreach (Transform child in st.m_Children)
                CloneTree(child.m_GameObject, dt, map);
            return dst;
        }

        // Copies the serialized fields declared below the core base classes.
        internal static void CopyObjectFields(Object src, Object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && !SceneRegistry.IsCoreBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerializedField(f))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                }
            }
        }

        // Unity's rule: public or [SerializeField], not [NonSerialized], not readonly, of a serializable type.
        // The stand-in's own engine types have all their fields copied (they hold what Unity keeps natively).
        internal static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            bool engine = f.DeclaringType.Assembly == s_EngineAssembly;
            if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                return false;
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
                return true;
            if (typeof(Object).IsAssignableFrom(t))
                return true;
            // Collections may nest here, as with int[][], List<List<int>> or List<int[]>, while
            // Unity's serializer does not serialize a collection whose elements are arrays or
            // Lists.
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition)
                return false;
            if (t.Assembly == s_EngineAssembly)
                return true;
            if (t.Assembly == typeof(object).Assembly)
                return false;
#pragma warning disable SYSLIB0050 // Unity's own rule is the [Serializable] flag
            return (t.Attributes & TypeAttributes.Serializable) != 0;
#pragma warning restore SYSLIB0050
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null stays null here, while Unity's serializer gives a null field of a
            // [Serializable] class type a new default instance and turns a null array or List into
            // an empty one.
            if (v == null)
                return null;
            Object o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal)
                return v;
            if (t.IsArray)
            {
                Array src = (Array)v;
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                    dst.SetValue(CopyValue(src.GetValue(i), map, depth + 1), i);
                return dst;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)v;
                IList dst = (IList)Activator.CreateInstance(t);
                foreach (object e in src)
                    dst.Add(CopyValue(e, map, depth + 1));
                return dst;
            }
            if (t.IsValueType && t.Assembly == s_EngineAssembly)
                return v;
            if (depth > MaxDepth || !IsSerializableType(t))
                return null;
            // The copy keeps the value's runtime type, while Unity, without [SerializeReference],
            // serializes by the field's declared type, so a derived instance comes back as that
            // declared base type.
            object copy;
            if (t.IsValueType)
                copy = RuntimeHelpers.GetUninitializedObject(t);
            else
            {
                ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                copy = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
            }
            for (Type c = t; c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType)
            {
                foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerializedField(f))
                        f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                }
            }
            return copy;
        }
    }
}
