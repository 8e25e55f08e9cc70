/*
 * Tests the path from start-up to the first stage. They cover the fade overlay's order of states
 * and that only the first overlay survives a scene load, the logo sequence with its timing and
 * skip keys, and an empty logo list. They also cover a run of typed commands through Play and the
 * random seed a launch leaves. Timings are checked by counting Host steps between assertions.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {

    public class BootTests : EngineTest {
        static SpriteRenderer Logo { get { return GameObject.Find("LogoManager").GetComponent<SpriteRenderer>(); } }

        [Fact]
        public void FadeRunsItsStatesInOrderAndOnlyTheFirstOverlayLives() {
            GameObject canvas = null;
            Host.Build(() => canvas = Scenes.Fade());
            Host.Step();
            var fade = FadeController.Instance;
            // A FadeIn from the start is full after one step. A FadeOut is neither full in nor
            // full out after one step and is full out within 30 more; a FadeIn back behaves the
            // same.
            fade.FadeIn();
            Host.Step();
            Assert.True(fade.IsFullIn());

            fade.FadeOut();
            Host.Step();
            Assert.False(fade.IsFullIn());
            Assert.False(fade.IsFullOut());
            Host.Step(30);
            Assert.True(fade.IsFullOut());

            fade.FadeIn();
            Host.Step();
            Assert.False(fade.IsFullOut());
            Assert.False(fade.IsFullIn());
            Host.Step(30);
            Assert.True(fade.IsFullIn());

            // A second overlay is built, then a scene is loaded: the first canvas lives on, the
            // second is destroyed and Instance stays the first controller. The checks use ==
            // because Unity's Object operator makes a destroyed object equal null while the C#
            // reference is still there.
            GameObject second = null;
            Host.Build(() => second = Scenes.Fade());
            SceneManager.LoadScene("Next");
            Host.Step();
            Assert.True(canvas != null);
            Assert.True(second == null);
            Assert.Same(fade, FadeController.Instance);
        }

        [Fact]
        public void LogosShowInTurnThenTheTitleLoads() {
            // Logo_1 shows at full alpha after one step and still after 171; by 191 Logo_2 shows
            // at full alpha. By 395 it is part-way faded, with alpha within 0.3 to 0.7, and the
            // scene is still Logo.
            Host.Boot("Logo");
            Host.Step();
            Assert.Equal("Logo_1", Logo.sprite.name);
            Assert.Equal(1f, Logo.color.a);
            Host.Step(170);
            Assert.Equal("Logo_1", Logo.sprite.name);
            Host.Step(20);
            Assert.Equal("Logo_2", Logo.sprite.name);
            Assert.Equal(1f, Logo.color.a);
            Host.Step(180 + 24);
            Assert.InRange(Logo.color.a, 0.3f, 0.7f);
            Assert.Equal("Logo", Host.ActiveScene);
            StepTo("Title", 60);
        }

        [Fact]
        public void PunchSkipsOneStepAndPauseSkipsToTheTitle() {
            // On the Windows player, X at step 10 brings Logo_2 within two steps. Joystick button
            // 0 then leaves the scene at Logo until the Title loads.
            Host.Platform(RuntimePlatform.WindowsPlayer);
            Host.Boot("Logo");
            Host.Step(10);
            Host.Press(KeyCode.X);
            Host.Step(2);
            Assert.Equal("Logo_2", Logo.sprite.name);
            Host.Press("joystick button 0");
            Host.Step(2);
            Assert.Equal("Logo", Host.ActiveScene);
            StepTo("Title", 40);

            // After Restart, Escape pressed one step after the boot also reaches the Title.
            Restart();
            Host.Boot("Logo");
            Host.Step();
            Host.Press(KeyCode.Escape);
            StepTo("Title", 40);
        }

        [Fact]
        public void WithoutLogosTheTitleLoadsAtOnce() {
            // Set fills the private _logo field with no sprites, and the Title is the active scene
            // after a single step.
            Host.Build(() => new GameObject("LogoManager").AddComponent<LogoManager>().Set("_logo", new Sprite[0]));
            Host.Step();
            Assert.Equal("Title", Host.ActiveScene);
        }

        [Fact]
        public void TheStartGoesFromTheBootThroughTheMenuOnTypedCommands() {
            // Play runs the newline-separated commands and returns the printed output; lines[1]
            // must be "scene: Logo" and lines[2] Program.Usage.
            var output = Play("press nothing\nstep 500\npress DownArrow\npress DownArrow\npress DownArrow\npress X\nstep 70\npress X\nstep 70\npress X\nstep 70\n");
            var lines = output.Split('\n');
            Assert.Equal("scene: Logo", lines[1].Trim());
            Assert.Equal(Program.Usage, lines[2].Trim());
            // Every "scene: " line gives the name after its seven-character prefix. A run of one
            // name then shrinks to one entry, so Logo, Logo, Title becomes Logo, Title.
            var scenes = Array.FindAll(lines, l => l.StartsWith("scene: ")).Select(l => l.Trim().Substring(7)).ToList();
            scenes = scenes.Where((scene, i) => i == 0 || scenes[i - 1] != scene).ToList();
            Assert.Equal(new[] { "Logo", "Title", "Manual", "Title", "Init_A" }, scenes);
        }

        [Fact]
        public void EachLaunchSeedsTheRandomNumbersAfreshNotAsTheTestsDo() {
            Play("");
            int drawn = UnityEngine.Random.Range(0, int.MaxValue);
            UnityEngine.Random.InitState(0);
            Assert.NotEqual(UnityEngine.Random.Range(0, int.MaxValue), drawn);
        }
    }
}
