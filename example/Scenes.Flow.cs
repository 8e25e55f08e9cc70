using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example {

    // The scenes between the tries and the stages, and what a stage holds for the game's flow.
    public static partial class Scenes {
        // The scenes between the tries and the stages, and the stories before and after each stage.
        static void Flow() {
            Host.Scene("ShowRemaining", ShowRemaining);
            Host.Scene("TimeOver", () => new GameObject("ReturnStage").AddComponent<ReturnStage>());
            Host.Scene("NextStage", () => new GameObject("LoadNextStageBefore").AddComponent<LoadNextStageBefore>());
            for (int i = 1; i <= 5; i++) {
                Host.Scene("Story_" + i, () => Story("Before"));
                Host.Scene("Story_" + i + "_After", () => Story("After"));
            }
        }

        // The other pause menu: its entries top to bottom, the cursor over them and the overlay,
        // hidden until it pauses.
        public static GamePause GamePause() {
            var pause = new GameObject("GamePause").AddComponent<global::GamePause>();
            pause.image = new Image[3];
            pause.useObject = new GameObject[4];
            for (int i = 0; i < pause.image.Length; i++)
                pause.useObject[i] = (pause.image[i] = Picture("PauseMenu_" + i, new Vector2(0f, -60f * i))).gameObject;
            pause.cursor = Picture("Cursor", Vector2.zero);
            pause.useObject[3] = pause.cursor.gameObject;
            foreach (var go in pause.useObject) go.SetActive(false);
            pause.background = new GameObject("PauseBackground").AddComponent<Image>();
            pause.background.enabled = false;
            return pause;
        }

        static Image Picture(string name, Vector2 position) {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>().anchoredPosition = position;
            return go.AddComponent<Image>();
        }

        // A story scene: the message typed from the story file, its photo and the marker that
        // blinks while it waits.
        static void Story(string part) {
            var photo = new GameObject("ScenePhoto");
            photo.AddComponent<SpriteRenderer>();
            photo.AddComponent<ScenePhotoController>();
            var marker = new GameObject("NextMarker");
            marker.AddComponent<Image>();
            marker.AddComponent<NextMarker>();
            Prefabs.UI("NextText").transform.SetParent(marker.transform);
            var draw = new GameObject("MessageDraw").AddComponent<MessageDraw>()
                .Set("_text", Prefabs.UI("Message").GetComponent<Text>())
                .Set("_part", Enum.Parse(typeof(MessageDraw).GetNestedType("StagePart", BindingFlags.NonPublic), part));
            draw.resourceName = "Story";
            draw.interval = 0.05f;
        }

        // The lives left, then back to the stage.
        static void ShowRemaining() {
            Prefabs.UI("Remaining").AddComponent<Remaining>();
            new GameObject("ReturnStage").AddComponent<ReturnStage>();
        }

        // What a stage holds for its flow, beside the stage play: the pause menu and the trigger at its
        // end that clears it.
        static void StageFlow(string startPosition) {
            Pause();
            // The stage ends before the wall on the side away from its start.
            var clear = new GameObject("StageClear");
            Box(clear, new Vector2(startPosition == "left" ? WallX - 1f : 1f - WallX, 0f), new Vector2(1f, 20f), true);
            clear.AddComponent<StageClear>();
        }

        // The pause menu: its overlay, label and buttons, top to bottom, on the menu's input module.
        static void Pause() {
            Events<CustomInputModule>();
            var pause = new GameObject("PauseController").AddComponent<PauseController>();
            var label = Prefabs.UI("PauseLabel").GetComponent<Text>();
            label.text = "Pause";
            var buttons = new[] {
                MenuButton.Create("Resume", new Vector2(0f, 0f), pause.Resume),
                MenuButton.Create("Title", new Vector2(0f, -60f), pause.Title),
                MenuButton.Create("GameQuit", new Vector2(0f, -120f), pause.GameQuit),
            };
            pause.Set("_background", new GameObject("PauseBackground").AddComponent<Image>()).Set("_label", label).Set("_useButtons", buttons);
        }
    }
}
