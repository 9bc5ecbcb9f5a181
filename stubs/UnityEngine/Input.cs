// Part of the stand-in for the Unity engine: Input (keys, mouse, touches, gyroscope), set by the host or a test.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Keys, mouse presses and touches hold for one frame (cleared at the end of Engine.Step); the gyroscope stays as set.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly bool[] mouse = new bool[3];
        internal static Touch[] touches = Array.Empty<Touch>();
        internal static Gyroscope gyroscope = new Gyroscope();

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < mouse.Length && mouse[button];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static Gyroscope gyro => gyroscope;

        internal static void EndFrame()
        {
            keys.Clear();
            Array.Clear(mouse);
            touches = Array.Empty<Touch>();
        }

        internal static void Clear()
        {
            EndFrame();
            gyroscope = new Gyroscope();
        }
    }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 gravity { get; internal set; } = new Vector3(0, 0, -1);
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2,
    }
}
