// Stand-in for the Addressables ResourceManagement async operations (headless): a handle that finishes on a later frame, yieldable, awaitable through Task, with a Completed event.
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    // The shared state behind a handle.
    internal sealed class AsyncOperation<TObject>
    {
        private Action<AsyncOperationHandle<TObject>> m_Completed;
        private readonly TaskCompletionSource<TObject> m_Task = new TaskCompletionSource<TObject>(TaskCreationOptions.RunContinuationsAsynchronously);

        public AsyncOperationStatus Status { get; private set; }
        public bool IsDone { get; private set; }
        public TObject Result { get; private set; }
        public Exception OperationException { get; private set; }
        public Task<TObject> Task => m_Task.Task;

        // Finishes on the first frame after this one: the result is made then.
        public AsyncOperation(Func<TObject> produce)
        {
            int startFrame = Time.frameCount;
            Engine.AddFrameTask(() =>
            {
                if (Time.frameCount <= startFrame) return false;
                TObject result = default;
                Exception error = null;
                try
                {
                    result = produce();
                }
                catch (Exception e)
                {
                    error = e;
                }
                Finish(result, error);
                return true;
            });
        }

        private void Finish(TObject result, Exception error)
        {
            Result = error == null ? result : default;
            OperationException = error;
            Status = error == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            IsDone = true;
            if (error != null) Debug.LogException(error);
            m_Task.TrySetResult(Result);
            Action<AsyncOperationHandle<TObject>> handlers = m_Completed;
            m_Completed = null;
            if (handlers != null) Engine.SafeInvoke(() => handlers(new AsyncOperationHandle<TObject>(this)));
        }

        // A handler added after the end runs at once.
        public void AddCompleted(Action<AsyncOperationHandle<TObject>> handler)
        {
            if (handler == null) return;
            if (IsDone) Engine.SafeInvoke(() => handler(new AsyncOperationHandle<TObject>(this)));
            else m_Completed += handler;
        }

        public void RemoveCompleted(Action<AsyncOperationHandle<TObject>> handler) => m_Completed -= handler;
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        private readonly AsyncOperation<TObject> m_Operation;

        internal AsyncOperationHandle(AsyncOperation<TObject> operation) { m_Operation = operation; }

        /// <summary>
        /// A handle with no operation gives None here, and Result and Task below give a default
        /// value, whereas Addressables throws on an invalid handle.
        /// </summary>
        public AsyncOperationStatus Status => m_Operation?.Status ?? AsyncOperationStatus.None;
        public bool IsDone => m_Operation != null && m_Operation.IsDone;
        public TObject Result => m_Operation != null ? m_Operation.Result : default;
        public Task<TObject> Task => m_Operation?.Task ?? System.Threading.Tasks.Task.FromResult<TObject>(default);

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            // Adding or removing a handler on a handle with no operation is silently ignored in
            // this stub, whereas Addressables throws on an invalid handle.
            add { m_Operation?.AddCompleted(value); }
            remove { m_Operation?.RemoveCompleted(value); }
        }

        // Yielded from a coroutine, the handle waits until the operation is done.
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }
}
