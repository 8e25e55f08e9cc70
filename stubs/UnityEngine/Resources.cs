// Stand-in for the Unity engine: Resources and the assets it gives. Prefabs are the ones the host
// registers; text files are read from the Resources folder beside the program; sprites, sounds and
// animation clips are blank placeholders named after their path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {

    public class AsyncOperation {
        public bool isDone { get; internal set; }
    }

    public sealed class ResourceRequest : AsyncOperation {
        public Object asset { get; internal set; }
    }

    public class TextAsset : Object {
        public string text { get; }

        internal TextAsset(string text) { this.text = text; }

        public override string ToString() { return text; }
    }

    public sealed class Sprite : Object {
        /// <summary>
        /// bounds is never set, so it stays zero-sized, whereas Unity's sprites report their size.
        /// </summary>
        public Bounds bounds { get; }

        public Sprite(string name) { this.name = name; }
    }

    public sealed class AnimationClip : Object {
        public float length { get; }

        public AnimationClip(string name, float length) {
            this.name = name;
            this.length = length;
        }
    }

    public sealed class AudioClip : Object {
        public float length { get; }

        public AudioClip(string name, float length) {
            this.name = name;
            this.length = length;
        }
    }

    public static class Resources {
        static readonly Dictionary<(Type, string), Object> _placeholders = new Dictionary<(Type, string), Object>();
        internal static readonly Dictionary<string, float> clipLengths = new Dictionary<string, float>();

        internal static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        static Object Load(string path, Type type) {
            if (type == typeof(GameObject)) return Engine.prefabs.TryGetValue(path, out var prefab) ? prefab : null;
            if (type == typeof(TextAsset)) {
                var dir = Path.GetDirectoryName(Path.Combine(Folder, path));
                var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
                return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            // Any Sprite, AudioClip or AnimationClip path gives an asset, even one with no file,
            // where Unity's Resources.Load gives null for a path it cannot find.
            if (!_placeholders.TryGetValue((type, path), out var asset)) {
                var name = Path.GetFileName(path);
                if (type == typeof(Sprite)) asset = new Sprite(name);
                else if (type == typeof(AudioClip)) asset = new AudioClip(name, 0f);
                else if (type == typeof(AnimationClip)) asset = new AnimationClip(name, clipLengths.TryGetValue(path, out var length) ? length : 0f);
                _placeholders[(type, path)] = asset;
            }
            return asset;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object {
            // Completes before returning, whereas a Unity request may still be loading when it is
            // returned.
            return new ResourceRequest { asset = Load<T>(path), isDone = true };
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

        internal static void Reset() {
            _placeholders.Clear();
            clipLengths.Clear();
        }
    }
}
