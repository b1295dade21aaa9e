// Stand-in for Unity: UnityEngine.MonoBehaviour (coroutines, Invoke).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();

        internal sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        /// <summary>Starts the IEnumerator method of that name (no parameter or one); StopCoroutine(string) can stop it.</summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Lifecycle.Find(GetType(), methodName, -1);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Coroutine.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine?.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Coroutine.s_running.Where(c => c.Owner == this && c.Root == routine).ToList())
            {
                c.Stop();
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Coroutine.s_running.Where(c => c.Owner == this && c.MethodName == methodName).ToList())
            {
                c.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Coroutine.s_running.Where(c => c.Owner == this).ToList())
            {
                c.Stop();
            }
        }

        /// <summary>Calls methodName after time seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            s_invokes.Add(new InvokeEntry { Owner = this, Method = methodName, Due = Time.time + time, Repeat = -1f });
        }

        public void CancelInvoke()
        {
            s_invokes.RemoveAll(e => e.Owner == this);
        }

        public void CancelInvoke(string methodName)
        {
            s_invokes.RemoveAll(e => e.Owner == this && e.Method == methodName);
        }

        /// <summary>Runs the invokes that are due (frame driver, after coroutines).</summary>
        internal static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToList())
            {
                if (!s_invokes.Contains(e) || Time.time < e.Due)
                {
                    continue;
                }
                if (IsNull(e.Owner))
                {
                    s_invokes.Remove(e);
                    continue;
                }
                if (e.Repeat > 0f)
                {
                    e.Due += e.Repeat;
                }
                else
                {
                    s_invokes.Remove(e);
                }
                var m = Lifecycle.Find(e.Owner.GetType(), e.Method);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                    continue;
                }
                Lifecycle.Invoke(m, e.Owner, null);
            }
        }
    }
}
