// Stand-in for Unity's Instantiate: a deep clone of a GameObject hierarchy with its components' serialized fields;
// references that point inside the original hierarchy point into the clone. Awake/OnEnable run once the clone is whole.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp != null)
            {
                go = comp.gameObject;
            }
            if (go == null)
            {
                return CloneObject(original);
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            bool wasComposing = Engine.ComposingAsset;
            Engine.ComposingAsset = true;
            GameObject clone;
            try
            {
                clone = CloneHierarchy(go, map);
            }
            finally
            {
                Engine.ComposingAsset = wasComposing;
            }
            foreach (KeyValuePair<Object, Object> kv in map.ToArray())
            {
                if (kv.Key is Component && (!(kv.Key is Transform) || kv.Key is RectTransform))
                {
                    CopyFields(kv.Key, kv.Value, map);
                }
            }
            clone.name = go.name + "(Clone)";

            // bring the clone into the scene
            List<GameObject> all = new List<GameObject>();
            Collect(clone, all);
            foreach (GameObject g in all)
            {
                g.m_IsAsset = false;
                g.m_Scene = SceneManagement.SceneManager.ActiveHandle;
                Engine.Register(g);
            }
            if (parent != null)
            {
                Transform t = clone.transform;
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (worldStays && !position.HasValue)
                {
                    t.position = go.transform.localPosition;
                    t.rotation = go.transform.localRotation;
                }
            }
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
            }
            if (rotation.HasValue)
            {
                clone.transform.rotation = rotation.Value;
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components)
                {
                    Behaviour b = c as Behaviour;
                    if (b != null)
                    {
                        b.m_Awoken = false;
                        b.m_Started = false;
                        b.m_OnEnableCalled = false;
                        Engine.s_Behaviours.Add(b);
                    }
                }
            }
            if (clone.activeInHierarchy)
            {
                Engine.OnHierarchyActiveChanged(clone, true);
            }
            if (comp != null)
            {
                return map[comp];
            }
            return clone;
        }

        static void Collect(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (Transform c in g.transform.m_Children)
            {
                Collect(c.gameObject, all);
            }
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            bool rect = source.transform is RectTransform;
            GameObject clone = new GameObject(source.name, rect ? new[] { typeof(RectTransform) } : new Type[0]);
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = clone;
                clone.m_Components.Add(copy);
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    ((Behaviour)copy).m_Enabled = b.m_Enabled;
                }
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                if (child.m_Destroyed)
                {
                    continue;
                }
                GameObject childClone = CloneHierarchy(child.gameObject, map);
                childClone.transform.m_Parent = clone.transform;
                clone.transform.m_Children.Add(childClone.transform);
            }
            return clone;
        }

        static Object CloneObject(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceComparer.Instance));
            copy.name = original.name + "(Clone)";
            ScriptableObject so = copy as ScriptableObject;
            if (so != null)
            {
                Engine.CallMessage(so, "Awake");
                Engine.CallMessage(so, "OnEnable");
            }
            return copy;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (JsonUtility.UnityContractResolver.IsSerialized(f) || t.Namespace != null && t.Namespace.StartsWith("UnityEngine") && !f.IsStatic && !f.IsInitOnly && !f.Name.StartsWith("m_Engine"))
                    {
                        yield return f;
                    }
                }
            }
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0));
            }
        }

        static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the clone here; Unity's serializer gives a null field of
            // a [Serializable] class a fresh default instance.
            if (value == null || depth > 10)
            {
                return value;
            }
            Object o = value as Object;
            if (o != null || value is Object)
            {
                Object mapped;
                if (o != null && map.TryGetValue(o, out mapped))
                {
                    return mapped;
                }
                return value;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal || value is Delegate)
            {
                return value;
            }
            if (t.IsArray)
            {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    dst.SetValue(CopyValue(src.GetValue(i), t.GetElementType(), map, depth + 1), i);
                }
                return dst;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)value;
                IList dst = (IList)Activator.CreateInstance(t);
                Type elementType = t.GetGenericArguments()[0];
                foreach (object item in src)
                {
                    dst.Add(CopyValue(item, elementType, map, depth + 1));
                }
                return dst;
            }
            if (t.IsValueType)
            {
                // a struct's references into the hierarchy point into the clone (value is a fresh box)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!f.IsInitOnly && typeof(Object).IsAssignableFrom(f.FieldType))
                    {
                        f.SetValue(value, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
                    }
                }
                return value;
            }
            if (t.GetCustomAttributes(typeof(SerializableAttribute), false).Length > 0 && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object copy = Activator.CreateInstance(t, true);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!f.IsStatic && !f.IsInitOnly)
                    {
                        f.SetValue(copy, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
                    }
                }
                return copy;
            }
            return value;
        }

        sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public bool Equals(Object a, Object b)
            {
                return ReferenceEquals(a, b);
            }

            public int GetHashCode(Object o)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
            }
        }
    }
}
