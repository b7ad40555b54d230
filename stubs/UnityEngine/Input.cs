// Stands in for UnityEngine.Input, Touch, TouchPhase and KeyCode. There is no device: nothing is touched
// or pressed until a test or the host sets it with Input.SetTouches, SetMousePosition or SetMouseButton;
// no axis moves. A press or release counts as "Down"/"Up" during the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    // The letter keys have their lowercase character's code, as in Unity.
    public enum KeyCode
    {
        None = 0,
        A = 97,
        Q = 113,
        W = 119
    }

    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public float deltaTime { get; set; }

        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private class ButtonState
        {
            public bool held;
            public int changeFrame = int.MinValue;
        }

        private static Touch[] currentTouches = new Touch[0];

        private static Vector3 currentMousePosition;

        private static readonly Dictionary<string, ButtonState> buttons = new Dictionary<string, ButtonState>();

        public static Touch[] touches
        {
            get { return (Touch[])currentTouches.Clone(); }
        }

        public static int touchCount
        {
            get { return currentTouches.Length; }
        }

        public static Vector3 mousePosition
        {
            get { return currentMousePosition; }
        }

        public static bool GetMouseButton(int button)
        {
            return Held("mouse " + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return Down("mouse " + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return Up("mouse " + button);
        }

        public static bool GetKeyDown(string name)
        {
            return Down(name.ToLowerInvariant());
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Down(KeyName(key));
        }

        // No axis moves ("Horizontal", "Vertical", "Mouse ScrollWheel"...).
        public static float GetAxis(string axisName)
        {
            return 0f;
        }

        // What the device would report. Each touch keeps the phase it is given.
        public static void SetTouches(params Touch[] touches)
        {
            currentTouches = touches != null ? (Touch[])touches.Clone() : new Touch[0];
        }

        public static void SetMousePosition(Vector3 position)
        {
            currentMousePosition = position;
        }

        public static void SetMouseButton(int button, bool held)
        {
            Set("mouse " + button, held);
        }

        // Nothing touched, pressed or moved.
        public static void ResetInputAxes()
        {
            currentTouches = new Touch[0];
            currentMousePosition = Vector3.zero;
            buttons.Clear();
        }

        private static string KeyName(KeyCode key)
        {
            return ((char)(int)key).ToString();
        }

        // A change made now shows in the next frame that runs.
        private static int NextFrame
        {
            get { return Time.frameCount + 1; }
        }

        private static void Set(string name, bool held)
        {
            ButtonState state;
            if (!buttons.TryGetValue(name, out state))
            {
                state = new ButtonState();
                buttons[name] = state;
            }
            if (state.held != held)
            {
                state.held = held;
                state.changeFrame = NextFrame;
            }
        }

        private static bool Held(string name)
        {
            ButtonState state;
            return buttons.TryGetValue(name, out state) && state.held;
        }

        private static bool Down(string name)
        {
            ButtonState state;
            return buttons.TryGetValue(name, out state) && state.held && state.changeFrame == Time.frameCount;
        }

        private static bool Up(string name)
        {
            ButtonState state;
            return buttons.TryGetValue(name, out state) && !state.held && state.changeFrame == Time.frameCount;
        }
    }
}
