/*
 * Clears the stage the first time a Collision-tagged part of the player stays in this trigger
 * outside a boss battle. It flags scene loading, stops the timer and BGM, and spawns the
 * StageClear resource.
 */
using UnityEngine;

/// <summary>
/// ステージクリアの判定
/// </summary>
public class StageClear : MonoBehaviour {

	private bool _cleared = false;

	/// <summary>
	/// オブジェクトがトリガーに入っている間の処理
	/// </summary>
	private void OnTriggerStay2D(Collider2D collider) {

		// ステージクリア範囲が属性的に当たっていないなら返す
		if (Manager.Instance.BossBattle) {
			return;
		}
		//プレイヤーじゃなくても返す
		if (!collider.gameObject.transform.root.CompareTag("Player")) {
			return;
		}

		if (!collider.gameObject.CompareTag("Collision")) {
			return;
		}

		// The latch keeps later frames of OnTriggerStay2D from repeating the clear.
		if (_cleared) {
			return;
		}

		// 判定開始
		_cleared = true;

		Manager.Instance.SceneLoad = true;

		// タイマーを止める
		Manager.Instance.TimerStop();

		// BGMを止める
		SoundManager.Instance.StopBGM ();

		// ピーポーピーポ―作る
		Instantiate<GameObject>(CommonObjects.GetResource("StageClear"));
	}
}
