// Stand-in for the Unity engine: the host's side. What Unity's player, editor and the game's
// assets would do and the scripts never call: advance frames, press input, declare the input
// settings, register scene builders, prefabs and clip lengths, click IMGUI buttons, set the
// display and platform, and reset the engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    public static class Host {
        // Exceptions that scripts threw, one line each.
        public static IReadOnlyList<string> Errors { get { return Engine.errors; } }
        // The names of the sound clips played, in order.
        public static List<string> Played { get { return AudioSource.played; } }
        public static bool QuitRequested { get { return Application.quitRequested; } }
        // The IMGUI buttons shown in the last frame.
        public static IReadOnlyList<string> GuiButtons { get { return GUI.shown; } }

        // A new engine: no objects, scenes, prefabs, input or logs; PlayerPrefs read from its file.
        public static void Reset() {
            Engine.Reset();
            Physics2D.Reset();
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            PlayerPrefs.Load();
            AudioSource.played.Clear();
            GUI.click = null;
            GUI.shown.Clear();
            Random.InitState(0);
            Application.platform = Application.OwnPlatform;
            Application.targetFrameRate = -1;
            Application.quitRequested = false;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Display(1920, 1080, 1280, 720, false);
        }

        // The scene's objects, made by build when the scene loads.
        public static void Scene(string name, Action build) { Engine.builders[name] = build; }

        // Loads the first scene at once.
        public static void Boot(string scene) {
            Engine.pendingScene = scene;
            Engine.EndOfFrame();
        }

        public static string ActiveScene { get { return Engine.activeScene; } }

        // The scene's objects, children included, in the order they were made.
        public static IEnumerable<GameObject> Objects { get { return Engine.objects.ToArray(); } }

        // Objects made inside build wake at its end, once their fields are set.
        public static void Build(Action build) { Engine.Build(build); }

        // The prefab at a Resources path: an asset outside the scene.
        public static GameObject Prefab(string path, Func<GameObject> build) {
            GameObject root = null;
            Engine.Build(() => {
                root = build();
                Engine.MakeAsset(root);
            });
            return Engine.prefabs[path] = root;
        }

        // The length of the animation clip that Resources gives for the path.
        public static void ClipLength(string path, float length) { Resources.clipLengths[path] = length; }

        // An animation event of a clip: calls the function on each script of the animator's object.
        public static void Event(Animator animator, string function, params object[] args) {
            foreach (var script in animator.gameObject._components.OfType<MonoBehaviour>().ToArray())
                if (script._awoken) Engine.Send(script, function, args);
        }

        public static void Step(int frames = 1, float frameTime = 1f / 60f) {
            for (int i = 0; i < frames; i++) Engine.Step(frameTime);
        }

        // Steps until done is true, or gives up after frames.
        public static bool StepUntil(Func<bool> done, int frames = 3600) {
            for (int i = 0; i < frames && !done(); i++) Step();
            return done();
        }

        // ---- input

        public static void DeclareInput(params string[] names) { Input.declared.UnionWith(names); }
        public static void Hold(KeyCode key) { Input.keys.held.Add(key); }
        public static void Release(KeyCode key) { Input.keys.Release(key); }
        public static void Hold(string button) { Input.buttons.held.Add(button); }
        public static void Release(string button) { Input.buttons.Release(button); }

        // Held for the next frame only.
        public static void Press(KeyCode key) {
            Hold(key);
            Input.keys.taps.Add(key);
        }

        public static void Press(string button) {
            Hold(button);
            Input.buttons.taps.Add(button);
        }

        public static void Axis(string axis, float value) { Input.axes[axis] = value; }
        public static void Mouse(float x, float y) { Input.mousePosition = new Vector3(x, y, 0f); }

        // The names of the pads connected.
        public static void Pads(params string[] names) { Input.joysticks = names; }

        // The IMGUI button with this text is true in the next frame.
        public static void Click(string text) { GUI.click = text; }

        // ---- display and platform

        // The desktop's size, which the display lists, and the window's.
        public static void Display(int desktopWidth, int desktopHeight, int width, int height, bool fullScreen) {
            Screen.currentResolution = new Resolution { width = desktopWidth, height = desktopHeight };
            Screen.SetResolution(width, height, fullScreen);
        }

        public static void Platform(RuntimePlatform platform) { Application.platform = platform; }
    }
}
