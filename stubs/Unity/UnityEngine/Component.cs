// Stand-in for the Unity engine: UnityEngine.Component, a part attached to a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        // The GameObject that is creating a component, so that the component's constructor can reach it.
        [ThreadStatic]
        internal static GameObject s_Constructing;

        private GameObject m_GameObject;

        // True once its null serialized fields got their placeholders.
        internal bool m_Filled;

        public Component()
        {
            m_GameObject = s_Constructing;
        }

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return !ReferenceEquals(m_GameObject, null) ? m_GameObject.transform : null; }
        }

        // A component carries its GameObject's name.
        public override string name
        {
            get { return !ReferenceEquals(m_GameObject, null) ? m_GameObject.name : base.name; }
            set
            {
                if (!ReferenceEquals(m_GameObject, null))
                {
                    m_GameObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        internal void AttachTo(GameObject go)
        {
            m_GameObject = go;
        }

        public bool CompareTag(string tag)
        {
            return m_GameObject.CompareTag(tag);
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
        public bool TryGetComponent<T>(out T component) { return m_GameObject.TryGetComponent(out component); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type t) { return m_GameObject.GetComponentInChildren(t); }
        public Component GetComponentInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentInChildren(t, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { m_GameObject.GetComponentsInChildren(includeInactive, result); }
        public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(results); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public T GetComponentInParent<T>(bool includeInactive) { return m_GameObject.GetComponentInParent<T>(includeInactive); }
        public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }

        internal void MarkDestroyed()
        {
            base.DestroyNow();
        }

        // Destroying a component takes it off its GameObject; a Transform goes only with its GameObject.
        internal override void DestroyNow()
        {
            if (this is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (isDestroyed)
            {
                return;
            }
            if (this is MonoBehaviour)
            {
                PlayerLoop.Destroying((MonoBehaviour)this);
            }
            if (!ReferenceEquals(m_GameObject, null))
            {
                m_GameObject.RemoveComponent(this);
            }
            base.DestroyNow();
        }
    }
}
