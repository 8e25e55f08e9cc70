using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests {

    public class EnemyTests : EngineTest {
        // An enemy from its prefab at x on the ground, facing the hero as the generators turn it.
        static T Spawn<T>(string prefab, float x) where T : Enemy {
            var enemy = Object.Instantiate(CommonObjects.GetResource(prefab)).GetComponent<T>();
            enemy.Position = new Vector3(x, Prefabs.GroundY, 0f);
            enemy.SetDirection(x > 0f ? "right" : "left");
            return enemy;
        }

        [Fact]
        public void TheBatPoliceWalksUpWaitsSwingsHittingOnceAndBacksOff() {
            var player = StageTests.Ready();
            var club = Spawn<ClubMan>("Police_Club", 5f);
            Assert.True(Host.StepUntil(() => club.attackWait, 120));
            Assert.InRange(club.Position.x, 1.8f, 2f);
            Assert.Equal(Prefabs.GroundY, club.Position.y);
            Host.Played.Clear();
            Assert.False(Host.StepUntil(() => club.attack, 28));
            Assert.True(Host.StepUntil(() => club.attack, 3));
            Host.Step(3);
            Assert.Equal(new[] { "15_SwingTheBat", "07_KnockDown" }, Host.Played);
            Assert.Equal(48, player.HP);
            Assert.True(player.damage);
            Assert.NotNull(GameObject.Find("HitEffect(Clone)"));
            Assert.True(Host.StepUntil(() => club.back, 40));
            Assert.Equal(48, player.HP);
            float x = club.Position.x;
            Assert.True(Host.StepUntil(() => club.backAfterWait, 20));
            Assert.InRange(club.Position.x - x, 1.2f, 1.6f);
            Assert.True(Host.StepUntil(() => club.attack, 200));
            Host.Step(3);
            Assert.Equal(46, player.HP);
            // In a boss battle it runs away.
            Manager.Instance.BossBattle = true;
            Host.Step(3);
            Assert.Equal(7f, club.Rigid.velocity.x);
            Assert.False(club.attack);
        }
    }
}
