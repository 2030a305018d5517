// Stand-in for Unity's Input: the mouse is set by the host or a test (SetMouse) and read by the scripts as Unity reports
// it; the Down/Up flags hold for the one frame after a change. No touches are reported (touchCount is 0).

namespace UnityEngine
{
    public static class Input
    {
        static readonly Touch[] s_Touches = new Touch[0];
        static Vector3 s_MousePosition;
        static bool[] s_Mouse = new bool[3];
        static bool[] s_MousePending = new bool[3];
        static bool[] s_MouseDown = new bool[3];
        static bool[] s_MouseUp = new bool[3];

        public static bool multiTouchEnabled { get; set; } = true;

        internal static void Reset()
        {
            s_Mouse = new bool[3];
            s_MousePending = new bool[3];
            s_MouseDown = new bool[3];
            s_MouseUp = new bool[3];
            s_MousePosition = Vector3.zero;
        }

        /// <summary>The host's part: the mouse of the next frame (position in pixels, left button held or not).</summary>
        public static void SetMouse(Vector3 position, bool leftButton)
        {
            s_MousePosition = position;
            s_MousePending[0] = leftButton;
        }

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                s_MouseDown[i] = s_MousePending[i] && !s_Mouse[i];
                s_MouseUp[i] = !s_MousePending[i] && s_Mouse[i];
                s_Mouse[i] = s_MousePending[i];
            }
        }

        public static int touchCount { get { return s_Touches.Length; } }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool GetMouseButton(int button) { return s_Mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return s_MouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return s_MouseUp[button]; }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }
}
