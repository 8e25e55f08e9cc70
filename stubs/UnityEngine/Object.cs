// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject and the attributes and exceptions that the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

    /// <summary>
    /// Each object gets an id and a destroyed flag, and a destroyed object compares equal to null.
    /// Each new GameObject joins the engine's object list with a Transform as its first component,
    /// and lookups walk the components and the children's Transforms.
    /// </summary>
    public class Object {
        static int _lastId;
        [NonSerialized] readonly int _id = ++_lastId;
        [NonSerialized] string _name = "";
        [NonSerialized] internal bool _destroyed;

        public string name {
            get { return this is Component c && c._go != null ? c._go.name : _name; }
            set { if (this is Component c && c._go != null) c._go.name = value; else _name = value; }
        }

        public int GetInstanceID() { return _id; }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && _destroyed); }

        public override int GetHashCode() { return _id; }

        // A destroyed object compares equal to null, as in Unity.
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

        public static bool operator ==(Object a, Object b) {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static Object Instantiate(Object original) { return Engine.Instantiate(original, null, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return Engine.Instantiate(original, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Instantiate(original, null, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            return (T)Engine.Instantiate(original, position, rotation);
        }

        public static void Destroy(Object obj) { Engine.Destroy(obj); }

        /// <summary>
        /// Any object is marked here, unlike Unity, which keeps only root objects and warns for the
        /// others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go._dontDestroy = true;
        }
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }

    public class Component : Object {
        [NonSerialized] internal GameObject _go;

        public GameObject gameObject { get { return _go; } }
        public Transform transform { get { return _go == null ? null : _go.transform; } }

        public bool CompareTag(string tag) { return _go.CompareTag(tag); }
        public T GetComponent<T>() { return _go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return _go.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component {
        bool _enabled = true;

        public bool enabled {
            get { return _enabled; }
            set {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
            }
        }

        internal bool isActiveAndEnabled { get { return _enabled && _go != null && _go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour {
        [NonSerialized] internal bool _awoken, _started, _enableSent;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName) {
            var method = Engine.FindMessage(GetType(), methodName, 0);
            return Engine.StartCoroutine(this, (IEnumerator)method.Invoke(this, null));
        }

        // A null routine is an error, as in Unity; it stops nothing.
        public void StopCoroutine(IEnumerator routine) {
            if (routine == null) throw new NullReferenceException("routine is null");
            Engine.StopCoroutines(this, routine);
        }

        public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }
    }

    public sealed class GameObject : Object {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal Transform _transform;
        [NonSerialized] internal bool _activeSelf = true, _asset, _dontDestroy;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) {
            this.name = name;
            _transform = new Transform { _go = this };
            _components.Add(_transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeInHierarchy { get { return !_asset && !_destroyed && ActiveChain; } }

        internal bool ActiveChain {
            get { return _activeSelf && (_transform._parent == null || _transform._parent._go.ActiveChain); }
        }

        public void SetActive(bool value) { Engine.SetActive(this, value); }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public T GetComponent<T>() {
            foreach (var c in _components)
                if (c is T t) return t;
            return default(T);
        }

        // Only the active objects are searched.
        public T GetComponentInChildren<T>() {
            var all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found) {
            if (!go.ActiveChain) return;
            foreach (var c in go._components)
                if (c is T t) found.Add(t);
            foreach (var child in go._transform._children) Collect(child._go, found);
        }

        public T GetComponentInParent<T>() {
            for (var t = _transform; t != null; t = t._parent) {
                var c = t._go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component { return (T)Engine.AddComponent(this, typeof(T)); }

        /// <summary>
        /// A name with a slash is matched whole here, unlike Unity, which reads it as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) {
            foreach (var go in Engine.objects)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindWithTag(string tag) {
            var all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) {
            return Engine.objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }
    }

    public sealed class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int resumeFrame;
        internal bool done;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute {
        /// <summary>
        /// The limits are dropped here, unlike Unity, whose attribute keeps them in min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute { }

    public class UnityException : SystemException { }

    public class MissingComponentException : SystemException { }

    public class MissingReferenceException : SystemException { }

    public sealed class PlayerPrefsException : Exception { }
}
