using UnityEngine;

namespace Example {

    // The game's prefabs as the host builds them. Those that no job uses yet are named placeholders.
    public static partial class Prefabs {
        // The prefabs that CommonObjects keeps at hand.
        static readonly string[] CommonPlaceholders = {
            "Police_Catch", "PoliceR_Catch", "PoliceR_Club",
        };

        public static void Common() {
            foreach (var name in CommonPlaceholders) Host.Prefab("Prefab/" + name, () => new GameObject(name));
            Effects();
            Clear();
            Host.Prefab("Prefab/HitEffect", HitEffect);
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
