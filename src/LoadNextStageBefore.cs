/*
 * Advances the stage counter, then loads that stage's scenes after a fade. Past MAX_STAGE the
 * counter wraps to MIN_STAGE, the round increases and damage magnification rises by 0.2.
 * FixedUpdate waits _RETURN_TIME seconds fully faded in, fades out, then loads the scene and fades
 * back in.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadNextStageBefore : MonoBehaviour {

	float time;

	[SerializeField]
	float _RETURN_TIME = 3;

	private void Start() {

		// ループしたか
		if (Manager.Instance.StageNumber < Manager.MAX_STAGE) {
			Manager.Instance.StageNumber++;
		} else {
			Manager.Instance.StageNumber = Manager.MIN_STAGE;
			Manager.Instance.Round++;
			Manager.Instance.AddDamageMagnification += 0.2f;
		}
	}

	private void FixedUpdate()
	{

		if (FadeController.Instance.IsFullIn ()) {

			time += Time.deltaTime;

			// 待ち時間経過したら、フェードアウト開始。
			if (time >= _RETURN_TIME) {
				FadeController.Instance.FadeOut ();
			}
		}

		// フェードアウト完了したら、シーン読込
		if (FadeController.Instance.IsFullOut ()) {

			Manager manager = Manager.Instance;

			// An empty "before" name loads the stage scene directly.
			if (manager.Stage.Scenes (manager.StageNumber).before.Length > 0) {
				SceneManager.LoadScene (manager.Stage.Scenes (manager.StageNumber).before);
			} else {
				SceneManager.LoadScene (manager.Stage.Scenes (manager.StageNumber).stage);
			}


			Manager.Instance.TimeReset ();
			Manager.Instance.SceneLoad = false;

			FadeController.Instance.FadeIn ();
		}

	}
}
