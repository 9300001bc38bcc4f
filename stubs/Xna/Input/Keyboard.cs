// Stands in for XNA Framework 3.1's Keyboard: the state of the game window's real key events (Keys = Windows virtual key codes).
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Input
{
    public enum Keys
    {
        None = 0, Back = 8, Tab = 9, Enter = 13, CapsLock = 20, Escape = 27, Space = 32,
        PageUp = 33, PageDown = 34, End = 35, Home = 36, Left = 37, Up = 38, Right = 39, Down = 40, Insert = 45, Delete = 46,
        D0 = 48, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        NumPad0 = 96, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9,
        Multiply = 106, Add = 107, Subtract = 109, Decimal = 110, Divide = 111,
        F1 = 112, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 160, RightShift = 161, LeftControl = 162, RightControl = 163,
        OemSemicolon = 186, OemPlus = 187, OemComma = 188, OemMinus = 189, OemPeriod = 190, OemQuestion = 191, OemTilde = 192,
        OemOpenBrackets = 219, OemPipe = 220, OemCloseBrackets = 221, OemQuotes = 222
    }

    public struct KeyboardState
    {
        private readonly Keys[] mKeys;

        public KeyboardState(params Keys[] keys)
        {
            List<Keys> list = new List<Keys>(keys);
            list.Sort();
            mKeys = list.ToArray();
        }

        public bool IsKeyDown(Keys key) { return mKeys != null && Array.IndexOf(mKeys, key) >= 0; }
        public bool IsKeyUp(Keys key) { return !IsKeyDown(key); }
        public Keys[] GetPressedKeys() { return mKeys == null ? new Keys[0] : (Keys[])mKeys.Clone(); }

        public override bool Equals(object obj)
        {
            if (!(obj is KeyboardState)) return false;
            Keys[] a = GetPressedKeys(), b = ((KeyboardState)obj).GetPressedKeys();
            if (a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int h = 0;
            foreach (Keys k in GetPressedKeys()) h = h * 31 + (int)k;
            return h;
        }
    }

    public static class Keyboard
    {
        private static readonly List<Keys> sDown = new List<Keys>();

        public static KeyboardState GetState()
        {
            lock (sDown) return new KeyboardState(sDown.ToArray());
        }

        internal static void Set(int virtualKey, bool down)
        {
            // Either Shift, Control or Alt key is stored under its left-hand code (160, 162, 164).
            // RightShift and RightControl never read as down, unlike XNA, and a key-up from either
            // Shift clears it while the other is held.
            Keys key = (Keys)(virtualKey == 16 ? 160 : virtualKey == 17 ? 162 : virtualKey == 18 ? 164 : virtualKey);
            lock (sDown)
            {
                sDown.Remove(key);
                if (down) sDown.Add(key);
            }
        }

        internal static void Clear()
        {
            lock (sDown) sDown.Clear();
        }
    }
}
