/*
 * Runs the return-to-title sequence after the player dies, keeping a single instance under the UI
 * canvas. Once the fade reports fully in, it waits RETURN_TIME seconds, then starts the fade out
 * and saves the high score. When the fade is fully out, it fades in, loads the Title scene, stops
 * all sound and destroys the Manager object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// ぶっ倒れた時のタイトルに戻る処理
/// 死んだ時のみ
/// ミッションコンプリートの時の処理はResult.csで行う
/// </summary>
public class ReturnTitle : MonoBehaviour {

	private const float RETURN_TIME = 4.0f;			// 何秒後にタイトルに戻るかの定数
	private float time;													// 経過時間


	/*
	 * インスタンス
	 */
	private static ReturnTitle instance = null;

	/*
	 * 1フレーム目
	 */
	private void Awake() {
		
		// 取得できないならnull
		if (instance == null) {
			instance = this;
		}
		else {
			Destroy(this.gameObject);
			// The return skips parenting and the laugh sound for a duplicate instance.
			return;
		}
		
		// 親を設定
		gameObject.transform.SetParent(UICanvas.Parent.transform, false);

		// 音声
		SoundManager.Instance.PlaySE ("08_Laugh");
	}

	private void FixedUpdate() {

		// フルインしていたら
		if (FadeController.Instance.IsFullIn()) {
			// 規定時間後にフルアウトさせる
			time += Time.deltaTime;
			if (time >= RETURN_TIME) {
				FadeController.Instance.FadeOut();
				// ハイスコアの保存
				Manager.Instance.SaveHighScore();
			}
		}

		// フルアウトしていたら
		if (FadeController.Instance.IsFullOut()) {
			// フルアウトしきったらフルインさせタイトルに戻るようにする
			FadeController.Instance.FadeIn();
			SceneManager.LoadScene("Title");
			// 音声を止める
			SoundManager.Instance.StopSE();
			SoundManager.Instance.StopBGM();

			Destroy (GameObject.Find ("Manager"));
		}
	}
}
