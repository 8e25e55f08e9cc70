/*
 * Registers the prefabs of four later bosses and stage 1's escaping chief, along with what they
 * throw or leave behind, through Host.Prefab with a factory that builds each object. Each boss
 * method first sets clip lengths with Host.ClipLength and registers its projectiles and effects.
 * It then builds a controller whose state callbacks raise the script's animation events through
 * Host.Event. Boss<T> and HandClub build on Body, Child and Trigger, and Repeats ties a looping
 * attack to the script's _attackCount, which Count reads by reflection.
 */
using System;
using UnityEngine;

namespace Example {

    // The bosses of the later stages and what they throw, and stage 1's escaping chief.
    public static partial class Prefabs {
        // A boss with the HP and score its prefab holds, in a grunt's body.
        static T Boss<T>(string name, RuntimeAnimatorController animator, int hp, int score) where T : Enemy {
            // Unlike Enemy<T>, this adds no Dead state and leaves _angerPoint, _middleScore and
            // _maxScore unset, so each caller adds its own Dead state. Body still puts it on layer
            // 9 with gravity scale 5 and _onGroundY at GroundY.
            return Body<T>(name, animator).Set("_hitPoint", hp).Set("_minScore", score).Set("_boss", true);
        }

        // The club in a boss's hand (or its kicking foot): it hurts the hero while a swing holds
        // it out.
        static Club HandClub(GameObject boss) {
            // Layer 9, like the boss's body. The trigger sits one unit in front, 1 by 1, and
            // starts off; Held finds it as the first Club among the boss's children.
            var club = Child(boss, "Club", "Untagged", 9);
            Trigger(club, new Vector2(1f, 0f), new Vector2(1f, 1f)).enabled = false;
            // Returned so callers can set damage: Matobai gives 6 and Zetsubi 8, while Tsuwabuki
            // keeps the Club's own value and stores it in _club.
            return club.AddComponent<Club>();
        }

        /// <summary>
        /// Reads the private _attackCount of the Enemy on the animator's object. A missing field
        /// throws MissingFieldException, and a value that is not a boxed int throws
        /// InvalidCastException.
        /// </summary>
        static int Count(Animator a) { return (int)Inspector.Get(a.GetComponent<Enemy>(), "_attackCount"); }

        // A clip of attacks: each calls its events and counts itself off; the clip plays again
        // while attacks are left, then the boss stands.
        static RuntimeAnimatorController Repeats(this RuntimeAnimatorController animator, string state, float length,
                                                 Action<Animator> each, Action<Animator> exit = null) {
            // Each pass runs the attack's own events, raises SubAttackCount, then sets a bool
            // named after the state itself from Count. For example, a read of 2 makes the bool
            // true and the clip's end takes the self-transition; a read of 0 makes it false,
            // leaving the end transition to Idle. exit becomes the state's exit callback.
            return animator.State(state, length, a => {
                    each(a);
                    Host.Event(a, "SubAttackCount");
                    a.SetBool(state, Count(a) > 0);
                }, exit)
                .Transition(state, state, boolName: state, atEnd: true)
                .Transition(state, "Idle", atEnd: true);
        }

        /// <summary>
        /// Each length goes both to Host.ClipLength for the clip and to its state, so the two
        /// agree; the up and down swings share one length.
        /// </summary>
        const float TsuwabukiSwing = 0.5f, TsuwabukiTeleport = 0.6f;

