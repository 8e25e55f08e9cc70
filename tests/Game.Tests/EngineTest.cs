using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

// The engine is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {

    // A new engine for each test, with its own PlayerPrefs file and the host's scenes.
    public abstract class EngineTest : IDisposable {
        readonly string _prefs = Path.Combine(Path.GetTempPath(), "playerprefs-" + Guid.NewGuid() + ".json");
        // A test whose job logs a script's exception says so.
        protected bool expectErrors;

        protected EngineTest() {
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", _prefs);
            Restart();
        }

        // The engine starts again; PlayerPrefs are read back from the file.
        protected static void Restart() {
            Host.Reset();
            Scenes.Register();
        }

        // Steps until the scene is active.
        protected static void StepTo(string scene, int frames = 3600) {
            Assert.True(Host.StepUntil(() => Host.ActiveScene == scene, frames), "still in " + Host.ActiveScene);
        }

        protected static string Text(string name) { return GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text; }

        protected static void Press(KeyCode key) {
            Host.Press(key);
            Host.Step();
        }

        // Boots, skips the logos and waits until the title has faded in.
        protected static void ToTitle() {
            Host.Boot("Logo");
            Host.Step();
            Host.Press(KeyCode.Escape);
            StepTo("Title");
            Assert.True(Host.StepUntil(() => FadeController.Instance.IsFullIn()));
        }

        // An enemy from its prefab at x on the ground, facing the hero as the generators turn it.
        protected static T Spawn<T>(string prefab, float x) where T : Enemy {
            var enemy = UnityEngine.Object.Instantiate(CommonObjects.GetResource(prefab)).GetComponent<T>();
            enemy.Position = new Vector3(x, Prefabs.GroundY, 0f);
            enemy.SetDirection(x > 0f ? "right" : "left");
            return enemy;
        }

        // The running game on typed commands: what it printed.
        protected static string Play(string commands) { return Play(commands.Split('\n', StringSplitOptions.RemoveEmptyEntries)); }

        // The same, each command taken as the game reads it, so that a command can wait on the game.
        protected static string Play(IEnumerable<string> commands) {
            var output = new StringWriter();
            Console.SetIn(new Commands(commands.Append("quit").GetEnumerator()));
            Console.SetOut(output);
            try {
                Program.Main();
            } finally {
                Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            }
            return output.ToString();
        }

        sealed class Commands : TextReader {
            readonly IEnumerator<string> _commands;
            public Commands(IEnumerator<string> commands) { _commands = commands; }
            public override string ReadLine() { return _commands.MoveNext() ? _commands.Current : null; }
        }

        public void Dispose() {
            File.Delete(_prefs);
            if (!expectErrors) Assert.Empty(Host.Errors);
        }
    }
}
