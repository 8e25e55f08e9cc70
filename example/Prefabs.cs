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

        // What a stage loads: the hero's death text and the popup of an enemy's score.
        public static void Stage() {
            Host.Prefab("Prefab/DiedText", () => UI("DiedText").AddComponent<DiedText>().gameObject);
            Host.Prefab("Prefab/ScorePopUp", () => UI("ScorePopUp").AddComponent<ScorePopUp>().gameObject);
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