        // Tsuwabuki: up swings, a down swing that throws the club, and a teleport to the other
        // side leaving its shadow, unhittable while it vanishes.
        public static GameObject Tsuwabuki() {
            Host.ClipLength("Animations/Tsuwabuki/Tsuwabuki@UpAttack", TsuwabukiSwing);
            Host.ClipLength("Animations/Tsuwabuki/Tsuwabuki@DownAttack", TsuwabukiSwing);
            Host.ClipLength("Animations/Tsuwabuki/Tsuwabuki@Teleportation", TsuwabukiTeleport);
            // The shadow is a one-shot Effect with the default 0.3 length, registered before the
            // boss that raises CreateShadow.
            Host.Prefab("Prefab/Tsuwabuki_Shadow", () => Effect("Tsuwabuki_Shadow"));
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
                    .Repeats("UpAttack", TsuwabukiSwing, Swing(null), a => Held(a, false))
                    .Repeats("DownAttack", TsuwabukiSwing, Swing(a => Host.Event(a, "CreateThrowObject")), a => Held(a, false));
                var boss = Boss<global::Tsuwabuki>("Tsuwabuki", animator, 30, 10000);
                // The seven-entry pattern is typed as the script's nested State enum; SetValue
                // throws ArgumentException if the field cannot take that array.
                boss.Set("_club", HandClub(boss.gameObject)).Set("_maxInvincibleTime", 1f).Set("_statePattern", new[] {
                    global::Tsuwabuki.State.Wait, global::Tsuwabuki.State.FrontMove, global::Tsuwabuki.State.Attack, global::Tsuwabuki.State.BackMove,
                    global::Tsuwabuki.State.UpAttack, global::Tsuwabuki.State.DownAttack, global::Tsuwabuki.State.Teleportation,
                });
                return boss.gameObject;
            });
        }

        const float MatobaiShot = 0.3f, MatobaiPushBack = 0.5f;

        // Matobai: steps, shots straight or down at a slant, a kick when the hero is near
        // (attackCount set without a trigger) and a push-back kick from the wall. A fake one
        // falls with smoke.
        public static GameObject Matobai(bool fake = false) {
            // Only the push-back clip gets a length here; MatobaiShot is the length of the Throw,
            // DownThrow and Kick states.
            Host.ClipLength("Animations/Matobai/Matobai@PushBackAttack", MatobaiPushBack);
            Host.Prefab("Prefab/DiagonallyBullet", () => Thrown<DiagonallyBullet>("DiagonallyBullet", new Vector2(0.5f, 0.2f)).gameObject);
            Host.Prefab("Prefab/BulletShootEffect", () => Effect("BulletShootEffect"));
            Host.Prefab("Prefab/Smoke", () => Effect("Smoke"));
            return Host.Prefab(fake ? "Prefab/Matobai_Fake" : "Prefab/Matobai", () => {
                // Idle's playing callback sets the attackCount bool from Count each frame, and the
                // Idle to Kick transition waits on it, so attacks left while Idle plays start a
                // Kick without a trigger. Step returns to Idle only on stepEnd, not at its clip's
                // end. Dead's callback is cast because a conditional needs one type for a lambda
                // and null.
                var animator = new RuntimeAnimatorController()
                    .State("Idle", 1f, playing: a => a.SetBool("attackCount", Count(a) > 0))
                    .State("Step", 1f)
                    .State("PushBackAttack", MatobaiPushBack, a => PushBack(a, true), a => PushBack(a, false))
                    .State("Dead", 1f, fake ? a => {
                        Host.Event(a, "CreateSmoke");
                        Host.Event(a, "FakeDead");
                    } : (Action<Animator>)null)
                    .Transition(null, "Throw", trigger: "throw")
                    .Transition(null, "DownThrow", trigger: "downThrow")
                    .Transition(null, "Step", trigger: "step")
                    .Transition("Step", "Idle", trigger: "stepEnd")
                    .Transition(null, "PushBackAttack", trigger: "pushBackAttack")
                    .Transition(null, "Dead", trigger: "dead")
                    .Transition("Idle", "Kick", boolName: "attackCount")
                    .Transition("PushBackAttack", "Idle", atEnd: true)
                    .Repeats("Throw", MatobaiShot, a => Host.Event(a, "CreateThrowObject"))
                    .Repeats("DownThrow", MatobaiShot, a => Host.Event(a, "CreateDownThrowObject"))
                    .Repeats("Kick", MatobaiShot, Swing(a => Host.Event(a, "KickStep")), a => {
                        // The hand club goes off first, then KickEnd is raised.
                        Held(a, false);
                        Host.Event(a, "KickEnd");
                    });
                var boss = Boss<global::Matobai>(fake ? "Matobai_Fake" : "Matobai", animator, 30, 10000);
                // Overrides the gravity scale of 5 that Body set.
                boss.GetComponent<Rigidbody2D>().gravityScale = 3f;
                HandClub(boss.gameObject).damage = 6;
                // A second layer-9 trigger, 1.5 by 1 and one unit in front, stays off except while
                // PushBackAttack plays. PushBack switches it on that state's enter and exit, and
                // it deals damage 4.
                var pushBack = Child(boss.gameObject, "PushBack", "Untagged", 9);
                Trigger(pushBack, new Vector2(1f, 0f), new Vector2(1.5f, 1f)).enabled = false;
                pushBack.AddComponent<PushBackTrigger>().Set("_damage", 4);
                boss.Set("_isFake", fake).Set("_stepVelocityY", 4f).Set("_attackLangeMax", 2.5f).Set("_maxInvincibleTime", 1f).Set("_statePattern", new[] {
                    global::Matobai.State.BackStep, global::Matobai.State.ThrowAttack, global::Matobai.State.PushBackAttack,
                    global::Matobai.State.FrontStep, global::Matobai.State.Attack, global::Matobai.State.ThrowAttack,
                });
                return boss.gameObject;
            });
        }

        /// <summary>
        /// Mirrors Held for the PushBack child; only Matobai's controller calls it.
        /// </summary>
        static void PushBack(Animator a, bool held) { a.GetComponentInChildren<PushBackTrigger>().GetComponent<Collider2D>().enabled = held; }

        /// <summary>
        /// One length for the Throw clip and for both the UpThrow and DownThrow states.
        /// </summary>
        const float ArabashiriThrow = 0.4f;

        // Arabashiri: steps, lasers straight or down at a slant, and a dash from the wall that
        // leaves afterimages.
        public static GameObject Arabashiri() {
            Host.ClipLength("Animations/Arabashiri/Arabashiri@Throw", ArabashiriThrow);
            Host.Prefab("Prefab/Laser", () => Thrown<ThrowObject>("Laser", new Vector2(1.6f, 0.6f)).gameObject);
            // Built by hand rather than through Thrown: a LineRenderer takes the SpriteRenderer's
            // place and DiagonallyThrow is its script. The ThrowObject tag, frozen rotation and a
            // 1.6 by 0.2 trigger stay as Thrown would give.
            Host.Prefab("Prefab/DiagonallyLaser", () => {
                var laser = new GameObject("DiagonallyLaser") { tag = "ThrowObject" };
                laser.AddComponent<LineRenderer>();
                laser.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
                Trigger(laser, Vector2.zero, new Vector2(1.6f, 0.2f));
                laser.AddComponent<DiagonallyThrow>();
                return laser;
            });
            Host.Prefab("Prefab/Arabashiri_Fade", () => Effect("Arabashiri_Fade"));
            return Host.Prefab("Prefab/Arabashiri", () => {
                // Has no Repeats and no hand club. Each throw returns to Idle at its clip's end,
                // while Step and FastMovement last until the script fires stepEnd or movementEnd.
                var animator = new RuntimeAnimatorController()
                    .State("Idle", 1f)
                    .State("Step", 1f)
                    .State("UpThrow", ArabashiriThrow, a => Host.Event(a, "CreateUpThrowObject"))
                    .State("DownThrow", ArabashiriThrow, a => Host.Event(a, "CreateDownThrowObject"))
                    .State("FastMovement", 1f)
                    .State("Dead", 1f)
                    .Transition(null, "Step", trigger: "step")
                    .Transition("Step", "Idle", trigger: "stepEnd")
                    .Transition(null, "UpThrow", trigger: "upThrow")
                    .Transition(null, "DownThrow", trigger: "downThrow")
                    .Transition(null, "FastMovement", trigger: "fastMovement")
                    .Transition("FastMovement", "Idle", trigger: "movementEnd")
                    .Transition(null, "Dead", trigger: "dead")
                    .Transition("UpThrow", "Idle", atEnd: true)
                    .Transition("DownThrow", "Idle", atEnd: true);
                var boss = Boss<global::Arabashiri>("Arabashiri", animator, 30, 10000);
                boss.GetComponent<Rigidbody2D>().gravityScale = 3f;
                boss.Set("_stepVelocityY", 4f).Set("_maxInvincibleTime", 1f).Set("_statePattern", new[] {
                    global::Arabashiri.ActionState.BackStep, global::Arabashiri.ActionState.ThrowAttack, global::Arabashiri.ActionState.FastMovement,
                    global::Arabashiri.ActionState.Wait, global::Arabashiri.ActionState.FrontStep, global::Arabashiri.ActionState.ThrowAttack,
                });
                return boss.gameObject;
            });
        }

        /// <summary>
        /// ZetsubiAttack is the length of both swing states and ZetsubiTeleport of both teleports,
        /// though only one clip of each pair gets a length here.
        /// </summary>
        const float ZetsubiAttack = 0.5f, ZetsubiTeleport = 0.4f;

        // Zetsubi: swings up or down, and teleports in front of or behind the hero.
        public static GameObject Zetsubi() {
            Host.ClipLength("Animations/Zetsubi/Zetsubi@Attack", ZetsubiAttack);
            Host.ClipLength("Animations/Zetsubi/Zetsubi@BackTeleporte", ZetsubiTeleport);
            return Host.Prefab("Prefab/Zetsubi", () => {
                var animator = new RuntimeAnimatorController()
                    .State("Idle", 1f)
                    .State("UpAttack", ZetsubiAttack, Swing(null), a => Held(a, false))
                    .State("DownAttack", ZetsubiAttack, Swing(null), a => Held(a, false))
                    .State("FrontTeleporte", ZetsubiTeleport, a => {
                        Host.Event(a, "TeleportationSE");
                        Host.Event(a, "SetFrontTeleportePosition");
                    })
                    .State("BackTeleporte", ZetsubiTeleport, a => {
                        Host.Event(a, "TeleportationSE");
                        Host.Event(a, "SetBackTeleportePosition");
                    })
                    .State("Dead", 1f)
                    .Transition(null, "UpAttack", trigger: "upAttack")
                    .Transition(null, "DownAttack", trigger: "downAttack")
                    .Transition(null, "FrontTeleporte", trigger: "fTeleporte")
                    .Transition(null, "BackTeleporte", trigger: "bTeleporte")
                    .Transition(null, "Dead", trigger: "dead");
                // Adds an at-end return to Idle for the two swings and two teleports, on the same
                // controller passed to Boss below.
                foreach (var state in new[] { "UpAttack", "DownAttack", "FrontTeleporte", "BackTeleporte" }) animator.Transition(state, "Idle", atEnd: true);
                var boss = Boss<global::Zetsubi>("Zetsubi", animator, 30, 10000);
                HandClub(boss.gameObject).damage = 8;
                boss.Set("_maxInvincibleTime", 1f).Set("_statePattern", new[] {
                    global::Zetsubi.State.Wait, global::Zetsubi.State.Attack, global::Zetsubi.State.BackTeleportation,
                    global::Zetsubi.State.Wait, global::Zetsubi.State.FrontTeleportation, global::Zetsubi.State.Attack,
                });
                return boss.gameObject;
            });
        }

        /// <summary>
        /// Length of the Generate state only; no clip length is set for it.
        /// </summary>
        const float GenerateTime = 0.5f;

        // Stage 1's escaping chief: the three of his men who wait in front of him (markers the hero
        // can punch into followers), the clip that calls each follower, and the crouch, hop and
        // run that take him out.
        public static void Escapee() {
            Host.Prefab("Prefab/FollowerTag", () => new GameObject("FollowerTag") { tag = "Follower" }.AddComponent<Follower>().gameObject);
            Host.Prefab("Prefab/Police_Boss_Escapee 1", () => {
                // The chief has neither the enemy tag nor layer 9, and his only collider is a 1 by
                // 2 trigger.
                var chief = new GameObject("Police_Boss_Escapee 1");
                chief.AddComponent<SpriteRenderer>();
                chief.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
                Trigger(chief, Vector2.zero, new Vector2(1f, 2f));
                // One trigger, Next, drives three transitions, each from a different state, so
                // each firing moves him one step: Idle to Crouch, Crouch to Jump, Jump to Run. Run
                // has no way out, and there is no Dead state.
                chief.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController()
                    .State("Idle", 1f)
                    .State("Generate", GenerateTime, a => Host.Event(a, "FollowerGenerate"))
                    .State("Crouch", 1f)
                    .State("Jump", 1f)
                    .State("Run", 1f)
                    .Transition("Idle", "Generate", trigger: "Generate")
                    .Transition("Generate", "Idle", atEnd: true)
                    .Transition("Idle", "Crouch", trigger: "Next")
                    .Transition("Crouch", "Jump", trigger: "Next")
                    .Transition("Jump", "Run", trigger: "Next");
                // Added before the markers so each marker can hold it in _boss.
                var escapee = chief.AddComponent<PoliceBossEscapee>();
                var markers = new GameObject[3];
                for (int i = 0; i < markers.Length; i++) {
                    markers[i] = Child(chief, "WaitFollower", "Untagged", 9);
                    // Set as a world position after parenting. The chief is still at the origin,
                    // so the markers stand at x 1.5, 2.5 and 3.5 in front of him, at height -0.76.
                    markers[i].transform.position = new Vector3(1.5f + i, -0.76f, 0f);
                    markers[i].AddComponent<SpriteRenderer>();
                    Trigger(markers[i], Vector2.zero, new Vector2(1f, 2f));
                    markers[i].AddComponent<Animator>();
                    markers[i].AddComponent<WaitFollower>().Set("_boss", escapee);
                }
                // The array keeps them in order from nearest to farthest.
                escapee._followerObjects = markers;
                return chief;
            });
        }
    }
}
