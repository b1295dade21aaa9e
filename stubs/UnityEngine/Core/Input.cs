// Stand-in for Unity: UnityEngine.Input (state set through the frame driver).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        private static readonly List<(KeyCode, bool)> s_pending = new List<(KeyCode, bool)>();
        internal static Vector3 s_pendingMouse;
        private static Vector3 s_mouse;
        private static Vector3 s_mouseDelta;

        public static Vector3 mousePosition => s_mouse;

        public static bool GetKey(KeyCode key)
        {
            return s_held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_up.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        /// <summary>Default input axes: mouse movement (sensitivity 0.1) and the arrow/WASD keys.</summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X":
                    return s_mouseDelta.x * 0.1f;
                case "Mouse Y":
                    return s_mouseDelta.y * 0.1f;
                case "Horizontal":
                    // The value jumps straight to -1, 0 or 1, as Unity's GetAxisRaw gives. Unity's
                    // GetAxis instead eases toward those values using the axis gravity and
                    // sensitivity.
                    return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical":
                    return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                default:
                    throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        internal static void Queue(KeyCode key, bool down)
        {
            s_pending.Add((key, down));
        }

        internal static void Reset()
        {
            s_held.Clear();
            s_down.Clear();
            s_up.Clear();
            s_pending.Clear();
            s_mouse = s_pendingMouse = s_mouseDelta = Vector3.zero;
        }

        /// <summary>Applies what the driver was told since the last frame.</summary>
        internal static void BeginFrame()
        {
            foreach ((KeyCode key, bool down) in s_pending)
            {
                if (down && s_held.Add(key))
                {
                    s_down.Add(key);
                }
                else if (!down && s_held.Remove(key))
                {
                    s_up.Add(key);
                }
            }
            s_pending.Clear();
            s_mouseDelta = s_pendingMouse - s_mouse;
            s_mouse = s_pendingMouse;
        }

        /// <summary>Key-down and key-up last one frame.</summary>
        internal static void EndFrame()
        {
            s_down.Clear();
            s_up.Clear();
        }
    }
}
