using UnityEngine;

namespace Example {

    // The game's prefabs as the host builds them. Those that no job uses yet are named placeholders.
    public static partial class Prefabs {
        // The prefabs that CommonObjects keeps at hand.
        static readonly string[] CommonPlaceholders = {
            "RocketShootEffect", "RocketCatchEffect", "StageResult", "StageClear",
            "Police_Catch", "Police_Club", "PoliceR_Catch", "PoliceR_Club",
        };

        public static void Common() {
            foreach (var name in CommonPlaceholders) Host.Prefab("Prefab/" + name, () => new GameObject(name));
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

        // The hero: its body on layer 10, and the punch's reach on a child.
        public static GameObject Player() {
            var player = new GameObject(Constants.PLAYER_OBJECT_NAME) { tag = Constants.PLAYER_TAG, layer = 10 };
            player.AddComponent<SpriteRenderer>();
            player.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
            player.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
            player.AddComponent<Animator>();
            player.AddComponent<global::Player>();
            var punch = new GameObject("PunchCollision");
            punch.transform.SetParent(player.transform);
            punch.AddComponent<PunchCollision>();
            punch.AddComponent<Damage>();
            new GameObject("Collision") { tag = "Collision" }.AddComponent<BoxCollider2D>().transform.SetParent(player.transform);
            return player;
        }
    }
}
