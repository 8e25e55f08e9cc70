/*
 * Waits for scrolling to stop, then sets Manager.BossBattle on every frame from then on. After a
 * further _waitTime seconds it spawns the escapee boss prefab at this object's position with
 * direction -1. It then destroys itself, so the spawn happens once.
 */
using UnityEngine;

public class StageOneBossGenerator : MonoBehaviour {

	GameObject _escapee;

	float _timer;

	[SerializeField]
	float _waitTime = 2;

	// Update is called once per frame
	void Update () {

		// 1Round目のエスケーピーのスクロール終了を待つ
		if (StageProperties.Instance.CanScroll == true) {
			return;
		}


		// ボス戦に突入
		Manager.Instance.BossBattle = true;

		// 待機時間経過したらエスケーピー生成
		_timer += Time.deltaTime;

		if (_timer < _waitTime) {
			return;
		}

		EscapeeGenerator();

		// 初期化
		Destroy (this.gameObject);
	}

	private void EscapeeGenerator() {

		_escapee = Instantiate (Resources.Load<GameObject> ("Prefab/Police_Boss_Escapee 1"));
		_escapee.transform.position = new Vector2 (transform.position.x, transform.position.y);
		PoliceBossEscapee pbe = _escapee.GetComponent<PoliceBossEscapee> ();
		pbe.SetDireciton (-1);
	}
}
