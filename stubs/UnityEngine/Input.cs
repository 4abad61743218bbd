// Stand-in for the Unity engine's Input: the mouse, touches and keys that the host sets
// (UnityStandIn.Engine.SetMouse/SetTouches/SetKey) become the state of the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Vector3 hostMouse, mouse;
        internal static bool hostHeld, held, wasHeld;
        internal static Touch[] hostTouches = new Touch[0], frameTouches = new Touch[0];
        internal static readonly HashSet<KeyCode> hostKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();

        // Touches last one frame; the mouse and keys stay as set.
        internal static void NextFrame()
        {
            mouse = hostMouse;
            wasHeld = held;
            held = hostHeld;
            frameTouches = hostTouches;
            hostTouches = new Touch[0];
            lastKeys.Clear();
            lastKeys.UnionWith(keys);
            keys.Clear();
            keys.UnionWith(hostKeys);
        }

        internal static void Clear()
        {
            hostMouse = mouse = Vector3.zero;
            hostHeld = held = wasHeld = false;
            hostTouches = frameTouches = new Touch[0];
            hostKeys.Clear(); keys.Clear(); lastKeys.Clear();
        }

        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Only button 0 is tracked in this stub, so any other button always gives false. Unity
        /// reports the right and middle buttons as well.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;
        public static Touch[] touches => (Touch[])frameTouches.Clone();
        public static int touchCount => frameTouches.Length;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !lastKeys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !keys.Contains(key) && lastKeys.Contains(key);
    }
}
