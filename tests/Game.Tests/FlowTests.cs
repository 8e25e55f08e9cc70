/*
 * Exercises the game's scene flow: lost lives, time over, stage advance, stories, both pause
 * menus, stage clear and result, death, and two scripted runs of the program itself. Most tests
 * call Stage to set up the persistent objects and Stage_1, then act on Manager.Instance and step
 * frames. They check the active scene, Manager's counters, the high score in PlayerPrefs, played
 * sounds and UI text. Menus are driven by key presses. The last two tests feed typed commands to
 * Program.Main and read the lines it prints. Where a save's timing matters, the high-score key is
 * deleted first and watched frame by frame.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {

    public class FlowTests : EngineTest {
        /// <summary>
        /// Persistent objects first, then Stage_1; the two steps let the load finish before the
        /// manager is returned.
        /// </summary>
        static Manager Stage() {
            Host.Build(Scenes.Persistent);
            SceneManager.LoadScene("Stage_1");
            Host.Step(2);
            return Manager.Instance;
        }

        static bool Shown(string text) {
            // Matches only active, enabled Text whose content is exactly the given string, so
            // hidden menus and labels fail.
            return Host.Objects.Any(go => go.activeInHierarchy && go.GetComponent<UnityEngine.UI.Text>() is var t && t != null && t.enabled && t.text == text);
        }

        [Fact]
        public void ALifeLostShowsTheLivesLeftThenTheStageAgain() {
            var manager = Stage();
            manager.AddScore(300);
            Host.Step();
            // Over still costs a life with SceneLoad and BossBattle set, 2 → 1, and saves the 300
            // as the high score.
            manager.SceneLoad = manager.BossBattle = true;
            manager.Over();
            Assert.Equal(1, manager.Remaining);
            Assert.Equal(300, PlayerPrefs.GetInt(Manager.HIGH_SCORE_KEY));
            // These 200 points come after the loss, and they are in the high score of 500 once
            // ShowRemaining is up.
            manager.AddScore(200);
            // Stage_1 stays for 175 frames, then ShowRemaining comes within 40.
            Host.Step(175);
            Assert.Equal("Stage_1", Host.ActiveScene);
            StepTo("ShowRemaining", 40);
            Host.Step(2);
            Assert.Equal(500, PlayerPrefs.GetInt(Manager.HIGH_SCORE_KEY));
            Assert.True(Shown("1"));
            StepTo("Stage_1", 150);
            // Back in Stage_1, the timer is reset to 500 and both flags are cleared.
            Assert.Equal(500, manager.StageTime);
            Assert.False(manager.SceneLoad || manager.BossBattle);
        }

        [Fact]
        public void TheStageTimeDecidesTimeOverAndTheStageCanBeReloaded() {
            var manager = Stage();
            manager.TimerStart();
            // Steps with a larger time per frame so the stage timer runs down to 0.
            Host.Step(500, 0.5f);
            Assert.Equal(0, manager.StageTime);
            StepTo("TimeOver", 400);
            StepTo("Stage_1", 150);
            Assert.Equal(500, manager.StageTime);

            // ReturnNowStage reloads the stage: the old Player survives 170 frames, is gone by
            // frame 182, and SceneLoad ends false.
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
            // The first Over leaves one life; its remaining-scene loader is destroyed so that the
            // second Over runs inside this stage.
            UnityEngine.Object.Destroy(GameObject.Find("LoadRemainingScene(Clone)"));
            manager.AddScore(700);
            manager.Over();
            Assert.NotNull(GameObject.Find("GameOver(Clone)"));
            Assert.Equal("08_Laugh", Host.Played.Last());
            // The key is removed to watch the save: absent after 239 frames, 700 by frame 243.
            PlayerPrefs.DeleteKey(Manager.HIGH_SCORE_KEY);
            Host.Step(239);
            Assert.False(PlayerPrefs.HasKey(Manager.HIGH_SCORE_KEY));
            Host.Step(4);
            Assert.Equal(700, PlayerPrefs.GetInt(Manager.HIGH_SCORE_KEY));
            StepTo("Title", 40);
            // At the title the manager is gone and no sound effect is playing.
            Assert.True(Manager.Instance == null);
            Assert.False(SoundManager.Instance.IsPlaySE());
        }

        [Fact]
        public void NextStageCountsTheStageUpThenLoadsItsStory() {
            var manager = Stage();
            manager.TimerStart();
            Host.Step(60);
            SceneManager.LoadScene("NextStage");
            Host.Step(2);
            // NextStage raises StageNumber 1 → 2 within two frames, holds for 175 frames, then
            // opens Story_2 with the time back at 500.
            Assert.Equal(2, manager.StageNumber);
            Host.Step(175);
            Assert.Equal("NextStage", Host.ActiveScene);
            StepTo("Story_2", 40);
            Assert.Equal(500, manager.StageTime);
        }

        [Fact]
        public void AfterTheLastStageTheRoundGoesUpAndAStageWithoutStoryLoadsItself() {
            var manager = Stage();
            manager.StageNumber = 7;
            SceneManager.LoadScene("NextStage");
            Host.Step(2);
            // After stage 7: stage 1, round 0 → 1, and a damage multiplier of 0.2.
            Assert.Equal((1, 1, 0.2f), (manager.StageNumber, manager.Round, manager.AddDamageMagnification));
            StepTo("Story_1", 300);
            // From stage 2 the count goes to 3, and Bonus_1 loads directly instead of a story.
            manager.StageNumber = 2;
            SceneManager.LoadScene("NextStage");
            StepTo("Bonus_1", 300);
            Assert.Equal(3, manager.StageNumber);
        }

        /// <summary>
        /// Takes a frame count and, with no key given, presses X, the advance key; the story tests
        /// use it with Press(2).
        /// </summary>
        static void Press(int frames = 1) {
            Host.Press(KeyCode.X);
            Host.Step(frames);
        }

        [Fact]
        public void TheStoryTypesItsLinesAndGoesOnToTheStage() {
            var manager = Stage();
            manager.StageNumber = 2;
            // The story's speeds are read where a comma marks decimals.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try {
                SceneManager.LoadScene("Story_2");
                Host.Step(2);
            } finally {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
            var photo = GameObject.Find("ScenePhoto").GetComponent<SpriteRenderer>();
            var marker = GameObject.Find("NextMarker").GetComponent<UnityEngine.UI.Image>();
            Host.Step(12);
            // Twelve frames type four letters.
            Assert.Equal("Firs", Text("Message"));
            // X mid-line completes it at once. The next-marker stays hidden until 12 frames later.
            Press();
            Assert.Equal("First line.", Text("Message"));
            Assert.False(marker.enabled);
            Host.Step(12);
            Assert.True(marker.enabled);
            Host.Played.Clear();
            Press();
            // X on a finished line plays 14_Score and keeps photo 1.
            Assert.Equal(new[] { "14_Score" }, Host.Played);
            Assert.Equal("Photo_1", photo.sprite.name);
            Host.Step(8);
            // The second line types three letters in 8 frames and one more in the next 6.
            Assert.Equal("Sec", Text("Message"));
            Host.Step(6);
            Assert.Equal("Seco", Text("Message"));
            // The first press completes the second line and the next advances to a third line,
            // which shows photo 2.
            Press(2);
            Press(2);
            Assert.Equal("Photo_2", photo.sprite.name);
            Assert.Equal("T", Text("Message"));
            // Two more presses end the story. It is still active until Stage_2 loads within 40
            // frames.
            Press(2);
            Press();
            Assert.Equal("Story_2", Host.ActiveScene);
            StepTo("Stage_2", 40);
        }

        [Fact]
        public void TheStoryAfterAStageLeadsToTheNextOrTheEnd() {
            var manager = Stage();
            // StageNumber and Round choose where the after-stage story leads: stage 1 to
            // NextStage, stage 7 to Finish, and stage 7 in round 4 to Finish_Secret.
            foreach (var (stage, round, next) in new[] { (1, 0, "NextStage"), (7, 0, "Finish"), (7, 4, "Finish_Secret") }) {
                // Each pass waits until the fade is fully in before the next load.
                Assert.True(Host.StepUntil(() => FadeController.Instance.IsFullIn()));
                manager.StageNumber = stage;
                manager.Round = round;
                SceneManager.LoadScene("Story_1_After");
                Host.Step(2);
                // Six presses of two frames each get through the story's lines.
                for (int i = 0; i < 6; i++) Press(2);
                StepTo(next, 40);
            }

            // In an empty scene, a MessageDraw given only a Text destroys itself within one frame.
            SceneManager.LoadScene("Empty");
            Host.Step();
            MessageDraw draw = null;
            Host.Build(() => draw = new GameObject("MessageDraw").AddComponent<MessageDraw>()
                .Set("_text", Prefabs.UI("Message").GetComponent<UnityEngine.UI.Text>()));
            Host.Step();
            Assert.True(draw == null);
        }

        [Fact]
        public void EscapePausesTheStageAndTitleLeavesIt() {
            var manager = Stage();
            SoundManager.Instance.PlayBGM("21_Koganetan_BGM");
            Press(KeyCode.Escape);
            // Escape sets the time scale to 0, shows Pause and Resume and stops the BGM; Escape
            // again undoes each.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Shown("Pause") && Shown("Resume"));
            Assert.False(SoundManager.Instance.IsPlayBGM());
            Press(KeyCode.Escape);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Shown("Pause") || Shown("Resume"));
            Assert.True(SoundManager.Instance.IsPlayBGM());

            // Down once, then X, picks the second entry. It returns to the title with the time
            // scale back at 1 and SceneLoad on.
            Press(KeyCode.Escape);
            Press(KeyCode.DownArrow);
            Press(KeyCode.X);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(manager.SceneLoad);
            StepTo("Title", 40);
            Assert.True(Manager.Instance == null);
        }

        [Theory]
        [InlineData(RuntimePlatform.WindowsPlayer, true)]
        [InlineData(RuntimePlatform.LinuxPlayer, false)]
        public void ThePauseMenuResumesQuitsOnDesktopsAndWaitsOutSceneLoads(RuntimePlatform platform, bool quits) {
            // The platform is set before the stage loads.
            Host.Platform(platform);
            var manager = Stage();
            Press(KeyCode.Escape);
            // X on the first entry resumes.
            Press(KeyCode.X);
            Host.Step();
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Shown("Resume"));

            manager.AddScore(900);
            Host.Step();
            Press(KeyCode.Escape);
            Press(KeyCode.DownArrow);
            Press(KeyCode.DownArrow);
            // Two downs reach the third entry. On Windows it requests quit and saves the 900; on
            // Linux neither happens, so the high score stays 0.
            Press(KeyCode.X);
            Assert.Equal(quits, Host.QuitRequested);
            Assert.Equal(quits ? 900 : 0, PlayerPrefs.GetInt(Manager.HIGH_SCORE_KEY));
            Press(KeyCode.Escape);

            // During a scene load, Escape does not pause.
            manager.SceneLoad = true;
            Press(KeyCode.Escape);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Shown("Resume"));
        }

        /// <summary>
        /// GamePause built alone beside a Manager, after the persistent objects have had a frame.
        /// </summary>
        static GamePause GamePause() {
            Host.Build(Scenes.Persistent);
            Host.Step();
            GamePause pause = null;
            Host.Build(() => {
                Scenes.Manager();
                pause = Scenes.GamePause();
            });
            Host.Step();
            return pause;
        }

        [Fact]
        public void GamePauseMovesItsCursorAndGoesBackToTheTitle() {
            var pause = GamePause();
            var cursor = (RectTransform)pause.cursor.transform;
            SoundManager.Instance.PlayBGM("21_Koganetan_BGM");
            Press(KeyCode.Escape);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(pause.background.enabled && pause.useObject.All(go => go.activeInHierarchy));
            Assert.False(SoundManager.Instance.IsPlayBGM());
            Press(KeyCode.UpArrow);
            // The cursor starts at 0 and moves 60 per entry downward. Up at the top stays at 0,
            // and three downs stop at -120, the third entry.
            Assert.Equal(0f, cursor.anchoredPosition.y);
            for (int i = 0; i < 3; i++) Press(KeyCode.DownArrow);
            Assert.Equal(-120f, cursor.anchoredPosition.y);
            Press(KeyCode.UpArrow);
            Assert.Equal(-60f, cursor.anchoredPosition.y);
            Manager.Instance.AddScore(400);
            // X on the second entry returns to the title and saves the 400.
            Press(KeyCode.X);
            Assert.Equal(1f, Time.timeScale);
            StepTo("Title", 40);
            Assert.True(Manager.Instance == null);
            Assert.Equal(400, PlayerPrefs.GetInt(Manager.HIGH_SCORE_KEY));
        }

        [Fact]
        public void GamePauseResumesOnTheFirstEntryAndQuitsOnTheLast() {
            var pause = GamePause();
            Press(KeyCode.Escape);
            Press(KeyCode.X);
            Assert.Equal(1f, Time.timeScale);
            // Resuming hides the background and every object in useObject.
            Assert.False(pause.background.enabled || pause.useObject.Any(go => go.activeInHierarchy));
            // Escape twice opens the menu and closes it again.
            Press(KeyCode.Escape);
            Press(KeyCode.Escape);
            Assert.Equal(1f, Time.timeScale);
            Press(KeyCode.Escape);
            Press(KeyCode.DownArrow);
            Press(KeyCode.DownArrow);
            Press(KeyCode.X);
            // The third entry requests quit.
            Assert.True(Host.QuitRequested);
        }

        /// <summary>
        /// Two frames let the stage's Player start before it is looked up.
        /// </summary>
        static Player Hud() {
            Host.Step(2);
            return GameObject.Find("Player").GetComponent<Player>();
        }

        /// <summary>
        /// Searches all of Host.Objects by name and returns null when nothing matches.
        /// </summary>
        static GameObject Find(string name) { return Host.Objects.FirstOrDefault(go => go.name == name); }

        [Fact]
        public void ThePlayerAtTheStageEndClearsItAndTheResultFollowsTheSound() {
            var manager = Stage();
            var player = Hud();
            manager.TimerStart();
            SoundManager.Instance.PlayBGM("21_Koganetan_BGM");
            manager.BossBattle = true;
            player.transform.position = new Vector3(Scenes.WallX - 1f, Player.ON_GROUND_Y, 0f);
            // At the wall during a boss battle nothing happens. With BossBattle off, the clear
            // starts within two frames: SceneLoad on, BGM off, StageClear shown, the clear jingle
            // played last.
            Host.Step(3);
            Assert.False(manager.SceneLoad);
            manager.BossBattle = false;
            Host.Step(2);
            Assert.True(manager.SceneLoad);
            Assert.False(SoundManager.Instance.IsPlayBGM());
            Assert.NotNull(Find("StageClear(Clone)"));
            Assert.Equal("22_Koganetan_Clear", Host.Played.Last());
            int time = manager.StageTime;
            // Clearing SceneLoad does not restart the timer. StageResult appears between 50 and 65
            // frames later.
            manager.SceneLoad = false;
            Host.Step(50);
            Assert.Equal(time, manager.StageTime);
            Assert.False(manager.SceneLoad);
            Assert.Null(Find("StageResult(Clone)"));
            Host.Step(15);
            Assert.NotNull(Find("StageResult(Clone)"));
        }

        [Fact]
        public void TheResultAddsHpAndTimeToTheScoreThenTheStoryAfterLoads() {
            var manager = Stage();
            var player = Hud();
            player.AddDamage(30);
            manager.AddScore(1000);
            UnityEngine.Object.Instantiate(CommonObjects.GetResource("StageClear"));
            Assert.True(Host.StepUntil(() => Find("StageResult(Clone)") != null, 90));
            var result = Find("StageResult(Clone)").GetComponent<StageResult>();
            Host.Step(2);
            // HP is 50 - 30 = 20. Two frames count 2 HP at 125 each, and the shown time drops from
            // 500 to 492.
            Assert.Equal(1000 + 2 * 125, manager.Score);
            Assert.Equal(492, StageTime.Instance.ShowStageTime);
            Host.Step(20);
            Assert.InRange(HPBar.Instance.transform.localScale.x, 0.1f, 0.35f);
            Assert.Contains("14_Score", Host.Played);
            Assert.True(Host.StepUntil(() => result.finish, 110));
            // The final score is 1000 + 20 HP × 500 + 500 time × 10 = 16000.
            Assert.Equal(1000 + 20 * 500 + 500 * 10, manager.Score);
            Assert.Equal(0, StageTime.Instance.ShowStageTime);
            Host.Step(55);
            Assert.Equal("Stage_1", Host.ActiveScene);
            StepTo("Story_1_After", 40);
            Assert.Equal(16000, PlayerPrefs.GetInt(Manager.HIGH_SCORE_KEY));
        }

        [Fact]
        public void PunchSkipsTheCountAndTheScoreStopsAtTheCap() {
            var manager = Stage();
            Hud();
            // 990000 plus 50 × 500 and 500 × 10 is 1020000. X jumps to the end, empties the HP bar
            // and leaves the score at MAX_SCORE.
            manager.AddScore(990000);
            UnityEngine.Object.Instantiate(CommonObjects.GetResource("StageClear"));
            Assert.True(Host.StepUntil(() => Find("StageResult(Clone)") != null, 90));
            var result = Find("StageResult(Clone)").GetComponent<StageResult>();
            Host.Step(2);
            Press(KeyCode.X);
            Assert.Equal(Manager.MAX_SCORE, manager.Score);
            Assert.Equal(0f, HPBar.Instance.transform.localScale.x);
            Host.Step();
            Assert.True(result.finish);
        }

        [Fact]
        public void TheDeadPlayerFallsOutOfTheStageAndTriesItAgain() {
            var manager = Stage();
            var player = GameObject.Find("Player").GetComponent<Player>();
            Assert.True(Host.StepUntil(() => player.ready, 600));
            SoundManager.Instance.PlayBGM("21_Koganetan_BGM");
            // Full damage kills at once: dead, SceneLoad on, 04_Dead played last, BGM off, the
            // died text opaque.
            player.AddDamage(Player.MAX_HP);
            Host.Step();
            Assert.True(player.IsDead && manager.SceneLoad);
            Assert.Equal("04_Dead", Host.Played.Last());
            Assert.False(SoundManager.Instance.IsPlayBGM());
            Assert.Equal(1f, DiedText.Instance.GetComponent<UnityEngine.UI.Text>().color.a);
            int time = manager.StageTime;
            // The body falls below the ground with the timer frozen, moving at 5 opposite its
            // facing.
            Assert.True(Host.StepUntil(() => player.transform.position.y < Player.ON_GROUND_Y - 1f, 60));
            Assert.Equal(time, manager.StageTime);
            Assert.Equal(-5f * (int)player.direction, player.Rigid.velocity.x);
            Assert.Equal(2, manager.Remaining);
            // One life goes during the fall, 2 → 1, and no more in the next 60 frames.
            Assert.True(Host.StepUntil(() => manager.Remaining == 1, 60));
            Host.Step(60);
            Assert.Equal(1, manager.Remaining);
            StepTo("ShowRemaining", 240);
            StepTo("Stage_1", 150);
        }

        [Fact]
        public void TimeUpKillsTheLastLifeWithoutTextAndDeadEnemiesFallAway() {
            var manager = Stage();
            // The last life is lost to time-up, so the hero dies and no DiedText appears.
            manager.Over();
            UnityEngine.Object.Destroy(GameObject.Find("LoadRemainingScene(Clone)"));
            manager.TimerStart();
            Host.Step(500, 0.5f);
            Host.Step();
            Assert.True(GameObject.Find("Player").GetComponent<Player>().IsDead);
            Assert.True(DiedText.Instance == null);

            GameObject enemy = null;
            // A bare body carrying Dead falls away and is destroyed within 120 frames.
            Host.Build(() => {
                enemy = new GameObject("Enemy");
                enemy.AddComponent<Rigidbody2D>();
                enemy.AddComponent<BoxCollider2D>();
                enemy.AddComponent<Dead>();
            });
            Host.Step(120);
            Assert.True(enemy == null);
            Assert.Equal(0, manager.Remaining);
        }

        /// <summary>
        /// Each printed line is trimmed so that line endings and padding do not affect the
        /// comparisons.
        /// </summary>
        static string[] Lines(string commands) { return Play(commands).Split('\n').Select(l => l.Trim()).ToArray(); }

        [Fact]
        public void TheStartGoesFromADeathThroughTheLivesLeftBackIntoTheStage() {
            // Skips the logo, starts the game, kills the hero through the Debug clicks, then
            // follows the life loss.
            var lines = Lines("press Escape\nstep 100\npress X\nstep 500\nclick Debug\nclick Player : Instance dead\nstep 300\nstep 120\nstep 60\n").ToList();
            int shown = lines.IndexOf("scene: ShowRemaining");
            // The line after the ShowRemaining scene line is the text it shows.
            Assert.Equal("text: 1", lines[shown + 1]);
            Assert.Equal("scene: Stage_1", lines[lines.FindLastIndex(l => l.StartsWith("scene: "))]);
            // The last manager line shows one life left and the timer reset to 500.
            Assert.Contains("lives=1 stage=1 round=0 time=500", lines.Last(l => l.StartsWith("manager: ")));
        }

        [Fact]
        public void TheStartGoesFromAClearThroughTheResultAndTheStoriesToTheNextStage() {
            // Right through stage 1 punching, with the rocket punch when it is full, then on through
            // the result and the stories, whose lines the punches skip.
            string punches = string.Concat(Enumerable.Repeat("press X\nstep 2\npress Z\nstep 2\n", 400));
            var lines = Lines("press Escape\nstep 200\npress X\nstep 500\nhold RightArrow\n" + punches);
            // Distinct keeps first appearances in order, so the run must pass these seven scenes
            // in exactly this sequence.
            var scenes = lines.Where(l => l.StartsWith("scene: ")).Select(l => l.Substring(7)).Distinct().ToArray();
            Assert.Equal(new[] { "Logo", "Title", "Stage_1", "Story_1_After", "NextStage", "Story_2", "Stage_2" }, scenes);
            Assert.Contains("stage=2", lines.Last(l => l.StartsWith("manager: ")));
        }
    }
}
