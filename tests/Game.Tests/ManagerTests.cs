/*
 * Tests the Manager singleton by building the sound and manager objects in a hosted engine and
 * calling the manager directly. The tests cover extra lives earned from score, the half-second
 * stage timer, the high score saved to PlayerPrefs across a Restart, singleton survival through a
 * scene load, and the clamping setters. Start is the shared setup, and every test begins with it.
 */
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {

    public class ManagerTests : EngineTest {
        /// <summary>
        /// Builds the sound object beside the manager, because the manager plays sounds such as the
        /// extra-life clip asserted below. The single Host.Step lets both objects start, so
        /// Manager.Instance is set when it is returned.
        /// </summary>
        static Manager Start() {
            Host.Build(() => {
                Scenes.Sound();
                Scenes.Manager();
            });
            Host.Step();
            return Manager.Instance;
        }

        [Fact]
        public void ScoreGivesLivesUpToFiveAndStopsAtTheCap() {
            var manager = Start();
            // 49999 stays one short of the first mark; adding 1 reaches 50000 and lifts lives from
            // INIT_REMAINING to 3.
            manager.AddScore(49999);
            Assert.Equal(Manager.INIT_REMAINING, manager.Remaining);
            manager.AddScore(1);
            Assert.Equal(3, manager.Remaining);
            Assert.Contains("13_OneUp", Host.Played);
            // With 200000 reached, lives sit at the cap of 5. A further 50000 neither adds a life
            // nor moves the next-life mark past 250000.
            manager.AddScore(100000);
            manager.AddScore(50000);
            Assert.Equal(5, manager.Remaining);
            manager.AddScore(50000);
            Assert.Equal(5, manager.Remaining);
            Assert.Equal(250000, Inspector.Get(manager, "_nextRemainingUp"));
            // A huge addition is expected to clamp at MAX_SCORE rather than overflow past it.
            manager.AddScore(2000000);
            Assert.Equal(Manager.MAX_SCORE, manager.Score);
        }

        [Fact]
        public void TimerTicksEveryHalfSecondOfScaledTime() {
            var manager = Start();
            // The timer is idle until TimerStart, so a second of steps leaves it at 500.
            Host.Step(4, 0.25f);
            Assert.Equal(500, manager.StageTime);
            manager.TimerStart();
            // 4 × 0.25 s is one second, which is two half-second ticks, so 500 becomes 498.
            Host.Step(4, 0.25f);
            Assert.Equal(498, manager.StageTime);
            // At timeScale 0 no scaled time passes, so the running timer must not tick.
            Time.timeScale = 0f;
            Host.Step(4, 0.25f);
            Time.timeScale = 1f;
            manager.TimerStop();
            Host.Step(4, 0.25f);
            Assert.Equal(498, manager.StageTime);
            manager.TimerStart();
            // 600 × 0.5 s gives 600 ticks, which is more than the 498 left, so the timer is
            // expected to stop at 0 rather than go negative.
            Host.Step(600, 0.5f);
            Assert.Equal(0, manager.StageTime);
            manager.TimeReset();
            Assert.Equal(500, manager.StageTime);
        }

        [Fact]
        public void HighScoreIsSavedAndReadBackAfterARestart() {
            var manager = Start();
            // A fresh manager is expected to write the key as 0; the -1 default would show it
            // missing.
            Assert.True(PlayerPrefs.HasKey(Manager.HIGH_SCORE_KEY));
            Assert.Equal(0, PlayerPrefs.GetInt(Manager.HIGH_SCORE_KEY, -1));
            manager.AddScore(1200);
            // The step lets the high score catch up with the score.
            Host.Step();
            Assert.Equal(1200, manager.HighScore);
            manager.SaveHighScore();

            // The manager built after Restart must read back the saved 1200.
            Restart();
            Assert.Equal(1200, Start().HighScore);
        }

        [Fact]
        public void ASecondManagerDestroysItselfAndTheFirstSurvivesTheLoad() {
            var manager = Start();
            // Loading "Stage" creates a second manager. The first must survive the load and keep
            // Instance, and two steps let the duplicate destroy itself.
            Host.Scene("Stage", () => Scenes.Manager());
            SceneManager.LoadScene("Stage");
            Host.Step(2);
            Assert.True(manager != null);
            Assert.Same(manager, Manager.Instance);
            Assert.Single(GameObject.FindGameObjectsWithTag("GameManager"));
        }

        [Fact]
        public void SettersClamp() {
            var manager = Start();
            // The expected ranges are Round 0 to 99, StageNumber 1 to MAX_STAGE, and
            // AddDamageMagnification 0 to 2.
            manager.Round = 120;
            Assert.Equal(99, manager.Round);
            manager.Round = -3;
            Assert.Equal(0, manager.Round);
            manager.StageNumber = 0;
            Assert.Equal(1, manager.StageNumber);
            manager.StageNumber = 9;
            Assert.Equal(Manager.MAX_STAGE, manager.StageNumber);
            manager.AddDamageMagnification = -1f;
            Assert.Equal(0f, manager.AddDamageMagnification);
            manager.AddDamageMagnification = 3f;
            Assert.Equal(2f, manager.AddDamageMagnification);
        }
    }
}
