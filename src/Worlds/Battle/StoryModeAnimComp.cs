/*
 * Timed story step: MoveNext stays true for Length seconds after each enable, so a step enabled at
 * 5 with Length 2 runs until time 7.
 */
using UnityEngine;

namespace Worlds.Battle
{
    public class StoryModeAnimComp : MonoBehaviour, IStoryModeItem
    {
        public object Current => null;

        public float Length;

        private float _startTime = 0;

        public bool MoveNext()
        {
            return _startTime + Length > Time.time;
        }

        public void Reset()
        {
        }

        void OnEnable()
        {
            _startTime = Time.time;
        }
    }

}
