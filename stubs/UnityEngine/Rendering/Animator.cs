// Stand-in for Unity: UnityEngine.Animator (keeps its state and parameters; no animation clips ship).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;

        /// <summary>The state last asked for by Play.</summary>
        internal string CurrentState { get; private set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            CurrentState = stateName;
        }

        /// <summary>A trigger stays set until a transition would consume it; none exist, so it stays set.</summary>
        public void SetTrigger(string name)
        {
            _parameters[name] = true;
        }

        public void ResetTrigger(string name)
        {
            _parameters[name] = false;
        }

        public void SetBool(string name, bool value)
        {
            _parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            return _parameters.TryGetValue(name, out object v) && v is bool b && b;
        }

        public void SetInteger(string name, int value)
        {
            _parameters[name] = value;
        }

        public int GetInteger(string name)
        {
            return _parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
        }

        public void SetFloat(string name, float value)
        {
            _parameters[name] = value;
        }

        public float GetFloat(string name)
        {
            return _parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        }
    }
}
