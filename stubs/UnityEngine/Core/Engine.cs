// Stand-in for the part of the Unity engine that drives scripts: object registry, message calls (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke timers and Destroy at frame end. FrameLoop runs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> s_MethodCache = new Dictionary<string, MethodInfo>();
        internal static bool ComposingAsset;
        internal static readonly List<Action> s_FrameHooks = new List<Action>();
        /// <summary>The engine's own per-frame steps (layout, physics); FrameLoop.Reset keeps them.</summary>
        internal static readonly List<Action> s_EngineHooks = new List<Action>();

        class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public float repeat;
        }

        internal static void Reset()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
        }

        internal static void Register(GameObject go)
        {
            s_GameObjects.Add(go);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return s_GameObjects.Where(g => !g.m_Destroyed).ToArray();
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
            {
                return AllGameObjects().Where(g => includeInactive || g.activeInHierarchy).Cast<Object>().ToArray();
            }
            List<Object> result = new List<Object>();
            foreach (GameObject go in AllGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.LiveComponents)
                {
                    if (type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour) || ((Behaviour)c).enabled))
                    {
                        result.Add(c);
                    }
                }
            }
            return result;
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (s_MethodCache.TryGetValue(key, out m))
            {
                return m;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length)
                    .FirstOrDefault();
                if (m != null)
                {
                    break;
                }
            }
            s_MethodCache[key] = m;
            return m;
        }

        /// <summary>Calls a message by name as Unity does; an exception is logged, not thrown.</summary>
        internal static object CallMessage(Object target, string name, object arg = null)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null)
            {
                return null;
            }
            try
            {
                object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        static void CallStartOrMessage(MonoBehaviour mb, string name)
        {
            object result = CallMessage(mb, name);
            IEnumerator routine = result as IEnumerator;
            if (routine != null && mb.gameObject.activeInHierarchy)
            {
                StartCoroutine(mb, routine, name);
            }
        }

        // ---- lifecycle ----

        internal static void OnComponentAdded(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null)
            {
                return;
            }
            if (!c.gameObject.m_IsAsset)
            {
                s_Behaviours.Add(b);
            }
            if (c.gameObject.activeInHierarchy)
            {
                Activate(b);
            }
        }

        /// <summary>Awake (once) and OnEnable for a behaviour whose GameObject is active in the hierarchy.</summary>
        internal static void Activate(Behaviour b)
        {
            if (b.m_Destroyed)
            {
                return;
            }
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                if (b is MonoBehaviour)
                {
                    CallMessage(b, "Awake");
                }
            }
            if (b.m_Enabled && !b.m_OnEnableCalled && b.gameObject.activeInHierarchy && !b.m_Destroyed)
            {
                b.m_OnEnableCalled = true;
                if (b is MonoBehaviour)
                {
                    CallMessage(b, "OnEnable");
                }
            }
        }

        internal static void Deactivate(Behaviour b)
        {
            if (b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                if (b is MonoBehaviour)
                {
                    CallMessage(b, "OnDisable");
                }
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (b.m_Enabled)
            {
                Activate(b);
            }
            else
            {
                Deactivate(b);
            }
        }

        internal static void OnHierarchyActiveChanged(GameObject go, bool active)
        {
            List<Behaviour> list = new List<Behaviour>();
            CollectBehaviours(go, list);
            foreach (Behaviour b in list)
            {
                if (active)
                {
                    if (b.gameObject.activeInHierarchy)
                    {
                        Activate(b);
                    }
                }
                else
                {
                    Deactivate(b);
                    if (b is MonoBehaviour)
                    {
                        StopCoroutines((MonoBehaviour)b, c => true);
                    }
                }
            }
        }

        static void CollectBehaviours(GameObject go, List<Behaviour> list)
        {
            list.AddRange(go.LiveComponents.OfType<Behaviour>());
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                CollectBehaviours(child.gameObject, list);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj.m_DestroyQueued && delay <= 0f)
            {
                return;
            }
            obj.m_DestroyQueued = true;
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.m_Children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                bool wasActive = go.activeInHierarchy;
                foreach (Component c in go.m_Components.ToArray())
                {
                    DestroyComponent(c, wasActive);
                }
                if (go.transform.m_Parent != null)
                {
                    go.transform.m_Parent.m_Children.Remove(go.transform);
                }
                go.OnEngineDestroy();
                s_GameObjects.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted.");
                    return;
                }
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.m_Components.Remove(comp);
                return;
            }
            obj.OnEngineDestroy();
        }

        static void DestroyComponent(Component c, bool wasActive)
        {
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                Deactivate(b);
                if (b is MonoBehaviour)
                {
                    StopCoroutines((MonoBehaviour)b, x => true);
                    CancelInvoke((MonoBehaviour)b, null);
                    if (b.m_Awoken)
                    {
                        CallMessage(b, "OnDestroy");
                    }
                }
                s_Behaviours.Remove(b);
            }
            c.OnEngineDestroy();
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine(owner, routine, methodName);
            s_Coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, owner) && match(c))
                {
                    c.Stop();
                }
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done)
                {
                    continue;
                }
                if (!IsAlive(c.m_Owner) || !c.m_Owner.gameObject.activeInHierarchy)
                {
                    c.Stop();
                    continue;
                }
                if (c.IsReady(endOfFrame))
                {
                    c.Step();
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static bool IsAlive(Object o)
        {
            return Object.IsAlive(o);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            s_Invokes.RemoveAll(e => ReferenceEquals(e.target, target) && (method == null || e.method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e))
                {
                    continue;
                }
                if (!IsAlive(e.target))
                {
                    s_Invokes.Remove(e);
                    continue;
                }
                if (Time.time + 1e-5f >= e.time)
                {
                    if (e.repeat > 0f)
                    {
                        e.time += e.repeat;
                    }
                    else
                    {
                        s_Invokes.Remove(e);
                    }
                    if (e.target.isActiveAndEnabled || e.repeat <= 0f)
                    {
                        CallMessage(e.target, e.method);
                    }
                }
            }
        }

        // ---- the frame ----

        internal static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();
            foreach (Action hook in s_FrameHooks.ToArray())
            {
                hook();
            }
            foreach (Action hook in s_EngineHooks.ToArray())
            {
                hook();
            }
            Behaviour[] snapshot = s_Behaviours.ToArray();
            foreach (Behaviour b in snapshot)
            {
                MonoBehaviour mb = b as MonoBehaviour;
                // an object destroyed before its first frame (say in Awake) never starts
                if (mb != null && !b.m_Started && b.m_Awoken && b.isActiveAndEnabled && !b.m_DestroyQueued && !b.gameObject.m_DestroyQueued)
                {
                    b.m_Started = true;
                    CallStartOrMessage(mb, "Start");
                }
            }
            foreach (Behaviour b in snapshot)
            {
                if (b is MonoBehaviour && b.m_Started && b.isActiveAndEnabled)
                {
                    // Runs exactly once per frame, with no fixed timestep; Unity calls FixedUpdate
                    // zero or more times per frame on the physics clock.
                    CallMessage(b, "FixedUpdate");
                }
            }
            foreach (Behaviour b in snapshot)
            {
                if (b is MonoBehaviour && b.m_Started && b.isActiveAndEnabled)
                {
                    CallMessage(b, "Update");
                }
            }
            RunInvokes();
            RunCoroutines(false);
            foreach (Behaviour b in snapshot)
            {
                if (b is MonoBehaviour && b.m_Started && b.isActiveAndEnabled)
                {
                    CallMessage(b, "LateUpdate");
                }
            }
            RunCoroutines(true);
            ProcessDestroyQueue();
        }

        static void ProcessDestroyQueue()
        {
            float now = Time.time;
            List<KeyValuePair<Object, float>> due = s_DestroyQueue.Where(kv => kv.Value <= now + 1e-5f).ToList();
            foreach (KeyValuePair<Object, float> kv in due)
            {
                s_DestroyQueue.Remove(kv);
                DestroyNow(kv.Key);
            }
        }
    }
}
