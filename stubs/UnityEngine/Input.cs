// Stand-in for the game engine's input (UnityEngine): keys, mouse, touches and acceleration, set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        /// <summary>
        /// Only these five keys exist in this stub; the engine's KeyCode has many more.
        /// </summary>
        Space, A, D, S, W
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    // A press or release set between two frames shows as GetMouseButtonDown/Up during the next frame.
    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static bool held;
        static int pending;
        static int now;
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static Vector3 acceleration { get; private set; }
        public static int touchCount { get { return touchList.Length; } }

        public static Touch GetTouch(int index)
        {
            return touchList[index];
        }

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 is tracked here, so any other button always gives false, unlike the
            // engine, which also reports its other mouse buttons.
            return button == 0 && (now & 1) != 0;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && (now & 2) != 0;
        }

        public static void SetAcceleration(Vector3 value)
        {
            acceleration = value;
        }

        public static void SetTouches(params Touch[] touches)
        {
            touchList = touches;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                keys.Add(key);
            }
            else
            {
                keys.Remove(key);
            }
        }

        public static void SetMouse(Vector3 position, bool down)
        {
            mousePosition = position;
            if (down != held)
            {
                pending |= down ? 1 : 2;
            }
            held = down;
        }

        internal static void NextFrame()
        {
            now = pending;
            pending = 0;
        }

        internal static void Clear()
        {
            keys.Clear();
            mousePosition = acceleration = Vector3.zero;
            held = false;
            pending = now = 0;
            touchList = new Touch[0];
        }
    }
}
