// Stand-in for Unity's coroutines and yield instructions: nested IEnumerators, WaitForSeconds on the loop's clock,
// WaitForEndOfFrame, waits on other coroutines and async operations.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal readonly string m_MethodName;
        internal bool m_Done;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        float m_WaitStart;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Root = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Stack.Clear();
        }

        internal bool IsReady(bool endOfFrame)
        {
            object wait = m_Wait;
            if (wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (wait == null)
            {
                return true;
            }
            WaitForSeconds ws = wait as WaitForSeconds;
            if (ws != null)
            {
                return Time.time + 1e-5f >= m_WaitStart + ws.m_Seconds;
            }
            Coroutine other = wait as Coroutine;
            if (other != null)
            {
                return other.m_Done;
            }
            AsyncOperation op = wait as AsyncOperation;
            if (op != null)
            {
                return op.isDone;
            }
            return true;
        }

        internal void Step()
        {
            m_Wait = null;
            while (m_Stack.Count > 0)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    m_Stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                IEnumerator nested = yielded as IEnumerator;
                if (nested != null && !(yielded is Coroutine))
                {
                    CustomYieldInstruction custom = yielded as CustomYieldInstruction;
                    if (custom != null && !custom.keepWaiting)
                    {
                        continue;
                    }
                    m_Stack.Push(nested);
                    if (custom != null)
                    {
                        m_Wait = null;
                        return;
                    }
                    continue;
                }
                m_Wait = yielded;
                m_WaitStart = Time.time;
                return;
            }
            m_Done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>An operation that finishes on a later frame; coroutines may yield it.</summary>
    public class AsyncOperation : YieldInstruction
    {
        bool m_IsDone;
        /// <summary>
        /// Nothing here can set this, so Complete calls no handler; Unity exposes it as the public
        /// completed event.
        /// </summary>
        Action<AsyncOperation> m_Completed;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        internal float m_Progress;

        /// <summary>
        /// Setting this to false holds nothing back here; in Unity it stops a scene load at 0.9
        /// progress, with isDone false, until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            if (m_IsDone)
            {
                return;
            }
            m_IsDone = true;
            if (m_Completed != null)
            {
                m_Completed(this);
            }
        }
    }
}
