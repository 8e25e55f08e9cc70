// Stand-in for the Unity engine: Time, Input and KeyCode. The host presses and releases keys,
// buttons and axes between frames; a key is down or up only in the frame of the change.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    public static class Time {
        static float _timeScale = 1f, _deltaTime, _fixedDue;

        public static float deltaTime { get { return Engine.inFixed ? fixedDeltaTime : _deltaTime; } }
        internal const float fixedDeltaTime = 0.02f;

        public static float timeScale {
            get { return _timeScale; }
            set { _timeScale = Math.Max(0f, value); }
        }

        internal static void BeginFrame(float dt) {
            _deltaTime = dt * _timeScale;
            _fixedDue += _deltaTime;
        }

        // As many fixed steps as the frame's scaled time needs.
        internal static bool FixedStepDue() {
            if (_fixedDue < fixedDeltaTime - 1e-6f) return false;
            _fixedDue -= fixedDeltaTime;
            return true;
        }

        internal static void Reset() {
            _timeScale = 1f;
            _deltaTime = _fixedDue = 0f;
        }
    }

    public enum KeyCode {
        Escape = 27,
        X = 120,
        Z = 122,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
    }

    // What is held now, and what went down or up at the start of this frame. A key released and
    // pressed again between two frames goes down again.
    internal sealed class Pressed<T> {
        internal readonly HashSet<T> held = new HashSet<T>(), taps = new HashSet<T>(), released = new HashSet<T>();
        HashSet<T> _previous = new HashSet<T>(), _down = new HashSet<T>(), _up = new HashSet<T>();

        internal bool Held(T key) { return held.Contains(key); }
        internal bool Down(T key) { return _down.Contains(key); }
        internal bool Up(T key) { return _up.Contains(key); }

        internal void Begin() {
            _down = new HashSet<T>(held.Where(k => !_previous.Contains(k) || released.Contains(k)));
            _up = new HashSet<T>(_previous.Where(k => !held.Contains(k) || released.Contains(k)));
            _previous = new HashSet<T>(held);
            released.Clear();
        }

        internal void Release(T key) {
            if (held.Remove(key)) released.Add(key);
        }

        // A key pressed for one frame is released after it.
        internal void End() {
            foreach (var key in taps) Release(key);
            taps.Clear();
        }

        internal void Clear() {
            held.Clear();
            taps.Clear();
            released.Clear();
            _previous.Clear();
            _down.Clear();
            _up.Clear();
        }
    }

    public static class Input {
        internal static readonly Pressed<KeyCode> keys = new Pressed<KeyCode>();
        internal static readonly Pressed<string> buttons = new Pressed<string>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        // The names that the input settings declare.
        internal static readonly HashSet<string> declared = new HashSet<string>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) { return keys.Held(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Down(key); }
        public static bool GetMouseButtonDown(int button) { return keys.Down(KeyCode.Mouse0 + button); }

        public static bool GetButton(string buttonName) { return buttons.Held(Declared(buttonName)); }
        public static bool GetButtonDown(string buttonName) { return buttons.Down(Declared(buttonName)); }
        public static bool GetButtonUp(string buttonName) { return buttons.Up(Declared(buttonName)); }

        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

        public static float GetAxisRaw(string axisName) {
            if (axes.TryGetValue(Declared(axisName), out var value)) return value;
            return buttons.Held(axisName) ? 1f : 0f;
        }

        // The pads that the host connects.
        internal static string[] joysticks = new string[0];

        public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }

        static string Declared(string name) {
            if (!declared.Contains(name))
                throw new ArgumentException("Input Button " + name + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
            return name;
        }

        internal static void BeginFrame() {
            keys.Begin();
            buttons.Begin();
        }

        internal static void EndFrame() {
            keys.End();
            buttons.End();
        }

        internal static void Reset() {
            keys.Clear();
            buttons.Clear();
            axes.Clear();
            declared.Clear();
            joysticks = new string[0];
            mousePosition = Vector3.zero;
        }
    }
}
