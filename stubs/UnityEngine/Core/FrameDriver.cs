// Stand-in for Unity: the player loop (frame driver) and the main-thread SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Runs frames as Unity's player loop does; stand-in only (used by hosts and tests).</summary>
    public static class FrameDriver
    {
        private const double MinFrame = 1.0 / 60.0;
        private const double MaxDelta = 1.0 / 3.0;

        internal static readonly List<Object> s_toDestroy = new List<Object>();
        internal static readonly List<(Object obj, float due)> s_delayedDestroys = new List<(Object, float)>();
        private static readonly MainThreadContext s_context = new MainThreadContext();
        private static readonly Stopwatch s_clock = Stopwatch.StartNew();
        private static double s_lastFrame;

        public static bool QuitRequested { get; internal set; }

        /// <summary>Destroys every object, makes a fresh placeholder scene and resets Time, Input, Application and PlayerPrefs.</summary>
        public static void Reset(string persistentDataPath)
        {
            SynchronizationContext.SetSynchronizationContext(s_context);
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (go.transform._parent == null)
                {
                    Object.DestroyNow(go);
                }
            }
            GameObject.s_all.Clear();
            Behaviour.s_all.Clear();
            Coroutine.s_running.Clear();
            MonoBehaviour.s_invokes.Clear();
            s_toDestroy.Clear();
            s_delayedDestroys.Clear();
            s_context.Clear();
            SceneManager.ResetScenes();
            Time.Reset();
            s_lastFrame = s_clock.Elapsed.TotalSeconds;
            Input.Reset();
            Screen.Reset();
            Cursor.visible = true;
            QuitRequested = false;
            Directory.CreateDirectory(persistentDataPath);
            Application.s_persistentDataPath = persistentDataPath;
            PlayerPrefs.Load();
        }

        /// <summary>Seconds since the process started the clock (Time.realtimeSinceStartup).</summary>
        internal static float RealTime => (float)s_clock.Elapsed.TotalSeconds;

        /// <summary>One frame: time, posted continuations, Start, Update, coroutines, LateUpdate, end of frame, triggers, destruction, input.</summary>
        public static void Step()
        {
            SynchronizationContext.SetSynchronizationContext(s_context);
            double now = s_clock.Elapsed.TotalSeconds;
            double wait = MinFrame - (now - s_lastFrame);
            if (wait > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(wait));
                now = s_clock.Elapsed.TotalSeconds;
            }
            double dt = Math.Min(now - s_lastFrame, MaxDelta);
            s_lastFrame = now;
            Time.Advance((float)dt);
            Input.BeginFrame();

            s_context.RunQueued();

            for (int i = 0; i < Behaviour.s_all.Count; i++)
            {
                Behaviour b = Behaviour.s_all[i];
                if (!b._started && b.Runs)
                {
                    b.RunStart();
                }
            }
            int count = Behaviour.s_all.Count;
            for (int i = 0; i < count; i++)
            {
                Behaviour b = Behaviour.s_all[i];
                if (b._started && b.Runs)
                {
                    b.RunUpdate();
                }
            }
            Coroutine.RunPhase(false);
            MonoBehaviour.RunInvokes();
            count = Behaviour.s_all.Count;
            for (int i = 0; i < count; i++)
            {
                Behaviour b = Behaviour.s_all[i];
                if (b._started && b.Runs)
                {
                    b.RunLateUpdate();
                }
            }
            Coroutine.RunPhase(true);
            Lifecycle.Run(Physics2D.SimulateTriggers);

            for (int i = s_delayedDestroys.Count - 1; i >= 0; i--)
            {
                if (Time.time >= s_delayedDestroys[i].due)
                {
                    Object.Destroy(s_delayedDestroys[i].obj);
                    s_delayedDestroys.RemoveAt(i);
                }
            }
            while (s_toDestroy.Count > 0)
            {
                Object[] marked = s_toDestroy.ToArray();
                s_toDestroy.Clear();
                foreach (Object o in marked)
                {
                    Object.DestroyNow(o);
                }
            }
            GameObject.s_all.RemoveAll(g => g._destroyed);
            Behaviour.s_all.RemoveAll(b => b._destroyed);
            Input.EndFrame();
        }

        /// <summary>Steps frames for that many seconds of unscaled game time; false as soon as Application.Quit was called.</summary>
        public static bool RunFor(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end)
            {
                if (QuitRequested)
                {
                    return false;
                }
                Step();
            }
            return !QuitRequested;
        }

        /// <summary>Steps frames until done() is true (true), or Application.Quit or maxSeconds of unscaled game time (false).</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!done())
            {
                if (QuitRequested || Time.unscaledTime >= end)
                {
                    return false;
                }
                Step();
            }
            return !QuitRequested;
        }

        public static void PressKey(KeyCode key)
        {
            Input.Queue(key, true);
        }

        public static void ReleaseKey(KeyCode key)
        {
            Input.Queue(key, false);
        }

        public static void SetMouse(Vector3 position)
        {
            Input.s_pendingMouse = position;
        }

        public static void MouseButton(int button, bool down)
        {
            Input.Queue(KeyCode.Mouse0 + button, down);
            // The scene's EventSystem (a UI scene holds one) takes the press in its Update.
            _ = EventSystems.EventSystem.current;
        }

        /// <summary>Runs a at the start of the next frame.</summary>
        internal static void NextFrame(Action a)
        {
            s_context.Post(_ => a(), null);
        }
    }

    /// <summary>Unity's main-thread context: Post queues work for the next frame, Send runs it at once.</summary>
    internal sealed class MainThreadContext : SynchronizationContext
    {
        private readonly object _lock = new object();
        private List<(SendOrPostCallback, object)> _queue = new List<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_lock)
            {
                _queue.Add((d, state));
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            d(state);
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        internal void Clear()
        {
            lock (_lock)
            {
                _queue.Clear();
            }
        }

        /// <summary>Runs what was queued before this frame; what they queue runs next frame.</summary>
        internal void RunQueued()
        {
            List<(SendOrPostCallback, object)> work;
            lock (_lock)
            {
                work = _queue;
                _queue = new List<(SendOrPostCallback, object)>();
            }
            foreach ((SendOrPostCallback d, object state) in work)
            {
                Lifecycle.Run(() => d(state));
            }
        }
    }
}
