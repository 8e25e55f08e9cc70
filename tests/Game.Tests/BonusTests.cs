/*
 * Tests the bonus stage from the player's side: each test boots the Logo scene and then loads a
 * bonus scene or builds a one-lane scene of its own. Keys, stick and pad are driven through Host.
 * Results are read from the lane index, the lamps' alpha, the sound names in Host.Played, the UI
 * texts and Manager.Instance.Score. The helpers look their objects up again on each call, so they
 * always follow the scene that is loaded now.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {

    public class BonusTests : EngineTest {
        /// <summary>
        /// Read anew on every use, so it gives the manager of the scene loaded now.
        /// </summary>
        static BonusStageManager Bonus { get { return BonusStageManager.Instance; } }

        /// <summary>
        /// GetComponent&lt;Text&gt;() on a missing object or component throws rather than giving
        /// false, so a renamed label fails the test loudly.
        /// </summary>
        static bool Enabled(string name) { return GameObject.Find(name).GetComponent<Text>().enabled; }

        /// <summary>
        /// Counts each entry equal to se, so a sound played several times counts several times.
        /// </summary>
        static int Count(string se) { return Host.Played.Count(name => name == se); }

        // Whether a knife lamp of that number is lit: the path, then the attack and the guard lamps.
        static bool Lit(int number) {
            // Only an alpha of exactly 1 counts as lit; any dimmer alpha counts as unlit.
            return GameObject.FindGameObjectsWithTag(BonusStageManager.ENEMY_TAG)
                .Any(go => go.GetComponent<SpriteController>().number == number && go.GetComponent<SpriteRenderer>().color.a == 1f);
        }

        // Boots, then loads the scene at the stage number, as NextStage does.
        static void Load(string scene, int stage) {
            Host.Boot("Logo");
            Host.Step();
            SceneManager.LoadScene(scene);
            Host.Step();
            // Set only after the scene has already run one step.
            Manager.Instance.StageNumber = stage;
        }

        [Fact]
        public void KnivesComeDownTheLanesAndTheBonusCountsIntoTheScore() {
            // Stage 3 with Bonus_1: readyText must still be on after 85 steps and off after 10
            // more.
            Load("Bonus_1", 3);
            Host.Step(85);
            Assert.True(Enabled("readyText"));
            Host.Step(10);
            Assert.False(Enabled("readyText"));
            // Cleared so that the sound counts below start from the first lane move.
            Host.Played.Clear();
            // One left-arrow press moves the lamp from index 0 to 1, the Center lane, and plays
            // 14_Score.
            Press(KeyCode.LeftArrow);
            Assert.Equal(1, Bonus.Player.Index);
            Assert.Equal("Center", Bonus.Player.NowPositionTag);
            Assert.Contains("14_Score", Host.Played);

            // At the first miss the target is in its Damage state, knife lamp 3 is lit and the
            // bonus text has dropped from 30000 to 29000.
            Assert.True(Host.StepUntil(() => Count("15_SwingTheBat") > 0));
            Assert.True(Bonus.Target.GetCurrentAnimatorStateInfo(0).IsName("Damage"));
            Assert.True(Lit(3));
            Assert.Equal("29000", Text("addScoreText"));
            // A guard plays 07_KnockDown and lights knife lamp 4.
            Assert.True(Host.StepUntil(() => Count("07_KnockDown") > 0));
            Assert.True(Lit(4));
            Assert.True(Host.StepUntil(() => Enabled("finishText")));
            Assert.Equal("0", Text("timeText"));
            // Each miss or guard must have come with at least three 06_Knife plays. The bonus
            // shown is 30000 less 1000 a miss: two misses give 28000.
            int misses = Count("15_SwingTheBat");
            int guards = Count("07_KnockDown");
            Assert.True(guards > 0 && Count("06_Knife") >= 3 * (misses + guards));
            Assert.Equal((30000 - 1000 * misses).ToString(), Text("addScoreText"));
            // 150 steps later perfectText is still off, since at least one miss happened, and
            // nothing has reached the score yet. After 125 more steps the whole bonus is in the
            // score and the bonus text has counted down to 0.
            Host.Step(150);
            Assert.False(Enabled("perfectText"));
            Assert.Equal(0, Manager.Instance.Score);
            Host.Step(125);
            Assert.Equal(30000 - 1000 * misses, Manager.Instance.Score);
            Assert.Equal("0", Text("addScoreText"));
            StepTo("NextStage", 120);
        }

        [Theory]
        [InlineData("Bonus_1", 3, "BonusStage_1")]
        [InlineData("Bonus_2", 6, "BonusStage_2")]
        public void TheTitleCardShowsTheFirstBonusOnStageThreeAndTheSecondElsewhere(string scene, int stage, string sprite) {
            // Stage 3 pairs with Bonus_1 and the BonusStage_1 card, and stage 6 with Bonus_2 and
            // BonusStage_2. The card is read after one more step.
            Load(scene, stage);
            Host.Step();
            Assert.Equal(sprite, GameObject.Find("StageName").GetComponent<SpriteRenderer>().sprite.name);
        }

        [Fact]
        public void ThePadButtonsAndOneTiltOfTheStickMoveTheLampOneLaneWithinTheEnds() {
            // Pad settings are written before the boot: axis input on, a threshold of 0.6, the
            // stick on X Axis, and joystick buttons 4 and 5 for left and right.
            PlayerPrefs.SetString(Constants.BUILD_NUMBER, "1");
            PlayerPrefs.SetInt("Use Axis", 1);
            PlayerPrefs.SetFloat(Constants.AXIS_THRESHOLD, 0.6f);
            PlayerPrefs.SetString(Constants.ANALOG_INPUT_X, "X Axis");
            PlayerPrefs.SetString(Constants.LEFT_BUTTON, "joystick button 4");
            PlayerPrefs.SetString(Constants.RIGHT_BUTTON, "joystick button 5");
            Load("Bonus_2", 6);
            Assert.True(Host.StepUntil(() => !Enabled("readyText")));
            Host.Played.Clear();
            // Each entry is an input and the lane index expected after one step. Traced: right
            // arrow at 0 stays at 0, the right end; a full left tilt gives 1; the stick still held
            // adds nothing; centred, then tilted again, gives 2; the left button at 2 stays, the
            // left end; the right button gives 1; a right tilt gives 0.
            var moves = new (System.Action input, int index)[] {
                (() => Host.Press(KeyCode.RightArrow), 0),
                (() => Host.Axis("X Axis", -1f), 1),
                (() => { }, 1),
                (() => Host.Axis("X Axis", 0f), 1),
                (() => Host.Axis("X Axis", -1f), 2),
                (() => Host.Press("joystick button 4"), 2),
                (() => Host.Press("joystick button 5"), 1),
                (() => Host.Axis("X Axis", 1f), 0),
            };
            foreach (var (input, index) in moves) {
                input();
                Host.Step();
                Assert.Equal(index, Bonus.Player.Index);
            }
            // Four moves changed lane (0 to 1, 1 to 2, 2 to 1, 1 to 0) and each played 14_Score
            // once; the presses at the ends played none.
            Assert.Equal(4, Count("14_Score"));
            // Only the player's lamp on the Right lane, index 0, is at full alpha.
            var lit = GameObject.FindGameObjectsWithTag(Constants.PLAYER_TAG).Where(go => go.GetComponent<SpriteRenderer>().color.a == 1f);
            Assert.Equal(new[] { "Right" }, lit.Select(go => go.GetComponent<SpriteController>().tag));
            // With Pause set, a left press leaves the lamp at 0.
            Bonus.Pause = true;
            Press(KeyCode.LeftArrow);
            Assert.Equal(0, Bonus.Player.Index);
        }

        // One lane of knives; the player's lamps on the lanes given.
        static void OneLane(params string[] playerLanes) {
            Host.Boot("Logo");
            Host.Step();
            SceneManager.LoadScene("Bonus");
            Host.Step();
            Host.Build(() => {
                Scenes.Manager();
                var target = new GameObject("Target").AddComponent<Animator>();
                // Scenes.LaneLamps knife lamps numbered from 0, all on the Right lane; the manager
                // is given Right as its only lane.
                for (int i = 0; i < Scenes.LaneLamps; i++) Scenes.Lamp(BonusStageManager.ENEMY_TAG, "Right", i);
                // Player lamp i is put on the i-th lane given.
                for (int i = 0; i < playerLanes.Length; i++) Scenes.Lamp(Constants.PLAYER_TAG, playerLanes[i], i);
                Scenes.BonusManager(target, new[] { "Right" });
            });
            Host.Step();
        }

        /// <summary>
        /// Reads the private _gamePlayTimer by reflection; the cast requires it to hold a float.
        /// </summary>
        static float TimeLeft { get { return (float)Inspector.Get(Bonus, "_gamePlayTimer"); } }

        [Fact]
        public void AllGuardedGainsThePerfectBonusKnivesSpeedUpAndTheTotalStopsAtTheCap() {
            // The player's only lamp is on Right, the lane of every knife lamp, so every knife can
            // be guarded.
            OneLane("Right");
            // 990000 points first; the test expects the total to end exactly at Manager.MAX_SCORE.
            Manager.Instance.AddScore(990000);
            // MaxTime is read as the timer first drops below 21, 18.3 and 8.3, and must be 0.4,
            // then 0.3, then 0.2.
            Assert.True(Host.StepUntil(() => TimeLeft < 21f));
            Assert.Equal(0.4f, Bonus.Enemies[0].MaxTime);
            Assert.True(Host.StepUntil(() => TimeLeft < 18.3f));
            Assert.Equal(0.3f, Bonus.Enemies[0].MaxTime);
            Assert.True(Host.StepUntil(() => TimeLeft < 8.3f));
            Assert.Equal(0.2f, Bonus.Enemies[0].MaxTime);
            // A perfect run shows 50000 and plays 20_AngerMax, with no miss and more than five
            // guards.
            Assert.True(Host.StepUntil(() => Enabled("perfectText")));
            Assert.Equal("50000", Text("addScoreText"));
            Assert.Contains("20_AngerMax", Host.Played);
            Assert.Equal(0, Count("15_SwingTheBat"));
            Assert.True(Count("07_KnockDown") > 5);
            StepTo("NextStage", 400);
            Assert.Equal(Manager.MAX_SCORE, Manager.Instance.Score);
        }

        [Theory]
        [InlineData(999950, 60)]
        [InlineData(0, -1)]
        public void TheTallyEndsForABonusOfAFewPointsUnderTheCapAndWithoutAFrameRate(int score, int frameRate) {
            OneLane("Right");
            Manager.Instance.AddScore(score);
            // -1 is Unity's targetFrameRate for no rate set.
            Application.targetFrameRate = frameRate;
            StepTo("NextStage");
            // The expected score is the lesser of score + 50000 and Manager.MAX_SCORE: from 0 that
            // is 50000 if the cap is higher.
            Assert.Equal(System.Math.Min(score + 50000, Manager.MAX_SCORE), Manager.Instance.Score);
        }

        [Fact]
        public void EachMissCostsAThousandUntilTheBonusIsGone() {
            // Player lamps on Left and Right; the test expects every knife to be missed, with no
            // 07_KnockDown.
            OneLane("Left", "Right");
            // 29 misses added by hand take the bonus from 30000 to 1000. Two real misses follow:
            // the first brings it to 0 and the second leaves it at 0 rather than -1000.
            for (int i = 0; i < 29; i++) Bonus.AddMissCount();
            Assert.Equal("1000", Text("addScoreText"));
            Assert.True(Host.StepUntil(() => Count("15_SwingTheBat") == 2));
            Assert.Equal("0", Text("addScoreText"));
            StepTo("NextStage");
            Assert.Equal(0, Count("07_KnockDown"));
            // Nothing is tallied: the score stays 0 and 20_AngerMax is never played.
            Assert.Equal(0, Manager.Instance.Score);
            Assert.DoesNotContain("20_AngerMax", Host.Played);
        }
    }
}
