// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Listeners = new List<Delegate>();

        /// <summary>
        /// Unlike Unity's UnityEvent, this stub has no RemoveListener; only RemoveAllListeners
        /// drops listeners.
        /// </summary>
        protected void Add(Delegate d)
        {
            if (d != null)
            {
                m_Listeners.Add(d);
            }
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        protected void InvokeAll(params object[] args)
        {
            foreach (Delegate d in m_Listeners.ToArray())
            {
                try
                {
                    d.DynamicInvoke(args);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { InvokeAll(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { InvokeAll(arg0); }
    }
}
