using UnityEngine;

namespace Example {

    // The effects that end themselves.
    public static partial class Prefabs {
        public const float HitTime = 0.25f;

        // The hit's spark: its clip plays once with the hit's sound, then it is gone.
        static GameObject HitEffect() {
            var go = new GameObject("HitEffect");
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController()
                .State("Hit", HitTime, enter: a => Host.Event(a, "HitSE"));
            go.AddComponent<OneShotEffect>();
            return go;
        }
    }
}
