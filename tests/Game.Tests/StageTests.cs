using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {

    public class StageTests : EngineTest {
        // The stage after the boot scene's objects (and the manager, when the test sets its
        // stage), faded in as the game loads it; one frame in.
        static Player Stage(string scene = "Stage_1", int stage = 1) {
            Host.Build(() => {
                Scenes.Persistent();
                Scenes.Manager();
            });
            Manager.Instance.StageNumber = stage;
            Host.Step();
            FadeController.Instance.FadeOut();
            Host.Step(31);
            SceneManager.LoadScene(scene);
            FadeController.Instance.FadeIn();
            Host.Step();
            Host.Played.Clear();
            return GameObject.Find("Player").GetComponent<Player>();
        }

        [Fact]
        public void AfterTheFadeTheHeroSaysHisLineWalksInAndGetsReady() {
            var player = Stage();
            Host.Step();
            Assert.True(player.Position == new Vector3(-5.8f, Player.ON_GROUND_Y, 0f));
            Assert.Equal(0f, player.ScrollX);
            Assert.True(Host.StepUntil(() => Host.Played.Count > 0, 40));
            Assert.True(FadeController.Instance.IsFullIn());
            Assert.Equal("23_Koganetan_Start", Host.Played.Single());
            Host.Step(118);
            Assert.Equal(-5.8f, player.Position.x);
            Host.Step(3);
            Assert.Equal(4.5f, player.Rigid.velocity.x);
            Assert.Equal("19_Walk", Host.Played.Last());
            Assert.True(Host.StepUntil(() => player.Position.x == 0f, 80));
            Assert.True(GameObject.Find("ReadyMessage(Clone)") != null);
            Host.Step(58);
            Assert.False(player.ready);
            Assert.True(Host.StepUntil(() => player.ready, 4));
            Assert.Equal("21_Koganetan_BGM", Host.Played.Last());
            Host.Step(31);
            Assert.Equal(499, Manager.Instance.StageTime);
        }

        [Fact]
        public void ARightStartStandsRightFacingLeftAndLaterStagesHaveNoLine() {
            Host.Scene("Right", () => Scenes.StageScene("right", 60f));
            var player = Stage("Right", 2);
            Host.Step();
            Assert.True(player.Position == new Vector3(5.8f, Player.ON_GROUND_Y, 0f));
            Assert.Equal(60f, player.ScrollX);
            Assert.Equal(Direction.Left, player.direction);
            Assert.True(Host.StepUntil(() => player.Rigid.velocity.x != 0f, 120));
            Assert.Equal(-4.5f, player.Rigid.velocity.x);
            Assert.Equal(new[] { "19_Walk" }, Host.Played);
        }
    }
}
