// Stand-in for the Unity engine's Transform and RectTransform: parent and children, Find among
// direct children, sibling order, local and world position (no rotation or scale), UI sizes.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition;

        public Transform parent { get { return m_parent; } }

        public int childCount { get { return m_children.Count; } }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }

        public Transform GetChild(int index) { return m_children[index]; }

        public void SetParent(Transform newParent)
        {
            m_parent?.m_children.Remove(this);
            m_parent = newParent;
            newParent?.m_children.Add(this);
        }

        public void SetAsFirstSibling()
        {
            if (m_parent == null) return;
            m_parent.m_children.Remove(this);
            m_parent.m_children.Insert(0, this);
        }

        /// <summary>The first direct child of that name, active or not; null when there is none.</summary>
        public Transform Find(string n)
        {
            foreach (Transform child in m_children)
            {
                if (child.name == n) return child;
            }
            return null;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public Vector2 sizeDelta;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta.x = size;
            else sizeDelta.y = size;
        }
    }
}
