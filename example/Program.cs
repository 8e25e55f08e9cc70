/*
 * Boots the game and drives it from standard input. Main resets the host, seeds the random
 * numbers, registers the scenes, declares one pad and boots the "Logo" scene. It then reads one
 * command per line and passes it to Run. A command that runs is followed by Print, which writes
 * the visible state. A command that can't be read gets the usage text instead, with no state
 * printed. Print and the loop share _errorsShown, so each host error is written once, at the first
 * Print after it appears.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example {

    // The start: boots the game from its first scene, then plays it on typed commands, one a line,
    // and prints what a player would see after each.
    public static class Program {
        public const string Usage =
            "commands: hold|release|press <key or button>, axis <name> <value>, mouse <x> <y>, step [frames], click <button text>, quit";

        /// <summary>
        /// The count of Host.Errors entries already written, so that each Print writes only the
        /// newer ones.
        /// </summary>
        static int _errorsShown;

        public static void Main() {
            Host.Reset();
            // The engine seeds its random numbers afresh at each launch; the tests keep seed 0.
            UnityEngine.Random.InitState(Environment.TickCount);
            Scenes.Register();
            // A pad is connected: the commands give its buttons and axes.
            Host.Pads("Gamepad");
            Host.Boot("Logo");
            Console.WriteLine(Usage);
            Print(Console.Out);
            string line;
            // The loop ends on end of input, "quit", or a quit the game asked for. That quit
            // request is checked only after the next line has been read.
            while ((line = Console.ReadLine()) != null && !Host.QuitRequested) {
                if (line.Trim() == "quit") break;
                if (!Run(line.Trim())) {
                    Console.WriteLine(Usage);
                    continue;
                }
                Print(Console.Out);
            }
        }

        // Carries out one command; false when it can't be read.
        public static bool Run(string line) {
            // At most two parts: the verb, and everything after it as one string. For example,
            // "axis Mouse X 0.5" gives "axis" and "Mouse X 0.5".
            var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return false;
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0]) {
                case "hold":
                case "release":
                case "press":
                    return Key(words[0], rest);
                case "axis": {
                    // The value is taken after the last space, so an axis name may contain spaces.
                    // "Mouse X 0.5" gives the name "Mouse X" and the value 0.5.
                    int split = rest.LastIndexOf(' ');
                    // The invariant culture makes "0.5" parse the same in every locale.
                    if (split < 0 || !float.TryParse(rest.Substring(split + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                        return false;
                    Host.Axis(rest.Substring(0, split), value);
                    return true;
                }
                case "mouse": {
                    var xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                        || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
                        return false;
                    Host.Mouse(x, y);
                    return true;
                }
                case "step": {
                    int frames = 1;
                    // A bare "step" advances one frame and "step 0" is accepted. A negative or
                    // non-numeric count is rejected.
                    if (rest.Length > 0 && (!int.TryParse(rest, out frames) || frames < 0)) return false;
                    Host.Step(frames);
                    return true;
                }
                case "click":
                    if (rest.Length == 0) return false;
                    // The click is followed by one frame, so its effect shows in the next Print.
                    Host.Click(rest);
                    Host.Step();
                    return true;
                default:
                    return false;
            }
        }

        // A key by its KeyCode name, else a button that the input settings declare.
        static bool Key(string verb, string name) {
            // Enum.TryParse also accepts numbers such as "32", so names starting with a digit are
            // sent to the pad buttons instead. An empty name fails the parse first, so name[0] is
            // never read for it.
            bool isKey = Enum.TryParse<KeyCode>(name, out var key) && !char.IsDigit(name[0]);
            if (!isKey && !Scenes.PadButtons.Contains(name)) return false;
            if (verb == "hold") {
                if (isKey) Host.Hold(key); else Host.Hold(name);
            } else if (verb == "release") {
                if (isKey) Host.Release(key); else Host.Release(name);
            } else {
                if (isKey) Host.Press(key); else Host.Press(name);
                // Only a press advances a frame. Hold and release just change the input state
                // until the next step.
                Host.Step();
            }
            return true;
        }

        public static void Print(TextWriter output) {
            output.WriteLine("scene: " + Host.ActiveScene);
            // Only texts on active objects whose Text is enabled are listed. An empty text is
            // skipped unless it is the highlighted entry, which is marked with "> ".
            foreach (var text in Host.Objects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Text>()))
                if (text != null && text.enabled) {
                    bool selected = text.GetComponent<Highlight>()?.selected == true;
                    if (selected || text.text.Length > 0) output.WriteLine("text: " + (selected ? "> " : "") + text.text);
                }
            var player = GameObject.Find("Player")?.GetComponent<Player>();
            if (player != null)
                output.WriteLine(FormattableString.Invariant(
                    $"player: x={player.transform.position.x:F2} ScrollX={player.ScrollX:F2} HP={player.HP} anger={player.Anger} ready={player.ready}"));
            foreach (var enemy in GameObject.FindGameObjectsWithTag(Constants.ENEMY_TAG).Select(go => go.GetComponent<Enemy>()))
                if (enemy != null)
                    output.WriteLine(FormattableString.Invariant($"enemy: {enemy.name} x={enemy.transform.position.x:F2} HP={enemy.HP}"));
            var manager = Manager.Instance;
            if (manager != null)
                output.WriteLine($"manager: score={manager.Score} high={manager.HighScore} lives={manager.Remaining} stage={manager.StageNumber} round={manager.Round} time={manager.StageTime}");
            if (Host.GuiButtons.Count > 0) output.WriteLine("buttons: " + string.Join(", ", Host.GuiButtons));
            // Writes errors starting from the first one not yet shown and advances the count as it
            // goes.
            for (; _errorsShown < Host.Errors.Count; _errorsShown++) output.WriteLine("error: " + Host.Errors[_errorsShown]);
        }
    }
}
