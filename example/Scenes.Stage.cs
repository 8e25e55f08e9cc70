using UnityEngine;
using UnityEngine.UI;

namespace Example {

    // The stage scenes as the host builds them.
    public static partial class Scenes {
        public const float WallX = 9.4f;

        // Stage 1 starts on the left, with grunts from both sides.
        static void StageOne() {
            StageScene("left", 100f);
            Generator(EnemyGenerator.RIGHT, Pattern(2f, "Police_Club", 1f, 3f));
            Generator(EnemyGenerator.LEFT, Pattern(4f, "Police_Club", 1f));
            StageOneBoss();
        }

        static void StageTwo() {
            StageScene("left", 100f);
            Generator(EnemyGenerator.RIGHT, Pattern(2f, "Police_Club", 1f, 3f), Pattern(6f, "Police_Catch", 2f));
            Generator(EnemyGenerator.LEFT, Pattern(5f, "Police_Catch", 1f));
            // The police chief with his club comes as a grunt comes, by his prefab's name.
            Prefabs.PoliceBoss();
            Generator(EnemyGenerator.RIGHT, Pattern(4f, "Police_Boss", 2f));
            LeadIn(Prefabs.PoliceRBoss());
        }

        // The lead-in's bosses, one a visit, come in with the last of the scroll; the stand-in
        // stands at the first one's height until the lead-in picks the visit's.
        public static void LeadIn(params GameObject[] bosses) {
            var stand = new GameObject("BossObject");
            stand.transform.position = bosses[0].transform.position;
            stand.AddComponent<SpriteRenderer>();
            stand.AddComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
            var scroll = new GameObject("BossBattleScroll").AddComponent<BossBattleScroll>();
            scroll.bossPrefab = bosses;
            scroll.bossObject = stand;
            scroll.bossObjectX = 8.5f;
        }

        static void StageThree() {
            StageScene("left", 100f);
            Generator(EnemyGenerator.RIGHT, Pattern(2f, "KnifeMan", 1f), Pattern(4f, "Police_Club", 1f, 2f));
            Generator(EnemyGenerator.LEFT, Pattern(5f, "Police_Catch", 1f, 3f));
            BossStage(Prefabs.Tsuwabuki());
        }

        static void StageFour() {
            StageScene("left", 100f);
            Generator(EnemyGenerator.RIGHT, Pattern(2f, "PoliceR_Club", 1f, 2f), Pattern(5f, "KnifeMan", 1f));
            Generator(EnemyGenerator.LEFT, Pattern(4f, "PoliceR_Catch", 1f));
            Trap(3f, 6f);
            // The police chief who throws, once the scroll ends.
            new GameObject("BossGenerator").AddComponent<BossGenerator>().Set("_boss", new[] { Prefabs.PoliceRBoss() })
                .Set("rightPoint", Point("RightPoint", 7.5f)).Set("leftPoint", Point("LeftPoint", -7.5f));
        }

        static void StageFive() {
            StageScene("left", 100f);
            Generator(EnemyGenerator.RIGHT, Pattern(2f, "PoliceR_Club", 1f, 2f), Pattern(4f, "PoliceR_Catch", 1f));
            Generator(EnemyGenerator.LEFT, Pattern(3f, "KnifeMan", 1f), Pattern(5f, "PoliceR_Catch", 2f));
            Trap(2f, 5f, true);
            BossStage(Prefabs.Matobai(), Prefabs.Arabashiri(), Prefabs.Zetsubi());
        }

        // What every stage holds: the manager, the camera, the HUD on the UI canvas, the stage's
        // properties and background (width: how far it scrolls), the ground, the walls, the floor
        // below that takes what falls, the catch manager, the edges, the player and the debug menu.
        public static void StageScene(string startPosition, float width) {
            Manager();
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.transform.position = new Vector3(0f, 0f, -10f);
            camera.AddComponent<Camera>();
            Hud();
            var background = new GameObject("Background");
            background.AddComponent<Renderer>().sharedMaterial = new Material();
            var scroll = background.AddComponent<Background>();
            scroll.width = width;
            scroll.tiling = new Vector2(0.25f, 1f);
            new GameObject("StageProperties").AddComponent<StageProperties>().startPosition = startPosition;
            Box(new GameObject("Ground") { tag = Constants.GROUND_TAG }, new Vector2(0f, Player.ON_GROUND_Y - 1f), new Vector2(1000f, 1f), false);
            Box(new GameObject("RightWall") { tag = Constants.WALL_TAG, layer = 8 }, new Vector2(WallX, 0f), new Vector2(1f, 20f), false);
            Box(new GameObject("LeftWall") { tag = Constants.WALL_TAG, layer = 8 }, new Vector2(-WallX, 0f), new Vector2(1f, 20f), false);
            Box(new GameObject("Destroy") { tag = "Destroy" }, new Vector2(0f, -10f), new Vector2(1000f, 1f), true);
            new GameObject("CatchManager").AddComponent<CatchManager>();
            Edges();
            Prefabs.Player();
            new GameObject("DebugOption").AddComponent<DebugOption>();
            Prefabs.Stage();
            StageFlow(startPosition);
        }

        static void Box(GameObject go, Vector2 position, Vector2 size, bool trigger) {
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            box.isTrigger = trigger;
        }

        // The HUD: the manager's values as texts, the stage's number as a sprite, and the bars.
        static void Hud() {
            var canvas = new GameObject("Canvas");
            canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1280f, 720f);
            canvas.AddComponent<UICanvas>();
            UI(canvas, "Score").AddComponent<Score>();
            UI(canvas, "HighScore").AddComponent<HighScore>();
            UI(canvas, "Remaining").AddComponent<Remaining>();
            UI(canvas, "Round").AddComponent<Round>();
            UI(canvas, "Stage").AddComponent<global::Stage>();
            UI(canvas, "StageTime").AddComponent<StageTime>();
            var number = UI(canvas, "StageNumber", false);
            number.AddComponent<Image>();
            var sprites = new Sprite[global::Manager.MAX_STAGE];
            for (int i = 0; i < sprites.Length; i++) sprites[i] = new Sprite("StageNumber_" + (i + 1));
            number.AddComponent<StageNumber>().Set("_stageSprites", sprites);
            UI(canvas, "HPBar", false).AddComponent<HPBar>();
            var anger = UI(canvas, "Anger", false);
            var label = UI(anger, "AngerLabel").GetComponent<Text>();
            UI(anger, "AngerBar", false).AddComponent<AngerBar>().Set("_label", label);
            var flash = UI(anger, "AngerFlash", false);
            flash.AddComponent<Image>();
            flash.AddComponent<FlashingEffect>().Set("_maxColor", new Color(1f, 1f, 1f, 0.6f)).Set("_cycle", 0.5f);
            UI(canvas, "BossHPBar", false).AddComponent<BossHPBar>();
        }

        static GameObject UI(GameObject parent, string name, bool text = true) {
            var go = text ? Prefabs.UI(name) : new GameObject(name);
            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // An enemy generator on one side, with its patterns.
        public static EnemyGenerator Generator(string position, params GeneratePattern[] data) {
            var generator = new GameObject("EnemyGenerator").AddComponent<EnemyGenerator>();
            generator.position = position;
            generator.data = data;
            return generator;
        }

        // Every time seconds, one enemy after each wait.
        public static GeneratePattern Pattern(float time, string enemy, params float[] interval) {
            var pattern = ScriptableObject.CreateInstance<GeneratePattern>();
            pattern.time = time;
            pattern.enemys = new[] { enemy };
            pattern.pattern = new int[interval.Length];
            pattern.interval = interval;
            return pattern;
        }
    }
}
