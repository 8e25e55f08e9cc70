using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {

    public class FlowTests : EngineTest {
        static Manager Stage(string scene = "Stage_1") {
            Host.Build(Scenes.Persistent);
            SceneManager.LoadScene(scene);
            Host.Step(2);
            return Manager.Instance;
        }

        static bool Shown(string text) {
            return Host.Objects.Any(go => go.activeInHierarchy && go.GetComponent<UnityEngine.UI.Text>()?.text == text);
        }

        [Fact]
        public void ALifeLostShowsTheLivesLeftThenTheStageAgain() {
            var manager = Stage();
            manager.AddScore(300);
            Host.Step();
            manager.SceneLoad = manager.BossBattle = true;
            manager.Over();
            Assert.Equal(1, manager.Remaining);
            Assert.Equal(300, PlayerPrefs.GetInt(Manager.HIGH_SCORE_KEY));
            manager.AddScore(200);
            Host.Step(175);
            Assert.Equal("Stage_1", Host.ActiveScene);
            StepTo("ShowRemaining", 40);
            Host.Step(2);
            Assert.Equal(500, PlayerPrefs.GetInt(Manager.HIGH_SCORE_KEY));
            Assert.True(Shown("1"));
            StepTo("Stage_1", 150);
            Assert.Equal(500, manager.StageTime);
            Assert.False(manager.SceneLoad || manager.BossBattle);
        }

        [Fact]
        public void TheStageTimeDecidesTimeOverAndTheStageCanBeReloaded() {
            var manager = Stage();
            manager.TimerStart();
            Host.Step(600, 0.5f);
            Assert.Equal(0, manager.StageTime);
            manager.Over();
            StepTo("TimeOver", 300);
            StepTo("Stage_1", 150);
            Assert.Equal(500, manager.StageTime);

            var first = GameObject.Find("Player");
            manager.SceneLoad = true;
            Host.Build(() => new GameObject("ReturnNowStage").AddComponent<ReturnNowStage>());
            Host.Step(170);
            Assert.True(first != null);
            Host.Step(12);
            Assert.True(first == null);
            Assert.Equal("Stage_1", Host.ActiveScene);
            Assert.False(manager.SceneLoad);
        }

        [Fact]
        public void TheLastLifeLostEndsTheGameAtTheTitle() {
            var manager = Stage();
            manager.Over();
            Object.Destroy(GameObject.Find("LoadRemainingScene(Clone)"));
            manager.AddScore(700);
            manager.Over();
            Assert.NotNull(GameObject.Find("GameOver(Clone)"));
            Assert.Equal("08_Laugh", Host.Played.Last());
            PlayerPrefs.DeleteKey(Manager.HIGH_SCORE_KEY);
            Host.Step(239);
            Assert.False(PlayerPrefs.HasKey(Manager.HIGH_SCORE_KEY));
            Host.Step(4);
            Assert.Equal(700, PlayerPrefs.GetInt(Manager.HIGH_SCORE_KEY));
            StepTo("Title", 40);
            Assert.True(Manager.Instance == null);
            Assert.False(SoundManager.Instance.IsPlaySE());
        }
    }
}
