using UnityEngine;

namespace Example {

    public static partial class Prefabs {
        // The stage clear, which waits out its sound, and the result, which adds the bonus.
        static void Clear() {
            Host.Prefab("Prefab/StageClear", () => UI("StageClear").AddComponent<LoadNextStageScene>().gameObject);
            Host.Prefab("Prefab/StageResult", () => new GameObject("StageResult").AddComponent<StageResult>()
                .Set("_maxResultTime", 2).Set("_subtractInterval", 0.04f).Set("_seInterval", 0.1f).gameObject);
        }

        // What a stage loads when a life is lost.
        public static void Flow() {
            Host.Prefab("Prefab/LoadRemainingScene", () => new GameObject("LoadRemainingScene").AddComponent<LoadRemainingScene>().gameObject);
            Host.Prefab("Prefab/GameOver", () => UI("GameOver").AddComponent<ReturnTitle>().gameObject);
        }
    }
}
