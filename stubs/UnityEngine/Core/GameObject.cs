// Stand-in for Unity's GameObject: components, activation and the lookups the scripts call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal int m_Scene;
        Transform m_Transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_IsAsset = Engine.ComposingAsset;
            m_Scene = SceneManagement.SceneManager.ActiveHandle;
            bool rect = components != null && components.Contains(typeof(RectTransform));
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!m_IsAsset)
            {
                Engine.Register(this);
            }
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (!typeof(Transform).IsAssignableFrom(t))
                    {
                        AddComponent(t);
                    }
                }
            }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_IsAsset || m_Destroyed)
                {
                    return false;
                }
                Transform p = m_Transform.parent;
                return m_ActiveSelf && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive)
            {
                Engine.OnHierarchyActiveChanged(this, isActive);
            }
        }

        /// <summary>
        /// An undefined tag compares as false here with no message, unlike Unity, which logs an
        /// error.
        /// </summary>
        public bool CompareTag(string tagName)
        {
            return tag == tagName;
        }

        internal void ReplaceTransform(Transform t)
        {
            Transform old = m_Transform;
            t.m_GameObject = this;
            t.CopyFrom(old);
            m_Components[0] = t;
            m_Transform = t;
            t.ReplaceIn(old);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                if (!(m_Transform is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }
                return m_Transform;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            SerializedDefaults.Fill(c);
            c.m_GameObject = this;
            m_Components.Add(c);
            foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent req = (RequireComponent)attr;
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && !t.IsAbstract && !t.IsInterface && GetComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
            Engine.OnComponentAdded(c);
            return c;
        }

        internal IEnumerable<Component> LiveComponents
        {
            get { return m_Components.Where(c => !c.m_Destroyed); }
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return GetComponents(typeof(T)).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> result = new List<Component>();
            for (Transform p = m_Transform.parent; p != null && !includeInactive; p = p.parent)
            {
                // an inactive parent hides everything below it
                if (!p.gameObject.m_ActiveSelf)
                {
                    return result.ToArray();
                }
            }
            CollectInChildren(type, includeInactive, result);
            return result.ToArray();
        }

        void CollectInChildren(Type type, bool includeInactive, List<Component> result)
        {
            if (m_Destroyed || (!includeInactive && !m_ActiveSelf))
            {
                return;
            }
            result.AddRange(GetComponents(type));
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.gameObject.CollectInChildren(type, includeInactive, result);
            }
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        /// <summary>
        /// Searches inactive parents too, unlike Unity, where this overload skips inactive
        /// GameObjects.
        /// </summary>
        public Component GetComponentInParent(Type type)
        {
            return GetComponentsInParent(type, true).FirstOrDefault();
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            List<Component> result = new List<Component>();
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.m_ActiveSelf)
                {
                    result.AddRange(t.gameObject.GetComponents(type));
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.AllGameObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        internal override void OnEngineDestroy()
        {
            base.OnEngineDestroy();
        }
    }
}
