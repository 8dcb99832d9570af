// Stand-in for UnityEngine.Input and KeyCode (Unity engine): virtual axes, buttons, keys and mouse, all set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static readonly HashSet<string> s_Buttons = new HashSet<string>();
        static HashSet<string> s_ButtonsDown = new HashSet<string>(), s_ButtonsUp = new HashSet<string>();
        static HashSet<string> s_NextButtonsDown = new HashSet<string>(), s_NextButtonsUp = new HashSet<string>();
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>(), s_NextKeysDown = new HashSet<KeyCode>();
        static float s_Scroll, s_NextScroll;

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta => new Vector2(0f, s_Scroll);
        public static bool anyKeyDown => s_KeysDown.Count > 0 || s_ButtonsDown.Count > 0;

        // No smoothing: GetAxis and GetAxisRaw both give the value the host set. "Mouse ScrollWheel" also
        // reports a SetScroll for its frame (0.1 a notch, Unity's default sensitivity).
        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse ScrollWheel" && s_Scroll != 0f) return s_Scroll * 0.1f;
            return s_Axes.TryGetValue(axisName, out float v) ? v : 0f;
        }

        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        public static bool GetButton(string buttonName) => s_Buttons.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => s_ButtonsDown.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => s_ButtonsUp.Contains(buttonName);

        public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);

        // Host side. Down and up are seen during exactly the next frame; a button or key stays held until released.
        public static void SetAxis(string axisName, float value) => s_Axes[axisName] = value;

        public static void PressButton(string buttonName)
        {
            if (s_Buttons.Add(buttonName)) s_NextButtonsDown.Add(buttonName);
        }

        public static void ReleaseButton(string buttonName)
        {
            if (s_Buttons.Remove(buttonName)) s_NextButtonsUp.Add(buttonName);
        }

        public static void PressKey(KeyCode key)
        {
            if (s_Keys.Add(key)) s_NextKeysDown.Add(key);
        }

        public static void ReleaseKey(KeyCode key) => s_Keys.Remove(key);

        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        // Scroll wheel notches for the next frame only.
        public static void SetScroll(float delta) => s_NextScroll = delta;

        internal static void BeginFrame()
        {
            s_ButtonsDown = s_NextButtonsDown; s_NextButtonsDown = new HashSet<string>();
            s_ButtonsUp = s_NextButtonsUp; s_NextButtonsUp = new HashSet<string>();
            s_KeysDown = s_NextKeysDown; s_NextKeysDown = new HashSet<KeyCode>();
            s_Scroll = s_NextScroll; s_NextScroll = 0f;
        }

        // The GUI event of this frame: the first key that went down, if any.
        internal static Event KeyEvent()
        {
            foreach (KeyCode k in s_KeysDown) return new Event(true, k);
            return new Event(false, KeyCode.None);
        }

        internal static void Reset()
        {
            s_Axes.Clear(); s_Buttons.Clear(); s_Keys.Clear();
            s_ButtonsDown.Clear(); s_ButtonsUp.Clear(); s_NextButtonsDown.Clear(); s_NextButtonsUp.Clear();
            s_KeysDown.Clear(); s_NextKeysDown.Clear();
            s_Scroll = s_NextScroll = 0f;
            mousePosition = Vector3.zero;
        }
    }
}
