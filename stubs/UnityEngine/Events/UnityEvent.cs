// Stand-in for Unity: UnityEngine.Events.UnityEvent, UnityEvent<T0> and the UnityAction delegates (two arguments for SceneManager's events).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Runtime listeners kept in order; Invoke calls a snapshot, so listeners may change the list.</summary>
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> _listeners = new List<Delegate>();

        internal void Add(Delegate d)
        {
            if (d != null) _listeners.Add(d);
        }

        internal void Remove(Delegate d)
        {
            _listeners.RemoveAll(x => x.Equals(d));
        }

        /// <summary>
        /// This stub has no persistent (Inspector-set) listeners, so this empties the whole list.
        /// Unity's RemoveAllListeners removes only runtime listeners and keeps persistent ones.
        /// </summary>
        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        internal Delegate[] Snapshot()
        {
            return _listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (var d in Snapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var d in Snapshot()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
