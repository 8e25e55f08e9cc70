using UnityEngine;

namespace Example {

    // What the stages hold for their bosses: the later stages' boss generator, and stage 1's
    // escaping chief.
    public static partial class Scenes {
        // The boss generator: one of the bosses, at the point opposite the start, once scrolling
        // stops.
        public static void BossStage(params GameObject[] bosses) {
            new GameObject("BossGenerator").AddComponent<BossGenerator>()
                .Set("_boss", bosses).Set("rightPoint", Point("BossRightPoint", 7f)).Set("leftPoint", Point("BossLeftPoint", -7f));
        }

        // Stage 1's end: once scrolling stops, its escaping chief comes out after a wait.
        static void StageOneBoss() {
            Prefabs.Escapee();
            Point("StageOneBossGenerator", 6f).AddComponent<StageOneBossGenerator>();
        }

        static GameObject Point(string name, float x) {
            var point = new GameObject(name);
            point.transform.position = new Vector3(x, 0f, 0f);
            return point;
        }
    }
}
