using System;
using UnityEngine;

namespace Example {

    // The bosses of the later stages and what they throw, and stage 1's escaping chief.
    public static partial class Prefabs {
        public const float BossGroundY = -2.23f;

        // A boss on the enemies' layer: its body, its animator and its script with the state
        // pattern, HP and score its prefab holds.
        static T Boss<T>(string name, RuntimeAnimatorController animator, int hp, int score) where T : Enemy {
            var boss = new GameObject(name) { tag = Constants.ENEMY_TAG, layer = 9 };
            boss.AddComponent<SpriteRenderer>();
            var body = boss.AddComponent<Rigidbody2D>();
            body.constraints = RigidbodyConstraints2D.FreezeRotation;
            body.gravityScale = 5f;
            boss.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
            boss.AddComponent<Animator>().runtimeAnimatorController = animator;
            return boss.AddComponent<T>().Set("_hitPoint", hp).Set("_minScore", score).Set("_onGroundY", BossGroundY).Set("_boss", true);
        }

        // The club in a boss's hand: it hurts the hero while a swing holds it out.
        static Club HandClub(GameObject boss) {
            var club = Child(boss, "Club", "Untagged", 9);
            Trigger(club, new Vector2(1f, 0f), new Vector2(1f, 1f)).enabled = false;
            return club.AddComponent<Club>();
        }

        static void Swing(Animator a, bool held) { a.GetComponentInChildren<Club>().GetComponent<Collider2D>().enabled = held; }

        // A clip of swings: each swing holds the club out, sounds and counts itself off; the clip
        // plays again while swings are left, then the boss stands.
        static RuntimeAnimatorController Swings(this RuntimeAnimatorController animator, string state, float length, Action<Animator> swing) {
            return animator.State(state, length, a => {
                    Swing(a, true);
                    Host.Event(a, "SwingSE");
                    swing?.Invoke(a);
                    Host.Event(a, "SubAttackCount");
                    a.SetBool(state, (int)Inspector.Get(a.GetComponent<Enemy>(), "_attackCount") > 0);
                }, a => Swing(a, false))
                .Transition(state, state, boolName: state, atEnd: true)
                .Transition(state, "Idle", atEnd: true);
        }

        // Something a boss throws: a trigger that flies and hurts the hero.
        static GameObject Thrown<T>(string name, Vector2 size) where T : MonoBehaviour {
            var thrown = new GameObject(name) { tag = "ThrowObject" };
            thrown.AddComponent<SpriteRenderer>();
            thrown.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
            Trigger(thrown, Vector2.zero, size);
            thrown.AddComponent<T>();
            return thrown;
        }

        public const float TsuwabukiSwing = 0.5f, TsuwabukiTeleport = 0.6f;

        // Tsuwabuki: up swings, a down swing that throws the club, and a teleport to the other
        // side leaving its shadow, unhittable while it vanishes.
        public static GameObject Tsuwabuki() {
            Host.ClipLength("Animations/Tsuwabuki/Tsuwabuki@UpAttack", TsuwabukiSwing);
            Host.ClipLength("Animations/Tsuwabuki/Tsuwabuki@DownAttack", TsuwabukiSwing);
            Host.ClipLength("Animations/Tsuwabuki/Tsuwabuki@Teleportation", TsuwabukiTeleport);
            Host.Prefab("Prefab/Club", () => {
                var club = Thrown<ThrowObject>("Club", new Vector2(0.8f, 0.8f));
                club.GetComponent<ThrowObject>().Set("_isClub", true).Set("_damage", 5);
                return club;
            });
            Host.Prefab("Prefab/Tsuwabuki_Shadow", () => Effect("Tsuwabuki_Shadow", null));
            return Host.Prefab("Prefab/Tsuwabuki", () => {
                var animator = new RuntimeAnimatorController()
                    .State("Idle", 1f)
                    .State("Teleportation", TsuwabukiTeleport, a => {
                        a.GetComponent<global::Tsuwabuki>().isInvincible = true;
                        Host.Event(a, "CreateShadow");
                        Host.Event(a, "Teleporte");
                    })
                    .State("Dead", 1f)
                    .Transition(null, "UpAttack", trigger: "upAttack")
                    .Transition(null, "DownAttack", trigger: "downAttack")
                    .Transition(null, "Teleportation", trigger: "teleportation")
                    .Transition(null, "Dead", trigger: "dead")
                    .Transition("Teleportation", "Idle", atEnd: true)
                    .Swings("UpAttack", TsuwabukiSwing, null)
                    .Swings("DownAttack", TsuwabukiSwing, a => Host.Event(a, "CreateThrowObject"));
                var boss = Boss<global::Tsuwabuki>("Tsuwabuki", animator, 30, 10000);
                boss.Set("_club", HandClub(boss.gameObject)).Set("_maxInvincibleTime", 1f).Set("_statePattern", new[] {
                    global::Tsuwabuki.State.Wait, global::Tsuwabuki.State.FrontMove, global::Tsuwabuki.State.Attack, global::Tsuwabuki.State.BackMove,
                    global::Tsuwabuki.State.UpAttack, global::Tsuwabuki.State.DownAttack, global::Tsuwabuki.State.Teleportation,
                });
                return boss.gameObject;
            });
        }
    }
}
