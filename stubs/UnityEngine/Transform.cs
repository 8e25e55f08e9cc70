// Stand-in for the Unity engine: Transform and RectTransform, the object hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

    public class Transform : Component, IEnumerable {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = new Vector3(1f, 1f, 1f);

        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Vector3 position {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        internal Quaternion rotation {
            get { return _parent == null ? _localRotation : Quaternion.Multiply(_parent.rotation, _localRotation); }
            set { _localRotation = _parent == null ? value : Quaternion.Multiply(Quaternion.Inverse(_parent.rotation), value); }
        }

        internal Vector3 lossyScale {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        internal Vector3 TransformPoint(Vector3 point) {
            var p = Vector3.Add(_localPosition, Quaternion.Rotate(_localRotation, Vector3.Scale(_localScale, point)));
            return _parent == null ? p : _parent.TransformPoint(p);
        }

        internal Vector3 InverseTransformPoint(Vector3 point) {
            var p = _parent == null ? point : _parent.InverseTransformPoint(point);
            var v = Quaternion.Rotate(Quaternion.Inverse(_localRotation), Vector3.Add(p, Vector3.Scale(_localPosition, new Vector3(-1f, -1f, -1f))));
            return new Vector3(Divide(v.x, _localScale.x), Divide(v.y, _localScale.y), Divide(v.z, _localScale.z));
        }

        static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

        public Transform parent { get { return _parent; } }

        public Transform root { get { return _parent == null ? this : _parent.root; } }

        public int childCount { get { return _children.Count; } }

        public Transform GetChild(int index) { return _children[index]; }

        public Transform FindChild(string name) {
            Transform t = this;
            foreach (var part in name.Split('/')) {
                t = t._children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays) {
            var position = this.position;
            var rotation = this.rotation;
            var scale = lossyScale;
            bool wasActive = _go.activeInHierarchy;
            if (_parent != null) _parent._children.Remove(this);
            _parent = parent;
            if (parent != null) parent._children.Add(this);
            if (worldPositionStays) {
                this.position = position;
                this.rotation = rotation;
                var parentScale = parent == null ? new Vector3(1f, 1f, 1f) : parent.lossyScale;
                _localScale = new Vector3(Divide(scale.x, parentScale.x), Divide(scale.y, parentScale.y), Divide(scale.z, parentScale.z));
            }
            Engine.ActivationChanged(_go, wasActive);
        }

        public void Rotate(Vector3 eulers) { _localRotation = Quaternion.Multiply(_localRotation, Quaternion.Euler(eulers.x, eulers.y, eulers.z)); }

        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

        public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
    }

    public sealed class RectTransform : Transform {
        /// <summary>
        /// anchoredPosition and sizeDelta are plain fields here, so setting them moves nothing,
        /// unlike Unity, where anchoredPosition changes the transform's position.
        /// </summary>
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;

        internal bool Contains(Vector2 point) {
            return Math.Abs(point.x - anchoredPosition.x) <= sizeDelta.x / 2f
                && Math.Abs(point.y - anchoredPosition.y) <= sizeDelta.y / 2f;
        }
    }
}
