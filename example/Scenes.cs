using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example {

    // The game's scenes as the host builds them: the objects, names, tags, components and field
    // values that each scene's scripts look up. The scenes themselves are not in the repository.
    public static partial class Scenes {
        public const float FadeTime = 0.5f;

        // The game's sounds; the clips are blank, with a length.
        static readonly string[] SE = {
            "01_JumpAttack", "03_Boomerang", "04_Dead", "06_Knife", "07_KnockDown", "08_Laugh", "10_MiddleAttack",
            "13_OneUp", "14_Score", "15_SwingTheBat", "18_LowAttack", "19_Walk", "20_AngerMax", "20_AngerMax_C",
            "22_Koganetan_Clear", "23_Koganetan_Start", "24_RocketPunch", "Damage_02",
        };
        static readonly string[] BGM = { "21_Koganetan_BGM" };

        // The input settings: pad buttons and axes, and the game's input codes.
        public static readonly string[] PadButtons = Enumerable.Range(0, 20).Select(i => "joystick button " + i).ToArray();
        public static readonly string[] PadAxes = { "X Axis", "Y Axis", "3rd Axis", "4th Axis", "5th Axis", "6th Axis", "7th Axis", "8th Axis" };
        public static readonly string[] InputCodes = {
            Constants.PUNCH_BUTTON, Constants.KICK_BUTTON, Constants.ANALOG_INPUT_X, Constants.ANALOG_INPUT_Y,
            Constants.PAUSE_BUTTON, Constants.UP_BUTTON, Constants.DOWN_BUTTON, Constants.RIGHT_BUTTON, Constants.LEFT_BUTTON,
        };

        public static void Register() {
            Host.DeclareInput(PadButtons);
            Host.DeclareInput(PadAxes);
            Host.Scene("Logo", Logo);
            Host.Scene("Title", Title);
            Host.Scene("Manual", () => new GameObject("ManualManager").AddComponent<ManualManager>());
            Host.Scene("GamepadConfig", GamepadConfig);
            Host.Scene("Init_A", Init);
            Host.Scene("Init_B", Init);
            Host.Scene("Stage_1", StageOne);
            Host.Scene("Stage_2", StageTwo);
            Host.Scene("Stage_3", StageThree);
            Host.Scene("Stage_4", StageFour);
            Host.Scene("Stage_5", StageFive);
            Flow();
            Host.Scene("Bonus_1", Bonus);
            Host.Scene("Bonus_2", Bonus);
            Host.Scene("Finish", Credits);
            Host.Scene("Finish_Secret", Credits);
        }

        // The boot scene: the objects that live on across scenes, and the logos.
        static void Logo() {
            Persistent();
            new GameObject("LogoManager").AddComponent<LogoManager>()
                .Set("_logo", new[] { new Sprite("Logo_1"), new Sprite("Logo_2") });
        }

        // What the boot scene holds that lives on across scenes.
        public static void Persistent() {
            new GameObject("OtherSetting").AddComponent<OtherSetting>();
            Fade();
            Sound();
            Gamepad();
            Prefabs.Common();
            new GameObject("CommonObjects").AddComponent<CommonObjects>();
        }

        // The fade overlay: FadeController on a child of a root object.
        public static GameObject Fade() {
            var canvas = new GameObject("FadeCanvas");
            var fade = new GameObject("FadeController");
            fade.transform.SetParent(canvas.transform);
            fade.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController()
                .State("Idle", 1f)
                .State("FadeOut", FadeTime)
                .State("FadeIn", FadeTime)
                .Transition("Idle", "FadeOut", trigger: "out")
                .Transition("FadeOut", "FadeIn", trigger: "in")
                .Transition("FadeIn", "Idle", atEnd: true);
            fade.AddComponent<FadeController>();
            return canvas;
        }

        public static SoundManager Sound() {
            return new GameObject("SoundManager").AddComponent<SoundManager>()
                .Set("_mixer", new AudioMixer(SoundManager.SE_VOLUME_NAME, SoundManager.BGM_VOLUME_NAME,
                                              SoundManager.VOICE_VOLUME_NAME, SoundManager.MASTER_VOLUME_NAME))
                .Set("_seData", Sounds(SE, 1f))
                .Set("_bgmData", Sounds(BGM, 90f))
                .Set("_voiceData", Sounds(new string[0], 1f));
        }

        public static SoundData Sounds(string[] names, float length) {
            var data = ScriptableObject.CreateInstance<SoundData>();
            data.audioClip = Array.ConvertAll(names, name => new AudioClip(name, length));
            return data;
        }

        static void Gamepad() {
            var manager = new GameObject("GamepadManager").AddComponent<GamepadManager>();
            manager.inputCodeList = Strings(InputCodes);
            manager.Set("_button", Strings(PadButtons)).Set("_axis", Strings(PadAxes));
            var pad = new GameObject("Gamepad");
            pad.transform.SetParent(manager.transform);
            pad.AddComponent<global::Gamepad>();
        }

        static StringList Strings(string[] names) {
            var list = ScriptableObject.CreateInstance<StringList>();
            list.name = names;
            return list;
        }

        // The title menu: its buttons, top to bottom, call GameStart as the scene's Buttons do.
        static void Title() {
            var start = new GameObject("GameStart").AddComponent<GameStart>();
            Events<CustomInputModule>();
            var buttons = new (string label, Action submit)[] {
                ("Mode A", start.ModeA), ("Mode B", start.ModeB), ("Config", start.Config), ("Manual", start.Manual), ("Exit", start.Exit),
            };
            for (int i = 0; i < buttons.Length; i++)
                MenuButton.Create(buttons[i].label, new Vector2(0f, -60f * i), buttons[i].submit);
        }

        // A menu's event system with the input module that walks it.
        static T Events<T>() where T : Component {
            var events = new GameObject("EventSystem");
            events.AddComponent<EventSystem>();
            return events.AddComponent<T>();
        }

        // Mode A and mode B start the same way: the manager, then the first stage after a wait.
        static void Init() {
            Manager();
            var load = new GameObject("LoadScene").AddComponent<LoadScene>();
            load.sceneName = "Stage_1";
            load.waitTime = 1f;
        }

        // The game's manager, as the stage scenes hold it, with the stages' scene names.
        public static GameObject Manager() {
            var go = new GameObject("Manager") { tag = "GameManager" };
            go.AddComponent<Manager>().Set("_sceneList", SceneList());
            return go;
        }

        static SceneList SceneList() {
            var list = ScriptableObject.CreateInstance<SceneList>();
            list.Set("_stage_1", Stage("Stage_1", "Story_1"))
                .Set("_stage_2", Stage("Stage_2", "Story_2"))
                .Set("_bonus_1", Stage("Bonus_1", ""))
                .Set("_stage_3", Stage("Stage_3", "Story_3"))
                .Set("_stage_4", Stage("Stage_4", "Story_4"))
                .Set("_bonus_2", Stage("Bonus_2", ""))
                .Set("_stage_5", Stage("Stage_5", "Story_5"));
            return list;
        }

        static SceneData Stage(string stage, string before) {
            return new SceneData { stage = stage, before = before, after = before.Length > 0 ? before + "_After" : "NextStage" };
        }
    }

    // The host's menu button: it calls the game's method when submitted, as Unity's Button does.
    public class MenuButton : MonoBehaviour, ISubmitHandler {
        public Action onSubmit;

        public void OnSubmit(BaseEventData eventData) { onSubmit(); }

        public static GameObject Create(string label, Vector2 position, Action onSubmit) {
            var go = new GameObject(label) { tag = "Button" };
            var rect = go.AddComponent<RectTransform>();
            rect.anchoredPosition = position;
            rect.sizeDelta = new Vector2(240f, 50f);
            go.AddComponent<Text>().text = label;
            go.AddComponent<MenuButton>().onSubmit = onSubmit;
            go.AddComponent<Highlight>();
            return go;
        }
    }
}
