using UnityEngine;

namespace Example {

    public static partial class Prefabs {
        // What a stage loads when a life is lost.
        public static void Flow() {
            Host.Prefab("Prefab/LoadRemainingScene", () => new GameObject("LoadRemainingScene").AddComponent<LoadRemainingScene>().gameObject);
            Host.Prefab("Prefab/GameOver", () => UI("GameOver").AddComponent<ReturnTitle>().gameObject);
        }
    }
}
