// Stand-in for Unity's Input: touches and the mouse are set by the host or a test (SetTouches, SetMouse) and read by
// the scripts as Unity reports them; the Down/Up flags hold for the one frame after a change.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static Touch[] s_Touches = new Touch[0];
        static Touch[] s_PendingTouches;
        static Vector3 s_MousePosition;
        static bool[] s_Mouse = new bool[3];
        static bool[] s_MousePending = new bool[3];
        static bool[] s_MouseDown = new bool[3];
        static bool[] s_MouseUp = new bool[3];
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get { return true; } }
        public static bool mousePresent { get { return true; } }
        public static bool simulateMouseWithTouches { get; set; }
        public static Vector3 acceleration { get { return Vector3.zero; } }

        internal static void Reset()
        {
            s_Touches = new Touch[0];
            s_PendingTouches = null;
            s_Mouse = new bool[3];
            s_MousePending = new bool[3];
            s_MouseDown = new bool[3];
            s_MouseUp = new bool[3];
            s_MousePosition = Vector3.zero;
            s_Keys.Clear();
        }

        /// <summary>The host's part: the touches of the next frame.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            s_PendingTouches = touches;
        }

        /// <summary>The host's part: the mouse of the next frame (position in pixels, left button held or not).</summary>
        public static void SetMouse(Vector3 position, bool leftButton)
        {
            s_MousePosition = position;
            s_MousePending[0] = leftButton;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                s_Keys.Add(key);
            }
            else
            {
                s_Keys.Remove(key);
            }
        }

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                s_MouseDown[i] = s_MousePending[i] && !s_Mouse[i];
                s_MouseUp[i] = !s_MousePending[i] && s_Mouse[i];
                s_Mouse[i] = s_MousePending[i];
            }
            if (s_PendingTouches != null)
            {
                s_Touches = s_PendingTouches;
                s_PendingTouches = null;
            }
            else
            {
                // a touch that began or ended last frame moves on, as the device reports it
                s_Touches = s_Touches
                    .Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                    .Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; })
                    .ToArray();
            }
        }

        public static int touchCount { get { return s_Touches.Length; } }

        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }

        public static bool GetMouseButton(int button) { return s_Mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return s_MouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return s_MouseUp[button]; }

        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetButton(string name) { return false; }
        public static bool GetButtonDown(string name) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public TouchType type { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum TouchType
    {
        Direct = 0,
        Indirect = 1,
        Stylus = 2
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }
}
