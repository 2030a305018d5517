// Stand-in for Unity's Transform and RectTransform: parent-child hierarchy with local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition = Vector3.zero;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        internal void CopyFrom(Transform other)
        {
            m_Parent = other.m_Parent;
            m_Children.AddRange(other.m_Children);
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
        }

        internal void ReplaceIn(Transform old)
        {
            if (m_Parent != null)
            {
                int i = m_Parent.m_Children.IndexOf(old);
                m_Parent.m_Children[i] = this;
            }
            foreach (Transform c in m_Children)
            {
                c.m_Parent = this;
            }
        }

        public Transform parent
        {
            get { return m_Parent != null && !m_Parent.m_Destroyed ? m_Parent : null; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent)
            {
                return;
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
            }
            else
            {
                gameObject.m_Scene = SceneManagement.SceneManager.ActiveHandle;
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 parentScale = p != null ? p.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(scale.x, parentScale.x), Div(scale.y, parentScale.y), Div(scale.z, parentScale.z));
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive)
            {
                Engine.OnHierarchyActiveChanged(gameObject, isActive);
            }
        }

        static float Div(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parent != null)
                {
                    t = t.parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return m_Children.Count(c => !c.m_Destroyed); }
        }

        IEnumerable<Transform> LiveChildren
        {
            get { return m_Children.Where(c => !c.m_Destroyed); }
        }

        public Transform GetChild(int index)
        {
            List<Transform> live = LiveChildren.ToList();
            if (index < 0 || index >= live.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return live[index];
        }

        public IEnumerator GetEnumerator()
        {
            return LiveChildren.ToList().GetEnumerator();
        }

        public Transform Find(string n)
        {
            string[] parts = n.Split('/');
            Transform current = this;
            foreach (string part in parts)
            {
                if (part.Length == 0)
                {
                    continue;
                }
                current = current.LiveChildren.FirstOrDefault(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public int GetSiblingIndex()
        {
            // A root always gives 0 here, and SetSiblingIndex leaves it unmoved; Unity orders
            // roots among the scene's root objects.
            return m_Parent != null ? m_Parent.m_Children.IndexOf(this) : 0;
        }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null)
            {
                return;
            }
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        // ---- local and world values ----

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

        public Vector3 position
        {
            get { return parent != null ? parent.TransformPoint(m_LocalPosition) : m_LocalPosition; }
            set { m_LocalPosition = parent != null ? parent.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return parent != null ? parent.rotation * m_LocalRotation : m_LocalRotation; }
            set { m_LocalRotation = parent != null ? Quaternion.Inverse(parent.rotation) * value : value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            // Multiplies scales per axis and ignores rotation; Unity derives it from the world
            // matrix, which differs under rotated, non-uniformly scaled parents.
            get { return parent != null ? Vector3.Scale(parent.lossyScale, m_LocalScale) : m_LocalScale; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return parent != null ? parent.TransformPoint(local) : local;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parent != null ? parent.InverseTransformPoint(p) : p;
            Vector3 v = Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }

        public Vector3 TransformVector(Vector3 v)
        {
            return TransformPoint(v) - TransformPoint(Vector3.zero);
        }

        public Vector3 InverseTransformVector(Vector3 v)
        {
            return InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero);
        }
    }

    public sealed partial class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        /// <summary>The anchored position is kept as the local position's x and y.</summary>
        public Vector2 anchoredPosition
        {
            // Taken as the local x and y; Unity measures from the anchor reference point, so the
            // two differ unless that point and the parent's pivot coincide.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        Vector2 ParentSize
        {
            get
            {
                RectTransform p = parent as RectTransform;
                return p != null ? p.rect.size : new Vector2(Screen.width, Screen.height);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta + Vector2.Scale(anchorMax - anchorMin, ParentSize);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 s = sizeDelta;
            float parentPart = axis == Axis.Horizontal ? (anchorMax.x - anchorMin.x) * ParentSize.x : (anchorMax.y - anchorMin.y) * ParentSize.y;
            if (axis == Axis.Horizontal)
            {
                s.x = size - parentPart;
            }
            else
            {
                s.y = size - parentPart;
            }
            sizeDelta = s;
        }
    }
}
