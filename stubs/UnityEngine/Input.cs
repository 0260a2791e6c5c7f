// Stand-in for the Unity engine's input: the host holds keys, the mouse and touches for each frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Backspace, Tab, Return, Escape, Space,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5,
        LeftShift, LeftControl,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        /// <summary>Keys the host holds this frame.</summary>
        public static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        static readonly HashSet<int> fingersLastFrame = new HashSet<int>();
        /// <summary>Touches the host holds this frame; the phase is worked out by the engine.</summary>
        public static readonly List<Touch> HeldTouches = new List<Touch>();
        public static bool MouseHeld;

        public static Vector3 mousePosition;
        public static bool multiTouchEnabled;

        internal static void Clear()
        {
            Held.Clear();
            heldLastFrame.Clear();
            HeldTouches.Clear();
            fingersLastFrame.Clear();
            MouseHeld = false;
        }

        internal static void EndFrame()
        {
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(Held);
            fingersLastFrame.Clear();
            fingersLastFrame.UnionWith(HeldTouches.Select(t => t.fingerId));
        }

        public static bool GetKey(KeyCode key) => Held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => Held.Contains(key) && !heldLastFrame.Contains(key);

        public static bool GetMouseButton(int button) => button == 0 && MouseHeld;

        public static bool GetButtonDown(string buttonName)
        {
            if (!Engine.Buttons.TryGetValue(buttonName, out var keys))
            {
                throw new System.ArgumentException("Input Button " + buttonName + " is not setup.");
            }
            return keys.Any(GetKeyDown);
        }

        /// <summary>-1, 0 or 1 from the keyboard; there is no smoothing here.</summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);

        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    return Side(KeyCode.A, KeyCode.LeftArrow, KeyCode.D, KeyCode.RightArrow);
                case "Vertical":
                    return Side(KeyCode.S, KeyCode.DownArrow, KeyCode.W, KeyCode.UpArrow);
                default:
                    throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        static float Side(KeyCode neg1, KeyCode neg2, KeyCode pos1, KeyCode pos2)
        {
            float v = 0;
            if (GetKey(neg1) || GetKey(neg2))
            {
                v -= 1;
            }
            if (GetKey(pos1) || GetKey(pos2))
            {
                v += 1;
            }
            return v;
        }

        public static int touchCount => HeldTouches.Count;

        public static Touch[] touches => HeldTouches.Select(t =>
        {
            t.phase = fingersLastFrame.Contains(t.fingerId) ? TouchPhase.Stationary : TouchPhase.Began;
            return t;
        }).ToArray();
    }
}
