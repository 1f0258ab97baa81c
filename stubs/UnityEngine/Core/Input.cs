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
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        private static readonly bool[] _mouseHeld = new bool[3];
        private static readonly bool[] _mouseDown = new bool[3];
        private static readonly bool[] _mouseUp = new bool[3];
        private static readonly StringBuilder _chars = new StringBuilder();

        // ---- host side ----
        public static void Press(KeyCode key)
        {
            if (!_held.Add(key)) return;
            _down.Add(key);
            char c = CharOf(key);
            if (c != '\0') _chars.Append(c);
        }

        public static void Release(KeyCode key)
        {
            if (_held.Remove(key)) _up.Add(key);
        }

        public static void PressMouse(int button)
        {
            if (button < 0 || button >= _mouseHeld.Length || _mouseHeld[button]) return;
            _mouseHeld[button] = true;
            _mouseDown[button] = true;
        }

        public static void ReleaseMouse(int button)
        {
            if (button < 0 || button >= _mouseHeld.Length || !_mouseHeld[button]) return;
            _mouseHeld[button] = false;
            _mouseUp[button] = true;
        }

        // World units here: the camera is the identity.
        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// Return adds no character here, while Unity's inputString reports it as '\n'; letters
        /// also come out lowercase where Unity would give the shifted character.
        /// </summary>
        private static char CharOf(KeyCode key)
        {
            if (key >= KeyCode.A && key <= KeyCode.Z) return (char)key;
            if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9) return (char)key;
            if (key == KeyCode.Space) return ' ';
            return '\0';
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
            _chars.Clear();
            Array.Clear(_mouseDown, 0, _mouseDown.Length);
            Array.Clear(_mouseUp, 0, _mouseUp.Length);
        }

        internal static void Reset()
        {
            EndFrame();
            _held.Clear();
            Array.Clear(_mouseHeld, 0, _mouseHeld.Length);
            mousePosition = Vector3.zero;
        }

        // ---- script side ----
        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);

        public static bool anyKeyDown => _down.Count > 0 || _mouseDown[0] || _mouseDown[1] || _mouseDown[2];
        public static string inputString => _chars.ToString();

        private static KeyCode ButtonKey(string buttonName)
        {
            switch (buttonName)
            {
                // Each button has a single key here; Unity's default input settings add alternate
                // keys and joystick buttons, and define buttons such as Fire1, which throw here.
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
                // Only the arrow keys drive the axes here; Unity's default Horizontal and Vertical
                // axes also read A/D, W/S and joysticks.
                case "Horizontal": return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f);
                default: throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        public static bool GetMouseButtonDown(int button) => button >= 0 && button < _mouseDown.Length && _mouseDown[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < _mouseUp.Length && _mouseUp[button];
    }
}
