/*
 * Spawns enemies from one side point according to a list of GeneratePattern assets. Each pattern
 * counts down its time, then a coroutine spawns its enemies one by one with per-spawn delays. The
 * coroutine waits while a scene loads or while the Enemy count is at Manager.MaxEnemies, and
 * restarts the countdown when it is done. Update drives the countdowns only after the player is
 * first seen not playing, and stops for good once a boss battle starts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 敵キャラの生成
/// 常に一番左と一番右の2箇所から生成される
/// </summary>
public class EnemyGenerator : MonoBehaviour {

	public const string RIGHT = "right";
	public const string LEFT = "left";
	public const string CENTER = "center";

	// 敵の生成情報
	[SerializeField]
	public GeneratePattern[] data;

	/// <summary>
	/// Side of this generator. Unknown values become "left" in Start, and the same value is the
	/// direction handed to spawned enemies.
	/// </summary>
	public string position;

	/// <summary>
	/// デバッグ用に機能を切る
	/// カメラとアイテムのデバッグも兼ねる
	/// </summary>
	private bool _generate;

	private bool _bossBattle;

	/// <summary>
	/// 生成座標
	/// </summary>
	private float _GENERATOR_POS_Y = -2.23f;
	private float _GENERATOR_POS_X = 11f;

	/// <summary>
	/// 一つのジェネレーターにつき、使えるコルーチン
	/// </summary>
	private IEnumerator[] _coroutine;

	/// <summary>
	/// 使っているトランスフォーム
	/// </summary>
	Transform _transform;

	// それぞれの情報を生成したかどうかのフラグ
	bool[] _isGenerate;

	// それぞれのランダムな時間。
	float[] _timer;

	// 読み込む名前
	private static Dictionary<string, int> sttate_name_to_parm_num;


	private void Awake() {
		
		_transform = transform;
	}

	// Use this for initialization
	void Start () {

		SetGeneratorPosition();

		// 敵の情報の読み込み
		if (data.Length <= 0) {
			ExceptionMessage.Message("Not Generate data!!!");
			return;
		}

		// These arrays run parallel to data: slot i holds pattern i's coroutine, countdown and
		// running flag.
		_coroutine = new IEnumerator[data.Length];
		_timer = new float[data.Length];
		_isGenerate = new bool[data.Length];

		// それぞれのパターンに合わせて、フラグを作る.
		for (int i = 0; i < data.Length; i++) {

			_isGenerate [i] = false;
			_timer [i] = data [i].time;
		}
	}

	// Update is called once per frame
	void Update () {

		// 終了しているなら生成を止める.
		if (_bossBattle) {
			return;
		}

		if (Manager.Instance.SceneLoad) {
			return;
		}

		// ボス戦も止める.
		if (Manager.Instance.BossBattle) {
			_bossBattle = true;
			return;
		}

		// After scrolling ends, only the generator on the stage's start side keeps spawning.
		if (StageProperties.Instance.CanScroll == false && StageProperties.Instance.startPosition != position) {
			return;
		}

		// ステージのスタート位置に合わせて、生成フラグを決める.
		CheckGenerate();

		// Nothing sets _generate back to false, so once enabled it stays enabled.
		if (_generate == false) {
			return;
		}

		// 各々の敵の生成
		for (int i = 0; i < data.Length; i++) {

			_timer [i] -= Time.deltaTime;

			// 各々の敵の生成が出来るなら生成.
			if (CanGenerate (i)) {
				_isGenerate [i] = true;
				_coroutine [i] = Genetate (i);
				StartCoroutine (_coroutine [i]);
			}
		}
	}

	/// <summary>
	/// 敵を生成します
	/// 敵生成後はジェネレーター情報に戻す.
	/// </summary>
	/// <returns>The genetate.</returns>
	IEnumerator Genetate(int dataNumber) {

		// 生成数
		int generateNumber = 0;
		// リスポーンするまでにかける時間
		float[] interval = new float[data[dataNumber].interval.Length];
		// Counting down a copy leaves the asset's delays intact for the pattern's next run.
		data[dataNumber].interval.CopyTo (interval, 0);

		// 一定数までGeneratePatternを参考にしつつ、生成する。
		do {

			// The spawn delays do not run during this wait.
			while (Manager.Instance.SceneLoad || GameObject.FindGameObjectsWithTag ("Enemy").Length >= Manager.Instance.MaxEnemies) {

				if (_bossBattle) {
					yield break;
				}

				yield return null;
			}

			if (_bossBattle) {
				yield break;
			}

			// Spawn k uses enemys[pattern[k]] after delay interval[k], so interval needs at least
			// as many entries as pattern. For example, pattern {0,1} with interval {1,0.5} spawns
			// enemys[0] after 1 s, then enemys[1] 0.5 s later.
			interval [generateNumber] -= Time.deltaTime;

			// 時間カウント
			if (interval [generateNumber] <= 0) {

				var enemy = InstantiateEnemy (dataNumber, generateNumber);
				Enemy temp = enemy.GetComponent<Enemy>();
				enemy.name = data[dataNumber].enemys[data[dataNumber].pattern[generateNumber]];
				temp.Position = _transform.position;
				temp.SetDirection(position);
				generateNumber++;
			}
				
			yield return null;

		} while (generateNumber < data [dataNumber].pattern.Length);


		// これ以上生成しない
		_timer [dataNumber] = data [dataNumber].time;
		// With the timer refilled, clearing the flag lets Update start this pattern again after
		// another full time.
		_isGenerate [dataNumber] = false;

	}

	/// <summary>
	/// 敵キャラの生成・外見修正含む
	/// </summary>
	/// <returns>The enemy.</returns>
	GameObject InstantiateEnemy(int dataNumber, int generateNumber) {

		GameObject result = null;

		string str = data[dataNumber].enemys[data[dataNumber].pattern[generateNumber]];

		// The CommonObjects table is tried first, then Resources/Prefab/<name>.
		GameObject tmp = CommonObjects.GetResource (str);
		if (tmp == null) {
			tmp = Resources.Load<GameObject> ("Prefab/" + str);
		}
		// Instantiate failures are reported through ExceptionMessage, and null is returned.
		try {
			result = Instantiate (tmp);
		}
		catch(MissingReferenceException e) {
			ExceptionMessage.Message (e);
		}
		catch(UnityException e) {
			ExceptionMessage.Message (e);
		}


		return result;
	}

	/// <summary>
	/// 敵キャラを生成する位置の設定.
	/// </summary>
	void SetGeneratorPosition() {

		switch (position) {
		case RIGHT:

			_transform.position = new Vector3 (_GENERATOR_POS_X, _GENERATOR_POS_Y, 0);

			break;
		case LEFT:

			_transform.position = new Vector3 (-_GENERATOR_POS_X, _GENERATOR_POS_Y, 0);

			break;
		case CENTER:

			_transform.position = new Vector3 (0, _GENERATOR_POS_Y, 0);

			break;
		default:
			position = LEFT;
			_transform.position = new Vector3 (-_GENERATOR_POS_X, _GENERATOR_POS_Y, 0);
			break;
		}
	}

	/// <summary>
	/// dataNumberにあったデータが生成するのに
	/// 必要な時間がたっているか
	/// </summary>
	/// <param name="dataNumebr">Data numebr.</param>
	private bool CanGenerate(int dataNumebr) {

		// A pattern is ready when its countdown has run out and no run of it is active.
		return _timer [dataNumebr] <= 0 && _isGenerate [dataNumebr] == false;
	}

	/// <summary>
	/// ボスバトルとの兼ね合いで生成フラグ設定
	/// </summary>
	private void CheckGenerate() {

		if (GameObject.Find ("Player").GetComponent<Player> ().Play == false) {
			_generate = true;
		}

	}

	/// <summary>
	/// ボス戦の為のコルーチン停止処理
	/// </summary>
	public void StopGenerateCoroutine() {

		for (int i = 0; i < _coroutine.Length; i++) {
			// A pattern whose run has not begun has no coroutine to stop.
			if (_coroutine [i] != null) {
				StopCoroutine (_coroutine [i]);
			}
		}

	}

}
