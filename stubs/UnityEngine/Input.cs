// Stand-in for the Unity engine: keyboard and mouse input as the host sets it each frame. Down and Up
// come from comparing this frame's held keys with the last frame's. Not Unity's code; written from
// what the scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, Space, LeftArrow, RightArrow, UpArrow, DownArrow, LeftShift, LeftControl, Delete, C, M, R, S, Mouse0, Mouse1, Mouse2 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> now = new HashSet<KeyCode>(), last = new HashSet<KeyCode>();
        internal static Vector3 mouse;
        internal static float scroll;

        internal static void BeginFrame() { now = new HashSet<KeyCode>(held); }
        internal static void EndFrame()
        {
            last = now;
            scroll = 0;
        }
        internal static void Reset()
        {
            held.Clear();
            now.Clear();
            last.Clear();
            mouse = Vector3.zero;
            scroll = 0;
        }

        public static Vector3 mousePosition { get { return mouse; } }

        public static bool GetKey(KeyCode key) { return now.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return now.Contains(key) && !last.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !now.Contains(key) && last.Contains(key); }
        public static bool GetKeyUp(string name) { return GetKeyUp(Key(name)); }

        static KeyCode Key(string name)
        {
            switch (name)
            {
                case "space": return KeyCode.Space;
                case "right": return KeyCode.RightArrow;
                case "left": return KeyCode.LeftArrow;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                default: return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
            }
        }

        /// <summary>"Jump" is Space; "Fire1" is LeftControl or the left mouse button.</summary>
        public static bool GetButton(string button)
        {
            return button == "Jump" ? GetKey(KeyCode.Space) : GetKey(KeyCode.LeftControl) || GetKey(KeyCode.Mouse0);
        }
        public static bool GetButtonUp(string button)
        {
            return button == "Jump" ? GetKeyUp(KeyCode.Space) : (GetKeyUp(KeyCode.LeftControl) || GetKeyUp(KeyCode.Mouse0)) && !GetButton(button);
        }

        /// <summary>"Horizontal" is -1, 0 or 1 from the arrows; "Mouse ScrollWheel" is this frame's scroll.</summary>
        public static float GetAxis(string axis)
        {
            if (axis == "Horizontal") return (GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) ? 1 : 0);
            return scroll;
        }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
    }
}
