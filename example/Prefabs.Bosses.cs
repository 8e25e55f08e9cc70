using System;
using UnityEngine;

namespace Example {

    // The bosses that a stage's BossGenerator or BossBattleScroll holds, and what they throw.
    public static partial class Prefabs {
        const float BossAttackLength = 0.5f, BossThrowLength = 0.6f, BossY = -1.4f;

        // The police chief with his club: he approaches, strikes or grabs. His swing is the grunt's
        // clip, whose length stays as the grunt has it.
        public static GameObject PoliceBoss() {
            return Host.Prefab("Prefab/Police_Boss", () => {
                var boss = Boss("Police_Boss", BossAnimator(null));
                boss.AddComponent<global::PoliceBoss>()
                    .Set("_boss", true).Set("_onGroundY", BossY).Set("_hitPoint", 15).Set("_angerPoint", 10).Set("_minScore", 5000).Set("_middleScore", 8000).Set("_maxScore", 10000);
                return boss;
            });
        }

        // The police chief who also throws his club.
        public static GameObject PoliceRBoss() {
            Host.ClipLength("Animations/BUBUKI_PoliceRBoss/PoliceBossR@Attack", BossAttackLength);
            Host.ClipLength("Animations/BUBUKI_PoliceRBoss/PoliceBossR@Throw", BossThrowLength);
            return Host.Prefab("Prefab/PoliceR_Boss", () => {
                var boss = Boss("PoliceR_Boss", BossAnimator(a => Host.Event(a, "CreateThrowObject")));
                boss.AddComponent<global::PoliceRBoss>().Set("_boss", true).Set("_onGroundY", BossY).Set("_hitPoint", 20).Set("_minScore", 10000);
                return boss;
            });
        }

        // A boss stands taller than a grunt, held in y until it dies; its club (Club, off until a
        // swing) is in front of it.
        static GameObject Boss(string name, RuntimeAnimatorController animator) {
            var boss = new GameObject(name) { tag = Constants.ENEMY_TAG, layer = 9 };
            boss.transform.position = new Vector3(0f, BossY, 0f);
            boss.AddComponent<SpriteRenderer>().sprite = new Sprite(name);
            boss.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
            boss.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 3f);
            boss.AddComponent<Animator>().runtimeAnimatorController = animator;
            var club = Child(boss, "Club", "Untagged", 0);
            Trigger(club, new Vector2(1.2f, -0.8f), new Vector2(1f, 0.5f)).enabled = false;
            club.AddComponent<Club>();
            return boss;
        }

        // What the bosses' clips do: the club's collider is on while a swing plays; a throw throws
        // the club (throwClub is null for the boss without one).
        static RuntimeAnimatorController BossAnimator(Action<Animator> throwClub) {
            var animator = new RuntimeAnimatorController()
                .State("Walk", 1f)
                .State("Attack", BossAttackLength, a => Held(a, true), a => Held(a, false))
                .State("Dead", 1f)
                .Transition(null, "Dead", trigger: "dead")
                .Transition("Walk", "Attack", boolName: "attack")
                .Transition("Attack", "Walk", boolName: "attack", boolValue: false);
            if (throwClub == null) return animator;
            return animator.State("Throw", BossThrowLength, throwClub)
                .Transition("Walk", "Throw", boolName: "throw")
                .Transition("Throw", "Walk", boolName: "throw", boolValue: false);
        }
    }
}
