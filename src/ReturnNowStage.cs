using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// ゲームオーバーでこのステージをやり治す役割
/// </summary>
public class ReturnNowStage : MonoBehaviour {

	private float time;

	[SerializeField]
	float _RETURN_TIME = 3;

	// Update is called once per frame
	private void FixedUpdate () {
		
		// Reloads the active scene after _RETURN_TIME seconds to replay the same stage.
		time += Time.deltaTime;

		if(time >= _RETURN_TIME){
			SceneManager.LoadScene (SceneManager.GetActiveScene().name);
			Manager.Instance.TimeReset();
			Manager.Instance.SceneLoad = false;
		}
	}
}
