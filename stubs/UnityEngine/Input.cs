// Stand-in for the Unity engine's Input: keys, touches, tilt and the horizontal axis as the host sets them for each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly List<Touch> touches = new List<Touch>();
        internal static float horizontal;

        public static bool multiTouchEnabled { get; set; }
        public static Vector3 acceleration { get; internal set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static float GetAxis(string axisName) { return axisName == "Horizontal" ? horizontal : 0f; }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        // A finger touches the screen for the one frame that follows the host's call.
        internal static void TouchScreen() { touches.Add(new Touch { phase = TouchPhase.Began }); }

        internal static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown) { if (held.Add(key)) down.Add(key); }
            else if (held.Remove(key)) up.Add(key);
        }

        // Called after each frame: down/up answer for the one frame that follows the host's call.
        internal static void EndFrame() { down.Clear(); up.Clear(); touches.Clear(); }

        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); touches.Clear();
            horizontal = 0f; acceleration = Vector3.zero; multiTouchEnabled = false;
        }
    }
}
