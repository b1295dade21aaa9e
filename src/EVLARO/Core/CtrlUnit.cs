/*
 * Serializable settings that pair a CursorCtrlMode with a cursor object, a time value and a loop
 * flag.
 */
using System;
using UnityEngine;

namespace EVLARO.Core
{
    [Serializable]
    public class CtrlUnit
    {
        public CursorCtrlMode ID;
        public GameObject Cursor;
        public float Time;
        public bool Loop;
    }
}
