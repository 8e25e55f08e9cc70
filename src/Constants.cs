/*
 * Collects shared constants: object tags, input names, keyboard keys, a damage multiplier and the
 * window sizes. Several input names double as PlayerPrefs keys, because OtherSetting stores
 * default gamepad mappings under them. BUILD_NUMBER is itself a PlayerPrefs key, and OtherSetting
 * wipes all saved preferences when that key is absent. WINDOW_SIZE runs from smallest to largest,
 * and OtherSetting relies on that order when it picks a starting window.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Constants {

    /// <summary>
    /// ビルド番号
    /// </summary>
    public const string BUILD_NUMBER = "0006";

    /// <summary>
    /// タグ
    /// </summary>
    public const string GROUND_TAG = "Ground";
    public const string INIT_KEY = "Init";

    /// <summary>
    /// ぷれいやー
    /// </summary>
    public const string PLAYER_OBJECT_NAME = Constants.PLAYER_TAG;

    /// <summary>
    /// ぷれいやー
    /// </summary>
    public const string PLAYER_TAG = "Player";
    public const string ENEMY_TAG = "Enemy";
    public const string ATTACK_TAG = "Attack";
    public const string WALL_TAG = "Wall";

    /// <summary>
    /// ジョイスティック／キーボード入力
    /// </summary>
    public const string DOWN_BUTTON = "DownArrow";
    public const string UP_BUTTON = "UpArrow";
    public const string RIGHT_BUTTON = "RightArrow";
    public const string LEFT_BUTTON = "LeftArrow";
    /// <summary>
    /// This is also the PlayerPrefs key for the punch joystick button, which defaults to joystick
    /// button 0. The title menu submits with it.
    /// </summary>
    public const string PUNCH_BUTTON = "Punch";
    public const string KICK_BUTTON = "Kick";
    /// <summary>
    /// Both axis names are PlayerPrefs keys too, with X Axis and Y Axis as their defaults.
    /// </summary>
    public const string ANALOG_INPUT_X = "X";
    public const string ANALOG_INPUT_Y = "Y";
    public const string PAUSE_BUTTON = "Pause";
    /// <summary>
    /// PlayerPrefs key for a float threshold, written as 0.6 when it is missing.
    /// </summary>
    public const string AXIS_THRESHOLD = "Axis threshold";

    /// <summary>
    /// キーボード入力
    /// </summary>
    public const KeyCode PUNCH_KEY = KeyCode.X;
    public const KeyCode KICK_KEY = KeyCode.Z;
    /// <summary>
    /// In the title menu, UP_KEY and DOWN_KEY move the selection and PUNCH_KEY submits.
    /// </summary>
    public const KeyCode DOWN_KEY = KeyCode.DownArrow;
    public const KeyCode UP_KEY = KeyCode.UpArrow;
    public const KeyCode RIGHT_KEY = KeyCode.RightArrow;
    public const KeyCode LEFT_KEY = KeyCode.LeftArrow;

    /// <summary>
    /// 追加ダメージ倍率
    /// </summary>
    public const float ADD_DAMAGE_MAGNIFICATION = 2f;

    /// <summary>
    /// ウィンドウサイズリスト
    /// </summary>
    public static readonly List<Resolution> WINDOW_SIZE =
        new List<Resolution>() {
            new Resolution(){ width = 640, height = 360 },
            new Resolution(){ width = 800, height = 450 },
            new Resolution(){ width = 960, height = 540 },
            new Resolution(){ width = 1024, height = 576 },
            new Resolution(){ width = 1136, height = 640 },
            new Resolution(){ width = 1280, height = 720 },
            new Resolution(){ width = 1366, height = 768 },
            new Resolution(){ width = 1600, height = 900 },
            new Resolution(){ width = 1920, height = 1080 },
            new Resolution(){ width = 2048, height = 1152 } };
}
