/*
 * Tests OtherSetting's start-up work and RegistryCleaner's wipe. Each test sets the platform,
 * display and saved prefs on the Host, then calls Launch, which builds the OtherSetting object and
 * steps one frame. The tests then read back PlayerPrefs, Screen, the frame rate and the cursor
 * lock. A Restart followed by another Launch stands for the next run of the game, with PlayerPrefs
 * kept unless DeleteAll clears them.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests {

    public class SettingsTests : EngineTest {
        static void Launch() {
            Host.Build(() => new GameObject("OtherSetting").AddComponent<OtherSetting>());
            Host.Step();
        }

        [Fact]
        public void FirstLaunchOnWindowsClearsOldDataWritesPadDefaultsOnceAndSizesTheWindow() {
            Host.Platform(RuntimePlatform.WindowsPlayer);
            Host.Display(1920, 1080, 1920, 1080, true);
            // Leftovers from an earlier run are a HighScore and a locked cursor. The first launch
            // is expected to delete the one and unlock the other.
            PlayerPrefs.SetInt("HighScore", 5);
            Cursor.lockState = CursorLockMode.Locked;
            Launch();
            Assert.False(PlayerPrefs.HasKey("HighScore"));
            // The first launch writes the pad defaults: axis use on, punch and kick buttons, both
            // analog axes, a 0.6 threshold and the pause button.
            Assert.Equal(1, PlayerPrefs.GetInt("Use Axis"));
            Assert.Equal("joystick button 0", PlayerPrefs.GetString(Constants.PUNCH_BUTTON));
            Assert.Equal("joystick button 1", PlayerPrefs.GetString(Constants.KICK_BUTTON));
            Assert.Equal("X Axis", PlayerPrefs.GetString(Constants.ANALOG_INPUT_X));
            Assert.Equal("Y Axis", PlayerPrefs.GetString(Constants.ANALOG_INPUT_Y));
            Assert.Equal(0.6f, PlayerPrefs.GetFloat(Constants.AXIS_THRESHOLD));
            Assert.Equal("joystick button 7", PlayerPrefs.GetString(Constants.PAUSE_BUTTON));
            Assert.True(PlayerPrefs.HasKey(Constants.BUILD_NUMBER));
            // A 1920-wide desktop is expected to give a 1600×900 window rather than fullscreen,
            // with the choice stored under WindowSize and the frame rate set to 60.
            Assert.Equal((1600, 900, false), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.Equal("7", PlayerPrefs.GetString("WindowSize"));
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);

            // A rebound punch button and a new HighScore are saved before the second run. Both
            // must survive, because the clearing and the pad defaults happen on the first launch
            // only.
            PlayerPrefs.SetString(Constants.PUNCH_BUTTON, "joystick button 3");
            PlayerPrefs.SetInt("HighScore", 5);
            PlayerPrefs.Save();
            Restart();
            // The platform is set again after Restart before launching once more.
            Host.Platform(RuntimePlatform.WindowsPlayer);
            Launch();
            Assert.Equal("joystick button 3", PlayerPrefs.GetString(Constants.PUNCH_BUTTON));
            Assert.True(PlayerPrefs.HasKey("HighScore"));
            Assert.Equal(1280, Screen.width);
        }

        [Fact]
        public void OnlyWindowsAndMacGetPadDefaults() {
            // A Linux player gets no pad defaults but still gets a saved window size.
            Host.Platform(RuntimePlatform.LinuxPlayer);
            Launch();
            Assert.False(PlayerPrefs.HasKey(Constants.PUNCH_BUTTON));
            Assert.True(PlayerPrefs.HasKey("WindowSize"));

            Restart();
            // A Mac player gets the same pad defaults and build number as Windows.
            Host.Platform(RuntimePlatform.OSXPlayer);
            Launch();
            Assert.Equal("joystick button 7", PlayerPrefs.GetString(Constants.PAUSE_BUTTON));
            Assert.True(PlayerPrefs.HasKey(Constants.BUILD_NUMBER));
        }

        [Fact]
        public void AnUnlistedDesktopTakesTheSizeBelowTheLargestThatFitsOrTheSmallest() {
            // 1440×900 is not a listed size, so the expected window is 1280×720, saved as "5".
            Host.Display(1440, 900, 1440, 900, true);
            Launch();
            Assert.Equal((1280, 720), (Screen.width, Screen.height));
            Assert.Equal("5", PlayerPrefs.GetString("WindowSize"));

            Restart();
            // DeleteAll drops the WindowSize from the run before. A 600-wide desktop fits no size,
            // so the smallest, 640×360, is used and nothing is saved.
            PlayerPrefs.DeleteAll();
            Host.Display(600, 300, 600, 300, true);
            Launch();
            Assert.Equal((640, 360), (Screen.width, Screen.height));
            Assert.False(PlayerPrefs.HasKey("WindowSize"));
        }

        [Fact]
        public void ASecondOtherSettingDestroysItself() {
            // The second Launch adds another OtherSetting, and only one object of that name may
            // remain.
            Launch();
            Launch();
            Assert.Single(Host.Objects, go => go.name == "OtherSetting");
        }

        [Fact]
        public void RegistryCleanerWipesSavedData() {
            PlayerPrefs.SetInt("HighScore", 10);
            PlayerPrefs.SetString(Constants.PUNCH_BUTTON, "joystick button 0");
            // No step follows, so the wipe must already be done once the object is built.
            Host.Build(() => new GameObject("RegistryCleaner").AddComponent<RegistryCleaner>());
            Assert.False(PlayerPrefs.HasKey("HighScore"));
            Assert.False(PlayerPrefs.HasKey(Constants.PUNCH_BUTTON));
        }
    }
}
