/*
 * Runs the game through hosted scenes and key input. Stage builds the persistent boot objects and
 * the manager, fades out, loads a stage scene, fades in and returns the Player. Ready uses an
 * enemy-free "Plain" scene and waits until the hero is ready. Tests then press keys, step frames
 * and check the hero's position, velocity, scroll and state flags, along with grunts' HP, the HUD
 * and the manager's score. The last test plays typed commands from the title screen and reads the
 * printouts back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {

    public class StageTests : EngineTest {
        // The stage after the boot scene's objects and the manager at that stage number, faded in
        // as the game loads it; one frame in.
        internal static Player Stage(string scene = "Stage_1", int stage = 1) {
            Host.Build(() => {
                Scenes.Persistent();
                Scenes.Manager();
            });
            // The stage number is set before the first step, so objects that read it on start see
            // the test's value.
            Manager.Instance.StageNumber = stage;
            Host.Step();
            FadeController.Instance.FadeOut();
            // 31 frames let the fade-out finish before the scene loads, matching how the game
            // changes scenes.
            Host.Step(31);
            SceneManager.LoadScene(scene);
            FadeController.Instance.FadeIn();
            Host.Step();
            // Clearing here leaves Played holding only sounds made by the stage itself.
            Host.Played.Clear();
            return GameObject.Find("Player").GetComponent<Player>();
        }

        // A stage without enemies, once the hero is ready; then one physics step a frame.
        internal static Player Ready() {
            // The scene starts on the left with a scroll length of 30, which is the ScrollX cap
            // seen in later tests. Stage 2 is used so there is no opening line.
            Host.Scene("Plain", () => Scenes.StageScene("left", 30f));
            var player = Stage("Plain", 2);
            // The walk-in may take up to 400 frames. The extra step lets the first ready frame
            // settle.
            Assert.True(Host.StepUntil(() => player.ready, 400));
            Host.Step();
            return player;
        }

        /// <summary>
        /// Each step is 0.02 s of game time.
        /// </summary>
        static void Steps(int steps) { Host.Step(steps, 0.02f); }

        [Fact]
        public void AfterTheFadeTheHeroSaysHisLineWalksInAndGetsReady() {
            var player = Stage();
            Host.Step();
            // At stage 1 the hero waits off-centre at x = -5.8 with no scroll, says his line once
            // fully faded in, then stands still.
            Assert.True(player.Position == new Vector3(-5.8f, Player.ON_GROUND_Y, 0f));
            Assert.Equal(0f, player.ScrollX);
            Assert.True(Host.StepUntil(() => Host.Played.Count > 0, 40));
            Assert.True(FadeController.Instance.IsFullIn());
            Assert.Equal("23_Koganetan_Start", Host.Played.Single());
            Host.Step(118);
            Assert.Equal(-5.8f, player.Position.x);
            // After the pause he walks right at 4.5 with the walk sound until he reaches x = 0.
            // There the ready message appears, and readiness follows 58 to 62 frames later along
            // with the BGM.
            Host.Step(3);
            Assert.Equal(4.5f, player.Rigid.velocity.x);
            Assert.Equal("19_Walk", Host.Played.Last());
            Assert.True(Host.StepUntil(() => player.Position.x == 0f, 80));
            Assert.True(GameObject.Find("ReadyMessage(Clone)") != null);
            Host.Step(58);
            Assert.False(player.ready);
            Assert.True(Host.StepUntil(() => player.ready, 4));
            Assert.Equal("21_Koganetan_BGM", Host.Played.Last());
            // The timer runs only from readiness, so 31 frames later one half-second tick has
            // passed: 500 becomes 499.
            Host.Step(31);
            Assert.Equal(499, Manager.Instance.StageTime);
        }

        [Fact]
        public void ARightStartStandsRightFacingLeftScrollsBackToZeroAndLaterStagesHaveNoLine() {
            // Starting on the right, the hero stands at +5.8 facing left with ScrollX at the
            // scene's 60 and walks in at -4.5. Stage 2 plays only the walk sound and no line.
            Host.Scene("Right", () => Scenes.StageScene("right", 60f));
            var player = Stage("Right", 2);
            Host.Step();
            Assert.True(player.Position == new Vector3(5.8f, Player.ON_GROUND_Y, 0f));
            Assert.Equal(60f, player.ScrollX);
            Assert.Equal(Direction.Left, player.direction);
            Assert.True(Host.StepUntil(() => player.Rigid.velocity.x != 0f, 120));
            Assert.Equal(-4.5f, player.Rigid.velocity.x);
            Assert.Equal(new[] { "19_Walk" }, Host.Played);
            Assert.True(Host.StepUntil(() => player.ready, 200));
            // Holding left scrolls back down: ScrollX stands at 1.5 after 39 steps, and within 2
            // more it stops at 0 and scrolling is disabled.
            Host.Hold(KeyCode.LeftArrow);
            Steps(39);
            Assert.Equal(1.5f, player.ScrollX);
            Assert.True(StageProperties.Instance.CanScroll);
            Steps(2);
            Assert.Equal(0f, player.ScrollX);
            Assert.False(StageProperties.Instance.CanScroll);
        }

        [Fact]
        public void HeldRightScrollsTheBackgroundToItsEndThenWalksToTheWall() {
            var player = Ready();
            // The walls hold the player in a boss battle, which keeps the stage's end from clearing it.
            Manager.Instance.BossBattle = true;
            // The background's texture offset is read to check that it follows the scroll.
            var material = GameObject.Find("Background").GetComponent<Renderer>().sharedMaterial;
            Host.Hold(KeyCode.RightArrow);
            // ScrollX grows by 1.5 each step while the hero holds x = 0. It is 4.5 after 3 steps,
            // when the expected offset is 3/30 × 0.75 = 0.075, and it reaches the cap of 30 after
            // 20 steps.
            Steps(3);
            Assert.Equal(4.5f, player.ScrollX);
            Assert.Equal(0f, player.Position.x);
            Assert.Equal(3f / 30f * 0.75f, material.GetTextureOffset("_MainTex").x, 5);
            Steps(17);
            Assert.Equal(30f, player.ScrollX);
            Assert.False(StageProperties.Instance.CanScroll);
            // Once scrolling ends, the hero himself walks right at 7.5 until the wall stops him
            // short of WallX.
            Steps(5);
            Assert.Equal(7.5f, player.Rigid.velocity.x);
            Assert.True(Host.StepUntil(() => player.wall && player.Rigid.velocity.x == 0f, 120));
            Assert.InRange(player.Position.x, 8f, Scenes.WallX - 0.5f);
            Host.Release(KeyCode.RightArrow);
            Host.Hold(KeyCode.LeftArrow);
            // Walking left from the wall does not scroll back: ScrollX stays 30 while the hero
            // passes the centre at -7.5.
            Steps(80);
            Assert.False(player.wall);
            Assert.Equal(30f, player.ScrollX);
            Assert.Equal(-7.5f, player.Rigid.velocity.x);
            Assert.True(player.Position.x < 0f);
        }

        [Fact]
        public void UpJumpsOnceAHoldKeepingTheTakeoffDirectionAndDownCrouches() {
            var player = Ready();
            Host.Hold(KeyCode.RightArrow);
            Host.Hold(KeyCode.UpArrow);
            // The jump starts on Up. Switching to Left in the air must not change the takeoff
            // direction.
            Steps(2);
            Assert.True(player.jump);
            Host.Release(KeyCode.RightArrow);
            Host.Hold(KeyCode.LeftArrow);
            Steps(5);
            // Expected upward speed: 23 × (0.08 + 0.06 + 0.04 + 0.02) + 11.5 = 4.6 + 11.5 = 16.1.
            Assert.Equal(23f * (0.08f + 0.06f + 0.04f + 0.02f) + 11.5f, player.Rigid.velocity.y, 3);
            Assert.False(player.onGround);
            // The highest point is tracked until landing; it must stay between 0 and 1.
            float top = player.Position.y;
            Assert.True(Host.StepUntil(() => {
                top = System.Math.Max(top, player.Position.y);
                return player.onGround;
            }, 60));
            Assert.Equal(Player.ON_GROUND_Y, player.Position.y);
            Assert.InRange(top, 0f, 1f);
            Assert.Equal(30f, player.ScrollX);
            Host.Release(KeyCode.LeftArrow);
            // Up is still held after landing, so no second jump may start within 40 steps.
            // Releasing and pressing Up again is needed.
            Assert.False(Host.StepUntil(() => player.Position.y > Player.ON_GROUND_Y, 40));
            Host.Release(KeyCode.UpArrow);
            Steps(1);
            Host.Press(KeyCode.UpArrow);
            Steps(3);
            Assert.True(player.Position.y > Player.ON_GROUND_Y);
            Assert.True(Host.StepUntil(() => player.Position.y == Player.ON_GROUND_Y, 60));

            // Crouching overrides the held Left: no horizontal input and no velocity. Releasing
            // Down brings Left back.
            Host.Hold(KeyCode.DownArrow);
            Host.Hold(KeyCode.LeftArrow);
            Steps(10);
            Assert.True(player.crouch);
            Assert.Equal(Direction.None, player.Horizontal);
            Assert.Equal(Vector2.zero, player.Rigid.velocity);
            Host.Release(KeyCode.DownArrow);
            Steps(2);
            Assert.False(player.crouch);
            Assert.Equal(Direction.Left, player.Horizontal);
        }

        [Fact]
        public void APunchHitsTheNearestGruntAndItsDeathScoresWithAPopUp() {
            var player = Ready();
            // near stands at 1.5 and far at 2.2. A punch must hit only the nearest grunt, taking
            // near from 2 HP to 1.
            Enemy near = Spawn<Enemy>("Police_Club", 1.5f), far = Spawn<Enemy>("Police_Club", 2.2f);
            Host.Step();
            Press(KeyCode.X);
            Assert.True(player.punch);
            Assert.Equal(1, near.HP);
            Assert.Equal(2, far.HP);
            Assert.Equal("10_MiddleAttack", Host.Played.Last());
            var effect = GameObject.Find("HitEffect(Clone)");
            // The hit effect is placed at the struck grunt's x, at ground height.
            Assert.True(effect.transform.position == new Vector3(near.Position.x, Player.ON_GROUND_Y, 0f));
            // Further frames of the same punch must not hit again.
            Host.Step(2);
            Assert.Equal(1, near.HP);
            Assert.True(Host.StepUntil(() => !player.punch, 20));
            Assert.True(Host.StepUntil(() => effect == null, 10));
            int anger = player.Anger;
            // The second punch kills near. It gets a Dead component and its ClubMan is disabled,
            // anger rises by 4, and the score rises by 100.
            Host.Press(KeyCode.X);
            Host.Step(2);
            Assert.Equal(0, near.HP);
            Assert.Equal(2, far.HP);
            Assert.NotNull(near.GetComponent<Dead>());
            Assert.False(near.GetComponent<ClubMan>().enabled);
            Assert.Equal(anger + 4, player.Anger);
            Assert.Equal(100, Manager.Instance.Score);
            var popUp = GameObject.Find("ScorePopUp(Clone)").GetComponent<ScorePopUp>();
            Host.Step();
            // The popup's text is set one step after it appears.
            Assert.Equal("100", popUp.GetComponent<Text>().text);
            // 72 canvas points a unit: the camera shows 10 units of the canvas's 720. The body may
            // have fallen a physics step since the popup took its place.
            var shown = popUp.GetComponent<RectTransform>().anchoredPosition;
            Assert.Equal(near.Position.x * 72f, shown.x, 0.15 * 72);
            Assert.Equal((near.Position.y + 2f) * 72f, shown.y, 0.15 * 72);
            // The popup is gone within 31 steps and the body within 120.
            Assert.True(Host.StepUntil(() => popUp == null, 31));
            Assert.True(Host.StepUntil(() => near == null, 120));
        }

        [Fact]
        public void AnAirPunchHitsEachGruntInReachOnceForThreeAndScoresMiddle() {
            var player = Ready();
            Enemy near = Spawn<Enemy>("Police_Club", 1.5f), far = Spawn<Enemy>("Police_Club", 2.2f), away = Spawn<Enemy>("Police_Club", -2f);
            // HP is raised so the counts show one hit each: near 3 → 0 and far 7 → 4, while away
            // at -2, behind the hero, keeps its 2. The single kill scores 300.
            near.SetHP(3);
            far.SetHP(7);
            Host.Press(KeyCode.UpArrow);
            Assert.True(Host.StepUntil(() => !player.onGround, 20));
            Host.Press(KeyCode.X);
            Steps(1);
            Assert.Equal("01_JumpAttack", Host.Played.Last());
            Assert.True(Host.StepUntil(() => !player.punch, 20));
            Assert.Equal(0, near.HP);
            Assert.Equal(4, far.HP);
            Assert.Equal(2, away.HP);
            Assert.Equal(300, Manager.Instance.Score);
        }

        [Fact]
        public void FullAngerGlowsAndFiresTheRocketPunchWhichReturnsFromTheWallToTheHero() {
            var player = Ready();
            var bar = GameObject.Find("AngerBar").transform;
            var flash = GameObject.Find("AngerFlash").GetComponent<FlashingEffect>();
            // Twenty one-second steps build anger to about 20. The bar scale is anger / 40, so it
            // reads 1 when full.
            Host.Step(20, 1f);
            Host.Step();
            Assert.InRange(player.Anger, 19, 21);
            Assert.Equal(player.Anger / 40f, bar.localScale.x);
            // Z before full anger must not fire.
            Press(KeyCode.Z);
            Assert.False(player.rocketPunch);
            Host.Step(18, 1f);
            Host.Played.Clear();
            // The AngerMax sound plays twice in the 20 frames after anger fills, and the flash
            // starts drawing.
            Assert.True(Host.StepUntil(() => player.Anger == Player.MAX_ANGER, 130));
            Host.Step(20);
            Assert.Equal(new[] { "20_AngerMax", "20_AngerMax" }, Host.Played);
            Assert.True(flash.CanDraw);
            Assert.Equal(1f, bar.localScale.x);
            // Two more seconds must not raise anger past MAX_ANGER.
            Host.Step(2, 1f);
            Assert.Equal(Player.MAX_ANGER, player.Anger);

            Enemy right = Spawn<Enemy>("Police_Club", 3f), left = Spawn<Enemy>("Police_Club", -4f);
            // Firing empties anger and spawns the rocket at PunchReach. While the rocket is out,
            // damage leaves HP at MAX_HP.
            Press(KeyCode.Z);
            Assert.True(player.rocketPunch);
            Assert.Equal(0, player.Anger);
            var rocket = GameObject.Find("RocketPunch(Clone)");
            Assert.Equal(Prefabs.PunchReach, rocket.transform.position.x);
            Assert.Equal("24_RocketPunch", Host.Played.Last());
            player.AddDamage(10);
            Assert.Equal(Player.MAX_HP, player.HP);
            // The rocket hits the right grunt going out and the left one on the way back, and is
            // destroyed at the hero. rocketPunch ends within 30 frames of that. The two kills
            // bring the score to 1000.
            Assert.True(Host.StepUntil(() => rocket.transform.position.x < 0f, 120));
            Assert.Equal(0, right.HP);
            Assert.Equal(2, left.HP);
            Assert.True(Host.StepUntil(() => rocket == null, 120));
            Assert.Equal(0, left.HP);
            Assert.True(player.rocketPunch);
            Assert.True(Host.StepUntil(() => !player.rocketPunch, 30));
            Assert.Equal(1000, Manager.Instance.Score);
            Assert.False(flash.CanDraw);
        }

        [Fact]
        public void AHitInTheFrameTheRocketFiresDoesNotKeepTheHeroFromCatchingIt() {
            var player = Ready();
            player.AddAngerPoint(Player.MAX_ANGER);
            // The hit lands in the same frame as the rocket fires. Afterwards the hero must still
            // catch it and get control back, scrolling on Right and punching on X.
            player.DamageAction();
            Press(KeyCode.Z);
            Assert.True(player.rocketPunch);
            Assert.True(Host.StepUntil(() => GameObject.Find("RocketPunch(Clone)") == null, 240));
            Assert.True(Host.StepUntil(() => !player.rocketPunch, 30));
            float scroll = player.ScrollX;
            Host.Hold(KeyCode.RightArrow);
            Steps(3);
            Assert.True(player.ScrollX > scroll);
            Host.Release(KeyCode.RightArrow);
            Press(KeyCode.X);
            Assert.True(player.punch);
        }

        [Fact]
        public void DamageIsScaledAndStunsAndThePushBackSlowsTowardTheCentre() {
            var player = Ready();
            // With magnification 0.3, 2 damage costs 3 HP, taking 50 to 47.
            Manager.Instance.AddDamageMagnification = 0.3f;
            player.AddDamage(2);
            Assert.Equal(47, player.HP);
            // While stunned, held Right gives no horizontal input and no scroll, until the damage
            // state ends within 20 frames.
            player.DamageAction();
            Host.Hold(KeyCode.RightArrow);
            Host.Step();
            Assert.True(player.damage);
            float scroll = player.ScrollX;
            Steps(5);
            Assert.Equal(Direction.None, player.Horizontal);
            Assert.Equal(scroll, player.ScrollX);
            Assert.True(Host.StepUntil(() => !player.damage, 20));
            Host.Release(KeyCode.RightArrow);

            // From x = 3 the push back starts at -35 and slows by 5 a step, to -30 and then -5. It
            // ends with the hero between 0 and 1, near the centre.
            player.Position = new Vector3(3f, Player.ON_GROUND_Y, 0f);
            player.SetPushBack();
            Host.Step(2);
            Assert.True(player.pushBack);
            Assert.Equal(-35f, player.Rigid.velocity.x);
            Host.Step();
            Assert.Equal(-30f, player.Rigid.velocity.x);
            Assert.True(Host.StepUntil(() => !player.pushBack, 10));
            Assert.Equal(-5f, player.Rigid.velocity.x);
            Assert.InRange(player.Position.x, 0f, 1f);

            // Damage beyond the remaining HP leaves HP at 0, not below it.
            player.AddDamage(100);
            Assert.Equal(0, player.HP);
        }

        [Fact]
        public void TheHudShowsTheManagersAndTheHerosValues() {
            var player = Ready();
            // 1200 also becomes the high score. Lives read 2, Round 3 and Stage 2. 10 damage from
            // 50 leaves 40, so the HP bar is 40/50 = 0.8.
            Manager.Instance.AddScore(1200);
            Manager.Instance.Round = 3;
            player.AddDamage(10);
            Host.Step(2);
            Assert.Equal(new[] { "1200", "1200", "2", "3", "2", Manager.Instance.StageTime.ToString() },
                new[] { "Score", "HighScore", "Remaining", "Round", "Stage", "StageTime" }.Select(Text));
            Assert.Equal("StageNumber_2", GameObject.Find("StageNumber").GetComponent<Image>().sprite.name);
            Assert.Equal(0.8f, GameObject.Find("HPBar").transform.localScale.x);
        }

        [Theory]
        [InlineData(2, "2"), InlineData(3, "Bonus 1"), InlineData(4, "3"), InlineData(6, "Bonus 2"), InlineData(7, "5")]
        public void TheStageTextSkipsTheBonusStages(int stage, string text) {
            Host.Build(() => {
                Scenes.Manager();
                Prefabs.UI("Stage").AddComponent<global::Stage>();
            });
            Manager.Instance.StageNumber = stage;
            Host.Step();
            Assert.Equal(text, Text("Stage"));
        }

        [Fact]
        public void FromTheTitleTypedCommandsWalkInScrollAndPunchAGruntDown() {
            // Each printout starts with its scene name after the split. The fifth and sixth show
            // the title and the ready hero on Stage_1. The fifth- and fourth-from-last bracket the
            // first punch, and the last follows the kill.
            var printouts = Play(Commands()).Split("scene: ");
            Assert.StartsWith("Title", printouts[4]);
            Assert.StartsWith("Stage_1", printouts[5]);
            Assert.Contains("player: x=0.00 ScrollX=0.00 HP=50 anger=0 ready=True", printouts[5]);
            Assert.Contains("ScrollX=75.00", printouts[7]);
            Assert.Contains("enemy: Police_Club x=1.90 HP=2", printouts[^5]);
            Assert.Contains("manager: score=0 ", printouts[^5]);
            Assert.Contains("enemy: Police_Club x=1.90 HP=1", printouts[^4]);
            var last = printouts.Last();
            Assert.StartsWith("Stage_1", last);
            Assert.Contains("enemy: Police_Club x=2.00 HP=0", last);
            Assert.Contains("text: 100", last);
            Assert.Contains("manager: score=100 high=100 lives=2 stage=1", last);

            // Steps until the grunt the stage sends stands at the hero, then punches it twice.
            static IEnumerable<string> Commands() {
                foreach (var command in "press Escape,step 100,press X,step 500,hold RightArrow,step 60,release RightArrow".Split(','))
                    yield return command;
                // The ?. gives null while no Enemy-tagged object exists, and null != true, so
                // stepping continues for up to 300 frames.
                for (int i = 0; i < 300 && GameObject.FindWithTag("Enemy")?.GetComponent<ClubMan>().attackWait != true; i++)
                    yield return "step";
                foreach (var command in new[] { "press X", "step 20", "press X", "step 2" }) yield return command;
            }
        }
    }
}
