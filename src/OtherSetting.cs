/*
 * Runs startup setup from a singleton that persists across scenes. It wipes all PlayerPrefs when
 * the BUILD_NUMBER key is missing, writes default gamepad mappings under any missing keys, and
 * picks a starting window size on a first standalone run. It also caps the frame rate at 60 and
 * unlocks the cursor. Each step that writes a value sets _canSave, so Awake saves PlayerPrefs once
 * at the end, and only if something changed. Because the build number itself is the key name, a
 * build with a different BUILD_NUMBER finds its key missing and clears the old settings.
 */
using UnityEngine;

/// <summary>
/// ゲームオブジェクトを保存する必要のないオブジェクト
/// </summary>
public class OtherSetting : MonoBehaviour {

    private bool _canSave;

    private static OtherSetting instance = null;

    /// <summary>
    /// シングルトン
    /// </summary>
    void Awake() {

        if ( instance == null ) {
            instance = this;
            DontDestroyOnLoad( gameObject );
        } else {
            Destroy( gameObject );
        }

        // Reset before the setup steps, so it records only this run's writes.
        _canSave = false;
        // The wipe comes before the defaults, so the steps below rebuild every default key after a
        // clear.
        if ( !PlayerPrefs.HasKey( Constants.BUILD_NUMBER ) ) // キーの検査
            PlayerPrefs.DeleteAll();

        InitializeGamepadSetting();

        InitializeWindowsSize();

        // One Save covers all the writes, and it is skipped when every key already existed.
        if ( _canSave )
            PlayerPrefs.Save();

        Application.targetFrameRate = 60;

        Cursor.lockState = CursorLockMode.None; // カーソルのロックを解除
    }



    /// <summary>
    /// ゲームパッド用の初期化
    /// </summary>
    private void InitializeGamepadSetting() {


        // Only Windows and macOS get gamepad defaults; other platforms get only the build-number key.
        switch ( Application.platform ) {

            // The Windows and macOS branches write identical defaults.
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:

                // Only missing keys are written, so a mapping the user changed survives.
                if ( !PlayerPrefs.HasKey( "Use Axis" ) ) {
                    PlayerPrefs.SetInt( "Use Axis", 1 );
                    _canSave = true;
                }

                if ( !PlayerPrefs.HasKey( Constants.PUNCH_BUTTON ) ) {
                    PlayerPrefs.SetString( Constants.PUNCH_BUTTON, "joystick button 0" );
                    _canSave = true;
                }

                if ( !PlayerPrefs.HasKey( Constants.KICK_BUTTON ) ) {
                    PlayerPrefs.SetString( Constants.KICK_BUTTON, "joystick button 1" );
                    _canSave = true;
                }

                if ( !PlayerPrefs.HasKey( Constants.ANALOG_INPUT_X ) ) {
                    PlayerPrefs.SetString( Constants.ANALOG_INPUT_X, "X Axis" );
                    _canSave = true;
                }

                if ( !PlayerPrefs.HasKey( Constants.ANALOG_INPUT_Y ) ) {
                    PlayerPrefs.SetString( Constants.ANALOG_INPUT_Y, "Y Axis" );
                    _canSave = true;
                }

                if ( !PlayerPrefs.HasKey( Constants.AXIS_THRESHOLD ) ) {
                    PlayerPrefs.SetFloat( Constants.AXIS_THRESHOLD, 0.6f );
                    _canSave = true;
                }

                if ( !PlayerPrefs.HasKey( Constants.PAUSE_BUTTON ) ) {
                    PlayerPrefs.SetString( Constants.PAUSE_BUTTON, "joystick button 7" );
                    _canSave = true;
                }

                // Awake checks only whether this key exists and never reads its value.
                if ( !PlayerPrefs.HasKey( Constants.BUILD_NUMBER ) ) { // キー
                    PlayerPrefs.SetString( Constants.BUILD_NUMBER, "__________" );
                    _canSave = true;
                }

                break;


            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXEditor:

                if ( !PlayerPrefs.HasKey( "Use Axis" ) ) {
                    PlayerPrefs.SetInt( "Use Axis", 1 );
                    _canSave = true;
                }

                if ( !PlayerPrefs.HasKey( Constants.PUNCH_BUTTON ) ) {
                    PlayerPrefs.SetString( Constants.PUNCH_BUTTON, "joystick button 0" );
                    _canSave = true;
                }

                if ( !PlayerPrefs.HasKey( Constants.KICK_BUTTON ) ) {
                    PlayerPrefs.SetString( Constants.KICK_BUTTON, "joystick button 1" );
                    _canSave = true;
                }

                if ( !PlayerPrefs.HasKey( Constants.ANALOG_INPUT_X ) ) {
                    PlayerPrefs.SetString( Constants.ANALOG_INPUT_X, "X Axis" );
                    _canSave = true;
                }

                if ( !PlayerPrefs.HasKey( Constants.ANALOG_INPUT_Y ) ) {
                    PlayerPrefs.SetString( Constants.ANALOG_INPUT_Y, "Y Axis" );
                    _canSave = true;
                }

                if ( !PlayerPrefs.HasKey( Constants.AXIS_THRESHOLD ) ) {
                    PlayerPrefs.SetFloat( Constants.AXIS_THRESHOLD, 0.6f );
                    _canSave = true;
                }

                if ( !PlayerPrefs.HasKey( Constants.PAUSE_BUTTON ) ) {
                    PlayerPrefs.SetString( Constants.PAUSE_BUTTON, "joystick button 7" );
                    _canSave = true;
                }

                if ( !PlayerPrefs.HasKey( Constants.BUILD_NUMBER ) ) { // キー
                    PlayerPrefs.SetString( Constants.BUILD_NUMBER, "__________" );
                    _canSave = true;
                }

                break;

            default:

                // Other platforms get no pad defaults, but the key is still written so the next
                // launch keeps the saved preferences.
                if ( !PlayerPrefs.HasKey( Constants.BUILD_NUMBER ) ) { // キー
                    PlayerPrefs.SetString( Constants.BUILD_NUMBER, "__________" );
                    _canSave = true;
                }

                break;

        }
    }

