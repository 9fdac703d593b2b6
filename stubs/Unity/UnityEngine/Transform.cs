// Stand-in for the Unity engine: UnityEngine.Transform, position, rotation and scale in a parent/child hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform m_Parent;
        private readonly List<Transform> m_Children = new List<Transform>();
        private Vector3 m_LocalPosition = Vector3.zero;
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Vector3 m_LocalScale = Vector3.one;

        // ---- hierarchy ----

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (!ReferenceEquals(t.m_Parent, null))
                {
                    t = t.m_Parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        // worldPositionStays keeps the world position, rotation and scale; otherwise the local values stay.
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent))
            {
                return;
            }
            if (!ReferenceEquals(p, null) && p.IsChildOf(this))
            {
                Debug.LogError("Cannot make a Transform the child of itself or of one of its children.");
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            if (!ReferenceEquals(m_Parent, null))
            {
                m_Parent.m_Children.Remove(this);
                if (ReferenceEquals(p, null))
                {
                    // A new root stays in the scene it was in.
                    gameObject.m_Scene = m_Parent.root.gameObject.m_Scene;
                }
            }
            m_Parent = p;
            if (!ReferenceEquals(p, null))
            {
                p.m_Children.Add(this);
            }
            if (worldPositionStays)
            {
                rotation = worldRotation;
                position = worldPosition;
                Vector3 parentScale = !ReferenceEquals(p, null) ? p.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            PlayerLoop.Refresh(gameObject);
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return m_Children[index];
        }

        // A child by name, or a path "a/b/c" below this one; inactive children count too.
        public Transform Find(string n)
        {
            if (n == null)
            {
                throw new ArgumentNullException("n");
            }
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                if (part == "..")
                {
                    current = current.m_Parent;
                }
                else
                {
                    current = current.m_Children.Find(c => c.name == part);
                }
                if (ReferenceEquals(current, null))
                {
                    return null;
                }
            }
            return current;
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; !ReferenceEquals(t, null); t = t.m_Parent)
            {
                if (ReferenceEquals(t, p))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A root gives 0 here, while Unity gives its place among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex()
        {
            return !ReferenceEquals(m_Parent, null) ? m_Parent.m_Children.IndexOf(this) : 0;
        }

        public void SetSiblingIndex(int index)
        {
            // A root keeps its place here, while Unity reorders the scene's roots.
            if (ReferenceEquals(m_Parent, null))
            {
                return;
            }
            List<Transform> siblings = m_Parent.m_Children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        // Enumerates a snapshot of the children, so that the loop body may re-parent or destroy them.
        public IEnumerator GetEnumerator()
        {
            // Unity's enumerator walks the live children by index, not a copy.
            return ChildList().GetEnumerator();
        }

        internal List<Transform> ChildList()
        {
            return new List<Transform>(m_Children);
        }

        internal void DetachFromParent()
        {
            if (!ReferenceEquals(m_Parent, null))
            {
                m_Parent.m_Children.Remove(this);
                m_Parent = null;
            }
        }

        // Hands place, parent and children over to the Transform that replaces this one.
        internal void MoveHierarchyTo(Transform other)
        {
            CopyLocalTo(other);
            if (!ReferenceEquals(m_Parent, null))
            {
                int index = m_Parent.m_Children.IndexOf(this);
                m_Parent.m_Children[index] = other;
                other.m_Parent = m_Parent;
                m_Parent = null;
            }
            foreach (Transform child in m_Children)
            {
                child.m_Parent = other;
                other.m_Children.Add(child);
            }
            m_Children.Clear();
        }

        internal virtual void CopyLocalTo(Transform other)
        {
            other.m_LocalPosition = m_LocalPosition;
            other.m_LocalRotation = m_LocalRotation;
            other.m_LocalScale = m_LocalScale;
        }

        // ---- local values ----

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        // ---- world values ----

        public Vector3 position
        {
            get { return ReferenceEquals(m_Parent, null) ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = ReferenceEquals(m_Parent, null) ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals(m_Parent, null) ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = ReferenceEquals(m_Parent, null) ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return ReferenceEquals(m_Parent, null) ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return ReferenceEquals(m_Parent, null) ? inParent : m_Parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = ReferenceEquals(m_Parent, null) ? p : m_Parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition);
            return new Vector3(Divide(v.x, m_LocalScale.x), Divide(v.y, m_LocalScale.y), Divide(v.z, m_LocalScale.z));
        }

        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        public void Rotate(Vector3 eulers)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }
    }
}
