// Stand-in for the Unity engine's input (UnityEngine.Input, KeyCode): a device the host presses and releases.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum KeyCode
    {
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
        Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static readonly bool[] s_MouseHeld = new bool[3];
        private static readonly bool[] s_MouseDown = new bool[3];
        private static readonly bool[] s_MouseUp = new bool[3];
        private static readonly StringBuilder s_Chars = new StringBuilder();

        // ---- host side ----
        public static void Press(KeyCode key)
        {
            if (!s_Held.Add(key)) return;
            s_Down.Add(key);
            char c = CharOf(key);
            if (c != '\0') s_Chars.Append(c);
        }

        public static void Release(KeyCode key)
        {
            if (s_Held.Remove(key)) s_Up.Add(key);
        }

        public static void PressMouse(int button)
        {
            if (button < 0 || button >= s_MouseHeld.Length || s_MouseHeld[button]) return;
            s_MouseHeld[button] = true;
            s_MouseDown[button] = true;
        }

        public static void ReleaseMouse(int button)
        {
            if (button < 0 || button >= s_MouseHeld.Length || !s_MouseHeld[button]) return;
            s_MouseHeld[button] = false;
            s_MouseUp[button] = true;
        }

        // World units here: the camera is the identity.
        public static Vector3 mousePosition { get; set; }

        private static char CharOf(KeyCode key)
        {
            if (key >= KeyCode.A && key <= KeyCode.Z) return (char)key;
            if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9) return (char)key;
            if (key == KeyCode.Space) return ' ';
            return '\0';
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_Chars.Clear();
            Array.Clear(s_MouseDown, 0, s_MouseDown.Length);
            Array.Clear(s_MouseUp, 0, s_MouseUp.Length);
        }

        internal static void Reset()
        {
            EndFrame();
            s_Held.Clear();
            Array.Clear(s_MouseHeld, 0, s_MouseHeld.Length);
            mousePosition = Vector3.zero;
        }

        // ---- script side ----
        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);

        public static bool anyKeyDown => s_Down.Count > 0 || s_MouseDown[0] || s_MouseDown[1] || s_MouseDown[2];
        public static string inputString => s_Chars.ToString();

        private static KeyCode ButtonKey(string buttonName)
        {
            switch (buttonName)
            {
                case "Jump": return KeyCode.Space;
                case "Submit": return KeyCode.Return;
                case "Pause": return KeyCode.Escape;
                case "Cancel": return KeyCode.Escape;
                default: throw new ArgumentException("Input Button " + buttonName + " is not setup.");
            }
        }

        public static bool GetButton(string buttonName) => GetKey(ButtonKey(buttonName));
        public static bool GetButtonDown(string buttonName) => GetKeyDown(ButtonKey(buttonName));
        public static bool GetButtonUp(string buttonName) => GetKeyUp(ButtonKey(buttonName));

        // No smoothing: -1, 0 or +1 from the arrow keys.
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);

        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f);
                default: throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        public static bool GetMouseButtonDown(int button) => button >= 0 && button < s_MouseDown.Length && s_MouseDown[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < s_MouseUp.Length && s_MouseUp[button];
    }
}
