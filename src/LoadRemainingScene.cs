/*
 * After _RETURN_TIME seconds fully faded in, fades out. Once fully out, fades back in and loads
 * "TimeOver" if Manager.StageTime is 0, otherwise "ShowRemaining".
 */
using UnityEngine;

public class LoadRemainingScene : MonoBehaviour {

	float time;

	[SerializeField]
	float _RETURN_TIME = 3;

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
		if(FadeController.Instance.IsFullOut()){

			FadeController.Instance.FadeIn ();

			if(Manager.Instance.StageTime == 0){
				UnityEngine.SceneManagement.SceneManager.LoadScene("TimeOver");
			}else{
				UnityEngine.SceneManagement.SceneManager.LoadScene("ShowRemaining");
			}
		}
	}

}
