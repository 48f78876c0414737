// Stand-in for UnityEngine.Component and Behaviour: a part of a GameObject, with its lifecycle state.
using System;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject m_GameObject;

        // Lifecycle bookkeeping (see SceneRegistry).
        internal bool m_AwakeCalled;
        internal bool m_StartCalled;
        internal bool m_OnEnableCalled;
        internal bool m_Registered;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject != null ? m_GameObject.m_Transform : null; } }

        /// <summary>
        /// A component with no GameObject falls back to its own stored name here; in Unity every
        /// component belongs to a GameObject and takes that GameObject's name.
        /// </summary>
        internal override string GetNameInternal() { return m_GameObject != null ? m_GameObject.name : base.GetNameInternal(); }

        internal override void SetNameInternal(string value)
        {
            if (m_GameObject != null)
                m_GameObject.name = value;
            else
                base.SetNameInternal(value);
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }

        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }

        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

        public Component GetComponentInChildren(Type t) { return m_GameObject.GetComponentInChildren(t); }

        public Component GetComponentInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentInChildren(t, includeInactive); }

        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }

        public Component[] GetComponentsInChildren(Type t) { return m_GameObject.GetComponentsInChildren(t); }

        public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentsInChildren(t, includeInactive); }

        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        public Component GetComponentInParent(Type t) { return m_GameObject.GetComponentInParent(t); }

        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        public Component[] GetComponentsInParent(Type t) { return m_GameObject.GetComponentsInParent(t); }

        public Component[] GetComponentsInParent(Type t, bool includeInactive) { return m_GameObject.GetComponentsInParent(t, includeInactive); }

        public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }

        public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }

        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }

        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }

        public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }

        public void BroadcastMessage(string methodName, object parameter) { m_GameObject.BroadcastMessage(methodName, parameter); }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }
    }

    public partial class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                SceneRegistry.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; }
        }
    }
}
