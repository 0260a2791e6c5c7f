// Stand-in for the Unity engine's input: the host holds keys, the mouse and touches for each frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// This stub has only a few keys, numbered from 0 in declaration order. Unity's KeyCode has
    /// many more, with fixed values such as 32 for Space, so casts to int differ.
    /// </summary>
    public enum KeyCode
    {
        None,
        Escape, Space,
        A, D, J, K, R, S, W,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1,
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
    }

    public static class Input
    {
        /// <summary>Keys the host holds this frame.</summary>
        public static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        /// <summary>Touches the host holds this frame.</summary>
        public static readonly List<Touch> HeldTouches = new List<Touch>();
        public static bool MouseHeld;

        public static Vector3 mousePosition;
        public static bool multiTouchEnabled;

        internal static void Clear()
        {
            Held.Clear();
            heldLastFrame.Clear();
            HeldTouches.Clear();
            MouseHeld = false;
        }

        internal static void EndFrame()
        {
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(Held);
        }

        public static bool GetKey(KeyCode key) => Held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => Held.Contains(key) && !heldLastFrame.Contains(key);

        /// <summary>
        /// Only button 0 can report true here, driven by MouseHeld. In Unity, buttons 1 and 2
        /// report the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && MouseHeld;

        public static bool GetButtonDown(string buttonName) => ButtonKeys(buttonName).Any(GetKeyDown);

        public static bool GetButtonUp(string buttonName) => ButtonKeys(buttonName).Any(k => !Held.Contains(k) && heldLastFrame.Contains(k));

        /// <summary>The keys the project settings give the button; an unknown one throws, as in Unity.</summary>
        static KeyCode[] ButtonKeys(string buttonName)
        {
            if (!Engine.Buttons.TryGetValue(buttonName, out var keys))
            {
                throw new System.ArgumentException("Input Button " + buttonName + " is not setup.");
            }
            return keys;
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

        public static Touch[] touches => HeldTouches.ToArray();
    }
}
