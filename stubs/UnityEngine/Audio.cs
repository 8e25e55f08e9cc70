// Stand-in for the Unity engine: AudioSource plays a clip for the clip's length, and AudioMixer
// holds the exposed parameters that the host declares. Nothing is heard; what plays is listed
// in Host.Played.
using System;
using System.Collections.Generic;

namespace UnityEngine {

    public sealed class AudioSource : Behaviour {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] float _left;
        [NonSerialized] bool _playing, _paused;
        [NonSerialized] readonly List<float> _shots = new List<float>();
        internal static readonly List<string> played = new List<string>();

        public bool isPlaying { get { return !_paused && (_playing || _shots.Count > 0); } }

        public void Play() {
            _paused = false;
            _playing = clip != null;
            if (!_playing) return;
            _left = clip.length;
            played.Add(clip.name);
        }

        public void PlayOneShot(AudioClip clip) {
            _shots.Add(clip.length);
            played.Add(clip.name);
        }

        public void Stop() {
            _playing = _paused = false;
            _shots.Clear();
        }

        public void Pause() { _paused = true; }
        public void UnPause() { _paused = false; }

        // Sound goes on in real time, whatever the time scale.
        internal void Advance(float dt) {
            if (_paused) return;
            _left -= dt;
            if (_playing && _left <= 0f) {
                if (loop) _left += clip.length;
                else _playing = false;
            }
            for (int i = _shots.Count - 1; i >= 0; i--)
                if ((_shots[i] -= dt) <= 0f) _shots.RemoveAt(i);
        }
    }
}

namespace UnityEngine.Audio {

    public class AudioMixerGroup : Object { }

    public sealed class AudioMixer : Object {
        readonly Dictionary<string, float> _exposed = new Dictionary<string, float>();

        // The exposed parameters, each at 0 dB.
        public AudioMixer(params string[] exposed) {
            foreach (var name in exposed) _exposed[name] = 0f;
        }

        public bool SetFloat(string name, float value) {
            if (!_exposed.ContainsKey(name)) return false;
            _exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) { return _exposed.TryGetValue(name, out value); }
    }
}
