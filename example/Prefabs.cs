using UnityEngine;

namespace Example {

    // The game's prefabs as the host builds them.
    public static partial class Prefabs {
        // What the boot scene registers: what CommonObjects keeps at hand and what it loads.
        public static void Common() {
            Effects();
            Enemies();
            Clear();
            Host.Prefab("Prefab/ReadyMessage", () => UI("ReadyMessage").AddComponent<Ready>().gameObject);
        }

        // What a stage loads: the hero's death text, the popup of an enemy's score, and when a life
        // is lost, the scene of the lives left or the game over.
        public static void Stage() {
            Host.Prefab("Prefab/DiedText", () => UI("DiedText").AddComponent<DiedText>().gameObject);
            Host.Prefab("Prefab/ScorePopUp", () => UI("ScorePopUp").AddComponent<ScorePopUp>().gameObject);
            Host.Prefab("Prefab/LoadRemainingScene", () => new GameObject("LoadRemainingScene").AddComponent<LoadRemainingScene>().gameObject);
            Host.Prefab("Prefab/GameOver", () => UI("GameOver").AddComponent<ReturnTitle>().gameObject);
        }

        // A UI object with a text.
        public static GameObject UI(string name) {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            go.AddComponent<UnityEngine.UI.Text>();
            return go;
        }
    }
}
