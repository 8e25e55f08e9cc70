/*
 * Builds the bonus stage scene. It adds the stage manager, a stage name card holding both bonus
 * sprites, a target animator switched between Idle and Damage by triggers, and the lamps of the
 * three lanes. It then wires a BonusStageManager to its texts, its timing values, the lane names
 * and the target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Example {

    // The bonus stages: knives come down three lanes, the player's lamp guards one.
    public static partial class Scenes {
        // The lanes, right to left on screen as the player's lamps are numbered.
        public static readonly string[] Lanes = { "Right", "Center", "Left" };
        // The lamps of a lane: the path, then the attack and the guard lamps.
        public const int LaneLamps = 5;

        static void Bonus() {
            Manager();
            var name = new GameObject("StageName");
            name.AddComponent<SpriteRenderer>();
            var card = name.AddComponent<StageNameController>();
            card.bonusStage_1 = new Sprite("BonusStage_1");
            card.bonusStage_2 = new Sprite("BonusStage_2");
            var target = new GameObject("Target").AddComponent<Animator>();
            // The "damage" and "idle" transitions are given with no source state.
            target.runtimeAnimatorController = new RuntimeAnimatorController()
                .State("Idle", 1f).State("Damage", 1f)
                .Transition(null, "Damage", trigger: "damage")
                .Transition(null, "Idle", trigger: "idle");
            // Each lane gets five enemy lamps numbered 0 to 4, plus one player lamp numbered by
            // the lane's index: Right 0, Center 1, Left 2. That makes 18 lamps for the three
            // lanes.
            for (int lane = 0; lane < Lanes.Length; lane++) {
                for (int i = 0; i < LaneLamps; i++) Lamp(BonusStageManager.ENEMY_TAG, Lanes[lane], i);
                Lamp(Constants.PLAYER_TAG, Lanes[lane], lane);
            }
            BonusManager(target, Lanes);
        }

        public static GameObject Lamp(string tag, string lane, int number) {
            // The object name joins tag, lane and number, so "Right" lamp 2 gets the name ending
            // "_Right_2".
            var go = new GameObject(tag + "_" + lane + "_" + number) { tag = tag };
            var lamp = go.AddComponent<SpriteController>();
            lamp.tag = lane;
            lamp.number = number;
            lamp.Set("_onColor", new Color(1f, 1f, 1f, 1f)).Set("_offColor", new Color(1f, 1f, 1f, 0.2f));
            return go;
        }

        // The manager with its texts, as the bonus scenes hold it.
        public static BonusStageManager BonusManager(Animator target, string[] lanes) {
            var texts = new (string field, string text)[] {
                ("_timeText", ""), ("_readyText", "Ready"), ("_finishText", "Finish"), ("_scoreText", ""),
                ("_plusText", "+"), ("_addScoreText", ""), ("_perfectText", "Perfect"),
            };
            var manager = new GameObject("BonusStageManager").AddComponent<BonusStageManager>();
            // Each field gets its own UI text, named after the field without its leading
            // underscore; "_timeText" becomes "timeText".
            foreach (var (field, text) in texts) {
                var ui = Prefabs.UI(field.Substring(1)).GetComponent<Text>();
                ui.text = text;
                manager.Set(field, ui);
            }
            ((Text)Inspector.Get(manager, "_perfectText")).enabled = false;
            ((Text)Inspector.Get(manager, "_scoreText")).gameObject.AddComponent<Score>();
            // These strings must match the manager's field names exactly as written. The new items
            // are created between 0.8 and 1.6 seconds apart, and the play timer is 30 seconds.
            return manager.Set("_enemytags", lanes).Set("_target", target)
                .Set("_minGenetateTime", 0.8f).Set("_maxGenerateTime", 1.6f).Set("_gamePlayTimer", 30f)
                .Set("_firstSpeed", 0.4f).Set("_secondSpeed", 0.3f).Set("_therdSpeed", 0.2f);
        }
    }
}
