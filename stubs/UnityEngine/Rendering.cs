// Stand-in for the Unity engine: renderers, materials and the camera. They hold what the scripts
// set; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    public class Renderer : Component {
        public bool enabled = true;
        public Material sharedMaterial;
        public Transform probeAnchor;
    }

    public sealed class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public sealed class LineRenderer : Renderer {
        [NonSerialized] internal Vector3[] positions = new Vector3[0];
        [NonSerialized] internal float startWidth, endWidth;

        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetPositions(Vector3[] positions) { this.positions = (Vector3[])positions.Clone(); }

        public void SetWidth(float start, float end) {
            startWidth = start;
            endWidth = end;
        }
    }

    public sealed class TrailRenderer : Renderer {
        /// <summary>
        /// Does nothing, whereas Unity's TrailRenderer.Clear removes the trail's points.
        /// </summary>
        public void Clear() { }
    }

    public sealed class Material : Object {
        readonly Dictionary<string, Vector2> _scale = new Dictionary<string, Vector2>(), _offset = new Dictionary<string, Vector2>();

        public void SetTextureScale(string name, Vector2 value) { _scale[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { _offset[name] = value; }
        public Vector2 GetTextureOffset(string name) { return _offset.TryGetValue(name, out var v) ? v : Vector2.zero; }
    }

    public sealed class Camera : Behaviour {
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public static Camera main {
            get { return Engine.Components<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        /// <summary>
        /// Always projects as an unrotated orthographic camera, unlike Unity, which also handles
        /// perspective cameras and the camera's rotation.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position) {
            var p = transform.position;
            float height = 2f * orthographicSize;
            float width = height * (Screen.width * rect.width) / Math.Max(1f, Screen.height * rect.height);
            return new Vector3((position.x - p.x) / width + 0.5f, (position.y - p.y) / height + 0.5f, position.z - p.z);
        }
    }
}
