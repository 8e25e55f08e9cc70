// Stand-in for the Unity engine: Application, Screen, Cursor, Debug, the IMGUI button and scene
// loading. They hold the host's display and platform; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine {

    public enum RuntimePlatform {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        LinuxPlayer = 13,
    }

    public static class Application {
        public static RuntimePlatform platform { get; internal set; } = OwnPlatform;
        public static bool isEditor { get { return false; } }
        public static bool isShowingSplashScreen { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        internal static bool quitRequested;

        internal static RuntimePlatform OwnPlatform {
            get {
                return RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
                    : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer
                    : RuntimePlatform.LinuxPlayer;
            }
        }

        public static void Quit() {
            if (quitRequested) return;
            quitRequested = true;
            Engine.Quit();
        }
    }

    public struct Resolution {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen {
        public static int width { get; internal set; }
        public static int height { get; internal set; }
        public static bool fullScreen { get; set; }
        // The desktop's size, the one size that the display lists.
        public static Resolution currentResolution { get; internal set; }
        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }

        public static void SetResolution(int width, int height, bool fullscreen) {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    // The player's log is the standard error.
    public static class Debug {
        public static void Log(object message) { Console.Error.WriteLine(message); }
    }

    // Immediate-mode GUI: a button is true in the frame in which the host clicks the text it shows.
    public class GUI {
        internal static string click;
        internal static readonly List<string> shown = new List<string>();
        static bool _drawing;

        public static bool Button(Rect position, string text) {
            if (!_drawing) throw new ArgumentException("You can only call GUI functions from inside OnGUI.");
            shown.Add(text);
            return text == click;
        }

        internal static void Begin() {
            shown.Clear();
            _drawing = true;
        }

        internal static void End() {
            _drawing = false;
            click = null;
        }
    }
}

namespace UnityEngine.SceneManagement {

    public struct Scene {
        public string name { get; internal set; }
    }

    public static class SceneManager {
        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }

        // The load takes effect at the end of the frame.
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
    }
}
