// Stand-in for the Unity engine: the player loop, the scripts' messages and coroutines, object
// creation, cloning and destruction, and scene loads. Its host-facing side is Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {

    internal static class Engine {
        // Scene objects, children included, in the order they were made.
        internal static readonly List<GameObject> objects = new List<GameObject>();
        // Scripts that have had their Awake, in that order.
        static readonly List<MonoBehaviour> _scripts = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> _pendingAwake = new List<MonoBehaviour>();
        static readonly List<Object> _destroyQueue = new List<Object>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> _messages = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly List<string> errors = new List<string>();
        static int _defer;
        internal static string activeScene = "", pendingScene;
        internal static int frame;
        internal static bool inFixed;

        internal static void Reset() {
            foreach (var go in objects.Concat(prefabs.Values).ToArray()) Kill(go);
            objects.Clear();
            _scripts.Clear();
            _pendingAwake.Clear();
            _destroyQueue.Clear();
            _coroutines.Clear();
            builders.Clear();
            prefabs.Clear();
            errors.Clear();
            _defer = 0;
            activeScene = "";
            pendingScene = null;
            frame = 0;
            inFixed = false;
        }

        // ---- messages

        internal static MethodInfo FindMessage(Type type, string name, int parameters) {
            var key = (type, name, parameters);
            if (_messages.TryGetValue(key, out var method)) return method;
            for (var t = type; t != null && method == null && t != typeof(Object); t = t.BaseType)
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethod);
            return _messages[key] = method;
        }

        internal static void Send(MonoBehaviour script, string message, params object[] args) {
            var method = FindMessage(script.GetType(), message, args.Length);
            if (method == null) return;
            try {
                if (method.Invoke(script, args) is IEnumerator routine) StartCoroutine(script, routine);
            } catch (TargetInvocationException e) {
                Error(script, message, e.InnerException);
            }
        }

        // An exception from a script is logged and the frame goes on, as in Unity.
        internal static void Error(MonoBehaviour script, string where, Exception e) {
            var frameLine = (e.StackTrace ?? "").Split('\n').FirstOrDefault()?.Trim();
            errors.Add(script.GetType().Name + "." + where + ": " + e.GetType().Name + ": " + e.Message + " " + frameLine);
        }

        static void Broadcast(string message) {
            foreach (var script in _scripts.ToArray())
                if (script._started && !script._destroyed && script.isActiveAndEnabled) Send(script, message);
        }

        // ---- life of objects and scripts

        internal static Component AddComponent(GameObject go, Type type) {
            if (type == typeof(Transform)) return go._transform;
            if (type == typeof(RectTransform)) return go._transform as RectTransform ?? ReplaceTransform(go);
            var component = (Component)Activator.CreateInstance(type, true);
            component._go = go;
            go._components.Add(component);
            if (component is MonoBehaviour script) Wake(script);
            return component;
        }

        // A UI object's Transform is a RectTransform.
        static RectTransform ReplaceTransform(GameObject go) {
            var old = go._transform;
            var rect = new RectTransform { _go = go, _parent = old._parent, _localPosition = old._localPosition, localScale = old.localScale };
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rect;
            foreach (var child in old._children) {
                child._parent = rect;
                rect._children.Add(child);
            }
            go._components[0] = go._transform = rect;
            old._destroyed = true;
            return rect;
        }

        static void Wake(MonoBehaviour script) {
            if (script._go._asset) return;
            if (_defer > 0) _pendingAwake.Add(script);
            else if (script._go.activeInHierarchy) Awaken(script);
        }

        static void Awaken(MonoBehaviour script) {
            if (script._awoken || script._destroyed) return;
            script._awoken = true;
            _scripts.Add(script);
            Send(script, "Awake");
            if (script.enabled && script._go.activeInHierarchy && !script._destroyed) SendEnabled(script, true);
        }

        // OnEnable or OnDisable, when it changes what the script was last told.
        static void SendEnabled(MonoBehaviour script, bool enabled) {
            if (script._enableSent == enabled) return;
            script._enableSent = enabled;
            Send(script, enabled ? "OnEnable" : "OnDisable");
        }

        // Objects made inside Build wake together at its end, once their fields are set, as the
        // objects of a scene or a prefab do.
        internal static void Build(Action build) {
            _defer++;
            try {
                build();
            } finally {
                if (--_defer == 0) {
                    while (_pendingAwake.Count > 0) {
                        var scripts = _pendingAwake.ToArray();
                        _pendingAwake.Clear();
                        foreach (var script in scripts)
                            if (!script._destroyed && script._go.activeInHierarchy) Awaken(script);
                    }
                }
            }
        }

        internal static void MakeAsset(GameObject go) {
            go._asset = true;
            objects.Remove(go);
            foreach (var child in go._transform._children) MakeAsset(child._go);
        }

        internal static void SetActive(GameObject go, bool value) {
            if (go._activeSelf == value) return;
            bool wasActive = go.activeInHierarchy;
            go._activeSelf = value;
            ActivationChanged(go, wasActive);
        }

        internal static void ActivationChanged(GameObject go, bool wasActive) {
            bool active = go.activeInHierarchy;
            if (active == wasActive) return;
            if (active) Activate(go);
            else Deactivate(go);
        }

        static void Activate(GameObject go) {
            if (!go.activeInHierarchy) return;
            foreach (var c in go._components.ToArray()) {
                if (!(c is MonoBehaviour script) || script._destroyed) continue;
                if (!script._awoken) Wake(script);
                else if (script.enabled) SendEnabled(script, true);
            }
            foreach (var child in go._transform._children.ToArray()) Activate(child._go);
        }

        static void Deactivate(GameObject go) {
            foreach (var c in go._components.ToArray()) {
                if (!(c is MonoBehaviour script)) continue;
                StopCoroutines(script, null);
                SendEnabled(script, false);
            }
            foreach (var child in go._transform._children.ToArray())
                if (child._go._activeSelf) Deactivate(child._go);
        }

        internal static void EnabledChanged(MonoBehaviour script) {
            if (!script._awoken || !script._go.activeInHierarchy) return;
            SendEnabled(script, script.enabled);
        }

        // ---- destruction, at the end of the frame

        internal static void Destroy(Object obj) {
            if (obj == null) return;
            var go = obj as GameObject ?? (obj as Component)?._go;
            // Destroying a prefab or any object inside it does nothing here and gives no message,
            // while Unity logs an error when Destroy is given an asset.
            if (go != null && go._asset) return;
            if (!_destroyQueue.Contains(obj)) _destroyQueue.Add(obj);
        }

        static void DestroyNow(Object obj) {
            if (obj._destroyed) return;
            if (obj is GameObject go) {
                var tree = Tree(go).ToArray();
                var scripts = tree.SelectMany(g => g._components.OfType<MonoBehaviour>()).ToArray();
                foreach (var script in scripts) SendEnabled(script, false);
                foreach (var script in scripts)
                    if (script._awoken) Send(script, "OnDestroy");
                go._transform._parent?._children.Remove(go._transform);
                foreach (var g in tree) {
                    Kill(g);
                    objects.Remove(g);
                }
            } else if (obj is MonoBehaviour script) {
                SendEnabled(script, false);
                if (script._awoken) Send(script, "OnDestroy");
                script._go._components.Remove(script);
                Kill(script);
            } else if (!(obj is Transform)) {
                (obj as Component)?._go._components.Remove((Component)obj);
                obj._destroyed = true;
            }
        }

        static IEnumerable<GameObject> Tree(GameObject go) {
            yield return go;
            foreach (var child in go._transform._children.ToArray())
                foreach (var g in Tree(child._go)) yield return g;
        }

        static void Kill(Object obj) {
            obj._destroyed = true;
            if (obj is GameObject go) foreach (var c in go._components) Kill(c);
            if (obj is MonoBehaviour script) {
                _scripts.Remove(script);
                StopCoroutines(script, null);
            }
        }

        // ---- Instantiate

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation) {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component)) {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var source = original as GameObject ?? ((Component)original)._go;
            GameObject root = null;
            Build(() => {
                root = CloneTree(source, null, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                root.name = source.name + "(Clone)";
                if (position.HasValue) root._transform.position = position.Value;
                if (rotation.HasValue) root._transform.rotation = rotation.Value;
            });
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map) {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, _activeSelf = source._activeSelf };
            if (source._transform is RectTransform) ReplaceTransform(go);
            map[source] = go;
            map[source._transform] = go._transform;
            if (parent != null) {
                go._transform._parent = parent;
                parent._children.Add(go._transform);
            }
            foreach (var c in source._components) {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._go = go;
                go._components.Add(copy);
                map[c] = copy;
                if (copy is MonoBehaviour script) _pendingAwake.Add(script);
            }
            foreach (var child in source._transform._children) CloneTree(child._go, go._transform, map);
            return go;
        }

        // Copies what Unity would serialize: a script's public and [SerializeField] fields of
        // serializable types, and the stand-in's own fields but for [NonSerialized] ones.
        // References into the cloned hierarchy are pointed at the clones.
        static void CopyFields(object source, object target, Dictionary<object, object> map) {
            for (var t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) f.SetValue(target, CopyValue(f.GetValue(source), map));
        }

        static bool IsSerialized(FieldInfo f) {
            if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly) return false;
            if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType);
        }

        static bool IsSerializable(Type t) {
            if (t.IsArray) return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t) && (t.IsValueType || (t.Attributes & TypeAttributes.Serializable) != 0));
        }

        static object CopyValue(object value, Dictionary<object, object> map) {
            // A null field stays null in the clone, and a custom class keeps the runtime type of
            // its value. Unity's serializer instead gives a null field of a custom serializable
            // class a new instance, and copies it as the field's declared type.
            if (value == null) return null;
            if (value is Object obj) return map.TryGetValue(obj, out var clone) ? clone : obj;
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || (t.IsValueType && t.Assembly == typeof(Object).Assembly)) return value;
            if (value is Array array) {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list) {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            var result = t.IsValueType ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
            CopyFields(value, result, map);
            return result;
        }

        // ---- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            _coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        static void Advance(Coroutine coroutine) {
            try {
                if (!coroutine.routine.MoveNext()) {
                    Finish(coroutine);
                    return;
                }
            } catch (Exception e) {
                Error(coroutine.owner, "coroutine", e);
                Finish(coroutine);
                return;
            }
            // The scripts yield null or a number: the coroutine goes on in the next frame.
            coroutine.resumeFrame = frame + 1;
        }

        static void Finish(Coroutine coroutine) {
            coroutine.done = true;
            _coroutines.Remove(coroutine);
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine) {
            foreach (var coroutine in _coroutines.ToArray())
                if (ReferenceEquals(coroutine.owner, owner) && (routine == null || coroutine.routine == routine)) Finish(coroutine);
        }

        static void RunCoroutines() {
            foreach (var coroutine in _coroutines.ToArray())
                if (!coroutine.done && frame >= coroutine.resumeFrame)
                    Advance(coroutine);
        }

        // ---- the player loop

        internal static void Step(float dt) {
            frame++;
            Input.BeginFrame();
            Time.BeginFrame(dt);
            foreach (var script in _scripts.ToArray())
                if (!script._started && !script._destroyed && script.isActiveAndEnabled) {
                    script._started = true;
                    Send(script, "Start");
                }
            while (Time.FixedStepDue()) {
                inFixed = true;
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                inFixed = false;
            }
            Broadcast("Update");
            RunCoroutines();
            foreach (var animator in Components<Animator>()) animator.Advance(Time.deltaTime);
            Broadcast("LateUpdate");
            foreach (var source in Components<AudioSource>()) source.Advance(dt);
            GUI.Begin();
            // OnGUI is sent once a frame with no GUI events, while Unity can call it several times
            // in a frame, once for each event such as layout and repaint.
            Broadcast("OnGUI");
            GUI.End();
            EndOfFrame();
            Input.EndFrame();
        }

        // The components of active objects, but for disabled Behaviours.
        internal static T[] Components<T>() where T : Component {
            return objects.Where(go => go.activeInHierarchy).SelectMany(go => go._components.OfType<T>())
                .Where(c => !(c is Behaviour b) || b.enabled).ToArray();
        }

        internal static void EndOfFrame() {
            DestroyQueued();
            if (pendingScene == null) return;
            var scene = pendingScene;
            pendingScene = null;
            foreach (var go in objects.ToArray())
                if (!go._destroyed && go._transform._parent == null && !go._dontDestroy) DestroyNow(go);
            activeScene = scene;
            if (builders.TryGetValue(scene, out var build)) Build(build);
            DestroyQueued();
        }

        static void DestroyQueued() {
            while (_destroyQueue.Count > 0) {
                var queue = _destroyQueue.ToArray();
                _destroyQueue.Clear();
                foreach (var obj in queue) DestroyNow(obj);
            }
        }

        internal static void Quit() {
            foreach (var script in _scripts.ToArray())
                if (!script._destroyed) Send(script, "OnApplicationQuit");
        }
    }
}
