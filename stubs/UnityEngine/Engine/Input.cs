// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode: no device; plain state that tests may set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Only the keys the game names, with Unity's values.
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        BackQuote = 96,
        Q = 113,
        End = 279,
        F8 = 289,
        F9 = 290,
        F10 = 291
    }

    public static partial class Input
    {
        private static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        private static readonly bool[] s_ButtonsHeld = new bool[3];
        private static readonly bool[] s_ButtonsDown = new bool[3];
        private static readonly bool[] s_ButtonsUp = new bool[3];
        private static Touch[] s_Touches = new Touch[0];

        // Settable by tests (in Unity it is read-only).
        public static Vector3 mousePosition { get; set; }

        // Settable by tests (in Unity it is read-only).
        public static Touch[] touches
        {
            get { return (Touch[])s_Touches.Clone(); }
            set { s_Touches = value != null ? (Touch[])value.Clone() : new Touch[0]; }
        }

        public static int touchCount
        {
            get { return s_Touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Length)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return s_Touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_KeysDown.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return button >= 0 && button < 3 && s_ButtonsHeld[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button >= 0 && button < 3 && s_ButtonsDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button >= 0 && button < 3 && s_ButtonsUp[button];
        }

        // Stand-in only: sets what a key reports until it is set again.
        public static void SetKeyDown(KeyCode key, bool down)
        {
            Set(s_KeysDown, key, down);
        }

        private static void Set(HashSet<KeyCode> set, KeyCode key, bool on)
        {
            if (on)
            {
                set.Add(key);
            }
            else
            {
                set.Remove(key);
            }
        }
    }
}
