/*
 * Handles a result scene. Start saves the high score. Once the fade-in completes, Update counts
 * LOAD_TIME seconds and then fades out. After the fade-out, it loads the current stage's scene
 * from Manager, resets Manager's time and flags, and fades back in.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// シーン遷移
/// ゲームオーバー → タイトル
/// ステージ終了 → ステージ選択
/// </summary>
public class ReturnStage : MonoBehaviour {

    /// <summary>
    /// シーンに入ってからこの時間が経過したら遷移する
    /// </summary>
    public float LOAD_TIME = 1.0f;

    /// <summary>
    /// 判定用
    /// </summary>
    private float _timer;

    /// <summary>
    /// ハイスコア記録
    /// </summary>
    void Start() {
        Manager.Instance.SaveHighScore();
    }

    /// <summary>
    /// 遷移
    /// </summary>
    void Update() {

        if ( Manager.Instance == null )
            return;

        if ( FadeController.Instance.IsFullIn() ) {
            _timer += Time.deltaTime;

            // FadeOut is called every frame after the timer runs out, but it fires only from Idle,
            // so the fade starts once.
            if ( _timer >= LOAD_TIME ) {
                FadeController.Instance.FadeOut();
            }
        }

        if ( FadeController.Instance.IsFullOut() ) {
            var manager = Manager.Instance;
            // SceneList maps stage numbers 1 to 7, and any other number falls back to stage 1.
            SceneManager.LoadScene( manager.Stage.Scenes( manager.StageNumber ).stage );
            Manager.Instance.TimeReset(); // 時間リセット
            Manager.Instance.SceneLoad = false; // シーン移動フラグ
            Manager.Instance.BossBattle = false; // ボス挑戦フラグ

            FadeController.Instance.FadeIn();
        }
    }
}
