using System;
using UnityEngine;

namespace Example {

    // The hero and his rocket punch.
    public static partial class Prefabs {
        public const float PunchReach = 1.2f;

        // The hero: its body on layer 10 with the wall checks at its feet and head, the animator,
        // the body that enemies hit and the rocket catches ("Collision", with Damage) and the
        // punch's reach (PunchCollision, layer 14).
        public static GameObject Player() {
            var player = new GameObject(Constants.PLAYER_OBJECT_NAME) { tag = Constants.PLAYER_TAG, layer = 10 };
            player.transform.position = new Vector3(0f, global::Player.ON_GROUND_Y, 0f);
            player.AddComponent<SpriteRenderer>();
            var body = player.AddComponent<Rigidbody2D>();
            body.constraints = RigidbodyConstraints2D.FreezeRotation;
            body.gravityScale = 5f;
            player.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
            player.AddComponent<SideWallChecker>().myCollider = new[] {
                Trigger(player, new Vector2(0f, -0.8f), new Vector2(1.1f, 0.4f)), Trigger(player, new Vector2(0f, 0.8f), new Vector2(1.1f, 0.4f)),
            };
            player.AddComponent<Animator>().runtimeAnimatorController = PlayerAnimator();
            player.AddComponent<global::Player>().rocketObject = Host.Prefab("Prefab/RocketPunch", RocketPunch);
            var hurt = Child(player, "Collision", "Collision", 10);
            Trigger(hurt, Vector2.zero, new Vector2(1f, 2f));
            hurt.AddComponent<Damage>();
            var punch = Child(player, "PunchCollision", Constants.ATTACK_TAG, 14);
            punch.transform.position = new Vector3(PunchReach, global::Player.ON_GROUND_Y, 0f);
            Trigger(punch, Vector2.zero, new Vector2(1.5f, 1f));
            punch.AddComponent<PunchCollision>();
            return player;
        }

        static GameObject Child(GameObject parent, string name, string tag, int layer) {
            var child = new GameObject(name) { tag = tag, layer = layer };
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        static BoxCollider2D Trigger(GameObject go, Vector2 offset, Vector2 size) {
            var box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.offset = offset;
            box.size = size;
            return box;
        }

        // What the hero's clips do: each turns him to the way he faces (the punch's reach with
        // him); the punch, its sound and punch set while it plays; the rocket punch (Kick) fires
        // the rocket and holds rocketPunch until he catches it, dropping a hit or push back
        // still pending from before it fired; damage and pushBack hold their flags, and the push
        // back pushes each frame.
        static RuntimeAnimatorController PlayerAnimator() {
            Action<Animator> face = a => a.transform.localScale = new Vector3((int)Hero(a).direction, 1f, 1f);
            return new RuntimeAnimatorController()
                .State("Idle", 1f, playing: face)
                .State("Punch", 0.25f, a => Punch(Hero(a)), a => Hero(a).punch = false, playing: face)
                .State("Kick", 1f, a => {
                    var hero = Hero(a);
                    hero.rocketPunch = true;
                    hero.CreateRocketShootEffect();
                    hero.CreateRocket();
                    a.ResetTrigger("damage");
                    a.ResetTrigger("pushBack");
                }, playing: face)
                .State("RocketCatch", 0.3f, a => Hero(a).CreateRocketCatchEffect(), a => Hero(a).rocketPunch = false, playing: face)
                .State("Damage", 0.3f, a => Hero(a).damage = true, a => Hero(a).damage = false, playing: face)
                .State("PushBack", 0.13f, a => Hero(a).pushBack = true, a => Hero(a).pushBack = false, playing: a => Hero(a).PushBack())
                .State("Dead", 1f)
                .Transition(null, "Punch", trigger: "Punch")
                .Transition(null, "Kick", trigger: "Kick")
                .Transition("Kick", "RocketCatch", trigger: "catchRocket")
                .Transition(null, "Damage", trigger: "damage")
                .Transition(null, "PushBack", trigger: "pushBack")
                .Transition(null, "Dead", trigger: "dead")
                .Transition("Punch", "Idle", atEnd: true)
                .Transition("RocketCatch", "Idle", atEnd: true)
                .Transition("Damage", "Idle", atEnd: true)
                .Transition("PushBack", "Idle", atEnd: true);
        }

        static global::Player Hero(Animator animator) { return animator.GetComponent<global::Player>(); }

        // The standing, crouching and jumping punches each sound their own.
        static void Punch(global::Player hero) {
            hero.punch = true;
            if (!hero.onGround) hero.JumpAttackSE();
            else if (hero.crouch) hero.CrouchAttackSE();
            else hero.AttackSE();
        }

        // The rocket punch: a trigger that flies.
        static GameObject RocketPunch() {
            var rocket = new GameObject("RocketPunch");
            rocket.AddComponent<SpriteRenderer>();
            rocket.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
            Trigger(rocket, Vector2.zero, new Vector2(1f, 0.5f));
            rocket.AddComponent<global::RocketPunch>();
            return rocket;
        }
    }
}
