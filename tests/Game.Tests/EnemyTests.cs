/*
 * Drives enemy behaviour frame by frame on the engine host. It covers the stage generators, the
 * three police enemy kinds, the trap and the trigger hazards. Each test loads or builds a stage,
 * spawns enemies through the base Spawn or through generator patterns, then advances with
 * Host.Step and Host.StepUntil and checks positions, velocities, state flags, played sounds and
 * HP. Timing is pinned by pairs: a StepUntil that must fail within N frames, then one that must
 * succeed within a few more. Mid-test, singletons such as Manager.Instance and
 * StageProperties.Instance are flipped to switch spawning, grabbing and attacking on and off.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests {

    public class EnemyTests : EngineTest {
        /// <summary>
        /// A tag lookup of live enemies, so an empty array means none has spawned yet or all have
        /// been destroyed.
        /// </summary>
        static GameObject[] Enemies() { return GameObject.FindGameObjectsWithTag(Constants.ENEMY_TAG); }

        // A stage with generators on the right, the left and in the centre, from its start.
        static Player Waves(params GeneratePattern[] patterns) {
            // Pattern i goes to sides[i], which puts the first pattern on the right, the second on
            // the left and the third in the centre; at most three patterns fit.
            var sides = new[] { EnemyGenerator.RIGHT, EnemyGenerator.LEFT, EnemyGenerator.CENTER };
            // Registers the builder for the scene name "Waves" before StageTests.Stage loads the
            // scene by that same name.
            Host.Scene("Waves", () => {
                Scenes.StageScene("left", 30f);
                for (int i = 0; i < patterns.Length; i++) Scenes.Generator(sides[i], patterns[i]);
            });
            return StageTests.Stage("Waves", 2);
        }

        // Stage 3: a knife thrower from the right after 2 + 1 s, bat police from the right after
        // 4 + 1 s, grabbing police from the left after 5 + 1 s.
        [Fact]
        public void OnceTheHeroHasWalkedInEachPatternWaitsItsTimeThenSpawnsByNameAtItsSideFacingIn() {
            var player = StageTests.Stage("Stage_3", 4);
            // Play turning false marks the end of the hero's walk-in, and the pattern delays count
            // from here, so no enemy may exist yet.
            Assert.True(Host.StepUntil(() => !player.Play, 400));
            Assert.Empty(Enemies());
            // The false-then-true pair puts the first spawn between 175 and 185 frames after the
            // walk-in.
            Assert.False(Host.StepUntil(() => Enemies().Any(), 175));
            Assert.True(Host.StepUntil(() => Enemies().Any(), 10));
            // Single also proves that only one enemy exists at this point.
            var thrower = Enemies().Single().GetComponent<Enemy>();
            // The enemy keeps its prefab's name without a (Clone) suffix, which is why the later
            // lookups by plain name work.
            Assert.Equal("KnifeMan", thrower.name);
            Assert.Equal(11f, thrower.Position.x, 0.2f);
            // Right-side spawns sit near x = 11 with scale.x = -1, mirrored to face left toward
            // the hero.
            Assert.Equal(-1f, thrower.Scale.x);
            // The bat police must appear between 115 and 125 frames after the knife thrower. That
            // is the gap between the 2 + 1 and 4 + 1 delays.
            Assert.False(Host.StepUntil(() => GameObject.Find("Police_Club") != null, 115));
            Assert.True(Host.StepUntil(() => GameObject.Find("Police_Club") != null, 10));
            Assert.True(Host.StepUntil(() => GameObject.Find("Police_Catch") != null, 65));
            var grabber = GameObject.Find("Police_Catch").GetComponent<Enemy>();
            // Left-side spawns mirror the right: x near -11 and scale.x = 1.
            Assert.Equal(-11f, grabber.Position.x, 0.2f);
            Assert.Equal(1f, grabber.Scale.x);
        }

        [Fact]
        public void WavesKeepUnderTheCapWaitOutASceneLoadStopWhenToldOnlyTheStartSideGoesOnOnceScrollingStopsAndNoneInTheBossBattle() {
            // One pattern per side, in the right, left, centre order that Waves uses: bat police,
            // grabbing police, knife thrower.
            var player = Waves(Scenes.Pattern(0f, "Police_Club", 0.1f), Scenes.Pattern(0f, "Police_Catch", 0.1f), Scenes.Pattern(0f, "KnifeMan", 0.1f));
            // Caps the live enemies at three for the count check below.
            Manager.Instance.Set("_maxEnemies", 3);
            var generator = GameObject.Find("EnemyGenerator").GetComponent<EnemyGenerator>();
            // A single frame, well before the hero's walk-in ends.
            Host.Step();
            // Told to stop before its run has begun, it stops nothing and its run comes later.
            generator.StopGenerateCoroutine();
            Assert.True(Host.StepUntil(() => !player.Play, 400));
            Host.Step(60);
            // Exactly three after 60 more frames shows that the cap holds across all three sides.
            Assert.Equal(3, Enemies().Length);
            foreach (var enemy in Enemies()) Object.Destroy(enemy);
            // While SceneLoad is set, 60 frames pass with no spawn at all.
            Manager.Instance.SceneLoad = true;
            Host.Step(60);
            Assert.Empty(Enemies());
            Manager.Instance.SceneLoad = false;
            // The second stop lands while a run is under way, and scrolling is then turned off.
            // The expected names below hold no bat police, only the centre's last knife thrower
            // and the left side's two grabbers.
            generator.StopGenerateCoroutine();
            StageProperties.Instance.CanScroll = false;
            Host.Step(60);
            // The centre's run under way ends with its spawn.
            Assert.Equal(new[] { "KnifeMan", "Police_Catch", "Police_Catch" }, Enemies().Select(e => e.name).OrderBy(n => n));
            foreach (var enemy in Enemies()) Object.Destroy(enemy);
            // BossBattle on means no side spawns for 60 frames.
            Manager.Instance.BossBattle = true;
            Host.Step(60);
            Assert.Empty(Enemies());
        }

        [Fact]
        public void EnemiesFallToTheirGroundCloseFasterAgainstTheScrollSlowerWithItDriftWhenStoppedAndArePushed() {
            var player = StageTests.Ready();
            // Two bat police on opposite sides of the hero, each turned toward it by Spawn.
            ClubMan ahead = Spawn<ClubMan>("Police_Club", 11f), behind = Spawn<ClubMan>("Police_Club", -11f);
            // Lifted to y = -1 so the fall down to Prefabs.GroundY can be watched.
            ahead.Position = new Vector3(11f, -1f, 0f);
            // A negative value leaves HP at its value of 2, as the next assertion expects.
            ahead.SetHP(-1);
            Assert.Equal(2, ahead.HP);
            Host.Step(2);
            // The base approach speed is 7 toward the hero, hence -7 from the right and +7 from
            // the left.
            Assert.Equal(-7f, ahead.Rigid.velocity.x);
            Assert.Equal(7f, behind.Rigid.velocity.x);
            // The fall ends exactly on GroundY within 70 frames.
            Assert.True(Host.StepUntil(() => ahead.Position.y == Prefabs.GroundY, 70));
            Host.Hold(KeyCode.RightArrow);
            Host.Step(2);
            Assert.True(player.IsScroll);
            // While the hero scrolls, the enemy ahead moves against the scroll at 1.7 times its
            // speed, -7 * 1.7 = -11.9. The one behind moves with the scroll at half speed, 3.5.
            // Both are checked to three decimals.
            Assert.Equal(-7f * 1.7f, ahead.Rigid.velocity.x, 3);
            Assert.Equal(7f * 0.5f, behind.Rigid.velocity.x, 3);
            Assert.True(Host.StepUntil(() => ahead.attackWait, 60));
            Host.Step();
            // Once it is waiting to attack, its velocity is back to the plain -7, with the hero
            // still held right.
            Assert.Equal(-7f, ahead.Rigid.velocity.x);
            Assert.True(Host.StepUntil(() => ahead.Position.x < 1f, 20));
            Host.Step();
            // Closer than x = 1, the hero pushes it, so it moves at the hero's own velocity.
            Assert.Equal(player.Rigid.velocity.x, ahead.Rigid.velocity.x);
        }

        [Fact]
        public void TheBatPoliceWalksUpWaitsSwingsHittingOnceAndBacksOff() {
            var player = StageTests.Ready();
            var club = Spawn<ClubMan>("Police_Club", 5f);
            Assert.True(Host.StepUntil(() => club.attackWait, 120));
            // From x = 5 it stops on the ground with x between 1.8 and 2.
            Assert.InRange(club.Position.x, 1.8f, 2f);
            Assert.Equal(Prefabs.GroundY, club.Position.y);
            // Cleared so that the sound list below holds only the swing and what it hits.
            Host.Played.Clear();
            // The swing starts between 28 and 31 frames after the wait begins.
            Assert.False(Host.StepUntil(() => club.attack, 28));
            Assert.True(Host.StepUntil(() => club.attack, 3));
            Host.Step(3);
            // One swing sound and one knock-down sound, so the swing lands once.
            Assert.Equal(new[] { "15_SwingTheBat", "07_KnockDown" }, Host.Played);
            // The hero starts at 50 HP, so one swing costs 2: 50 → 48.
            Assert.Equal(48, player.HP);
            Assert.True(player.damage);
            Assert.NotNull(GameObject.Find("HitEffect(Clone)"));
            Assert.True(Host.StepUntil(() => club.back, 40));
            // No further hit while backing off: HP is still 48.
            Assert.Equal(48, player.HP);
            float x = club.Position.x;
            Assert.True(Host.StepUntil(() => club.backAfterWait, 20));
            // It retreats between 1.2 and 1.6 from where the back-off began to where it waits
            // again.
            Assert.InRange(club.Position.x - x, 1.2f, 1.6f);
            Assert.True(Host.StepUntil(() => club.attack, 200));
            Host.Step(3);
            // The second swing within 200 frames costs 2 more: 48 → 46.
            Assert.Equal(46, player.HP);
            // In a boss battle it runs away.
            Manager.Instance.BossBattle = true;
            Host.Step(3);
            // It runs off at +7, away from the hero, and stops attacking.
            Assert.Equal(7f, club.Rigid.velocity.x);
            Assert.False(club.attack);
        }

        [Fact]
        public void TheKnifeThrowerComesWithinRangeWaitsThenThrowsAKnifeHighOrLowThatHurtsAndGoes() {
            var player = StageTests.Ready();
            var thrower = Spawn<KnifeMan>("KnifeMan", 8f);
            Host.Step(2);
            // The knife thrower approaches at 5 from x = 8, slower than the bat police's 7.
            Assert.Equal(-5f, thrower.Rigid.velocity.x);
            Assert.True(Host.StepUntil(() => thrower.wait, 60));
            // It stops to wait while still 3.5 to 4.5 out.
            Assert.InRange(thrower.Position.x, 3.5f, 4.5f);
            Host.Step(2);
            Assert.Equal(0f, thrower.Rigid.velocity.x);
            Host.Played.Clear();
            // The throw comes between 44 and 48 frames after the wait begins.
            Assert.False(Host.StepUntil(() => thrower.attack, 44));
            Assert.True(Host.StepUntil(() => thrower.attack, 4));
            Host.Step();
            // The only sound on the throw frame is Damage_02.
            Assert.Equal(new[] { "Damage_02" }, Host.Played);
            var knife = GameObject.Find("Knife(Clone)");
            // The knife starts at one of exactly two heights.
            Assert.Contains(knife.transform.position.y, new[] { -1.8f, -3.26f });
            // The knife flies at -10, toward the hero.
            Assert.Equal(-10f, knife.GetComponent<Rigidbody2D>().velocity.x);
            // Destroyed within 30 frames; its hit costs 1 HP: 50 → 49.
            Assert.True(Host.StepUntil(() => knife == null, 30));
            Assert.Equal(49, player.HP);
            Assert.True(player.damage);
            Assert.NotNull(GameObject.Find("HitEffect(Clone)"));
            // Within 3 it backs off.
            Assert.True(Host.StepUntil(() => thrower.walk, 30));
            // It retreats at +5, away from the hero.
            Assert.True(Host.StepUntil(() => thrower.Rigid.velocity.x == 5f, 30));
            // The retreat starts with x between 2.9 and 3.1.
            Assert.InRange(thrower.Position.x, 2.9f, 3.1f);
            // Once a scene load has begun and ended, its throws play out and come again.
            Manager.Instance.SceneLoad = true;
            Host.Step();
            Manager.Instance.SceneLoad = false;
            for (int i = 0; i < 2; i++) {
                Assert.True(Host.StepUntil(() => GameObject.Find("Knife(Clone)") != null, 200));
                Assert.True(Host.StepUntil(() => GameObject.Find("Knife(Clone)") == null, 30));
            }
        }

        [Fact]
        public void TheGrabbingPoliceGrabsAfterAFifthOfASecondHurtsEachPointNineAndLetsGoWhenStruggledFree() {
            var player = StageTests.Ready();
            var grabber = Spawn<CatchMan>("Police_Catch", 3f);
            // Waits for the grabber's collider to touch the layer that the mask selects; the grab
            // delay counts from this contact.
            Assert.True(Host.StepUntil(() => grabber.Collider.IsTouchingLayers(1 << 10), 30));
            // The bind comes between 10 and 14 frames after contact.
            Assert.False(Host.StepUntil(() => player.bind, 10));
            Assert.True(Host.StepUntil(() => player.bind, 4));
            Assert.True(grabber.catchAttack);
            // The grabber is the only entry in CatchManager's list.
            Assert.Equal(new Enemy[] { grabber }, CatchManager.Instance.catchEnemies);
            // The first hurt comes between 53 and 56 frames into the grab: 50 → 49.
            Assert.False(Host.StepUntil(() => player.HP < 50, 53));
            Assert.True(Host.StepUntil(() => player.HP == 49, 3));
            // Fourteen presses cycling through six keys, each press one frame. They are not yet
            // enough, and the fifteenth press, X, frees the hero.
            var keys = new[] { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.X, KeyCode.Z };
            for (int i = 0; i < 14; i++) {
                Press(keys[i % keys.Length]);
            }
            Assert.True(player.bind);
            // X and Z pressed while bound do not start a punch.
            Assert.False(player.punch);
            Press(KeyCode.X);
            Assert.False(player.bind);
            Assert.False(grabber.catchAttack);
            // Breaking free leaves the grabber at 0 HP. The next frame adds Dead to it and empties
            // the catch list.
            Assert.Equal(0, grabber.HP);
            Host.Step();
            Assert.NotNull(grabber.GetComponent<Dead>());
            Assert.Empty(CatchManager.Instance.catchEnemies);
        }

        [Fact]
        public void AGrabEndsWithTheGrabbersDeathAndInABossBattleOnlyABosssFollowerGrabs() {
            var player = StageTests.Ready();
            var grabber = Spawn<CatchMan>("Police_Catch", 1.2f);
            Assert.True(Host.StepUntil(() => player.bind, 30));
            // Damage to the grabber ends the bind within 200 frames and empties the catch list.
            grabber.AddDamage(2);
            Assert.True(Host.StepUntil(() => !player.bind, 200));
            Assert.Empty(CatchManager.Instance.catchEnemies);
            CatchMan follower = Spawn<CatchMan>("Police_Catch", 1.2f), other = Spawn<CatchMan>("Police_Catch", -1.2f);
            // With BossBattle on, only the grabber flagged IsBoss binds. The other one, on the
            // left, runs off at -8, away from the hero.
            follower.IsBoss = true;
            Manager.Instance.BossBattle = true;
            Host.Step(30);
            Assert.True(player.bind);
            Assert.Equal(new Enemy[] { follower }, CatchManager.Instance.catchEnemies);
            Assert.Equal(-8f, other.Rigid.velocity.x);
        }

        /// <summary>
        /// Looked up by name, so only the first live bullet clone is seen.
        /// </summary>
        static GameObject Bullet() { return GameObject.Find("Bullet(Clone)"); }

        [Fact]
        public void TheTrapFiresFromTheFarSideHighOrLowEachRandomWaitFromRoundTwoUntilTheBossBattle() {
            Host.Scene("Trapped", () => {
                Scenes.StageScene("left", 30f);
                Scenes.Trap(1f, 2f, true);
            });
            var player = StageTests.Stage("Trapped", 2);
            // The stage is waited on through ready here, where the generator tests wait on Play.
            Assert.True(Host.StepUntil(() => player.ready, 400));
            // In round 0 no bullet comes within 150 frames.
            Assert.False(Host.StepUntil(() => Bullet() != null, 150));
            // Round 1, the second round counting from 0, arms the trap. Its first shot comes
            // between 55 and 125 frames later.
            Manager.Instance.Round = 1;
            Host.Played.Clear();
            Assert.False(Host.StepUntil(() => Bullet() != null, 55));
            Assert.True(Host.StepUntil(() => Bullet() != null, 70));
            // 06_Knife is the one sound played in that window.
            Assert.Equal(new[] { "06_Knife" }, Host.Played);
            var bullet = Bullet().transform;
            // It fires from x near 10, the far side from the hero.
            Assert.Equal(10f, bullet.position.x, 0.2f);
            Assert.Contains(bullet.position.y, new[] { -0.68f, -2.75f });
            // It hits the hero and is gone within 60 frames.
            Assert.True(Host.StepUntil(() => bullet == null, 60));
            Assert.True(player.damage);
            Manager.Instance.BossBattle = true;
            // A boss battle keeps the trap silent for 150 frames.
            Assert.False(Host.StepUntil(() => Bullet() != null, 150));
        }

        /// <summary>
        /// A trigger box on the hero's ground line at x; each hazard component below is added to
        /// one of these.
        /// </summary>
        static GameObject Hazard(float x) {
            var hazard = new GameObject("Hazard");
            hazard.transform.position = new Vector3(x, Player.ON_GROUND_Y, 0f);
            hazard.AddComponent<BoxCollider2D>().isTrigger = true;
            return hazard;
        }

        [Fact]
        public void HazardsPushBackOrHurtTheHeroTheEdgesTakeWhatLeavesAndAroundDamageHurtsEnemiesAndTakesKnives() {
            var player = StageTests.Ready();
            // During a rocket punch the push-back trigger costs no HP.
            player.rocketPunch = true;
            var push = Hazard(0.8f).AddComponent<PushBackTrigger>().Set("_damage", 3).gameObject;
            Host.Step();
            Assert.Equal(50, player.HP);
            player.rocketPunch = false;
            Object.Destroy(push);
            Host.Step();
            // Destroyed and made again, so the hero enters a fresh trigger with the punch off.
            push = Hazard(0.8f).AddComponent<PushBackTrigger>().Set("_damage", 3).gameObject;
            Host.Step(2);
            Assert.True(player.pushBack);
            // Push-back plus its 3 damage: 50 → 47, with the push-back over within 20 frames of
            // the trigger going.
            Assert.Equal(47, player.HP);
            Object.Destroy(push);
            Assert.True(Host.StepUntil(() => !player.pushBack, 20));

            Host.Build(() => {
                // Two triangle colliders, one of them shifted 5 to the left. With the object at x
                // = 5, that shifted triangle sits at x = 0, on the hero.
                var clud = Hazard(5f).AddComponent<NonstandardClud>().Set("damage", 4);
                var points = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f) };
                var first = clud.gameObject.AddComponent<PolygonCollider2D>();
                first.points = points;
                var second = clud.gameObject.AddComponent<PolygonCollider2D>();
                second.points = points.Select(p => new Vector2(p.x - 5f, p.y)).ToArray();
                clud.Set("_collider_f", first).Set("_collider_s", second);
            });
            Host.Step(2);
            // One hit of 4: 47 → 43. The 60 frames after it bring no further damage.
            Assert.Equal(43, player.HP);
            Assert.True(player.damage);
            Host.Step(60);
            Assert.Equal(43, player.HP);

            // Two bat police and a knife are placed at the two edges, and only the one flagged
            // IsBoss is expected to remain.
            ClubMan boss = Spawn<ClubMan>("Police_Club", Scenes.EdgeX), grunt = Spawn<ClubMan>("Police_Club", Scenes.EdgeX);
            boss.IsBoss = true;
            var thrown = Object.Instantiate(Resources.Load<GameObject>("Prefab/Knife"));
            thrown.transform.position = new Vector3(-Scenes.EdgeX, -1.8f, 0f);
            // AroundDamage at x = -5 must take the bat police there from 10 to 4 HP and remove the
            // enemy-tagged object named Knife.
            Hazard(-5f).AddComponent<AroundDamage>();
            var hurt = Spawn<ClubMan>("Police_Club", -5f);
            hurt.SetHP(10);
            var knife = Hazard(-5f);
            knife.name = "Knife";
            knife.tag = Constants.ENEMY_TAG;
            knife.AddComponent<Rigidbody2D>();
            Host.Step(2);
            // Destroyed Unity objects compare equal to null, which is how removal is checked.
            Assert.True(grunt == null && thrown == null && knife == null);
            Assert.False(boss == null);
            Assert.Equal(4, hurt.HP);
        }
    }
}
