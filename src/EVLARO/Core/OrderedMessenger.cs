using System;
using System.Collections.Generic;

namespace EVLARO.Core
{
    /// <summary>
    /// Listeners per message id, called from the highest weight down; equal weights are called in
    /// the order they were added. A broadcast delivers to the listeners present when it starts:
    /// one added during it waits for the next broadcast, one removed during it is not called.
    /// Abort stops the innermost running broadcast of that id.
    /// </summary>
    public class OrderedMessenger<K, V> : IOrderedMessenger<K, V>
    {
        private sealed class Listener
        {
            public Action<V> Callback;
            public int Weight;
            public bool Removed;
        }

        private sealed class Delivery
        {
            public K MsgID;
            public bool Aborted;
        }

        private readonly Dictionary<K, List<Listener>> _listeners = new Dictionary<K, List<Listener>>();
        private readonly List<Delivery> _running = new List<Delivery>();

        public void Add(K msgID, Action<V> callback, int weight = 0)
        {
            if (callback == null)
            {
                return;
            }
            if (!_listeners.TryGetValue(msgID, out List<Listener> list))
            {
                list = new List<Listener>();
                _listeners.Add(msgID, list);
            }
            int index = list.Count;
            while (index > 0 && list[index - 1].Weight < weight)
            {
                index--;
            }
            list.Insert(index, new Listener { Callback = callback, Weight = weight });
        }

        /// <summary>
        /// Removes the first listener added with this callback.
        /// </summary>
        public void Remove(K msgID, Action<V> callback)
        {
            if (!_listeners.TryGetValue(msgID, out List<Listener> list))
            {
                return;
            }
            int index = list.FindIndex(l => l.Callback == callback);
            if (index < 0)
            {
                return;
            }
            list[index].Removed = true;
            list.RemoveAt(index);
        }

        public void Broadcast(K msgID, V msg = default)
        {
            if (!_listeners.TryGetValue(msgID, out List<Listener> list) || list.Count == 0)
            {
                return;
            }
            Listener[] snapshot = list.ToArray();
            Delivery delivery = new Delivery { MsgID = msgID };
            _running.Add(delivery);
            try
            {
                foreach (Listener listener in snapshot)
                {
                    if (delivery.Aborted)
                    {
                        break;
                    }
                    if (!listener.Removed)
                    {
                        listener.Callback(msg);
                    }
                }
            }
            finally
            {
                _running.Remove(delivery);
            }
        }

        /// <summary>
        /// Listeners after the current one get nothing from this broadcast; no effect when the id
        /// is not being broadcast.
        /// </summary>
        public void Abort(K msgID)
        {
            EqualityComparer<K> comparer = EqualityComparer<K>.Default;
            for (int i = _running.Count - 1; i >= 0; i--)
            {
                if (comparer.Equals(_running[i].MsgID, msgID))
                {
                    _running[i].Aborted = true;
                    return;
                }
            }
        }
    }
}
