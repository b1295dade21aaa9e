using System.Collections.Generic;
using UnityEngine;

namespace EVLARO.Core
{
    /// <summary>
    /// Custom mouse cursors: each CtrlUnit's Cursor object follows the mouse while its mode plays.
    /// A unit that does not loop stops after its Time (unscaled seconds). While any cursor plays
    /// the system cursor is hidden.
    /// </summary>
    public class CursorCtrl : MonoSingleton<CursorCtrl>
    {
        public List<CtrlUnit> Units = new List<CtrlUnit>();

        private readonly List<CtrlUnit> _playing = new List<CtrlUnit>();
        private readonly Dictionary<CtrlUnit, float> _endTimes = new Dictionary<CtrlUnit, float>();

        protected override bool IsDontDestroyOnLoad()
        {
            return true;
        }

        protected override void Init()
        {
            foreach (CtrlUnit unit in Units)
            {
                if (unit.Cursor != null)
                {
                    unit.Cursor.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Plays only this mode's cursors.
        /// </summary>
        public void SetPlayID(CursorCtrlMode id)
        {
            Clear();
            AddPlayID(id);
        }

        /// <summary>
        /// Plays this mode's cursors on top of those already playing.
        /// </summary>
        public void AddPlayID(CursorCtrlMode id)
        {
            foreach (CtrlUnit unit in Units)
            {
                if (unit.ID != id || unit.Cursor == null)
                {
                    continue;
                }
                if (!_playing.Contains(unit))
                {
                    _playing.Add(unit);
                }
                _endTimes[unit] = Time.unscaledTime + unit.Time;
                // Reactivated so an effect on the cursor starts over.
                unit.Cursor.SetActive(false);
                unit.Cursor.transform.position = Input.mousePosition;
                unit.Cursor.SetActive(true);
            }
            Cursor.visible = _playing.Count == 0;
        }

        /// <summary>
        /// Stops every custom cursor and shows the system cursor.
        /// </summary>
        public void Clear()
        {
            foreach (CtrlUnit unit in _playing)
            {
                if (unit.Cursor != null)
                {
                    unit.Cursor.SetActive(false);
                }
            }
            _playing.Clear();
            _endTimes.Clear();
            Cursor.visible = true;
        }

        private void Update()
        {
            for (int i = _playing.Count - 1; i >= 0; i--)
            {
                CtrlUnit unit = _playing[i];
                if (unit.Cursor == null || (!unit.Loop && unit.Time > 0 && Time.unscaledTime >= _endTimes[unit]))
                {
                    if (unit.Cursor != null)
                    {
                        unit.Cursor.SetActive(false);
                    }
                    _playing.RemoveAt(i);
                    _endTimes.Remove(unit);
                    if (_playing.Count == 0)
                    {
                        Cursor.visible = true;
                    }
                    continue;
                }
                unit.Cursor.transform.position = Input.mousePosition;
            }
        }
    }
}