    /// <summary>
    /// ウィンドウサズ調整（新規起動のみ）
    /// </summary>
    private void InitializeWindowsSize() {

        // The editor keeps its own window size.
        if ( !Application.isEditor ) { // エディタはスキップ

            // Once WindowSize is saved, the size is never recomputed on later launches.
            if ( PlayerPrefs.HasKey( "WindowSize" ) )
                return;
            _canSave = true;

            var desktop = Screen.currentResolution;

            int size = WindowConfig.CheckAspect( desktop.width, desktop.height );
            if ( size == -1 ) // アスペクト比が異なる。解像度のサイズよりも小さいモノを探し、なければ最低解像度
            {
                // Picks the largest size that fits the desktop. On a 1440x900 desktop, 1366x768
                // (index 6) fits but 1600x900 is too wide, so this returns 6.
                size = Constants.WINDOW_SIZE.FindLastIndex( s => ( s.width <= desktop.width && s.height <= desktop.height ) );
                if ( size == -1 ) {
                    // A desktop smaller than 640x360 gets the smallest size. This path returns
                    // before WindowSize is stored, so the size is chosen again on the next launch.
                    Screen.SetResolution( Constants.WINDOW_SIZE[0].width, Constants.WINDOW_SIZE[0].height, false );
                    return;
                }
            }
            // Steps down one size so the window is smaller than the desktop: index 6 becomes 5,
            // which is 1280x720. Index 0 stays 0.
            if ( size > 0 )
                size--;

            Screen.SetResolution( Constants.WINDOW_SIZE[size].width, Constants.WINDOW_SIZE[size].height, false );
            Screen.fullScreen = false; // 起動時はウィンドウモード
            // Stores the list index as a string, which marks the window size as chosen.
            PlayerPrefs.SetString( "WindowSize", size.ToString() );
        }
    }
}
