using System.Collections;
using UnityEngine;

namespace EVLARO.Core
{
    /// <summary>
    /// Runs coroutines for code that is not a MonoBehaviour, on hidden objects that survive scene
    /// loads. StartIO uses a runner of its own, so StopAll leaves IO coroutines running.
    /// </summary>
    public static class CoroutineHelper
    {
        private sealed class Runner : MonoSingleton<Runner>
        {
            protected override bool IsDontDestroyOnLoad()
            {
                return true;
            }
        }

        private sealed class IORunner : MonoSingleton<IORunner>
        {
            protected override bool IsDontDestroyOnLoad()
            {
                return true;
            }
        }

        public static Coroutine Start(IEnumerator routine)
        {
            return Runner.I.StartCoroutine(routine);
        }

        /// <summary>
        /// Stops a coroutine that Start returned; null is ignored.
        /// </summary>
        public static void Stop(this Coroutine coroutine)
        {
            if (coroutine != null)
            {
                Runner.I.StopCoroutine(coroutine);
            }
        }

        /// <summary>
        /// Stops every coroutine started with Start.
        /// </summary>
        public static void StopAll()
        {
            Runner.I.StopAllCoroutines();
        }

        /// <summary>
        /// Starts a file or network coroutine.
        /// </summary>
        public static Coroutine StartIO(IEnumerator routine)
        {
            return IORunner.I.StartCoroutine(routine);
        }
    }
}
