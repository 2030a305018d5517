// Stand-in for the old (0.x) Addressables IAsyncOperation API (UnityEngine.ResourceManagement.AsyncOperations):
// operations that finish on a later frame of the loop, yieldable in a coroutine, with a Completed event.
using System;
using System.Collections;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    public interface IAsyncOperation : IEnumerator
    {
        AsyncOperationStatus Status { get; }
        float PercentComplete { get; }
        event Action<IAsyncOperation> Completed;
        void Release();
    }

    public interface IAsyncOperation<TObject> : IAsyncOperation
    {
        new TObject Result { get; }
        new event Action<IAsyncOperation<TObject>> Completed;
    }

    /// <summary>An operation stepped by a frame hook until its step sets a status; then its handlers run.</summary>
    internal sealed class FrameOperation<TObject> : IAsyncOperation<TObject>
    {
        readonly string m_Name;
        readonly object m_Key;
        readonly Action<FrameOperation<TObject>> m_Step;
        readonly Action m_Hook;
        TObject m_Result;
        AsyncOperationStatus m_Status;
        Exception m_Exception;
        bool m_IsDone;
        Action<IAsyncOperation<TObject>> m_Completed;
        Action<IAsyncOperation> m_CompletedTypeless;

        /// <summary>Starts an operation: step runs from the next frame on, until it calls Succeed (or throws: a failure).</summary>
        internal FrameOperation(string name, object key, Action<FrameOperation<TObject>> step)
        {
            m_Name = name;
            m_Key = key;
            m_Step = step;
            m_Hook = Tick;
            FrameLoop.AddFrameHook(m_Hook);
        }

        FrameOperation(string name, object key, TObject result)
        {
            m_Name = name;
            m_Key = key;
            m_Result = result;
            m_Status = AsyncOperationStatus.Succeeded;
            m_IsDone = true;
        }

        /// <summary>An operation that has already succeeded (the per-item operations of LoadAssets).</summary>
        internal static FrameOperation<TObject> Finished(string name, object key, TObject result)
        {
            return new FrameOperation<TObject>(name, key, result);
        }

        public AsyncOperationStatus Status { get { return m_Status; } }
        /// <summary>
        /// The stub reports only 0 or 1, unlike Addressables, whose operations report progress in
        /// between.
        /// </summary>
        public float PercentComplete { get { return m_IsDone ? 1f : 0f; } }
        public TObject Result { get { return m_Result; } }

        public event Action<IAsyncOperation<TObject>> Completed
        {
            add
            {
                if (m_IsDone)
                {
                    Call(value);
                }
                else
                {
                    m_Completed += value;
                }
            }
            remove { m_Completed -= value; }
        }

        event Action<IAsyncOperation> IAsyncOperation.Completed
        {
            add
            {
                if (m_IsDone)
                {
                    Call(value);
                }
                else
                {
                    m_CompletedTypeless += value;
                }
            }
            remove { m_CompletedTypeless -= value; }
        }

        internal void Succeed(TObject result)
        {
            m_Result = result;
            m_Status = AsyncOperationStatus.Succeeded;
        }

        /// <summary>Hands the operation back: handlers not yet called are dropped.</summary>
        public void Release()
        {
            m_Completed = null;
            m_CompletedTypeless = null;
        }

        void Tick()
        {
            try
            {
                m_Step(this);
            }
            catch (Exception e)
            {
                m_Exception = e;
                m_Status = AsyncOperationStatus.Failed;
                Debug.LogError("Exception encountered in operation " + this + ", status=Failed: " + e.Message);
            }
            if (m_Status == AsyncOperationStatus.None)
            {
                return;
            }
            FrameLoop.RemoveFrameHook(m_Hook);
            m_IsDone = true;
            if (m_Completed != null)
            {
                foreach (Action<IAsyncOperation<TObject>> d in m_Completed.GetInvocationList())
                {
                    Call(d);
                }
            }
            if (m_CompletedTypeless != null)
            {
                foreach (Action<IAsyncOperation> d in m_CompletedTypeless.GetInvocationList())
                {
                    Call(d);
                }
            }
            m_Completed = null;
            m_CompletedTypeless = null;
        }

        void Call(Action<IAsyncOperation<TObject>> handler)
        {
            try
            {
                handler(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        void Call(Action<IAsyncOperation> handler)
        {
            try
            {
                handler(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return !m_IsDone;
        }

        public void Reset()
        {
        }

        public override string ToString()
        {
            return m_Name + "(" + m_Key + ")";
        }
    }
}
