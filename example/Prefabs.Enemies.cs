using System;
using UnityEngine;

namespace Example {

    // The enemies' prefabs: the bat, knife and grabbing police, and what is thrown or fired.
    public static partial class Prefabs {
        public const float GroundY = -2.23f;
        const float SwingTime = 0.5f, ThrowTime = 0.4f;

        // The enemies that CommonObjects keeps at hand or the generators load, with their clips'
        // lengths, and what they and the traps throw.
        static void Enemies() {
            Host.ClipLength("Animations/BUBUKI_Police/Police@Attack", SwingTime);
            Host.ClipLength("Animations/KnifeMan/KnifeMan@UpAttack", ThrowTime);
            Host.ClipLength("Animations/KnifeMan/KnifeMan@DownAttack", ThrowTime);
            Host.Prefab("Prefab/Police_Club", () => ClubMan("Police_Club", 2, 100, 2));
            Host.Prefab("Prefab/PoliceR_Club", () => ClubMan("PoliceR_Club", 3, 200, 3));
            Host.Prefab("Prefab/Police_Catch", () => CatchMan("Police_Catch", 2, 200, 1));
            Host.Prefab("Prefab/PoliceR_Catch", () => CatchMan("PoliceR_Catch", 3, 300, 2));
            Host.Prefab("Prefab/KnifeMan", KnifeMan);
            Host.Prefab("Prefab/Knife", () => Thrown<ThrowObject>("Knife", new Vector2(0.8f, 0.2f)).gameObject);
            Host.Prefab("Prefab/Bullet", () => Thrown<ThrowObject>("Bullet", new Vector2(0.6f, 0.8f)).gameObject);
            Host.Prefab("Prefab/Club", () => Thrown<ThrowObject>("Club", new Vector2(0.8f, 0.8f)).Set("_isClub", true).gameObject);
        }

        // A grunt with the values its prefab holds; its clips' states end in its death.
        static T Enemy<T>(string name, int hp, int score, RuntimeAnimatorController clips) where T : global::Enemy {
            return Body<T>(name, clips.State("Dead", 1f).Transition(null, "Dead", trigger: "dead")).Set("_hitPoint", hp).Set("_angerPoint", 4)
                .Set("_minScore", score).Set("_middleScore", 3 * score).Set("_maxScore", 5 * score);
        }

        // An enemy on layer 9 that falls to its ground height, with its animator and its script.
        static T Body<T>(string name, RuntimeAnimatorController animator) where T : global::Enemy {
            var enemy = new GameObject(name) { tag = Constants.ENEMY_TAG, layer = 9 };
            enemy.AddComponent<SpriteRenderer>();
            var body = enemy.AddComponent<Rigidbody2D>();
            body.constraints = RigidbodyConstraints2D.FreezeRotation;
            body.gravityScale = 5f;
            enemy.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
            enemy.AddComponent<Animator>().runtimeAnimatorController = animator;
            return enemy.AddComponent<T>().Set("_onGroundY", GroundY);
        }

        // The bat police: its swing sounds and switches on the Club in front of it.
        static GameObject ClubMan(string name, int hp, int score, int damage) {
            var enemy = Enemy<global::ClubMan>(name, hp, score, new RuntimeAnimatorController()
                .State("Walk", 1f)
                .State("Attack", SwingTime, Swing(null), a => Held(a, false))
                .Transition("Walk", "Attack", boolName: "attack")
                .Transition("Attack", "Walk", boolName: "attack", boolValue: false)).gameObject;
            var bat = Child(enemy, "Club", "Untagged", 9);
            bat.transform.position = new Vector3(1f, 0f, 0f);
            Trigger(bat, Vector2.zero, new Vector2(1.2f, 0.6f)).enabled = false;
            bat.AddComponent<Club>().damage = damage;
            return enemy;
        }

        // A club (or a kicking foot) held out: its collider is on while a swing plays.
        static void Held(Animator a, bool held) { a.GetComponentInChildren<Club>().GetComponent<Collider2D>().enabled = held; }

        // A swing: the club held out, its sound, then what else the clip does.
        static Action<Animator> Swing(Action<Animator> then) {
            return a => {
                Held(a, true);
                Host.Event(a, "SwingSE");
                then?.Invoke(a);
            };
        }

        // The grabbing police.
        static GameObject CatchMan(string name, int hp, int score, int damage) {
            return Enemy<global::CatchMan>(name, hp, score, new RuntimeAnimatorController()
                .State("Walk", 1f)
                .State("Catch", 1f)
                .Transition("Walk", "Catch", boolName: "attack")
                .Transition("Catch", "Walk", boolName: "attack", boolValue: false)).Set("_catchDamage", damage).gameObject;
        }

        // The knife thrower: each throw's clip throws the knife at its height.
        static GameObject KnifeMan() {
            Action<Animator> knife = a => Host.Event(a, "CreateThrowObject");
            return Enemy<global::KnifeMan>("KnifeMan", 2, 200, new RuntimeAnimatorController()
                .State("Walk", 1f)
                .State("UpAttack", ThrowTime, knife)
                .State("DownAttack", ThrowTime, knife)
                .Transition("Walk", "UpAttack", trigger: "upAttack")
                .Transition("Walk", "DownAttack", trigger: "downAttack")
                .Transition("UpAttack", "Walk", atEnd: true)
                .Transition("DownAttack", "Walk", atEnd: true)).gameObject;
        }

        // Something thrown or fired: a trigger that flies and hurts the hero.
        static T Thrown<T>(string name, Vector2 size) where T : MonoBehaviour {
            var thrown = new GameObject(name) { tag = "ThrowObject" };
            thrown.AddComponent<SpriteRenderer>();
            thrown.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
            Trigger(thrown, Vector2.zero, size);
            return thrown.AddComponent<T>();
        }
    }
}
