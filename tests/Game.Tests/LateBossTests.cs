/*
 * Plays whole boss fights through the simulated host. End loads a stage, waits for the hero and
 * holds right until scrolling stops. Boss then waits for the Enemy-tagged object and returns its
 * component, from a real stage or from a short "Boss" scene built around one prefab. Through steps
 * until the boss's private "_nowState" reaches each given state in turn, which pins down the order
 * of its pattern. PunchDown ends each fight and checks what a boss's death does to score, sound,
 * the battle flag, thrown objects, the HP bar, the timer and the stage clear. Each test checks one
 * boss's own moves in between.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests {

    public class LateBossTests : EngineTest {
        // The stage as the game loads it, the hero ready; held right, he scrolls to its end.
        static Player End(string scene) {
            var player = StageTests.Stage(scene);
            // The hero gets up to 400 frames to become ready and 900 to reach the stage's end.
            Assert.True(Host.StepUntil(() => player.ready, 400));
            Host.Hold(KeyCode.RightArrow);
            Assert.True(Host.StepUntil(() => !StageProperties.Instance.CanScroll, 900));
            Host.Release(KeyCode.RightArrow);
            return player;
        }

        // The boss that comes at the stage's end.
        static T Boss<T>(string scene, out Player player) where T : Enemy {
            player = End(scene);
            // The boss has to appear within two frames of the scroll stopping.
            Assert.True(Host.StepUntil(() => GameObject.FindWithTag("Enemy") != null, 2));
            return GameObject.FindWithTag("Enemy").GetComponent<T>();
        }

        // A short stage that ends in this boss.
        static T Boss<T>(Func<GameObject> prefab, out Player player) where T : Enemy {
            Host.Scene("Boss", () => {
                Scenes.StageScene("left", 30f);
                // The prefab is created inside the scene builder, so it is made when the scene
                // loads.
                Scenes.BossStage(prefab());
            });
            return Boss<T>("Boss", out player);
        }

        static void Through(Enemy boss, params object[] states) {
            foreach (var state in states)
                Assert.True(Host.StepUntil(() => Inspector.Get(boss, "_nowState").Equals(state), 900), "never " + state);
        }

        // Low on HP, the boss is punched down by the hero, who walks up to it and punches from
        // just out of its reach; felled, it stops where it stood; BossDead scores, sounds, ends the
        // battle, stops the timer, clears what was thrown and the bar; once its body has fallen
        // away, the stage is clear.
        static void PunchDown(Enemy boss, Player player, int score) {
            // HP is set to 2 so that a few landed punches finish the boss.
            boss.SetHP(2);
            for (int i = 0; i < 1200 && boss.HP > 0; i++) {
                // For up to 1200 frames while the boss lives, the hero walks toward it until
                // within 2.3 units, then stands and presses X every 20th frame.
                var toward = boss.Position.x < player.Position.x ? KeyCode.LeftArrow : KeyCode.RightArrow;
                if (Mathf.Abs(boss.Position.x - player.Position.x) > 2.3f) Host.Hold(toward);
                else {
                    Host.Release(KeyCode.LeftArrow);
                    Host.Release(KeyCode.RightArrow);
                    if (i % 20 == 0) Host.Press(KeyCode.X);
                }
                Host.Step();
            }
            Host.Release(KeyCode.LeftArrow);
            Host.Release(KeyCode.RightArrow);
            // The position is recorded so the next frame can show that the felled boss doesn't
            // move.
            float x = boss.Position.x;
            Host.Step();
            Assert.Equal(0, boss.HP);
            Assert.Equal(x, boss.Position.x);
            Assert.Equal(score, Manager.Instance.Score);
            Assert.NotNull(GameObject.Find("ScorePopUp(Clone)"));
            Assert.Contains("04_Dead", Host.Played);
            Assert.False(Manager.Instance.BossBattle);
            Assert.Empty(GameObject.FindGameObjectsWithTag("ThrowObject"));
            Assert.Null(Inspector.Get(BossHPBar.Instance, "_boss"));
            // The timer is read after the fall, and it must be unchanged when the stage clear
            // appears.
            int time = Manager.Instance.StageTime;
            Assert.True(Host.StepUntil(() => GameObject.Find("StageClear(Clone)") != null, 300));
            // Unity's equality makes a destroyed object compare equal to null.
            Assert.True(boss == null);
            Assert.Equal(time, Manager.Instance.StageTime);
        }

        [Fact]
        public void TsuwabukiSwingsThrowsItsClubTeleportsFromTheWallAndFallsToTheStageClear() {
            var boss = Boss<Tsuwabuki>("Stage_3", out var player);
            // The boss stands at x 7 facing left (negative x scale), and its bar starts full.
            Assert.True(boss.Position.x == 7f && boss.Scale.x < 0f);
            Assert.Equal(1f, GameObject.Find("BossHPBar").transform.localScale.x);
            Host.Hold(KeyCode.RightArrow);
            // The hero walks in past x 3, and the boss then goes through its moves in the order
            // listed.
            Assert.True(Host.StepUntil(() => player.Position.x > 3f, 120));
            Host.Release(KeyCode.RightArrow);
            Through(boss, Tsuwabuki.State.FrontMove, Tsuwabuki.State.Attack, Tsuwabuki.State.BackMove, Tsuwabuki.State.UpAttack);
            Assert.Contains("15_SwingTheBat", Host.Played);
            Through(boss, Tsuwabuki.State.DownAttack);
            Assert.True(Host.StepUntil(() => GameObject.Find("Club(Clone)") != null, 60));
            Through(boss, Tsuwabuki.State.Teleportation);
            Host.Step();
            // The teleport puts the boss at x -9 and leaves a shadow object.
            Assert.Equal(-9f, boss.Position.x);
            Assert.NotNull(GameObject.Find("Tsuwabuki_Shadow(Clone)"));
            int hp = boss.HP;
            // A hit at this point doesn't lower its HP.
            boss.AddDamage(1);
            Assert.Equal(hp, boss.HP);
            Through(boss, Tsuwabuki.State.Wait);
            PunchDown(boss, player, 10000);
        }

        [Fact]
        public void MatobaiStepsShootsPushesBackFromTheWallKicksAndShootsAtASlant() {
            var boss = Boss<Matobai>(() => Prefabs.Matobai(), out var player);
            Host.Hold(KeyCode.RightArrow);
            Assert.True(Host.StepUntil(() => player.Position.x > 5f, 120));
            Host.Release(KeyCode.RightArrow);
            Through(boss, Matobai.State.BackStep);
            Assert.True(Host.StepUntil(() => boss.Animator.GetCurrentAnimatorStateInfo(0).IsName("Step"), 10));
            int hp = player.HP;
            Through(boss, Matobai.State.ThrowAttack);
            // It throws from within one unit of the wall.
            Assert.True(boss.Position.x > Scenes.WallX - 1f);
            Assert.NotNull(GameObject.Find("BulletShootEffect(Clone)"));
            Assert.Equal("06_Knife", Host.Played.Last());
            // The bullet flies left at 10 units a second and costs the hero 1 HP.
            Assert.Equal(-10f, GameObject.Find("Bullet(Clone)").GetComponent<Rigidbody2D>().velocity.x);
            Assert.True(Host.StepUntil(() => player.HP == hp - 1, 30));
            // The hero comes up to the boss at the wall, then to its kick's reach.
            Host.Step(20);
            // Twenty frames on, the hero is set 1.8 units left of the boss, close enough for the
            // push-back.
            player.PosX = boss.Position.x - 1.8f;
            Through(boss, Matobai.State.PushBackAttack);
            Assert.True(Host.StepUntil(() => player.pushBack, 30));
            Through(boss, Matobai.State.FrontStep);
            // The front step is over once the boss's vertical speed is 0.
            Assert.True(Host.StepUntil(() => boss.Rigid.velocity.y == 0f, 60));
            // At 2.3 units the kick reaches, and it costs the hero 6 HP.
            player.PosX = boss.Position.x - 2.3f;
            hp = player.HP;
            Through(boss, Matobai.State.Attack);
            Assert.True(Host.StepUntil(() => player.HP == hp - 6, 30));
            // Its shots down at a slant fly at 12 degrees below level, and vanish on the ground.
            Assert.True(Host.StepUntil(() => GameObject.Find("DiagonallyBullet(Clone)") != null, 900));
            var slant = GameObject.Find("DiagonallyBullet(Clone)");
            var velocity = slant.GetComponent<Rigidbody2D>().velocity;
            // Atan2 over the absolute x speed gives the angle below level whichever way the bullet
            // flies: -12 degrees is about -0.209 radians, compared to three places.
            Assert.Equal(-12f * Mathf.Deg2Rad, Math.Atan2(velocity.y, Math.Abs(velocity.x)), 3);
            Assert.True(Host.StepUntil(() => slant == null, 60));
            PunchDown(boss, player, 10000);
        }

        [Fact]
        public void AFakeMatobaiFallsWithSmokeAndGoesWithoutStoppingTheTimer() {
            // Passing true builds the fake; it is dealt its whole HP at once 30 frames in.
            var boss = Boss<Matobai>(() => Prefabs.Matobai(true), out _);
            Host.Step(30);
            boss.AddDamage(boss.HP);
            Host.Step(2);
            Assert.False(boss.enabled);
            Assert.NotNull(GameObject.Find("Smoke(Clone)"));
            Assert.NotNull(boss.GetComponent<Dead>());
            Assert.Equal(10000, Manager.Instance.Score);
            Assert.False(Manager.Instance.BossBattle);
            Assert.Contains("04_Dead", Host.Played);
            int time = Manager.Instance.StageTime;
            Assert.True(Host.StepUntil(() => boss == null, 300));
            // Unlike a real boss, the fake leaves the timer running, and StageTime is lower once
            // it has gone.
            Assert.True(Manager.Instance.StageTime < time);
            Assert.NotNull(GameObject.Find("StageClear(Clone)"));
        }

        [Fact]
        public void ArabashiriThrowsLasersStraightAndAtASlantDashesFromTheWallLeavingAfterimagesAndSteps() {
            var boss = Boss<Arabashiri>(() => Prefabs.Arabashiri(), out var player);
            Through(boss, Arabashiri.ActionState.BackStep, Arabashiri.ActionState.ThrowAttack);
            // The throw plays "03_Boomerang", from within one unit of the wall.
            Assert.Equal("03_Boomerang", Host.Played.Last());
            Assert.True(boss.Position.x > Scenes.WallX - 1f);
            Through(boss, Arabashiri.ActionState.FastMovement);
            Host.Step(2);
            // The dash moves left at 50 units a second and leaves an afterimage; a hit during it
            // doesn't lower HP.
            Assert.Equal(-50f, boss.Rigid.velocity.x);
            Assert.NotNull(GameObject.Find("Arabashiri_Fade(Clone)"));
            int hp = boss.HP;
            boss.AddDamage(1);
            Assert.Equal(hp, boss.HP);
            Through(boss, Arabashiri.ActionState.Wait);
            // The dash ends left of x 0 in the Idle animation, and then the pattern steps forward,
            // throws and steps back.
            Assert.True(boss.Position.x < 0f);
            Assert.True(boss.Animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
            Through(boss, Arabashiri.ActionState.FrontStep, Arabashiri.ActionState.ThrowAttack, Arabashiri.ActionState.BackStep);
            Assert.True(Host.StepUntil(() => boss.Animator.GetCurrentAnimatorStateInfo(0).IsName("Step"), 10));
            // Each kind of throw: the straight laser hurts the hero; the one at a slant shrinks
            // on the ground and goes.
            hp = player.HP;
            // Up to 900 frames are allowed until a straight laser exists and the hero has lost HP.
            Assert.True(Host.StepUntil(() => GameObject.Find("Laser(Clone)") != null && player.HP < hp, 900));
            Assert.True(Host.StepUntil(() => GameObject.Find("DiagonallyLaser(Clone)") != null, 900));
            var slant = GameObject.Find("DiagonallyLaser(Clone)").GetComponent<BoxCollider2D>();
            // The slanted laser's collider narrows below 1.6 within 30 frames and is gone within
            // 10 more.
            Assert.True(Host.StepUntil(() => slant.size.x < 1.6f, 30));
            Assert.True(Host.StepUntil(() => slant == null, 10));
            PunchDown(boss, player, 10000);
        }

        [Fact]
        public void ZetsubiSwingsTeleportsBehindItselfAndBehindTheHeroIsPushedAndKnockedBack() {
            var boss = Boss<Zetsubi>(() => Prefabs.Zetsubi(), out var player);
            Through(boss, Zetsubi.State.Attack);
            Host.Step();
            Assert.Equal("15_SwingTheBat", Host.Played.Last());
            float x = boss.Position.x;
            Through(boss, Zetsubi.State.BackTeleportation);
            Host.Step();
            // The back teleport lands between where it stood and the wall, and the last two sounds
            // played are "14_Score" and "20_AngerMax_C".
            Assert.InRange(boss.Position.x, x, Scenes.WallX);
            Assert.Equal(new[] { "14_Score", "20_AngerMax_C" }, Host.Played.Skip(Host.Played.Count - 2));
            Through(boss, Zetsubi.State.Wait, Zetsubi.State.FrontTeleportation);
            Host.Step();
            // The front teleport lands 2 to 2.5 units left of the hero.
            Assert.InRange(boss.Position.x, player.Position.x - 2.5f, player.Position.x - 2f);
            // It stands still but for the hero walking into it, and a hit knocks it back.
            Through(boss, Zetsubi.State.Attack, Zetsubi.State.Wait);
            x = boss.Position.x;
            Host.Step(10);
            // For ten frames it holds still; only the hero walking left into it moves it.
            Assert.Equal(x, boss.Position.x);
            Host.Hold(KeyCode.LeftArrow);
            Assert.True(Host.StepUntil(() => boss.Position.x < x, 60));
            Host.Release(KeyCode.LeftArrow);
            Host.Step(2);
            x = boss.Position.x;
            boss.AddDamage(1);
            // A hit knocks it 0.5 units left, compared to three places.
            Assert.Equal(x - 0.5f, boss.Position.x, 3);
            PunchDown(boss, player, 10000);
        }

        [Fact]
        public void StageFiveEndsInOneOfItsThreeBosses() {
            var boss = Boss<Enemy>("Stage_5", out _);
            // Whichever of the three it is, there is only one Enemy and the boss battle is on.
            Assert.Contains(boss.GetType(), new[] { typeof(Matobai), typeof(Arabashiri), typeof(Zetsubi) });
            Assert.Single(GameObject.FindGameObjectsWithTag("Enemy"));
            Assert.True(Manager.Instance.BossBattle);
        }

        [Fact]
        public void StageOnesChiefCallsHisMenEachTakingAThirdOfHisBarThenHopsAndRunsOutToTheStageClear() {
            var player = End("Stage_1");
            Assert.True(Manager.Instance.BossBattle);
            // The chief appears between frames 118 and 120 after the end, at (6, -1.47) facing
            // left, and the generator object is gone.
            Host.Step(118);
            Assert.Null(GameObject.Find("Police_Boss_Escapee 1(Clone)"));
            Host.Step(2);
            var chief = GameObject.Find("Police_Boss_Escapee 1(Clone)").GetComponent<PoliceBossEscapee>();
            Assert.True(chief.transform.position == new Vector3(6f, -1.47f, 0f) && chief.transform.localScale.x < 0f);
            Assert.Null(GameObject.Find("StageOneBossGenerator"));
            // The first of his men comes from the marker nearest him; the hero's reach turns the
            // marker nearest the hero into another.
            Assert.True(Host.StepUntil(() => GameObject.Find("PoliceR_Catch(Clone)") != null, 3));
            // The first follower appears at x 4.5, and two are left to come.
            Assert.Equal(4.5f, GameObject.Find("PoliceR_Catch(Clone)").transform.position.x, 3);
            Assert.Equal(2, chief.followerGenerateCount);
            Host.Hold(KeyCode.RightArrow);
            // Walking right brings the count down to 1. The marker at index 2 is hidden, and two
            // followers are now present.
            Assert.True(Host.StepUntil(() => chief.followerGenerateCount == 1, 30));
            Host.Release(KeyCode.RightArrow);
            var marker = chief._followerObjects[2];
            Assert.False(marker.GetComponent<SpriteRenderer>().enabled);
            Assert.Equal(2, GameObject.FindGameObjectsWithTag("Follower").Length);
            // Each follower punched down takes a third off the bar; with none left, he hops and runs
            // to the right wall, where the battle ends, he goes and the stage is clear.
            var widths = new List<float> { BossHPBar.Instance.Width };
            float top = chief.transform.position.y;
            for (int i = 0; i < 1200 && chief != null; i++) {
                // X is pressed whenever an Enemy is less than 2.3 units to the hero's right.
                if (GameObject.FindGameObjectsWithTag("Enemy").Any(e => e.transform.position.x - player.Position.x is > 0f and < 2.3f)) Host.Press(KeyCode.X);
                Host.Step();
                if (widths.Last() != BossHPBar.Instance.Width) widths.Add(BossHPBar.Instance.Width);
                if (chief != null) top = Math.Max(top, chief.transform.position.y);
                // The battle flag is on exactly while the chief exists.
                Assert.Equal(chief != null, Manager.Instance.BossBattle);
            }
            // Each of the three followers takes a third: 1, 0.6667, 0.3333, 0, rounded to four
            // places.
            Assert.Equal(new[] { 1.0, 0.6667, 0.3333, 0.0 }, widths.Select(w => Math.Round(w, 4)));
            // The hop peaks at -0.8, 0.67 above the chief's starting y of -1.47.
            Assert.Equal(-0.8f, top);
            Assert.True(chief == null);
            Assert.NotNull(GameObject.Find("StageClear(Clone)"));
        }
    }
}
