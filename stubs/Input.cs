// Stand-in for UnityEngine.Input, KeyCode and Cursor: the keys the host holds, read once per frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keys set through SetKey appear only after BeginFrame copies them, so GetKeyDown is true for
    /// exactly one frame. KeyCode values here are numbered in sequence, unlike Unity's, which
    /// follow character codes (Backspace is 8).
    /// </summary>
    public enum KeyCode
    {
        None,
        Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> now = new HashSet<KeyCode>();
        static HashSet<KeyCode> before = new HashSet<KeyCode>();

        /// <summary>Stand-in only: holds or lets go of a key from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (isHeld)
            {
                held.Add(key);
            }
            else
            {
                held.Remove(key);
            }
        }

        internal static void BeginFrame()
        {
            before = now;
            now = new HashSet<KeyCode>(held);
        }

        internal static void Reset()
        {
            held.Clear();
            now.Clear();
            before.Clear();
        }

        public static bool GetKey(KeyCode key) { return now.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return now.Contains(key) && !before.Contains(key); }
        public static bool anyKeyDown { get { return !now.IsSubsetOf(before); } }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
