/*
 * Tests that drive the gamepad configuration screen through the test host, from the title's Config
 * entry to the rebinding of pad buttons, the sensitivity columns, menu movement by keys, pad and
 * pointer, and the window-size list and full-screen toggle. Each test sets up input on Host, steps
 * frames, then checks screen texts, PlayerPrefs, GamepadManager fields and Screen values. ToConfig
 * gives the host its platform and pad names before it calls ToTitle. Click turns a row and column
 * into a pointer position using the screen's row height and column width. The static properties do
 * their lookups again on every read, so they follow whichever scene is loaded at the time.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests {

    public class ConfigTests : EngineTest {
        static KeyConfig Config { get { return KeyConfig.Instance; } }
        static ConfigInputModule Menu { get { return ConfigInputModule.Instance; } }
        static GamepadManager Pad { get { return GamepadManager.Instance; } }
        /// <summary>
        /// Found by name in the loaded scene on every read rather than kept, so it follows scene
        /// loads.
        /// </summary>
        static Dropdown WindowSize { get { return GameObject.Find("WindowSize").GetComponent<Dropdown>(); } }

        // From the title's Config, on Windows with a pad connected, until the screen has faded in.
        static void ToConfig(bool pad = true) {
            // The platform and pads are given to the host before the title is loaded.
            Host.Platform(RuntimePlatform.WindowsPlayer);
            if (pad) Host.Pads("Gamepad");
            ToTitle();
            // The pointer moves first and one step passes before the click, so the hover over the
            // Config entry is seen before the press.
            Host.Mouse(0f, -120f);
            Host.Step();
            Host.Press(KeyCode.Mouse0);
            StepTo("GamepadConfig", 40);
            // Waiting for the full fade-in means each test starts with the screen fully shown.
            Assert.True(Host.StepUntil(() => FadeController.Instance.IsFullIn()));
        }

        // Points at the entry in that row and column and clicks it.
        static void Click(int row, int column) {
            // Rows go down the screen, so y is negative: row 10, column 2 is (2 *
            // ConfigColumnWidth, -10 * ConfigRowHeight).
            Host.Mouse(Scenes.ConfigColumnWidth * column, -Scenes.ConfigRowHeight * row);
            Press(KeyCode.Mouse0);
        }

        [Fact]
        public void PunchTakesThePadButtonPressedOnceChosenAndExitKeepsWhatWasSaved() {
            ToConfig();
            // These are the defaults on a fresh screen: the X axis is bound, punch is pad button
            // 0, UpArrow has no binding and pause is button 7.
            Assert.Equal("X Axis", Text("X"));
            Assert.Equal("joystick button 0", Text("Punch"));
            Assert.Equal("", Text("UpArrow"));
            Assert.Equal("joystick button 7", Text("Pause"));
            // Two DownArrow presses reach the punch row, and X submits it, so the label asks for
            // input and the menu stops taking input while it waits.
            Press(KeyCode.DownArrow);
            Press(KeyCode.DownArrow);
            Press(KeyCode.X);
            Assert.Equal("Wait for input ...", Text("Punch"));
            Assert.False(Menu.InputEnable);
            // A pad button press ends the wait: the label takes the button's name and menu input
            // comes back.
            Host.Press("joystick button 3");
            Host.Step();
            Assert.Equal("joystick button 3", Text("Punch"));
            Assert.True(Menu.InputEnable);

            Press(KeyCode.DownArrow);
            Press(KeyCode.X);
            Assert.Equal("Wait for input ...", Text("Kick"));
            // Escape during the wait for kick cancels it, so the old binding shows again, setting
            // is false and input is back.
            Press(KeyCode.Escape);
            Assert.Equal("joystick button 1", Text("Kick"));
            Assert.False(Config.setting);
            Assert.True(Menu.InputEnable);

            // Row 12, column 0 saves, which writes the new punch button to PlayerPrefs.
            Click(12, 0);
            Assert.Equal("joystick button 3", PlayerPrefs.GetString(Constants.PUNCH_BUTTON));
            // Row 9, column 0 turns the axes off, so both axis labels read Not used.
            Click(9, 0);
            Assert.Equal(("Not used", "Not used"), (Text("X"), Text("Y")));
            // Pause is rebound to button 5 without a save after it.
            Click(8, 0);
            Host.Press("joystick button 5");
            Host.Step();
            Assert.Equal("joystick button 5", Text("Pause"));
            // Row 12, column 1 exits. The manager still holds what was saved, so pause is back to
            // button 7, punch keeps button 3 and useAxis is true again.
            Click(12, 1);
            Assert.True(Pad.useAxis);
            Assert.Equal("joystick button 7", Pad.Pair[Constants.PAUSE_BUTTON].name);
            Assert.Equal("joystick button 3", Pad.Pair[Constants.PUNCH_BUTTON].name);
            StepTo("Title", 40);
        }

        [Fact]
        public void WithoutAPadNothingWaitsAndWithoutAManagerTheScreenGoes() {
            // With no pad connected, X on the first row starts no wait, and the label, the setting
            // flag and menu input stay as they were.
            ToConfig(pad: false);
            Press(KeyCode.X);
            Assert.Equal("X Axis", Text("X"));
            Assert.False(Config.setting);
            Assert.True(Menu.InputEnable);

            // The sensitivity's label reads the missing manager (or the last test's, as the scripts
            // keep it) once before the screen goes; while the screen fades the menu reads nothing.
            expectErrors = true;
            Restart();
            // Only the fade controller is built. The fade-out starts before the config scene
            // loads, so the scene begins mid-fade.
            Host.Build(() => Scenes.Fade());
            Host.Step();
            FadeController.Instance.FadeOut();
            SceneManager.LoadScene("GamepadConfig");
            Host.Step(2);
            // With no manager, no GamepadButton object is left two steps after the load.
            Assert.Null(GameObject.Find("GamepadButton"));
        }

        [Fact]
        public void EachSensitivitySetsItsThresholdAndTheLabelShowsItsLevel() {
            ToConfig();
            // The default threshold shows level 3.
            Assert.Equal("Sensitivity [3]", Text("ThresholdLabel"));
            var thresholds = new[] { 0.2f, 0.4f, 0.6f, 0.8f, 1f };
            // Each column of row 10 sets its threshold, and the label shows 5 minus the column.
            // For example, column 3 gives 0.8 and Sensitivity [2].
            for (int i = 0; i < thresholds.Length; i++) {
                Click(10, i);
                Assert.Equal(thresholds[i], Pad.AxisThreshold);
                Assert.Equal("Sensitivity [" + (5 - i) + "]", Text("ThresholdLabel"));
            }
        }

        [Fact]
        public void KeysThePadAndThePointerWalkTheMenuAndTheWindowSizeList() {
            ToConfig();
            // Played is cleared so that only the sounds from the moves below are counted.
            Host.Played.Clear();
            // Up on row 0 does not move, and Down reaches row 1. Only one cursor sound is
            // recorded.
            Press(KeyCode.UpArrow);
            Press(KeyCode.DownArrow);
            Assert.Equal((1, 0), (Menu.RowIndex, Menu.ColumnIndex));
            Assert.Equal(new[] { "14_Score" }, Host.Played);
            // Holding Y Axis at -1 for three steps moves down only one row. The axis is released
            // before the pointer is used.
            Host.Axis("Y Axis", -1f);
            Host.Step(3);
            Assert.Equal(2, Menu.RowIndex);
            Host.Axis("Y Axis", 0f);
            Host.Step();
            // Hovering row 10, column 2 moves the focus there without a click.
            Host.Mouse(Scenes.ConfigColumnWidth * 2, -Scenes.ConfigRowHeight * 10);
            Host.Step();
            Assert.Equal((10, 2), (Menu.RowIndex, Menu.ColumnIndex));
            Press(KeyCode.RightArrow);
            Press(KeyCode.RightArrow);
            Press(KeyCode.RightArrow);
            Press(KeyCode.LeftArrow);
            Assert.Equal((10, 3), (Menu.RowIndex, Menu.ColumnIndex));
            // Pad button 0 submits column 3, which sets the 0.8 threshold. This makes six cursor
            // sounds and one submit sound in all.
            Host.Press("joystick button 0");
            Host.Step();
            Assert.Equal(0.8f, Pad.AxisThreshold);
            Assert.Equal(Enumerable.Repeat("14_Score", 6).Append("06_Knife"), Host.Played);

            // The list opens at the chosen size; keys, the pad and the pointer walk it.
            Press(KeyCode.DownArrow);
            Assert.Equal(7, WindowSize.value);
            Press(KeyCode.X);
            // X opens the list, and ten items are active, one for each size.
            Assert.Equal(10, Host.Objects.Count(go => go.name.StartsWith("Item ") && go.activeInHierarchy));
            // Down then X picks index 8 and closes the list.
            Press(KeyCode.DownArrow);
            Press(KeyCode.X);
            Assert.Equal(8, WindowSize.value);
            Assert.Null(GameObject.Find("Dropdown List"));
            // The list is reopened, the pad axis moves in it and pad button 1 closes it. The value
            // stays 8.
            Press(KeyCode.X);
            Host.Axis("Y Axis", 1f);
            Host.Step(2);
            Host.Press("joystick button 1");
            Host.Step();
            Assert.Equal(8, WindowSize.value);
            Assert.Null(GameObject.Find("Dropdown List"));
            Host.Axis("Y Axis", 0f);
            Press(KeyCode.X);
            // With the list open, the pointer 50 * 3 below the row lands on the item of index 3,
            // and a click picks it.
            Host.Mouse(Scenes.ConfigColumnWidth * 2, -50f * 3);
            Press(KeyCode.Mouse0);
            Assert.Equal(3, WindowSize.value);
            Press(KeyCode.X);
            // Escape on an open list closes it and keeps the value.
            Press(KeyCode.Escape);
            Assert.Equal(3, WindowSize.value);
            Assert.Null(GameObject.Find("Dropdown List"));
        }

        [Fact]
        public void AClickSubmitsTheEntryUnderThePointerWhileKeysFocusAnotherRow() {
            ToConfig();
            // The pointer hovers row 10, column 3. DownArrow then moves the key focus to row 11
            // and resets the column to 0.
            Host.Mouse(Scenes.ConfigColumnWidth * 3, -Scenes.ConfigRowHeight * 10);
            Host.Step();
            Press(KeyCode.DownArrow);
            Assert.Equal((11, 0), (Menu.RowIndex, Menu.ColumnIndex));
            // The click submits the entry under the pointer, so the threshold becomes 0.8. The
            // focused row's dropdown is not opened and targetIsDropdown stays false.
            Press(KeyCode.Mouse0);
            Assert.Equal(0.8f, Pad.AxisThreshold);
            Assert.False(Menu.targetIsDropdown);
            // Up from row 11 returns to row 10 at column 0, not the column the pointer used.
            Press(KeyCode.UpArrow);
            Assert.Equal((10, 0), (Menu.RowIndex, Menu.ColumnIndex));
        }

        [Fact]
        public void TheWindowSizeListShowsTheTenSizesAndChoosingOneOrFullScreenResizesTheWindow() {
            ToConfig();
            Assert.Equal(Constants.WINDOW_SIZE.Count, WindowSize.options.Count);
            Assert.Equal("640 × 360", WindowSize.options[0].text);
            Assert.Equal("2048 × 1152", WindowSize.options[9].text);
            Assert.Equal("1600 × 900", Text("WindowSize"));
            var fullScreen = GameObject.Find("FullScreen").GetComponent<Toggle>();
            // Row 11, column 1 turns on full screen at 1920 × 1080, selects index 8 and checks the
            // toggle.
            Click(11, 1);
            Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.Equal(8, WindowSize.value);
            Assert.True(fullScreen.isOn);
            // Index 9 is listed as 2048 × 1152, yet the screen stays 1920 × 1080; full screen ends
            // and the toggle is unchecked.
            WindowSize.value = 9;
            Assert.Equal((1920, 1080, false), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.False(fullScreen.isOn);
            // Index 2 resizes the window to 960 × 540.
            WindowSize.value = 2;
            Assert.Equal((960, 540), (Screen.width, Screen.height));
        }

        // A launch keeps its window: a listed size, in full screen too, is selected, an unlisted one selects the first.
        [Theory]
        [InlineData(1000, 700, false, 0)]
        [InlineData(1600, 900, true, 7)]
        public void ALaunchKeepsItsWindowSelectsItsListedSizeOrTheFirstAndCheckAspectFindsOnlyListedSizes(int width, int height, bool full, int index) {
            // A saved WindowSize of 5 is set before launch, yet the selection follows the launch
            // window, not that saved index.
            PlayerPrefs.SetString(Constants.BUILD_NUMBER, "_");
            PlayerPrefs.SetString("WindowSize", "5");
            // The display is 1920 × 1080 and the window is the row's size. 1000 × 700 is not
            // listed, so index 0 is selected; 1600 × 900 is index 7.
            Host.Display(1920, 1080, width, height, full);
            Host.Build(Scenes.Persistent);
            SceneManager.LoadScene("GamepadConfig");
            Host.Step(2);
            Assert.Equal(index, WindowSize.value);
            Assert.Equal((width, height, full), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.Equal(full, GameObject.Find("FullScreen").GetComponent<Toggle>().isOn);
            // CheckAspect gives a size's list index or -1: 640 × 360 gives 0, 1366 × 768 gives 6,
            // and the unlisted 1440 × 900 gives -1.
            Assert.Equal(0, WindowConfig.CheckAspect(640, 360));
            Assert.Equal(6, WindowConfig.CheckAspect(1366, 768));
            Assert.Equal(-1, WindowConfig.CheckAspect(1440, 900));
        }

        [Theory]
        [InlineData(1600, 900, true, 1280, 720, false)]
        [InlineData(1366, 768, true, 1366, 768, true)]
        public void AspectControllerKeepsOnlyItsThreeSizes(int width, int height, bool full, int newWidth, int newHeight, bool newFull) {
            // In the first row, a 1600 × 900 full-screen launch becomes a 1280 × 720 window. In
            // the second, 1366 × 768 full screen is kept.
            Host.Display(1920, 1080, width, height, full);
            Camera camera = null;
            Host.Build(() => (camera = new GameObject("Main Camera").AddComponent<Camera>()).gameObject.AddComponent<AspectController>());
            // The size is checked before any step, so the change happens while the component is
            // built.
            Assert.Equal((newWidth, newHeight, newFull), (Screen.width, Screen.height, Screen.fullScreen));
            // At its start the camera is letterboxed to its 1:1, half its height high in units of 100 pixels.
            Host.Step();
            // For 1280 × 720 the viewport width is 720 / 1280 = 0.5625, and x is (1 - 0.5625) / 2
            // = 0.21875, which centres it.
            Assert.Equal(newHeight / (float)newWidth, camera.rect.width, 4);
            Assert.Equal((1f - camera.rect.width) / 2f, camera.rect.x, 4);
            Assert.Equal(0.005f, camera.orthographicSize, 4);
        }

        [Fact]
        public void TheStandaloneModuleTakesTheNamesBoundToTheMenuCodes() {
            Host.Platform(RuntimePlatform.WindowsPlayer);
            Host.Build(Scenes.Persistent);
            // Pad button 2 is held when SetButtonPair runs, so kick takes button 2.
            Host.Press("joystick button 2");
            Host.Step();
            Assert.True(Pad.SetButtonPair(Constants.KICK_BUTTON));
            StandaloneInputModule module = null;
            // SetInputModule sits on the same object as the standalone module. After a step the
            // module has the X and Y axes, punch's button 0 as submit and kick's new button 2 as
            // cancel.
            Host.Build(() => {
                var events = new GameObject("EventSystem");
                events.AddComponent<EventSystem>();
                module = events.AddComponent<StandaloneInputModule>();
                events.AddComponent<SetInputModule>();
            });
            Host.Step();
            Assert.Equal(("X Axis", "Y Axis", "joystick button 0", "joystick button 2"),
                         (module.horizontalAxis, module.verticalAxis, module.submitButton, module.cancelButton));
        }

        [Fact]
        public void TheRunningGameMarksTheSelectionAndRebindsAPadButtonOnTypedCommands() {
            // The commands wait on the title, go down to Config, rebind punch to button 3, click
            // at (0, -720) and then at (250, -720), and step on to the title.
            var output = Play("step 500\npress DownArrow\npress DownArrow\npress X\nstep 70\npress DownArrow\npress DownArrow\npress X\n"
                + "press joystick button 3\nmouse 0 -720\npress Mouse0\nmouse 250 -720\npress Mouse0\nstep 70\n");
            // The output is split at each "scene: " header, so each screen's dump can be searched.
            // A "text: > " line holds the text of the selected entry.
            var screens = output.Split("scene: ").Select(screen => screen.Trim()).ToArray();
            Assert.Contains(screens, screen => screen.StartsWith("Title") && screen.Contains("text: > Config\n"));
            Assert.Contains(screens, screen => screen.StartsWith("GamepadConfig") && screen.Contains("text: > Wait for input ...\n"));
            Assert.Contains(screens, screen => screen.StartsWith("GamepadConfig") && screen.Contains("text: > joystick button 3\n"));
            Assert.Contains(screens, screen => screen.StartsWith("GamepadConfig") && screen.Contains("text: > Save\n"));
            Assert.StartsWith("Title", screens.Last());
            // The save click has written the new punch button to PlayerPrefs.
            Assert.Equal("joystick button 3", PlayerPrefs.GetString(Constants.PUNCH_BUTTON));
        }
    }
}
