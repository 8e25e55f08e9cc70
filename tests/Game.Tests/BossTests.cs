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
        static Player Stage(string scene) {
            Host.Build(() => {
                Scenes.Persistent();
                Scenes.Manager();
            });
            Manager.Instance.StageNumber = 2;
            Host.Step();
            FadeController.Instance.FadeOut();
            Host.Step(31);
            SceneManager.LoadScene(scene);
            FadeController.Instance.FadeIn();
            Host.Step();
            var player = GameObject.Find("Player").GetComponent<Player>();
            Assert.True(Host.StepUntil(() => player.ready, 400));
            return player;
        }

        static Enemy[] Enemies() { return GameObject.FindGameObjectsWithTag("Enemy").Select(e => e.GetComponent<Enemy>()).ToArray(); }

        // A grunt that grabs the hero.
        static Enemy Grab() {
            var grunt = UnityEngine.Object.Instantiate(CommonObjects.GetResource("Police_Club")).GetComponent<Enemy>();
            grunt.Position = new Vector3(-3f, -2.23f, 0f);
            grunt.catchAttack = true;
            CatchManager.Instance.catchEnemies.Add(grunt);
            return grunt;
        }

        [Fact]
        public void OnceTheScrollStopsTheGeneratorBringsItsOnlyBossOnceFacingTheHeroAndReleasesTheGrab() {
            var player = Stage("Stage_4");
            Host.Hold(KeyCode.RightArrow);
            Assert.True(Host.StepUntil(() => player.ScrollX > 90f, 100));
            var grunt = Grab();
            Host.Step();
            Assert.Single(Enemies());
            Assert.True(Host.StepUntil(() => !StageProperties.Instance.CanScroll, 20));
            Host.Release(KeyCode.RightArrow);
            var boss = Enemies().Single(e => e != grunt);
            Assert.Equal("PoliceR_Boss(Clone)", boss.name);
            Assert.True(boss.Position == new Vector3(7.5f, -1.4f, 0f));
            Assert.True(boss.Scale.x < 0f);
            Assert.True(Manager.Instance.BossBattle);
            Assert.False(grunt.catchAttack);
            Assert.Empty(CatchManager.Instance.catchEnemies);
            boss.AddDamage(5);
            Host.Step(30);
            Assert.Equal(0.75f, GameObject.Find("BossHPBar").transform.localScale.x);
            Assert.Equal(2, Enemies().Length);
        }
    }
}
