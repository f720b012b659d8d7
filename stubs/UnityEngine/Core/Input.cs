// Stand-in for UnityEngine.Input/KeyCode/Touch (Unity engine): simulated keys, mouse and touches, advanced once a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static HashSet<KeyCode> queued = new HashSet<KeyCode>();
        static bool mouseHeld, mouseWasHeld, mouseQueued;
        static Touch[] touchList = new Touch[0], queuedTouches;

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static Touch GetTouch(int index) => touchList[index];

        // A key pressed this way is down for the next frame and released in the frame after it.
        public static void SimulateKeyDown(KeyCode key) => queued.Add(key);

        // Moves the pointer now; the button state takes effect at the next frame.
        public static void SimulateMouse(Vector3 position, bool down)
        {
            mousePosition = position;
            mouseQueued = down;
        }

        // The touches reported from the next frame on (an empty array lifts every finger).
        public static void SimulateTouches(params Touch[] touches) => queuedTouches = touches;

        internal static void Advance()
        {
            up = new HashSet<KeyCode>(held);
            up.ExceptWith(queued);
            down = queued;
            held = new HashSet<KeyCode>(queued);
            queued = new HashSet<KeyCode>();
            mouseWasHeld = mouseHeld;
            mouseHeld = mouseQueued;
            if (queuedTouches != null)
            {
                touchList = queuedTouches;
                queuedTouches = null;
            }
        }

        public static bool GetKey(KeyCode key) => key == KeyCode.Mouse0 ? mouseHeld : held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Mouse0 ? mouseHeld && !mouseWasHeld : down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => key == KeyCode.Mouse0 ? !mouseHeld && mouseWasHeld : up.Contains(key);
        public static bool GetKey(string name) => GetKey(Parse(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
        public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
        /// <summary>
        /// Only button 0 is ever pressed here, so buttons 1 and 2 always read false. Unity reports
        /// the right and middle buttons as well.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseHeld && !mouseWasHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && !mouseHeld && mouseWasHeld;
        /// <summary>
        /// This always gives 0 in this stub, unlike Unity, which returns the value of the named
        /// axis from the input settings.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;

        // Key names as Unity's input manager spells them ("a", "1", "escape", "return", "space", "up", "[enter]").
        static KeyCode Parse(string name)
        {
            switch (name)
            {
                case "return": case "enter": return KeyCode.Return;
                case "[enter]": return KeyCode.KeypadEnter;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
            }
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            return System.Enum.TryParse(name, true, out KeyCode k) ? k : KeyCode.None;
        }
    }
}
