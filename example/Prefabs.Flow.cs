using UnityEngine;

namespace Example {

    public static partial class Prefabs {
        // The stage clear, which waits out its sound, and the result, which adds the bonus.
        static void Clear() {
            Host.Prefab("Prefab/StageClear", () => UI("StageClear").AddComponent<LoadNextStageScene>().gameObject);
            Host.Prefab("Prefab/StageResult", () => new GameObject("StageResult").AddComponent<StageResult>()
                .Set("_maxResultTime", 2).Set("_subtractInterval", 0.04f).Set("_seInterval", 0.1f).gameObject);
        }
    }
}
