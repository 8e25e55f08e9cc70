/*
 * Handles the title-screen menu actions. Each action sets _load, picks a target scene and starts a
 * fade-out. Update loads that scene once FadeController reports the fade-out complete, then
 * triggers the fade-in. _load is never cleared here, so only the first choice counts. Start
 * destroys any objects tagged GameManager that are left from earlier play.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// ゲーム開始時
/// </summary>
public class GameStart : MonoBehaviour {

    /// <summary>
    /// 多重処理防止
    /// </summary>
    private bool _load;

    /// <summary>
    /// シーン
    /// ゲーム開始だと次のシーン
    /// </summary>
    [SerializeField]
    private string _sceneName;

    /// <summary>
    /// データ削減
    /// </summary>
    void Awake() {
        // Removes one stored preference key and saves the change right away.
        if ( PlayerPrefs.HasKey( "BPattern4" ) ) {
            PlayerPrefs.DeleteKey( "BPattern4" );
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Start() {
        GameObject[] gameManagers = GameObject.FindGameObjectsWithTag( "GameManager" );
        if ( gameManagers.Length > 0 ) {
            for ( int i = 0 ; i < gameManagers.Length ; i++ ) {
                Destroy( gameManagers[ i ] );
            }
        }

        // Shows the cursor on the title screen. CursorOff hides it again only for the two game
        // modes.
        Cursor.visible = true;
    }

    /// <summary>
    /// フェードアウト後にシーンロード
    /// </summary>
    void Update() {

        // Loading waits for the full fade-out, so the scene switch happens behind a covered
        // screen.
        if ( _load && FadeController.Instance.IsFullOut() ) {
            SceneManager.LoadScene( _sceneName );
            FadeController.Instance.FadeIn();
        }
    }

    /// <summary>
    /// モードA開始
    /// </summary>
    public void ModeA() {
        if ( _load ) { // 連打防止
            return;
        }

        _load = true;
        _sceneName = "Init_A";
        // Only the mode starts hide the cursor; Config and Manual keep it visible.
        CursorOff();
        FadeController.Instance.FadeOut();
    }

    /// <summary>
    /// モードB開始
    /// </summary>
    public void ModeB() {
        if ( _load ) {
            return;
        }

        _load = true;
        _sceneName = "Init_B";
        CursorOff();
        FadeController.Instance.FadeOut();
    }

    /// <summary>
    /// 設定画面
    /// </summary>
    public void Config() {
        if ( _load ) {
            return;
        }

        _load = true;
        _sceneName = "GamepadConfig";
        FadeController.Instance.FadeOut();
    }

    /// <summary>
    /// 操作方法
    /// </summary>
    public void Manual() {
        if ( _load ) {
            return;
        }

        _load = true;
        _sceneName = "Manual";
        FadeController.Instance.FadeOut();
    }

    /// <summary>
    /// ゲーム終了
    /// </summary>
    public void Exit() {
        // In the editor this does nothing; only a built player quits.
        if ( !Application.isEditor ) {
            Application.Quit();
        }
    }

    /// <summary>
    /// カーソル非表示
    /// </summary>
    private void CursorOff() {
        if ( !Application.isEditor ) {
            Cursor.visible = false;
        }
    }
}
