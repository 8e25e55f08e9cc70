/*
 * Tests the boss fights end to end. Stage builds the persistent objects and the manager at stage
 * number 2, fades out, loads the scene and fades in. It then removes traps and the enemy waves
 * that do not bring the given enemy, and waits for the hero to be ready. Grab makes a grunt hold
 * the hero, so arrival tests can check that the grab is released. Fight plays frame by frame,
 * struggling out of grabs and punching, and records which of the boss's private flags were ever
 * true. The tests cover arrival through the generator and the lead-in scroll, the HP bar, both
 * chiefs' moves and deaths, and a start on the right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {

    public class BossTests : EngineTest {
        // The stage as the game loads it, the hero ready.
        static Player Stage(string scene, string wave = null) {
            Host.Build(() => {
                Scenes.Persistent();
                Scenes.Manager();
            });
            // Set before the first step. The fade out gets 31 steps, the one plus thirty that the
            // fade test needs for a full fade out, before the scene loads.
            Manager.Instance.StageNumber = 2;
            Host.Step();
            FadeController.Instance.FadeOut();
            Host.Step(31);
            SceneManager.LoadScene(scene);
            FadeController.Instance.FadeIn();
            // After one step in the new scene, objects are pruned. With ?. an object without an
            // EnemyGenerator gives null, and null == false is false, so it stays unless it has a
            // Trap. A generator is destroyed when none of its entries lists wave; with wave null,
            // that is every generator whose lists hold no null.
            Host.Step();
            // The fight alone: the stage's waves (but the one that brings wave) and traps are left out.
            foreach (var go in Host.Objects.Where(go => go.GetComponent<EnemyGenerator>()?.data.Any(d => d.enemys.Contains(wave)) == false || go.GetComponent<Trap>() != null))
                UnityEngine.Object.Destroy(go);
            var player = GameObject.Find("Player").GetComponent<Player>();
            // Allows up to 400 steps for the hero to be ready.
            Assert.True(Host.StepUntil(() => player.ready, 400));
            return player;
        }

        static Enemy[] Enemies() { return GameObject.FindGameObjectsWithTag("Enemy").Select(e => e.GetComponent<Enemy>()).ToArray(); }

        static Enemy Grab() {
            // A grunt at -3, marked as grabbing and listed in CatchManager as a grab in progress
            // would be; the arrival tests expect both to be cleared.
            var grunt = Spawn<Enemy>("Police_Club", -3f);
            grunt.catchAttack = true;
            CatchManager.Instance.catchEnemies.Add(grunt);
            return grunt;
        }

        // Frame by frame until done: the hero struggles free of a grab and, if he punches, walks up
        // to the boss and punches it. Gives the boss's states seen, by their flags.
        static HashSet<string> Fight(Player player, Enemy boss, Func<bool> done, bool punch, params string[] flags) {
            var seen = new HashSet<string>();
            // At most 3000 steps; if done is still false by then, the assertion after the loop
            // fails the test.
            for (int i = 0; i < 3000 && !done(); i++) {
                // Each flag is a private bool read by reflection before the step, so a state that
                // lasts a single frame is still seen.
                seen.UnionWith(flags.Where(f => (bool)Inspector.Get(boss, f)));
                // The hero walks right only while punching and while the boss is more than 1.7 to
                // his right.
                bool far = punch && boss.Position.x - player.Position.x > 1.7f;
                if (far) Host.Hold(KeyCode.RightArrow); else Host.Release(KeyCode.RightArrow);
                // && binds before ||, so X is pressed whenever the hero is bound, and otherwise
                // only when punching, close and not already mid-punch.
                if (player.bind || punch && !far && !player.punch) Host.Press(KeyCode.X);
                Host.Step();
            }
            Assert.True(done());
            return seen;
        }

        [Fact]
        public void OnceTheScrollStopsTheGeneratorBringsItsOnlyBossOnceFacingTheHeroAndReleasesTheGrab() {
            // The hero holds right until ScrollX passes 90, within 100 steps, and is then grabbed.
            // The grunt stays the only enemy until scrolling stops, within 20 steps.
            var player = Stage("Stage_4");
            Host.Hold(KeyCode.RightArrow);
            Assert.True(Host.StepUntil(() => player.ScrollX > 90f, 100));
            var grunt = Grab();
            Host.Step();
            Assert.Single(Enemies());
            Assert.True(Host.StepUntil(() => !StageProperties.Instance.CanScroll, 20));
            Host.Release(KeyCode.RightArrow);
            // The boss arrives at (7.5, -1.4, 0) with a negative x scale; the battle flag is on
            // and the grab has been released.
            var boss = Enemies().Single(e => e != grunt);
            Assert.Equal("PoliceR_Boss(Clone)", boss.name);
            Assert.True(boss.Position == new Vector3(7.5f, -1.4f, 0f));
            Assert.True(boss.Scale.x < 0f);
            Assert.True(Manager.Instance.BossBattle);
            Assert.False(grunt.catchAttack);
            Assert.Empty(CatchManager.Instance.catchEnemies);
            // In the bar test, 3 HP left of 6 gives 0.5, so the bar is the HP left over the HP at
            // SetBoss; 0.75 after 5 damage fits a boss of 20 HP. Two enemies after 30 steps means
            // no second boss came.
            boss.AddDamage(5);
            Host.Step(30);
            Assert.Equal(0.75f, GameObject.Find("BossHPBar").transform.localScale.x);
            Assert.Equal(2, Enemies().Length);
        }

        [Fact]
        public void NearTheEndTheLeadInScrollsTheHeroAndTheStandInThenBringsTheVisitsBossShuffledOnceARound() {
            // The LeadIn scene starts on the left with 100 passed to StageScene, and its lead-in
            // holds both chiefs.
            Host.Scene("LeadIn", () => {
                Scenes.StageScene("left", 100f);
                Scenes.LeadIn(Prefabs.PoliceBoss(), Prefabs.PoliceRBoss());
            });
            var player = Stage("LeadIn");
            // BPattern0 in PlayerPrefs keeps the chosen order between visits and is "0" or "1"
            // after the first visit.
            string left = PlayerPrefs.GetString("BPattern0");
            Assert.Contains(left, new[] { "0", "1" });
            var stand = GameObject.Find("BossObject");
            // The BossObject waits at (8.5, -1.4, 0) with an x scale of -1.
            Assert.Equal(new Vector3(8.5f, -1.4f, 0f), stand.transform.position);
            Assert.Equal(-1f, stand.transform.localScale.x);
            // A club left lying at -8 must be gone one step after the battle starts.
            var thrown = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefab/Club"));
            thrown.transform.position = new Vector3(-8f, -1.35f, 0f);
            var grunt = Grab();
            Host.Hold(KeyCode.RightArrow);
            Assert.True(Host.StepUntil(() => Manager.Instance.BossBattle, 100));
            // When the battle starts, ScrollX lies between 100 - 100/14 ≈ 92.86 and about 94.36.
            // Stop is on, and the hero and the BossObject both move at -5.25.
            Assert.InRange(player.ScrollX, 100f - 100f / 14f, 100f - 100f / 14f + 1.5f);
            Assert.True(Manager.Instance.Stop);
            Assert.Equal(-5.25f, player.Rigid.velocity.x);
            Assert.Equal(new Vector2(-5.25f, 0f), stand.GetComponent<Rigidbody2D>().velocity);
            Assert.False(grunt.catchAttack);
            Host.Step();
            Assert.True(thrown == null);
            float scroll = player.ScrollX;
            // One step with 0.02 as its second argument adds 1.3 to ScrollX, capped at 100: from
            // 93.0 it gives 94.3.
            Host.Step(1, 0.02f);
            Assert.Equal(Math.Min(100f, scroll + 1.3f), player.ScrollX, 3);
            // The BossObject stops within 10 steps, with ScrollX at 100 and its x below 8.
            Assert.True(Host.StepUntil(() => stand.GetComponent<Rigidbody2D>().velocity.x == 0f, 10));
            Assert.Equal(100f, player.ScrollX);
            Assert.True(stand.transform.position.x < 8f);
            // No boss appears after a 0.48 step; the next 0.02 step brings one at the BossObject's
            // place. Pattern "0" gives PoliceR_Boss and "1" gives Police_Boss. The BossObject is
            // then inactive and Stop is off.
            Host.Step(1, 0.48f);
            Assert.Single(Enemies());
            Host.Step(1, 0.02f);
            var boss = Enemies().Single(e => e != grunt);
            Assert.Equal(left == "0" ? "PoliceR_Boss(Clone)" : "Police_Boss(Clone)", boss.name);
            Assert.Equal(stand.transform.position, boss.Position);
            Assert.False(stand.activeInHierarchy);
            Assert.False(Manager.Instance.Stop);
            Assert.True(boss.Scale.x < 0f);

            // The next visit takes the boss left; the one after shuffles anew.
            SceneManager.LoadScene("LeadIn");
            Host.Step(2);
            // On the second visit the BossObject's sprite is the other chief and BPattern0 is
            // emptied; the third visit writes a new one-character pattern.
            Assert.Equal(left == "0" ? "Police_Boss" : "PoliceR_Boss", GameObject.Find("BossObject").GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal("", PlayerPrefs.GetString("BPattern0"));
            SceneManager.LoadScene("LeadIn");
            Host.Step(2);
            Assert.Equal(1, PlayerPrefs.GetString("BPattern0").Length);
        }

        [Fact]
        public void TheBossBarIsFullAtSetBossFollowsTheBossUntilDeleteBossAndTakesOnlyWidthsInRange() {
            StageTests.Ready();
            var bar = BossHPBar.Instance;
            Enemy boss = Spawn<Enemy>("Police_Club", -3f), next = Spawn<Enemy>("Police_Club", -3f);
            // 8 HP less 2 leaves 6 before SetBoss, yet the bar starts full: it counts from the HP
            // at SetBoss, so 3 more damage leaves 3 of 6, or 0.5.
            boss.SetHP(8);
            boss.AddDamage(2);
            bar.SetBoss(boss);
            Host.Step();
            Assert.Equal(1f, bar.transform.localScale.x);
            boss.AddDamage(3);
            Host.Step();
            Assert.Equal(0.5f, bar.transform.localScale.x);
            // After DeleteBoss, more damage leaves the bar at 0.5. Width ignores -0.2 and 7 but
            // takes 0, and SetBoss on a fresh grunt fills the bar again.
            bar.DeleteBoss();
            boss.AddDamage(1);
            Host.Step();
            Assert.Equal(0.5f, bar.Width);
            bar.Width = -0.2f;
            bar.Width = 7f;
            Assert.Equal(0.5f, bar.Width);
            bar.Width = 0f;
            Host.Step();
            Assert.Equal(0f, bar.transform.localScale.x);
            bar.SetBoss(next);
            Host.Step();
            Assert.Equal(1f, bar.transform.localScale.x);
        }

        [Fact]
        public void TheChiefComesInStageTwosWavesGrabsAndDrainsTillStruggledFreeStrikesBacksOffAndFallsToPunchesAsAGrunt() {
            // Stage 2 keeps only the waves that bring Police_Boss. The chief must be the first
            // enemy within 800 steps, and the generator is then removed so that no other enemy
            // comes.
            var player = Stage("Stage_2", "Police_Boss");
            Assert.True(Host.StepUntil(() => Enemies().Length == 1, 800));
            var boss = (PoliceBoss)Enemies()[0];
            Assert.Equal("Police_Boss", boss.name);
            UnityEngine.Object.Destroy(GameObject.Find("EnemyGenerator"));
            var flags = new[] { "attackWait", "attack", "catchWait", "catchAttack", "back", "backAfterWait" };
            // Once the chief grabs, 61 steps drain ceil(2 × (1 + AddDamageMagnification)) HP: a
            // magnification of 0.2 gives 2.4, rounded up to 3.
            Assert.True(Host.StepUntil(() => player.bind, 300));
            int hp = player.HP;
            Host.Step(61);
            Assert.Equal(hp - Mathf.CeilToInt(2 * (1f + Manager.Instance.AddDamageMagnification)), player.HP);
            // The hero stands still until the chief attacks, then punches until his HP is 0; all
            // six flags must have been seen.
            var seen = Fight(player, boss, () => boss.attack, false, flags);
            seen.UnionWith(Fight(player, boss, () => boss.HP == 0, true, flags));
            Assert.Equal(flags.Length, seen.Count);
            Host.Step();
            // At his death his script is disabled, a Dead component is added, 5000 points are
            // scored, a score pop-up appears and 04_Dead is not played. Within 200 steps he is
            // removed and the battle flag is off.
            Assert.False(boss.enabled);
            Assert.NotNull(boss.GetComponent<Dead>());
            Assert.Equal(5000, Manager.Instance.Score);
            Assert.NotNull(GameObject.Find("ScorePopUp(Clone)"));
            Assert.DoesNotContain("04_Dead", Host.Played);
            Assert.True(Host.StepUntil(() => boss == null, 200));
            Assert.False(Manager.Instance.BossBattle);

            // The stage ends in the lead-in's chief who throws.
            Host.Hold(KeyCode.RightArrow);
            Assert.True(Host.StepUntil(() => Enemies().Length == 1, 300));
            // The lead-in's chief is a PoliceRBoss; beating him brings StageClear(Clone) within
            // 200 steps.
            var last = (PoliceRBoss)Enemies()[0];
            Fight(player, last, () => last.HP == 0, true);
            Assert.True(Host.StepUntil(() => GameObject.Find("StageClear(Clone)") != null, 200));
        }

        [Fact]
        public void TheThrowingChiefThrowsGrabsSwingsIsKnockedBackAndHisDeathClearsTheStage() {
            var player = Stage("Stage_4");
            // Round 1 is set before he arrives, and he is expected to have 26 HP.
            Manager.Instance.Round = 1;
            Host.Hold(KeyCode.RightArrow);
            Assert.True(Host.StepUntil(() => Enemies().Length == 1, 200));
            Host.Release(KeyCode.RightArrow);
            var boss = (PoliceRBoss)Enemies()[0];
            Host.Step();
            Assert.Equal(26, boss.HP);
            // Knocked back 0.8 a hit, but not at the wall.
            float x = boss.Position.x;
            boss.AddDamage(1);
            Assert.Equal(x + 0.8f, boss.Position.x, 3);
            Host.Step();
            x = boss.Position.x;
            boss.AddDamage(1);
            // The second hit leaves x unchanged.
            Assert.Equal(x, boss.Position.x);
            var flags = new[] { "attackWait", "throwAttack", "attack", "catchWait", "catchAttack", "back", "backAfterWait" };
            // The hero stays passive until the chief's grab, by which time 03_Boomerang has
            // played, and that grab drains as the other chief's does. He stays passive again until
            // the chief attacks, then punches until HP 0; all seven flags must have been seen.
            var seen = Fight(player, boss, () => boss.catchAttack, false, flags);
            Assert.Contains("03_Boomerang", Host.Played);
            int hp = player.HP;
            Host.Step(61);
            Assert.Equal(hp - Mathf.CeilToInt(2 * (1f + Manager.Instance.AddDamageMagnification)), player.HP);
            seen.UnionWith(Fight(player, boss, () => boss.attack, false, flags));
            // A club spawned before the last round must be gone at his death.
            var thrown = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefab/Club"));
            seen.UnionWith(Fight(player, boss, () => boss.HP == 0, true, flags));
            Assert.Equal(flags.Length, seen.Count);
            Host.Step();
            Assert.False(boss.enabled);
            Assert.Equal(10000, Manager.Instance.Score);
            Assert.NotNull(GameObject.Find("ScorePopUp(Clone)"));
            Assert.Contains("04_Dead", Host.Played);
            Assert.False(Manager.Instance.BossBattle);
            // His death ends the battle and clears the manager's private _timerStart. It also
            // empties the bar, adds 10000 and plays 04_Dead. StageClear(Clone) is there once he is
            // removed.
            Assert.False((bool)Inspector.Get(Manager.Instance, "_timerStart"));
            Assert.True(thrown == null);
            Assert.Equal(0f, BossHPBar.Instance.transform.localScale.x);
            Assert.True(Host.StepUntil(() => boss == null, 200));
            Assert.NotNull(GameObject.Find("StageClear(Clone)"));
        }

        [Fact]
        public void TheThrowingChiefsCatchWaitThatTimesOutLeavesTheNextItsWholeWait() {
            var player = Stage("Stage_4");
            Host.Hold(KeyCode.RightArrow);
            Assert.True(Host.StepUntil(() => Enemies().Length == 1, 200));
            Host.Release(KeyCode.RightArrow);
            var boss = (PoliceRBoss)Enemies()[0];
            // The hero far off at the left wall: each catch wait after the chief backs off ends untouched.
            Host.Hold(KeyCode.LeftArrow);
            for (int i = 0; i < 2; i++) {
                // Each round waits for the back-off wait to end, forces catchWait and counts the
                // steps it lasts.
                Assert.True(Host.StepUntil(() => boss.backAfterWait, 300));
                Assert.True(Host.StepUntil(() => !boss.backAfterWait, 100));
                boss.catchWait = true;
                float wait = (float)Inspector.Get(boss, "_waitTime");
                int frames = 0;
                for (; boss.catchWait && frames < 100; frames++) Host.Step();
                // The count must lie between wait × 60 and one more: a _waitTime of 1.5 allows 90
                // or 91. The second round checks that the first timed-out wait left the next one
                // whole; the hero is never bound.
                Assert.InRange(frames, wait * 60f, wait * 60f + 1f);
                Assert.False(player.bind);
            }
        }

        [Fact]
        public void FromARightStartTheGeneratorAndTheLeadInBringTheirBossesOnTheLeftFacingRight() {
            // The scene starts on the right with 30 passed to StageScene and has a BossObject with
            // a body and a lead-in holding only PoliceR_Boss. Its BossGenerator has the BossObject
            // as rightPoint and a leftPoint at (-6, 0, 0).
            Host.Scene("Right", () => {
                Scenes.StageScene("right", 30f);
                var stand = new GameObject("BossObject");
                stand.AddComponent<Rigidbody2D>();
                var scroll = new GameObject("BossBattleScroll").AddComponent<BossBattleScroll>();
                // The stand-in is left unassigned: the lead-in finds it by its name.
                scroll.bossPrefab = new[] { Prefabs.PoliceRBoss() };
                new GameObject("BossGenerator").AddComponent<BossGenerator>().Set("_boss", new[] { Prefabs.PoliceBoss() })
                    .Set("rightPoint", stand).Set("leftPoint", new GameObject("LeftPoint") { transform = { position = new Vector3(-6f, 0f, 0f) } });
            });
            var player = Stage("Right");
            var stand = GameObject.Find("BossObject");
            // The lead-in has moved the BossObject to (-12, 0, 0) with an x scale of 1.
            Assert.Equal(new Vector3(-12f, 0f, 0f), stand.transform.position);
            Assert.Equal(1f, stand.transform.localScale.x);
            Host.Hold(KeyCode.LeftArrow);
            Assert.True(Host.StepUntil(() => Manager.Instance.BossBattle, 100));
            // Holding left, the battle starts with ScrollX between 30/14 - 1.5 ≈ 0.64 and 30/14 ≈
            // 2.14; a 0.02 step takes 1.3 off, floored at 0.
            Assert.InRange(player.ScrollX, 30f / 14f - 1.5f, 30f / 14f);
            float scroll = player.ScrollX;
            Host.Step(1, 0.02f);
            Assert.Equal(Math.Max(0f, scroll - 1.3f), player.ScrollX, 3);
            Assert.True(Host.StepUntil(() => Enemies().Length == 1, 10));
            // The generator's chief arrives within 10 steps at (-6, -1.4, 0), its y at -1.4 rather
            // than the point's 0. The lead-in's chief follows within 60 steps at the BossObject's
            // place, and both have a positive x scale.
            Assert.True(Enemies()[0].Position == new Vector3(-6f, -1.4f, 0f));
            Assert.True(Host.StepUntil(() => Enemies().Length == 2, 60));
            Assert.True(Enemies().All(e => e.Scale.x > 0f));
            Assert.Equal(stand.transform.position, Enemies().Single(e => e is PoliceRBoss).Position);
        }
    }
}
