// Stand-in for the Unity engine: Animator and the controller that the host builds in place of an
// animator controller asset: states with a length, transitions on a trigger, a bool or the end
// of a state, and what entering, playing (each frame) or leaving a state does (what the clips
// animate in the game).
using System;
using System.Collections.Generic;

namespace UnityEngine {

    public sealed class RuntimeAnimatorController : Object {
        internal sealed class StateData {
            internal string name;
            internal float length, speed;
            internal Action<Animator> enter, exit, playing;
        }

        internal sealed class TransitionData {
            internal string from, to, trigger, boolName;
            internal bool boolValue, atEnd;
        }

        internal readonly List<StateData> states = new List<StateData>();
        internal readonly List<TransitionData> transitions = new List<TransitionData>();

        // The first state added is the default one.
        public RuntimeAnimatorController State(string name, float length, Action<Animator> enter = null, Action<Animator> exit = null,
                                               float speed = 1f, Action<Animator> playing = null) {
            states.Add(new StateData { name = name, length = length, enter = enter, exit = exit, speed = speed, playing = playing });
            return this;
        }

        // from null is any state. A transition fires when all its conditions hold.
        public RuntimeAnimatorController Transition(string from, string to, string trigger = null, string boolName = null,
                                                    bool boolValue = true, bool atEnd = false) {
            transitions.Add(new TransitionData { from = from, to = to, trigger = trigger, boolName = boolName, boolValue = boolValue, atEnd = atEnd });
            return this;
        }
    }

    public struct AnimatorStateInfo {
        internal string name;

        public float normalizedTime { get; internal set; }
        public float speed { get; internal set; }

        /// <summary>
        /// Only the bare state name matches here, while Unity's IsName also accepts the full path
        /// with the layer name in front.
        /// </summary>
        public bool IsName(string name) { return this.name != null && this.name == name; }
    }

    public sealed class Animator : Behaviour {
        public float speed = 1f;
        public bool applyRootMotion;
        RuntimeAnimatorController _controller;
        [NonSerialized] RuntimeAnimatorController.StateData _state;
        [NonSerialized] float _time;
        [NonSerialized] readonly HashSet<string> _triggers = new HashSet<string>();
        [NonSerialized] readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public RuntimeAnimatorController runtimeAnimatorController {
            get { return _controller; }
            set {
                _controller = value;
                _state = null;
            }
        }

        public void SetTrigger(string name) { _triggers.Add(name); }
        public void ResetTrigger(string name) { _triggers.Remove(name); }
        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        public void SetInteger(string name, int value) { _parameters[name] = value; }

        /// <summary>
        /// The layer index is ignored, because this stub has a single layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
            Enter();
            if (_state == null) return new AnimatorStateInfo();
            return new AnimatorStateInfo {
                name = _state.name,
                normalizedTime = Normalized,
                speed = _state.speed,
            };
        }

        float Normalized { get { return _state.length > 0f ? _time / _state.length : 1f; } }

        // The first time it plays, the animator enters its default state.
        void Enter() {
            if (_state != null || _controller == null || _controller.states.Count == 0) return;
            Go(_controller.states[0]);
        }

        void Go(RuntimeAnimatorController.StateData state) {
            _state = state;
            _time = 0f;
            state.enter?.Invoke(this);
        }

        internal void Advance(float deltaTime) {
            Enter();
            if (_state == null) return;
            float step = deltaTime * speed * _state.speed;
            _time += step;
            if (step > 0f) _state.playing?.Invoke(this);
            foreach (var t in _controller.transitions) {
                if (t.from != null ? t.from != _state.name : t.to == _state.name) continue;
                if (t.trigger != null && !_triggers.Contains(t.trigger)) continue;
                if (t.boolName != null && !(_parameters.TryGetValue(t.boolName, out var b) && b is bool value && value == t.boolValue)) continue;
                if (t.atEnd && Normalized < 1f) continue;
                if (t.trigger != null) _triggers.Remove(t.trigger);
                var next = _controller.states.Find(s => s.name == t.to);
                _state.exit?.Invoke(this);
                // The state changes at once, with no blend over a transition duration as Unity's
                // transitions have.
                Go(next);
                return;
            }
        }
    }
}
