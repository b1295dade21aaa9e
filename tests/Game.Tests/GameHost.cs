using System;
using System.Collections.Generic;
using System.IO;
using EVLARO.Play;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts the game as examples/Play does (a fresh data folder, Launcher on a placeholder scene
    /// object) and keeps the log for the test to read.
    /// </summary>
    public static class GameHost
    {
        public static readonly List<string> Log = new List<string>();

        static GameHost()
        {
            Debug.Logged += (type, msg) => Log.Add(type + ": " + msg);
        }

        /// <summary>A new empty data folder with the frame driver reset onto it.</summary>
        public static string Reset()
        {
            string dir = Path.Combine(Path.GetTempPath(), "td-tests", Guid.NewGuid().ToString("N"));
            Log.Clear();
            FrameDriver.Reset(dir);
            return dir;
        }

        /// <summary>Opens the start and runs frames until the world T has been created and settled.</summary>
        public static T Start<T>(float maxSeconds = 10) where T : WorldBase
        {
            Reset();
            GameObject.Find("Launcher").GetComponent<Launcher>();
            return WaitFor<T>(maxSeconds);
        }

        /// <summary>Runs frames until the current world is a T, then a few more for its async Create.</summary>
        public static T WaitFor<T>(float maxSeconds = 10) where T : WorldBase
        {
            Assert.True(FrameDriver.RunUntil(() => WorldBase.Current is T, maxSeconds), "no " + typeof(T).Name + " within " + maxSeconds + " s");
            FrameDriver.RunFor(1);
            return (T)WorldBase.Current;
        }

        public static bool Logged(string text)
        {
            return Log.Exists(l => l.Contains(text));
        }
    }
}
