/*
 * Shows a start message until FINISH_TIME seconds of game time have passed after the player is
 * found. It then marks the player ready, starts the Manager timer, starts the stage BGM and
 * destroys itself. The text is hidden while Time.timeScale is 0 and shown again when it is 1.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// start ?
/// </summary>
public class Ready : MonoBehaviour {

	private const string _BGM_KOGANETAN = "21_Koganetan_BGM";

	// 自分のUI
	private Text _text;

	public float FINISH_TIME = 1.0f;
	private Player _player;			// プレイヤー

	private float _timer;					// 経過時間

	/*
	 * 初期化
	 */
	private void Start() {
		_text = gameObject.GetComponent<Text> ();
		gameObject.transform.SetParent(UICanvas.Parent.transform, false);
	}


	/*
	 * 更新
	 */
	private void Update()
	{
		// プレイヤーを検索する
		if (_player == null) {
			// The search repeats each frame until a Player is found, and the countdown starts only
			// after that.
			Initialize ();
			return;
		}

		// 時間が0以下ならtextを非表示
		if (Time.timeScale == 0.0f && _text.enabled) {
			_text.enabled = false;
		}

		if (Time.timeScale == 1.0f && !_text.enabled) {
			_text.enabled = true;
		}

		// ステータス
		_timer += Time.deltaTime;
		// Time.deltaTime is 0 while timeScale is 0, so a pause also stops the countdown.
		if (_timer >= FINISH_TIME) {

			// プレイヤーの準備完了
			_player.ready = true;

			// タイマーを開始する
			Manager.Instance.TimerStart ();

			// BGMを鳴らす
			PlayBGM();

			// 現準備完了テキストを削除する
			Destroy (this.gameObject);
		}
	}

	/// <summary>
	/// プレイヤーを検索し上げる
	/// </summary>
	private void Initialize() {
		// プレイヤーを取る
		try {
			// プレイヤー取得
			_player = GameObject.Find("Player").GetComponent<Player>();
		}
		catch (MissingReferenceException e) {
			ExceptionMessage.Message<MissingReferenceException>(e);
		}
		catch (System.NullReferenceException e) {
			ExceptionMessage.Message<System.NullReferenceException>(e);
		}
	}

	/// <summary>
	/// プレイバックグラウンドミュージック
	/// </summary>
	private void PlayBGM () {
		SoundManager.Instance.PlayBGM ( _BGM_KOGANETAN );
	}
}
