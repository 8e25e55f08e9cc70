/*
 * Drives the gamepad layer through the simulated engine host. Boot builds the persistent scene as
 * a Windows player, Host feeds joystick buttons and axes, and the results are read back through
 * the static Gamepad queries or the GamepadManager singleton's Pair table, which maps each code to
 * an input name and an AxisType. SetButtonPair and SetAxisPair rebind a code to the input
 * currently active and swap with the code that held it, while SetPair lets two codes share one
 * input. The threshold turns stick values into -1, 0 or 1. Save keeps bindings, the axis flag and
 * the threshold across Restart, and PlayerPrefs written before Boot seed what the manager loads.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests {

    public class GamepadTests : EngineTest {
        /// <summary>
        /// Each access reads GamepadManager.Instance again, so after Restart and Boot this returns
        /// the new manager and not one left from the earlier run.
        /// </summary>
        static GamepadManager Pad { get { return GamepadManager.Instance; } }

        /// <summary>
        /// Wraps the given input names in a StringList asset; the axes-only test uses it to hand a
        /// manager built by hand its axis list and its input-code list.
        /// </summary>
        static StringList List(string[] names) {
            var list = ScriptableObject.CreateInstance<StringList>();
            list.name = names;
            return list;
        }

        // The objects that live on, on Windows, where the pad's defaults are written.
        static void Boot() {
            // The platform has to be set before Build, because the defaults the manager writes
            // depend on it; as a Linux player the threshold stays 0 (see the last test). The Step
            // runs one frame so the new objects start.
            Host.Platform(RuntimePlatform.WindowsPlayer);
            Host.Build(Scenes.Persistent);
            Host.Step();
        }

        [Fact]
        public void CodesReadTheirBoundButtonsAndAxesAgainstTheThreshold() {
            PlayerPrefs.SetString(Constants.BUILD_NUMBER, "_");
            // Binds pause to a button name the input lists don't hold, for the check further down
            // that such a binding reads nothing.
            PlayerPrefs.SetString(Constants.PAUSE_BUTTON, "joystick button 25");
            Boot();
            // With 0.5, X at 0.7 reads 1 and Y at -0.6 reads -1; X at 0.3 below reads 0.
            Pad.SetAxisThreshold(0.5f);
            Host.Hold("joystick button 0");
            Host.Axis("X Axis", 0.7f);
            Host.Axis("Y Axis", -0.6f);
            Host.Step();
            Assert.True(Gamepad.GetButton(Constants.PUNCH_BUTTON));
            // Down is true on the first frame the held button is seen.
            Assert.True(Gamepad.GetButtonDown(Constants.PUNCH_BUTTON));
            Assert.False(Gamepad.GetButton(Constants.KICK_BUTTON));
            Assert.Equal(1f, Gamepad.GetAxis(Constants.ANALOG_INPUT_X));
            Assert.Equal(-1f, Gamepad.GetAxis(Constants.ANALOG_INPUT_Y));
            Host.Axis("X Axis", 0.3f);
            Host.Release("joystick button 0");
            Host.Step();
            // Up is true on the frame after the release, and the button no longer reads as held.
            Assert.True(Gamepad.GetButtonUp(Constants.PUNCH_BUTTON));
            Assert.False(Gamepad.GetButton(Constants.PUNCH_BUTTON));
            Assert.Equal(0f, Gamepad.GetAxis(Constants.ANALOG_INPUT_X));
            // With useAxis off, GetAxis gives 0 although Y is still at -0.6.
            Pad.useAxis = false;
            Assert.Equal(0f, Gamepad.GetAxis(Constants.ANALOG_INPUT_Y));

            // Unbound, bound to a name the lists no longer hold, of the other kind, or no code.
            Pad.useAxis = true;
            Host.Hold("joystick button 7");
            Host.Step();
            Assert.False(Gamepad.GetButton(Constants.UP_BUTTON));
            Assert.False(Gamepad.GetButtonDown(Constants.PAUSE_BUTTON));
            // An axis code read as a button gives false, and a button code read as an axis gives
            // 0.
            Assert.False(Gamepad.GetButton(Constants.ANALOG_INPUT_Y));
            Assert.Equal(0f, Gamepad.GetAxis(Constants.PUNCH_BUTTON));
            Assert.Equal(0f, Gamepad.GetAxis("Jump"));
        }

        [Fact]
        public void BindingsLoadSwapWhenTakenAndSurviveARestartOnceSaved() {
            // Nothing is saved yet, so the defaults load: punch on button 0 as a KeyOrMouseButton,
            // X as a JoystickAxis, useAxis on and a threshold of 0.6.
            Boot();
            Assert.Equal("joystick button 0", Pad.Pair[Constants.PUNCH_BUTTON].name);
            Assert.Equal(AxisType.KeyOrMouseButton, Pad.Pair[Constants.PUNCH_BUTTON].type);
            Assert.Equal(AxisType.JoystickAxis, Pad.Pair[Constants.ANALOG_INPUT_X].type);
            Assert.True(Pad.useAxis);
            Assert.Equal(0.6f, Pad.AxisThreshold);

            // Buttons 1 and 4 arrive in the same frame, and punch takes button 1; kick, which held
            // button 1, receives punch's old button 0.
            Host.Press("joystick button 1");
            Host.Press("joystick button 4");
            Host.Step();
            Assert.True(Pad.SetButtonPair(Constants.PUNCH_BUTTON));
            Assert.Equal("joystick button 1", Pad.Pair[Constants.PUNCH_BUTTON].name);
            Assert.Equal("joystick button 0", Pad.Pair[Constants.KICK_BUTTON].name);
            // X at 0.5 is under the 0.6 threshold and Y at -0.9 is past it, so Y Axis is chosen
            // and ANALOG_INPUT_Y gets X Axis in exchange. No Step is needed between setting the
            // axis and the call.
            Host.Axis("X Axis", 0.5f);
            Host.Axis("Y Axis", -0.9f);
            Assert.True(Pad.SetAxisPair(Constants.ANALOG_INPUT_X));
            Assert.Equal("Y Axis", Pad.Pair[Constants.ANALOG_INPUT_X].name);
            Assert.Equal("X Axis", Pad.Pair[Constants.ANALOG_INPUT_Y].name);
            // The flag and threshold are changed before Save so the check after the restart shows
            // they were stored too.
            Pad.useAxis = false;
            Pad.SetAxisThreshold(0.8f);
            Pad.Save();

            // After the restart the bindings come from what was saved and not from the defaults,
            // and each binding's type comes back with its name.
            Restart();
            Boot();
            Assert.Equal("joystick button 1", Pad.Pair[Constants.PUNCH_BUTTON].name);
            Assert.Equal("joystick button 0", Pad.Pair[Constants.KICK_BUTTON].name);
            Assert.Equal("Y Axis", Pad.Pair[Constants.ANALOG_INPUT_X].name);
            Assert.Equal(AxisType.JoystickAxis, Pad.Pair[Constants.ANALOG_INPUT_X].type);
            Assert.False(Pad.useAxis);
            Assert.Equal(0.8f, Pad.AxisThreshold);
        }

        [Fact]
        public void SetPairSharesAnInputAndWhatIsNotPressedOrOutOfRangeChangesNothing() {
            Boot();
            // No button is pressed, so the call fails and kick keeps button 1.
            Assert.False(Pad.SetButtonPair(Constants.KICK_BUTTON));
            Host.Axis("X Axis", 0.8f);
            Assert.False(Pad.SetAxisPair(Constants.ANALOG_INPUT_Y));
            Assert.Equal("joystick button 1", Pad.Pair[Constants.KICK_BUTTON].name);
            Assert.Equal("Y Axis", Pad.Pair[Constants.ANALOG_INPUT_Y].name);

            Host.Axis("X Axis", 0.9f);
            Host.Press("joystick button 0");
            Host.Step();
            // "Jump" is no code, so the call fails even with a button pressed.
            Assert.False(Pad.SetButtonPair("Jump"));
            // SetPair gives kick button 0 and leaves punch on it as well, unlike the swap that
            // SetButtonPair makes.
            Assert.True(Pad.SetPair(Constants.KICK_BUTTON));
            Assert.Equal("joystick button 0", Pad.Pair[Constants.KICK_BUTTON].name);
            Assert.Equal("joystick button 0", Pad.Pair[Constants.PUNCH_BUTTON].name);
            // One frame later the press is no longer current, and SetPair binds pause to the X
            // Axis still at 0.9, with the JoystickAxis type. A button code can therefore take an
            // axis.
            Host.Step();
            Assert.True(Pad.SetPair(Constants.PAUSE_BUTTON));
            Assert.Equal(("X Axis", AxisType.JoystickAxis), (Pad.Pair[Constants.PAUSE_BUTTON].name, Pad.Pair[Constants.PAUSE_BUTTON].type));
            Pad.useAxis = false;
            // With useAxis off, SetPair finds nothing, though X is still past the threshold.
            Assert.False(Pad.SetPair(Constants.UP_BUTTON));

            // Values outside 0 to 1 are ignored and 0.6 stays. 1 itself is accepted, so the upper
            // end is in range.
            Pad.SetAxisThreshold(-0.1f);
            Pad.SetAxisThreshold(1.1f);
            Assert.Equal(0.6f, Pad.AxisThreshold);
            Pad.SetAxisThreshold(1f);
            Assert.Equal(1f, Pad.AxisThreshold);
        }

        [Fact]
        public void ASecondManagerDestroysItself() {
            Boot();
            var first = Pad;
            // Building the persistent scene again makes a second manager. After one frame only one
            // GamepadManager object is left, and Instance is still the first one.
            Host.Build(Scenes.Persistent);
            Host.Step();
            Assert.Single(Host.Objects, go => go.name == "GamepadManager");
            Assert.Same(first, Pad);
        }

        [Fact]
        public void APadWithoutAManagerRemovesItself() {
            // As at launch: no manager was ever made.
            typeof(GamepadManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            // With no manager instance, a Gamepad removes its own object on its first frame and
            // leaves the host empty.
            Host.Build(() => new GameObject("Gamepad").AddComponent<Gamepad>());
            Host.Step();
            Assert.Empty(Host.Objects);
        }

        [Fact]
        public void AManagerWithAxesOnlyLoadsAndBindsThem() {
            // Only the X axis has a saved binding.
            PlayerPrefs.SetString(Constants.ANALOG_INPUT_X, "X Axis");
            Host.Build(() => {
                // The manager gets its axis list through the private "_axis" field, plus an
                // input-code list, and a Gamepad child. It has no button list.
                var manager = new GameObject("GamepadManager").AddComponent<GamepadManager>().Set("_axis", List(Scenes.PadAxes));
                manager.inputCodeList = List(Scenes.InputCodes);
                manager.useAxis = true;
                new GameObject("Gamepad").AddComponent<Gamepad>().transform.SetParent(manager.transform);
            });
            Host.Step();
            // The saved X loads as a JoystickAxis, while punch, which has no button list behind
            // it, reads false.
            Assert.Equal(AxisType.JoystickAxis, Pad.Pair[Constants.ANALOG_INPUT_X].type);
            Assert.False(Gamepad.GetButtonDown(Constants.PUNCH_BUTTON));
            Host.Axis("Y Axis", 0.9f);
            Assert.True(Pad.SetPair(Constants.ANALOG_INPUT_Y));
            Assert.Equal("Y Axis", Pad.Pair[Constants.ANALOG_INPUT_Y].name);
        }

        [Fact]
        public void WhereNoThresholdIsWrittenAStickAtRestReadsNothing() {
            Host.Platform(RuntimePlatform.LinuxPlayer);
            Host.Build(Scenes.Persistent);
            Host.Step();
            // Nothing wrote a threshold on this platform, so it reads 0.
            Assert.Equal(0f, Pad.AxisThreshold);
            Pad.useAxis = true;
            Host.Axis("X Axis", 0.9f);
            Assert.True(Pad.SetAxisPair(Constants.ANALOG_INPUT_X));
            // With a threshold of 0, a stick at exactly 0 reads 0, but even -0.1 reads -1, and
            // that takes effect without a Step.
            Host.Axis("X Axis", 0f);
            Host.Step();
            Assert.Equal(0f, Gamepad.GetAxis(Constants.ANALOG_INPUT_X));
            Host.Axis("X Axis", -0.1f);
            Assert.Equal(-1f, Gamepad.GetAxis(Constants.ANALOG_INPUT_X));
        }
    }
}
