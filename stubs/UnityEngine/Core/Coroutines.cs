// Stand-in for Unity: coroutines and yield instructions (Coroutine, WaitForSeconds, WaitUntil, ...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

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

        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float _waitUntil = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (_waitUntil < 0f)
                {
                    _waitUntil = Time.realtimeSinceStartup + waitTime;
                }
                bool wait = Time.realtimeSinceStartup < _waitUntil;
                if (!wait)
                {
                    _waitUntil = -1f;
                }
                return wait;
            }
        }

        public override void Reset()
        {
            _waitUntil = -1f;
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => _predicate();
    }

    /// <summary>A running coroutine: a stack of iterators (nested IEnumerators run inside it) and what it waits on.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> s_running = new List<Coroutine>();
        internal static bool s_inEndOfFrame;

        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly string MethodName;
        internal bool Done;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private int _yieldFrame;
        private float _resumeAt;

        private Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            Root = routine;
            MethodName = methodName;
            _stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            s_running.Add(c);
            c.Advance();
            return c;
        }

        internal void Stop()
        {
            Done = true;
            s_running.Remove(this);
        }

        /// <summary>Runs the iterators until they yield something to wait on, or end.</summary>
        private void Advance()
        {
            while (!Done)
            {
                IEnumerator top = _stack.Peek();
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
                if (Done)
                {
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        Stop();
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _wait = y;
                _yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w)
                {
                    _resumeAt = Time.time + w.m_Seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    _resumeAt = s_inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                }
                return;
            }
        }

        private bool Ready(bool endOfFrame)
        {
            if (_wait is WaitForEndOfFrame)
            {
                return endOfFrame && Time.frameCount >= _resumeAt;
            }
            if (endOfFrame || Time.frameCount <= _yieldFrame)
            {
                return false;
            }
            switch (_wait)
            {
                case WaitForSeconds _:
                    return Time.time >= _resumeAt;
                case Coroutine c:
                    return c.Done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }

        /// <summary>Resumes every coroutine whose wait is over (frame driver: after Update, and at the end of the frame).</summary>
        internal static void RunPhase(bool endOfFrame)
        {
            s_inEndOfFrame = endOfFrame;
            try
            {
                foreach (Coroutine c in s_running.ToArray())
                {
                    if (c.Done)
                    {
                        continue;
                    }
                    if (Object.IsNull(c.Owner) || !c.Owner.gameObject.activeInHierarchy)
                    {
                        c.Stop();
                        continue;
                    }
                    if (c.Ready(endOfFrame))
                    {
                        c.Advance();
                    }
                }
            }
            finally
            {
                s_inEndOfFrame = false;
            }
        }
    }
}
