using UnityEngine;

namespace Example {

    // The game's prefabs as the host builds them. Those that no job uses yet are named placeholders.
    public static partial class Prefabs {
        public static void Common() {
            Effects();
            Enemies();
            Clear();
            Host.Prefab("Prefab/ReadyMessage", () => {
                var ready = UI("ReadyMessage");
                ready.AddComponent<Ready>();
                return ready;
            });
        }

        // What a stage loads.
        public static void Stage() {
            Host.Prefab("Prefab/DiedText", () => {
                var text = UI("DiedText");
                text.AddComponent<DiedText>();
                return text;
            });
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
