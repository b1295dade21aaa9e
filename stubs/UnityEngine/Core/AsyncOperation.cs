// Stand-in for Unity: UnityEngine.AsyncOperation.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;

        public AsyncOperation()
        {
        }

        public bool isDone { get; private set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        /// <summary>Raised when the operation finishes; a handler added after that is called at once, as in Unity.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value?.Invoke(this);
                    return;
                }
                _completed += value;
            }
            remove { _completed -= value; }
        }

        /// <summary>Finishes the operation: isDone, progress 1, completed raised.</summary>
        internal void Complete()
        {
            if (isDone)
            {
                return;
            }
            isDone = true;
            progress = 1f;
            Action<AsyncOperation> handlers = _completed;
            _completed = null;
            if (handlers != null)
            {
                Lifecycle.Run(() => handlers(this));
            }
        }
    }
}
