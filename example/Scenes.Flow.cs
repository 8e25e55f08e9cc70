using UnityEngine;

namespace Example {

    // The scenes between the tries and the stages, and what a stage holds for the game's flow.
    public static partial class Scenes {
        static void Flow() {
            Host.Scene("ShowRemaining", ShowRemaining);
            Host.Scene("TimeOver", () => new GameObject("ReturnStage").AddComponent<ReturnStage>());
        }

        // The lives left, then back to the stage.
        static void ShowRemaining() {
            Prefabs.UI("Remaining").AddComponent<Remaining>();
            new GameObject("ReturnStage").AddComponent<ReturnStage>();
        }

        // What a stage holds for its flow, beside the stage play.
        static void StageFlow() {
            Prefabs.Flow();
        }
    }
}
