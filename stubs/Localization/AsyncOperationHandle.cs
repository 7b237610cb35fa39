// Stand-in for Unity's Addressables operation handle (UnityEngine.ResourceManagement.AsyncOperations):
// every operation here completes at once, so a Completed handler runs as soon as it is added.
using System;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>
    /// The state of an asynchronous operation.
    /// </summary>
    public enum AsyncOperationStatus
    {
        None,
        Succeeded
    }

    /// <summary>
    /// Handle of an operation that yields a <typeparamref name="T"/>; operations made here are already done.
    /// </summary>
    public struct AsyncOperationHandle<T>
    {
        private readonly bool done;

        internal AsyncOperationHandle(T result)
        {
            Result = result;
            done = true;
        }

        /// <summary>
        /// The operation's result.
        /// </summary>
        public T Result { get; }

        /// <summary>
        /// True once the operation has finished (always, except for a default handle).
        /// </summary>
        public bool IsDone => done;

        /// <summary>
        /// Succeeded once done, None otherwise.
        /// </summary>
        public AsyncOperationStatus Status => done ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.None;

        /// <summary>
        /// Raised when the operation completes; a handler added after completion runs at once.
        /// </summary>
        public event Action<AsyncOperationHandle<T>> Completed
        {
            add
            {
                if (done)
                {
                    value?.Invoke(this);
                }
            }
            remove
            {
            }
        }
    }
}
