using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets;

namespace EVLARO.Play
{
    /// <summary>
    /// A game world (title, map, battle): loads its scene and owns one part of each type, made on
    /// first request with the world as the constructor argument.
    /// </summary>
    public abstract class WorldBase
    {
        private readonly Dictionary<Type, IPart> _parts = new Dictionary<Type, IPart>();
        private readonly List<IPart> _partOrder = new List<IPart>();

        /// <summary>
        /// The world whose Create ran last; it stays set after that world is destroyed.
        /// </summary>
        public static WorldBase Current { get; private set; }

        /// <summary>
        /// Makes this world the current one; subclasses call it first and then build their parts.
        /// </summary>
        public virtual void Create(params object[] datas)
        {
            Current = this;
        }

        /// <summary>
        /// Disables every part, then disposes them, in the order they were made, and forgets them.
        /// </summary>
        public virtual void Destroy()
        {
            IPart[] parts = _partOrder.ToArray();
            _parts.Clear();
            _partOrder.Clear();
            foreach (IPart part in parts)
            {
                part.OnDisable();
            }
            foreach (IPart part in parts)
            {
                part.Dispose();
            }
        }

        /// <summary>
        /// Lets every part return to its starting state.
        /// </summary>
        public virtual void Restart()
        {
            foreach (IPart part in _partOrder.ToArray())
            {
                part.Restart();
            }
        }

        /// <summary>
        /// The world's part of type T, made with new T(this) on the first call.
        /// </summary>
        public T Part<T>() where T : class, IPart
        {
            if (_parts.TryGetValue(typeof(T), out IPart part))
            {
                return (T)part;
            }
            T created;
            try
            {
                created = (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { this }, null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                // Rethrow what the part's constructor threw, with its own stack trace.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            // A part's constructor may ask for this same part; keep the first one made.
            if (_parts.TryGetValue(typeof(T), out part))
            {
                return (T)part;
            }
            _parts.Add(typeof(T), created);
            _partOrder.Add(created);
            return created;
        }

        /// <summary>
        /// True once Part&lt;T&gt; has made the part.
        /// </summary>
        public bool ContainsPart<T>() where T : class, IPart
        {
            return _parts.ContainsKey(typeof(T));
        }

        /// <summary>
        /// Loads the scene at this Addressables address in place of the current one.
        /// </summary>
        protected async Task LoadScene(string address)
        {
            await Addressables.LoadSceneAsync(address).Task;
        }

        /// <summary>
        /// One logic step: LogicUpdate on every part, in the order they were made.
        /// </summary>
        protected void logicUpdate()
        {
            IPart[] parts = _partOrder.ToArray();
            foreach (IPart part in parts)
            {
                part.LogicUpdate();
            }
        }
    }
}
