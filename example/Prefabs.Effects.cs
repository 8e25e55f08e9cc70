using System;
using UnityEngine;

namespace Example {

    // The effects that end themselves.
    public static partial class Prefabs {
        public const float HitTime = 0.25f;

        // The effects that CommonObjects keeps at hand.
        static void Effects() {
            Host.Prefab("Prefab/RocketShootEffect", () => Effect("RocketShootEffect"));
            Host.Prefab("Prefab/RocketCatchEffect", () => Effect("RocketCatchEffect"));
            Host.Prefab("Prefab/HitEffect", HitEffect);
        }

        // The hit's spark: its clip plays once with the hit's sound, then it is gone.
        static GameObject HitEffect() { return Effect("HitEffect", HitTime, a => Host.Event(a, "HitSE")); }

        // An effect that plays its clip once and goes.
        static GameObject Effect(string name, float length = 0.3f, Action<Animator> enter = null) {
            var effect = new GameObject(name);
            effect.AddComponent<SpriteRenderer>();
            effect.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController().State("Play", length, enter);
            effect.AddComponent<OneShotEffect>();
            return effect;
        }
    }
}
