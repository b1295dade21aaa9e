// Stand-in for Unity: Addressables operation handles (UnityEngine.ResourceManagement.AsyncOperations).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.Exceptions;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    /// <summary>One load: its work runs once, at the start of the next frame or at once on WaitForCompletion.</summary>
    internal sealed class AddressablesOperation<T>
    {
        private Func<T> _work;
        private readonly TaskCompletionSource<T> _tcs = new TaskCompletionSource<T>();
        private readonly List<(Delegate original, Action call)> _completed = new List<(Delegate, Action)>();
        internal AsyncOperationStatus Status;
        internal T Result;
        internal Exception Error;
        internal Task<T> Task => _tcs.Task;

        internal AddressablesOperation(Func<T> work)
        {
            _work = work;
            FrameDriver.NextFrame(Run);
        }

        internal void Run()
        {
            if (_work == null)
            {
                return;
            }
            Func<T> work = _work;
            _work = null;
            try
            {
                Result = work();
                Status = AsyncOperationStatus.Succeeded;
                _tcs.SetResult(Result);
            }
            catch (Exception e)
            {
                Error = e as OperationException ?? new OperationException(e.Message, e);
                Status = AsyncOperationStatus.Failed;
                Debug.LogException(Error);
                _tcs.SetException(Error);
            }
            var calls = _completed.ToArray();
            _completed.Clear();
            foreach (var c in calls)
            {
                Invoke(c.call);
            }
        }

        internal void AddCompleted(Delegate original, Action call)
        {
            if (Status != AsyncOperationStatus.None)
            {
                Invoke(call);
                return;
            }
            _completed.Add((original, call));
        }

        internal void RemoveCompleted(Delegate original)
        {
            int i = _completed.FindIndex(c => c.original == original);
            if (i >= 0)
            {
                _completed.RemoveAt(i);
            }
        }

        private static void Invoke(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>Handle of an operation giving a TObject; a coroutine can yield on it until it is done.</summary>
    public struct AsyncOperationHandle<TObject> : IEnumerator, IEquatable<AsyncOperationHandle<TObject>>
    {
        internal readonly AddressablesOperation<TObject> Op;

        internal AsyncOperationHandle(AddressablesOperation<TObject> op)
        {
            Op = op;
        }

        public AsyncOperationStatus Status => Op == null ? AsyncOperationStatus.None : Op.Status;
        public TObject Result => Op == null ? default : Op.Result;
        public bool IsDone => Op != null && Op.Status != AsyncOperationStatus.None;
        /// <summary>
        /// Progress jumps straight from 0 to 1 in this stub, while Unity's PercentComplete also
        /// reports values in between as a load goes on.
        /// </summary>
        public float PercentComplete => IsDone ? 1f : 0f;
        public Exception OperationException => Op?.Error;
        public Task<TObject> Task => Op.Task;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                AsyncOperationHandle<TObject> self = this;
                Op.AddCompleted(value, () => value(self));
            }
            remove
            {
                Op.RemoveCompleted(value);
            }
        }

        public bool IsValid()
        {
            return Op != null;
        }

        /// <summary>Finishes the operation now if it has not finished yet and returns its result.</summary>
        public TObject WaitForCompletion()
        {
            Op.Run();
            return Op.Result;
        }

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext()
        {
            return !IsDone;
        }

        void IEnumerator.Reset()
        {
        }

        public bool Equals(AsyncOperationHandle<TObject> other)
        {
            return Op == other.Op;
        }

        public override bool Equals(object obj)
        {
            return obj is AsyncOperationHandle<TObject> h && Equals(h);
        }

        public override int GetHashCode()
        {
            return Op == null ? 0 : Op.GetHashCode();
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle)
        {
            return new AsyncOperationHandle(handle.Op, () => handle.Status, () => handle.Result, () => handle.WaitForCompletion(), () => handle.OperationException);
        }
    }

    /// <summary>Untyped view of a handle.</summary>
    public struct AsyncOperationHandle : IEnumerator
    {
        internal readonly object Op;
        private readonly Func<AsyncOperationStatus> _status;
        private readonly Func<object> _result;
        private readonly Func<object> _wait;
        private readonly Func<Exception> _error;

        internal AsyncOperationHandle(object op, Func<AsyncOperationStatus> status, Func<object> result, Func<object> wait, Func<Exception> error)
        {
            Op = op;
            _status = status;
            _result = result;
            _wait = wait;
            _error = error;
        }

        public AsyncOperationStatus Status => _status == null ? AsyncOperationStatus.None : _status();
        public object Result => _result?.Invoke();
        public bool IsDone => Status != AsyncOperationStatus.None;
        public float PercentComplete => IsDone ? 1f : 0f;
        public Exception OperationException => _error?.Invoke();

        public bool IsValid()
        {
            return Op != null;
        }

        public object WaitForCompletion()
        {
            return _wait?.Invoke();
        }

        public AsyncOperationHandle<T> Convert<T>()
        {
            return new AsyncOperationHandle<T>((AddressablesOperation<T>)Op);
        }

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext()
        {
            return !IsDone;
        }

        void IEnumerator.Reset()
        {
        }
    }
}

namespace UnityEngine.ResourceManagement.Exceptions
{
    /// <summary>Why an Addressables operation failed.</summary>
    public class OperationException : Exception
    {
        public OperationException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    /// <summary>Where an asset is loaded from.</summary>
    public interface IResourceLocation
    {
        /// <summary>
        /// The interface has only PrimaryKey in this stub, while Unity's IResourceLocation also
        /// declares other members such as InternalId, ProviderId and Dependencies.
        /// </summary>
        string PrimaryKey { get; }
    }
}
