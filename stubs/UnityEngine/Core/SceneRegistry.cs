// Stand-in's own scene bookkeeping (no Unity API): live objects, Awake/OnEnable/Start/Update/OnDisable/OnDestroy, destroy queue.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Message methods a component type declares, found by reflection as Unity does (private or public, most derived first).
    internal sealed class ScriptInfo
    {
        static readonly Dictionary<Type, ScriptInfo> s_Cache = new Dictionary<Type, ScriptInfo>();

        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause;

        public bool HasAny
        {
            get
            {
                return Awake != null || OnEnable != null || Start != null || Update != null || LateUpdate != null || FixedUpdate != null
                    || OnDisable != null || OnDestroy != null || OnApplicationQuit != null || OnApplicationPause != null;
            }
        }

        public static ScriptInfo Get(Type t)
        {
            lock (s_Cache)
            {
                ScriptInfo info;
                if (s_Cache.TryGetValue(t, out info))
                    return info;
                info = new ScriptInfo();
                info.Awake = Find(t, "Awake", 0);
                info.OnEnable = Find(t, "OnEnable", 0);
                info.Start = Find(t, "Start", 0);
                info.Update = Find(t, "Update", 0);
                info.LateUpdate = Find(t, "LateUpdate", 0);
                info.FixedUpdate = Find(t, "FixedUpdate", 0);
                info.OnDisable = Find(t, "OnDisable", 0);
                info.OnDestroy = Find(t, "OnDestroy", 0);
                info.OnApplicationQuit = Find(t, "OnApplicationQuit", 0);
                info.OnApplicationPause = Find(t, "OnApplicationPause", 1);
                s_Cache[t] = info;
                return info;
            }
        }

        static MethodInfo Find(Type t, string name, int paramCount)
        {
            for (Type c = t; c != null && !SceneRegistry.IsCoreBase(c); c = c.BaseType)
            {
                foreach (MethodInfo m in c.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == paramCount)
                        return m;
                }
            }
            return null;
        }
    }

    internal static class SceneRegistry
    {
        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<Component> s_Scripts = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly HashSet<Object> s_Loose = new HashSet<Object>();

        internal static bool IsCoreBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(ScriptableObject) || t == typeof(object);
        }

        internal static void RegisterGameObject(GameObject go) { s_GameObjects.Add(go); }

        internal static List<GameObject> AllGameObjects() { return new List<GameObject>(s_GameObjects); }

        // ScriptableObjects and other runtime objects that Reset should destroy.
        internal static void RegisterLoose(Object o) { s_Loose.Add(o); }

        internal static List<Object> FindActiveObjects(Type type)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in s_GameObjects)
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    result.Add(go);
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                        result.Add(c);
                }
            }
            return result;
        }

        // ---- creation

        // Creates a component with its gameObject already set, so its constructor and field initializers can use it.
        internal static Component CreateComponent(GameObject go, Type type)
        {
            Component c = (Component)RuntimeHelpers.GetUninitializedObject(type);
            c.m_GameObject = go;
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null)
                throw new MissingMethodException(type.FullName + " has no parameterless constructor");
            try
            {
                ctor.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
            }
            c.m_GameObject = go;
            SerializedDefaults.Fill(c);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type, bool runLifecycle)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + (type != null ? type.FullName : "null"));
                return null;
            }
            if (type == typeof(Transform))
                return null;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type r in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (r != null && go.GetComponent(r) == null)
                        AddComponent(go, r, runLifecycle);
                }
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
            {
                Debug.LogError("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added to the game object!");
                return null;
            }
            Component c = CreateComponent(go, type);
            go.m_Components.Add(c);
            if (!go.m_IsAsset)
            {
                RegisterScript(c);
                if (runLifecycle && go.activeInHierarchy)
                    AwakeAndEnable(c);
            }
            return c;
        }

        internal static void RegisterScript(Component c)
        {
            if (c.m_Registered)
                return;
            c.m_Registered = true;
            if (ScriptInfo.Get(c.GetType()).HasAny)
                s_Scripts.Add(c);
        }

        // ---- lifecycle calls

        internal static void Call(Object target, MethodInfo m, object[] args = null)
        {
            if (m == null)
                return;
            try
            {
                object r = m.Invoke(target, args);
                MonoBehaviour mb = target as MonoBehaviour;
                IEnumerator routine = r as IEnumerator;
                // Any message method that returns an IEnumerator on a MonoBehaviour, Awake and
                // OnEnable included, is started here as a coroutine, whereas Unity runs Start this
                // way but not Awake.
                if (routine != null && mb != null)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        static void AwakeAndEnable(Component c)
        {
            if (c.m_Destroyed)
                return;
            ScriptInfo info = ScriptInfo.Get(c.GetType());
            if (!c.m_AwakeCalled)
            {
                c.m_AwakeCalled = true;
                Call(c, info.Awake);
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.m_Enabled && !b.m_OnEnableCalled && !c.m_Destroyed && c.m_GameObject.activeInHierarchy)
            {
                b.m_OnEnableCalled = true;
                Call(c, info.OnEnable);
            }
        }

        static void Disable(Component c)
        {
            if (!c.m_OnEnableCalled)
                return;
            c.m_OnEnableCalled = false;
            Call(c, ScriptInfo.Get(c.GetType()).OnDisable);
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            GameObject go = b.m_GameObject;
            if (go == null || go.m_IsAsset || b.m_Destroyed || !b.m_AwakeCalled || !go.activeInHierarchy)
                return;
            if (b.m_Enabled)
                AwakeAndEnable(b);
            else
                Disable(b);
        }

        // Called after activeSelf or the parent of go changed; wasActive is its activeInHierarchy before.
        internal static void OnActivityChanged(GameObject go, bool wasActive)
        {
            if (go.m_IsAsset || go.m_Destroyed)
                return;
            bool now = go.activeInHierarchy;
            if (now && !wasActive)
                Activate(go);
            else if (!now && wasActive)
                Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (go.activeInHierarchy)
                    AwakeAndEnable(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                Activate(child.m_GameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                Disable(c);
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                    Coroutines.Stop(mb, co => true);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                Deactivate(child.m_GameObject);
        }

        // Runs Awake/OnEnable over a freshly built tree (Instantiate) once all its fields are set.
        internal static void ActivateNew(GameObject root)
        {
            if (!root.m_IsAsset)
                Activate(root);
        }

        // ---- frame phases

        static bool Runs(Component c)
        {
            if (c.m_Destroyed || !c.m_AwakeCalled)
                return false;
            GameObject go = c.m_GameObject;
            if (go == null || go.m_Destroyed || !go.activeInHierarchy)
                return false;
            Behaviour b = c as Behaviour;
            return b == null || b.m_Enabled;
        }

        internal static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (Component c in s_Scripts.ToArray())
                {
                    if (c.m_StartCalled || !Runs(c))
                        continue;
                    c.m_StartCalled = true;
                    any = true;
                    Call(c, ScriptInfo.Get(c.GetType()).Start);
                }
                if (!any)
                    break;
            }
        }

        internal static void RunPhase(Func<ScriptInfo, MethodInfo> pick)
        {
            foreach (Component c in s_Scripts.ToArray())
            {
                if (!c.m_StartCalled || !Runs(c))
                    continue;
                Call(c, pick(ScriptInfo.Get(c.GetType())));
            }
        }

        internal static void SendToAll(Func<ScriptInfo, MethodInfo> pick, object[] args)
        {
            foreach (Component c in s_Scripts.ToArray())
            {
                if (!c.m_Destroyed && c.m_GameObject != null && c.m_GameObject.activeInHierarchy)
                    Call(c, pick(ScriptInfo.Get(c.GetType())), args);
            }
        }

        // ---- destruction

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        internal static void ProcessDestroyQueue()
        {
            if (s_DestroyQueue.Count == 0)
                return;
            float now = Time.time;
            List<Object> due = new List<Object>();
            for (int i = 0; i < s_DestroyQueue.Count; i++)
            {
                if (s_DestroyQueue[i].Value <= now)
                {
                    due.Add(s_DestroyQueue[i].Key);
                    s_DestroyQueue.RemoveAt(i);
                    i--;
                }
            }
            foreach (Object o in due)
                DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                if (go.activeInHierarchy)
                    Deactivate(go);
                CallOnDestroy(go);
                if (go.m_Transform.m_Parent != null)
                    go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                MarkDestroyed(go);
            }
            else if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                Disable(comp);
                MonoBehaviour mb = comp as MonoBehaviour;
                if (mb != null)
                {
                    Coroutines.Stop(mb, co => true);
                    Invokes.Cancel(mb, null);
                }
                if (comp.m_AwakeCalled)
                    Call(comp, ScriptInfo.Get(comp.GetType()).OnDestroy);
                comp.m_Destroyed = true;
                if (comp.m_GameObject != null)
                    comp.m_GameObject.m_Components.Remove(comp);
                s_Scripts.Remove(comp);
            }
            else
            {
                if (obj is ScriptableObject)
                {
                    ScriptInfo info = ScriptInfo.Get(obj.GetType());
                    Call(obj, info.OnDisable);
                    Call(obj, info.OnDestroy);
                }
                obj.m_Destroyed = true;
                s_Loose.Remove(obj);
            }
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_AwakeCalled && !c.m_Destroyed)
                    Call(c, ScriptInfo.Get(c.GetType()).OnDestroy);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                CallOnDestroy(child.m_GameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                MarkDestroyed(child.m_GameObject);
            foreach (Component c in go.m_Components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    Coroutines.Stop(mb, co => true);
                    Invokes.Cancel(mb, null);
                }
                c.m_Destroyed = true;
                s_Scripts.Remove(c);
            }
            go.m_Destroyed = true;
            s_GameObjects.Remove(go);
        }

        // Destroys every scene object (roots first, with their callbacks) and forgets the rest.
        internal static void Reset()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
                    DestroyNow(go);
            }
            foreach (GameObject go in s_GameObjects.ToArray())
                DestroyNow(go);
            foreach (Object o in new List<Object>(s_Loose))
                DestroyNow(o);
            s_GameObjects.Clear();
            s_Scripts.Clear();
            s_DestroyQueue.Clear();
            s_Loose.Clear();
        }
    }

    // SendMessage / Invoke by method name.
    internal static class Messages
    {
        internal static MethodInfo FindMethod(Type t, string name, bool withArgument)
        {
            MethodInfo noArg = null;
            for (Type c = t; c != null && !SceneRegistry.IsCoreBase(c); c = c.BaseType)
            {
                foreach (MethodInfo m in c.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                        continue;
                    int n = m.GetParameters().Length;
                    if (n == 1 && withArgument)
                        return m;
                    if (n == 0 && noArg == null)
                        noArg = m;
                    if (n == 1 && !withArgument && noArg == null)
                        noArg = m;
                }
            }
            return noArg;
        }

        // Calls methodName on every MonoBehaviour of go (disabled ones included, as Unity does); true if any had it.
        internal static bool Send(GameObject go, string methodName, object value, bool hasValue)
        {
            if (go.m_Destroyed || go.m_IsAsset || !go.activeInHierarchy)
                return false;
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed)
                    continue;
                MethodInfo m = FindMethod(c.GetType(), methodName, hasValue);
                if (m == null)
                    continue;
                ParameterInfo[] ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    if (value != null && !ps[0].ParameterType.IsInstanceOfType(value))
                        continue;
                    if (value == null && ps[0].ParameterType.IsValueType)
                        continue;
                    args = new object[] { value };
                }
                received = true;
                SceneRegistry.Call(c, m, args);
            }
            return received;
        }
    }

    internal static class Invokes
    {
        sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Rate;
        }

        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Entries.Add(new Entry { Owner = owner, Method = method, Due = Time.time + time, Rate = rate });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            s_Entries.RemoveAll(e => e.Owner == (object)owner && (method == null || e.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Entries.Exists(e => e.Owner == (object)owner && (method == null || e.Method == method));
        }

        internal static void Run()
        {
            float now = Time.time;
            foreach (Entry e in s_Entries.ToArray())
            {
                if (!s_Entries.Contains(e) || e.Due > now)
                    continue;
                if (e.Owner.m_Destroyed)
                {
                    s_Entries.Remove(e);
                    continue;
                }
                if (e.Rate < 0f)
                    s_Entries.Remove(e);
                else
                    e.Due += Math.Max(e.Rate, 0f);
                MethodInfo m = Messages.FindMethod(e.Owner.GetType(), e.Method, false);
                if (m == null || m.GetParameters().Length != 0)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                    continue;
                }
                SceneRegistry.Call(e.Owner, m);
            }
        }

        internal static void Clear() { s_Entries.Clear(); }
    }
}
