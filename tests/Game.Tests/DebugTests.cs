/*
 * Tests the debug menu and error handling. Player buttons act only after Debug has been clicked
 * and while the player is ready, alive and not in a scene load. An error message sets the time
 * scale to 0. Click presses a GUI button by its label and steps one frame so its effect can be
 * checked.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests {

    public class DebugTests : EngineTest {
        static void Click(string button) {
            Host.Click(button);
            Host.Step();
        }

        [Fact]
        public void TheDebugMenuActsOnAReadyPlayer() {
            var player = StageTests.Stage();
            Assert.True(Host.StepUntil(() => player.ready, 600));
            // Before Debug is clicked, Add score has no effect.
            Click("Player : Add score");
            Assert.Equal(0, Manager.Instance.Score);
            Click("Debug");
            Assert.Equal(new[] { "Debug", "Player : Instance dead", "Player : Add score", "Stop", "Player : Delete high score", "Mute" },
                Host.GuiButtons);
            Click("Player : Add score");
            Assert.Equal(5000, Manager.Instance.Score);
            Click("Stop");
            Assert.Equal(0f, Time.timeScale);
            // Restart sets the time scale back to 1.
            Click("Restart");
            Assert.Equal(1f, Time.timeScale);
            Click("Player : Delete high score");
            Assert.False(PlayerPrefs.HasKey(Manager.HIGH_SCORE_KEY));
            Click("Mute");
            Assert.True(SoundManager.Instance.Mute);
            Click("Player : Instance dead");
            Host.Step();
            Assert.Equal(0, player.HP);
            Assert.True(player.IsDead);
        }

        [Fact]
        public void PlayerButtonsWaitForALivingReadyPlayerOutsideSceneLoads() {
            var player = StageTests.Stage();
            Click("Debug");
            // The player is not yet ready, so neither button changes the score or HP.
            Click("Player : Add score");
            Click("Player : Instance dead");
            Assert.Equal(0, Manager.Instance.Score);
            Assert.Equal(Player.MAX_HP, player.HP);

            Assert.True(Host.StepUntil(() => player.ready, 600));
            Manager.Instance.SceneLoad = true;
            Click("Player : Add score");
            Assert.Equal(0, Manager.Instance.Score);
            Manager.Instance.SceneLoad = false;

            player.IsDead = true;
            Click("Player : Add score");
            Assert.Equal(0, Manager.Instance.Score);
        }

        [Fact]
        public void ErrorsFreezeTheGame() {
            // An error message sets the time scale to 0. A Manager built after Restart leaves it
            // at 0 as well.
            ExceptionMessage.Message("error");
            Assert.Equal(0f, Time.timeScale);

            Restart();
            Host.Build(() => new GameObject("Manager").AddComponent<Manager>());
            Assert.Equal(0f, Time.timeScale);
        }
    }
}
