// Stand-in for UnityEngine.Object: identity, "destroyed equals null", Destroy/Instantiate/Find; holds state, draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        static int s_NextInstanceID;

        readonly int m_InstanceID;
        internal string m_Name;
        internal bool m_Destroyed;
        internal bool m_DontDestroyOnLoad;

        public Object()
        {
            m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextInstanceID);
        }

        public string name
        {
            get { return GetNameInternal(); }
            set { SetNameInternal(value); }
        }

        internal virtual string GetNameInternal() { return m_Name ?? string.Empty; }

        internal virtual void SetNameInternal(string value) { m_Name = value; }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return m_InstanceID; }

        public override int GetHashCode() { return m_InstanceID; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
                return false;
            return CompareBaseObjects(this, o);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        internal static bool IsAlive(Object o)
        {
            return (object)o != null && !o.m_Destroyed;
        }

        static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool l = IsAlive(lhs);
            bool r = IsAlive(rhs);
            if (!l && !r)
                return true;
            if (!l || !r)
                return false;
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }

        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }

        public static implicit operator bool(Object exists) { return IsAlive(exists); }

        // Destroy happens at the end of the current frame (or t seconds later).
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj))
                return;
            SceneRegistry.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj))
                return;
            // allowDestroyingAssets is ignored here, while Unity refuses to destroy an asset
            // unless it is true.
            SceneRegistry.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (!IsAlive(target))
                return;
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (c != null)
                go = c.gameObject;
            if (go != null)
                go.transform.root.gameObject.m_DontDestroyOnLoad = true;
            target.m_DontDestroyOnLoad = true;
        }

        public static Object Instantiate(Object original)
        {
            CheckNullArgument(original);
            return ObjectCloner.Clone(original, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            CheckNullArgument(original);
            return ObjectCloner.Clone(original, (Action<GameObject>)(go =>
            {
                go.transform.localPosition = position;
                go.transform.localRotation = rotation;
            }));
        }

        static void CheckNullArgument(Object original)
        {
            if (!IsAlive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        // The array's runtime type is type[], so "FindObjectsOfType(typeof(X)) as X[]" works as in Unity.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = SceneRegistry.FindActiveObjects(type);
            Array arr = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
            for (int i = 0; i < found.Count; i++)
                arr.SetValue(found[i], i);
            return (Object[])arr;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])FindObjectsOfType(typeof(T));
        }
    }
}
