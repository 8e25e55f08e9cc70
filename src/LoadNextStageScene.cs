/*
 * Drives the stage-clear sequence. Awake keeps one instance, stops the BGM, marks a scene load
 * with the timer stopped, moves itself under the UI canvas and plays the clear sound. Update then
 * waits for that sound and shows the StageResult screen. After the result finishes it waits about
 * one more second, fades out and loads the stage's "after" scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadNextStageScene : MonoBehaviour {

	#region SEの名前

	private const string _CLEAR_SE_KOGANETAN = "22_Koganetan_Clear";
	private const string _CLEAR_SE_SPARTAN = "12_NextStage";

	#endregion

	private static LoadNextStageScene instance;

	bool _soundFlag;

	GameObject _stageResultCalc;

	float _timer;

	public float nextSceneLoadTime = 0.5f;

	private void Awake() {

		// 二重でインスタンスが生成されないように.
		if(instance == null)
			instance = this;
		else {
			Destroy (gameObject);
			return;
		}

		if(SoundManager.Instance != null){
			SoundManager.Instance.StopBGM ();
		}

		// 1Round目のスクロール終了時に呼ばれていたら
		// シーンリセット時間を止める.
		if (Manager.Instance != null && Manager.Instance.SceneLoad == false) {
			Manager.Instance.SceneLoad = true;
			Manager.Instance.TimerStop ();
		}

		gameObject.transform.SetParent (UICanvas.Parent.transform, false);

		SoundManager.Instance.PlaySE (_CLEAR_SE_KOGANETAN);

	}

	// Update is called once per frame
	void Update () {

		// A paused game freezes the whole sequence.
		if(Time.timeScale == 0)
			return;

		// クリア音が終わったら最終スコアを
		// 計算する画面生成.
		if (_soundFlag == false) {

			// IsPlaySE is also false when SoundManager has no SE source, so in that case the
			// result screen appears at once.
			if (SoundManager.Instance.IsPlaySE () == false) {
				_soundFlag = true;
				_stageResultCalc = Instantiate (CommonObjects.GetResource("StageResult"));
			}
			
			return;
		
		}

		// 終了してるか.
		if(_stageResultCalc == null)
			return;


		if (_stageResultCalc.GetComponent<StageResult> ().finish == false) {
			return;
		}

		// 終了数秒待つ
		if (_timer < 1.0f) {
			_timer += Time.deltaTime;
			return;
		}

		// シーン移行.
		if (FadeController.Instance.IsFullIn ()) {
			FadeController.Instance.FadeOut ();
		}

		else if (FadeController.Instance.IsFullOut ()) {

			Manager manager = Manager.Instance;

			Manager.Instance.SceneLoad = false;
				
			SceneManager.LoadScene (manager.Stage.Scenes (manager.StageNumber).after);
			FadeController.Instance.FadeIn ();
		}
		
	}
}
