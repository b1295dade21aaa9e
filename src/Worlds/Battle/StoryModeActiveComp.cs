/*
 * Story step that switches on every object in Objs when enabled and reports itself running for
 * Length seconds. When OnDisableHide is set, disabling the step switches those objects off again.
 */
using UnityEngine;

namespace Worlds.Battle
{
    public class StoryModeActiveComp : MonoBehaviour, IStoryModeItem
    {
        public object Current => null;

        public bool OnDisableHide;
        public GameObject[] Objs;
        public float Length;

        private float _startTime = 0;
        public bool MoveNext()
        {
            // Stays true until Length seconds after the last OnEnable; enabled at time 5 with
            // Length 2, it returns true until Time.time reaches 7.
            return _startTime + Length > Time.time;
        }

        public void Reset()
        {
        }

        void OnEnable()
        {
            _startTime = Time.time;
            if (Objs != null)
            {
                foreach (var item in Objs)
                {
                    item.SetActive(true);
                }
            }
        }

        void OnDisable()
        {
            if (OnDisableHide && Objs != null)
            {
                foreach (var item in Objs)
                {
                    item.SetActive(false);
                }
            }
        }
    }

}
