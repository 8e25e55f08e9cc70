/*
 * Drives the title menu through CustomInputModule.Instance. Keys, pad axis and button, mouse
 * position and clicks move SelectIndex or choose an item, and StepTo waits for the chosen scene
 * within a set number of steps. Other tests check that the title drops a saved pattern key and the
 * Manager, that the Manual returns to the title, and that Init waits before loading the first
 * stage.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {

    public class TitleTests : EngineTest {
        static CustomInputModule Menu { get { return CustomInputModule.Instance; } }

        [Fact]
        public void KeysMoveTheSelectionAndModeAStartsOnceTheScreenIsDark() {
            ToTitle();
            Host.Played.Clear();
            // Selection stops at 0 without wrapping. Three presses give only two sounds, so the Up
            // pressed at 0 plays nothing.
            Press(KeyCode.DownArrow);
            Assert.Equal(1, Menu.SelectIndex);
            Press(KeyCode.UpArrow);
            Press(KeyCode.UpArrow);
            Assert.Equal(0, Menu.SelectIndex);
            Assert.Equal(new[] { "14_Score", "14_Score" }, Host.Played);

            // Choosing item 0 plays the knife sound and locks the selection, so Down no longer
            // moves it.
            Press(KeyCode.X);
            Assert.Equal("06_Knife", Host.Played.Last());
            Press(KeyCode.DownArrow);
            Assert.Equal(0, Menu.SelectIndex);
            // Manual is called directly. The scene stays Title for 25 frames, until the screen is
            // dark, then Init_A follows within 10.
            GameObject.Find("GameStart").GetComponent<GameStart>().Manual();
            Host.Step(25);
            Assert.Equal("Title", Host.ActiveScene);
            StepTo("Init_A", 10);
        }

        [Fact]
        public void ThePadMovesOneStepPerTiltAndPunchStartsModeB() {
            Host.Platform(RuntimePlatform.WindowsPlayer);
            ToTitle();
            // A tilt held for three frames moves one step only. Returning to 0 lets the next input
            // count.
            Host.Axis("Y Axis", -1f);
            Host.Step(3);
            Assert.Equal(1, Menu.SelectIndex);
            Host.Axis("Y Axis", 0f);
            Host.Step();
            Host.Press("joystick button 0");
            StepTo("Init_B", 40);
        }

        [Fact]
        public void TheMouseSelectsWhatItIsOverAndClickOpensTheConfig() {
            ToTitle();
            Host.Played.Clear();
            // The pointer at (0, -120) hovers item 2 and plays one sound. Clicking opens
            // GamepadConfig.
            Host.Mouse(0f, -120f);
            Host.Step();
            Assert.Equal(2, Menu.SelectIndex);
            Assert.Equal(new[] { "14_Score" }, Host.Played);
            Host.Press(KeyCode.Mouse0);
            StepTo("GamepadConfig", 40);
        }

        [Fact]
        public void ExitAsksTheApplicationToQuit() {
            ToTitle();
            // Four Downs reach the last item, and X asks to quit.
            for (int i = 0; i < 4; i++) {
                Press(KeyCode.DownArrow);
            }
            Press(KeyCode.X);
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void TheTitleDropsTheSavedPatternAndTheManager() {
            // Reaching the title deletes BPattern4 and destroys the Manager.
            PlayerPrefs.SetInt("BPattern4", 1);
            Host.Build(() => Scenes.Manager());
            ToTitle();
            Assert.False(PlayerPrefs.HasKey("BPattern4"));
            Assert.True(Manager.Instance == null);
        }

        [Fact]
        public void TheManualGoesBackToTheTitleOnPunchOnceFadedIn() {
            ToTitle();
            // The item at (0, -180) opens the Manual. There, X is ignored until the scene has
            // faded in, and a later X returns to Title.
            Host.Mouse(0f, -180f);
            Host.Step();
            Host.Press(KeyCode.Mouse0);
            StepTo("Manual", 40);
            Host.Press(KeyCode.X);
            Host.Step(40);
            Assert.Equal("Manual", Host.ActiveScene);
            Host.Press(KeyCode.X);
            StepTo("Title", 40);
        }

        [Fact]
        public void InitWaitsAfterTheFadeInThenLoadsTheFirstStage() {
            Host.Build(Scenes.Persistent);
            Host.Step();
            FadeController.Instance.FadeOut();
            Host.Step(31);
            SceneManager.LoadScene("Init_A");
            FadeController.Instance.FadeIn();
            // After the fade-in, Init_A is still active 30 + 55 frames later and loads Stage_1
            // within 40 more.
            Host.Step(30 + 55);
            Assert.Equal("Init_A", Host.ActiveScene);
            StepTo("Stage_1", 40);
        }
    }
}
