using UnityEngine;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// 任意のシーンロードを行う
/// </summary>
public class LoadScene : MonoBehaviour {

    /// <summary>
    /// シーン名
    /// </summary>
    public string sceneName;

    /// <summary>
    /// 待機時間（秒）
    /// </summary>
    public float waitTime = 1f;

    /// <summary>
    /// 自分自身強制更新
    /// </summary>
    private Action _update;

    /// <summary>
    /// 強制更新登録
    /// </summary>
    void Awake() {

        // Update runs whichever step is stored here, moving from waiting for the fade-in, to the
        // timer, to loading the scene.
        _update = WaitFadeIn;
    }

    /// <summary>
    /// 強制更新
    /// </summary>
    void Update() {
        this._update();
    }

    /// <summary>
    /// フェードイン待機
    /// </summary>
    private void WaitFadeIn() {
        if ( FadeController.Instance.IsFullIn() )
            _update = Wait;
    }

    /// <summary>
    /// 数秒後の処理
    /// </summary>
    private void Wait() {
        // The wait only starts counting after the fade-in has finished, so a wait of 1 second
        // begins once the screen is fully visible.
        this.waitTime -= Time.deltaTime;
        if ( this.waitTime <= 0.0f ) {
            _update = LoadStage;
            FadeController.Instance.FadeOut();
        }
    }

    /// <summary>
    /// シーンロード
    /// フェードアウト後に次のシーンに移るようにする
    /// </summary>
    private void LoadStage() {
        if ( FadeController.Instance.IsFullOut() ) {
            // The scene is loaded only while the screen is fully dark, and the fade-in is
            // requested right after so the new scene appears from black.
            SceneManager.LoadScene( this.sceneName );
            FadeController.Instance.FadeIn();
        }
    }
}
