/*
 * Runs a pause menu as a small state machine in which Update calls whichever action is currently
 * stored in _action. While playing, Escape or the Pause button shows the background, label and
 * buttons, pauses audio, sets the time scale to 0 and switches to the paused action. The public
 * Resume, Title and GameQuit each act only while paused; Title switches to an action that waits
 * for the fade-out and then loads the title scene. LateUpdate restores the time scale whenever the
 * game is not paused.
 */
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//####################################################################
// ポーズコントローラークラス
// メニュー:ゲームを再開するー選択するとポーズを解除する
//      :タイトルに戻るーフェードアウト後にタイトルへ戻る
//      :ゲーム終了ーゲームを終了する
// ＊文字列はハードコーディングしている
//####################################################################
public class PauseController : MonoBehaviour
{
    #region Field
    bool _isPause = false;
    /// <summary>
    /// This delegate holds the current state: NotPauseAction, PauseAction or BackToTitle. Update
    /// calls it once per frame.
    /// </summary>
    Action _action = null;
    #endregion

    #region SerializeField
    [SerializeField] Image _background = null;
    [SerializeField] Text _label = null;
    [SerializeField] GameObject[] _useButtons = null;
    #endregion

    //==================================================================
    // ポーズ時に有効化する要素があり、デフォルトステートは一時停止ではない
    //==================================================================
    void Awake()
    {
        _isPause = false;
        // Assigning the delegate in Awake means Update never calls a null action.
        _action = NotPauseAction;
    }

    //==================================================================
    // ポーズ時に有効化する要素が取れていなかったら自身を削除
    // 内部で使うPauseメニュー構成要素を設定する
    //==================================================================
    void Start()
    {
        // This checks that the menu's parts are assigned; if any is missing, the error is logged
        // and the object is destroyed.
        if(_background == null || _label == null || _useButtons.Length <= 0)
        {
            Custom.Debug.LogError("Pause Objetc error");
            Destroy(gameObject);
        }

        _background.enabled = false;
        _label.enabled = false;
        // Select is lazy, and ToArray forces the lambda to run, so every button really is
        // deactivated before the first pause.
        _useButtons = _useButtons.Select
            (
                (button) => 
                { 
                    button.SetActive(false);
                    return button;
                }
            ).ToArray();
    }

    void Update()
    {
        // ポーズ状態ではないときぽーず　ボタン押された
        _action();
    }

    void LateUpdate()
    {
        // ポーズ状態から通常状態に戻った ＆ ポーズ状態
        if (!_isPause && Time.timeScale == 0)
        {
            // Any code that leaves the time scale at 0 while the game is not paused has it reset
            // to 1 at the end of that frame.
            Time.timeScale = 1;
        }
    }

    //====================================================================
    // ゲームがプレイ中かつポーズボタンを押したら発生するアクション
    // ポーズ表示と停止を行う
    //====================================================================
    void NotPauseAction()
    {
        // Pause input is ignored during a scene change or while the fade is not fully in.
        if (Manager.Instance.SceneLoad)
            return;

        if (!FadeController.Instance.IsFullIn())
            return;

        if(Input.GetKeyDown(KeyCode.Escape) || Gamepad.GetButtonDown("Pause"))
        {
            CursorOn();
            _isPause = true;
            _label.enabled = true;
            _background.enabled = true;
            _useButtons = _useButtons.Select
                (
                    (button) =>
                    {
                        button.SetActive(true);
                        return button;
                    }
                ).ToArray();
            SoundManager.Instance.PauseSE();
            SoundManager.Instance.PauseBGM();
            // The time scale is set to 0 only after the menu is shown and audio is paused; the
            // state then changes so that the next press resumes.
            Time.timeScale = 0;
            CustomInputModule.Instance.UpdateDraw();
            _action = PauseAction;
        }
    }

    //====================================================================
    // ゲームがポーズ中かつポーズボタンを押したら発生するアクション
    // ポーズを解除する
    //====================================================================
    void PauseAction()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || Gamepad.GetButtonDown("Pause"))
        {
            Resume();
        }
    }

    //====================================================================
    // フェードアウトが終わったらタイトルに戻るアクション
    //====================================================================
    void BackToTitle()
    {
        // This polls each frame after Title. Once the fade is fully out, the title scene is
        // loaded, a fade-in is requested and the persistent Manager object is destroyed so the
        // title starts fresh.
        if (FadeController.Instance.IsFullOut())
        {
            SceneManager.LoadScene("Title");
            FadeController.Instance.FadeIn();
            if (Manager.Instance != null)
            {
                Destroy(GameObject.Find("Manager"));
            }
        }
    }

    //====================================================================
    // ゲームを続行するメソッド
    // 内部で使うPauseメニュー構成要素を無効化して処理をポーズ中から非ポーズ中に移行する
    //====================================================================
    public void Resume()
    {
        // This does nothing unless the game is paused, so a call while playing has no effect.
        if (!_isPause) return;

        CursorOff();
        _isPause = false;
        _background.enabled = false;
        _label.enabled = false;
        _useButtons = _useButtons.Select
            (
                (button) =>
                {
                    button.SetActive(false);
                    return button;
                }
            ).ToArray();
        // Switching the action back lets the next pause press open the menu again. The time scale
        // is not set here, because LateUpdate resets it to 1 now that _isPause is false.
        _action = NotPauseAction;
        SoundManager.Instance.UnPauseSE();
        SoundManager.Instance.UnPauseBGM();
    }

    //====================================================================
    // タイトルに戻るメソッド
    // ポーズ状態から抜け出すフェードを呼び出す
    //====================================================================
    public void Title()
    {
        if (!_isPause) return;

        // _isPause stays true here, so LateUpdate does not interfere and the time scale is set to
        // 1 explicitly.
        _action = BackToTitle;
        SoundManager.Instance.StopSE();
        SoundManager.Instance.StopBGM();
        FadeController.Instance.FadeOut();
        Time.timeScale = 1f;
        Manager.Instance.SceneLoad = true;
    }

    //====================================================================
    // ゲームを終了するメソッド
    //====================================================================
    public void GameQuit()
    {
        if (!_isPause) return;

        // Only Windows and macOS standalone players save and quit; on every other platform this
        // call does nothing.
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.OSXPlayer:
                {
                    Manager.Instance.SaveHighScore();
                    SoundManager.Instance.StopSE();
                    SoundManager.Instance.StopBGM();
                    Application.Quit();
                    break;
                }
        }
    }

    //====================================================================
    // カーソルの表示設定（非表示）
    //====================================================================
    void CursorOff()
    {
        // Cursor visibility changes only in Windows and macOS standalone players.
        if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            Cursor.visible = false;
        }
    }

    //====================================================================
    // カーソルの表示設定（有効にする）
    //====================================================================
    void CursorOn()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            Cursor.visible = true;
        }
    }
}
