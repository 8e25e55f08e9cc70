/*
 * Runs the end-of-stage bonus tally. Start fixes the target score: current score plus HP × 500
 * plus remaining time × 10, capped at Manager.MAX_SCORE. Start also sets the per-frame step sizes.
 * Each unpaused Update runs skip, score step, HP drain, time drain and the end check in that
 * order. The high score is saved on destruction.
 */
using UnityEngine;

public class StageResult : MonoBehaviour {

	Player _player;

	Manager _manager;

	private int ONE_HP_ADD_SCORE = 500;
	private int ONE_TIME_ADD_SCORE = 10;

	int _totalAddScore;
	int _finishScore;
	int _oneAddScore;
	int _oneSubTime;
	int _hp;

	float _subtractTimer;
	float _seTimer;

	// スキップを含めた、結果の表示時間[s]
	[SerializeField]
	int _maxResultTime;
	// HPの減少間隔
	[SerializeField]
	float _subtractInterval;
	// SEの再生時間
	[SerializeField]
	float _seInterval;

	public bool finish;

	private void Start()
	{
        try
        {
            if (Manager.Instance == null || GameObject.Find("Player").GetComponent<Player>() == null)
            {
                Destroy(gameObject);
                ExceptionMessage.Message("Not find object....");
            }
        }
        catch (MissingComponentException e)
        {
            ExceptionMessage.Message(e);
        }
        catch(MissingReferenceException e)
        {
            ExceptionMessage.Message(e);
        }


		// プレイヤー
		_player = GameObject.Find("Player").GetComponent<Player>();

		// 二重でスコア加算しないように.
		_hp = _player.HP;

		// HPBarが減らないように切り取り処理しない.
		HPBar.Instance.cutting = true;

		// 時間表示が動かないように同期を解除する.
		StageTime.Instance.IsConnection = false;

		// マネージャ
		_manager = Manager.Instance;

		// 追加スコアの計算.
		CalcAddTotalScore();

		// 何フレームにスコアを加算するか.
		CalcAddResultTime();

		// どの大きさで残時間を減らすか.
		CalcSubTime();
	}

	private void Update() {

		if (Time.timeScale == 0)
			return;

		// Skip runs first, so on a skipped frame the score and HP steps find nothing left, and
		// FinishJudgement sets finish in that same frame.
		InputSkip ();
		AddScore ();
		SubtractHP ();
		SubTime ();
		FinishJudgement ();
	}
		
	private void OnDestroy() {

		// 二重チェック
		if(Manager.Instance == null)
			return;
		
		// ハイスコアをHighScoreに保持させる.
		Manager.Instance.SaveHighScore();
	}

	/// <summary>
	/// 終了判定があっているかを確認
	/// </summary>
	private void FinishJudgement() {

		// HP drains one point per _subtractInterval, so finish can come well after the score has
		// landed: 5 HP at 0.2 s takes about a second.
		if (finish == false && _manager.Score >= _finishScore && _hp <= 0) {

			finish = true;

			// 残時間を表示しないように
			// テキストの値を変更する.
			StageTime.Instance.SetTimeText(0);
		}
	}

	/// <summary>
	/// 計算結果に加算する処理
	/// </summary>
	private void AddScore() {

		// 計算終了したら何もしない
		if (finish) {
			return;
		}

		// 到達スコアより現在のスコアが上回っていたらが終了.
		if (_finishScore <= _manager.Score) {
			return;
		}

		// The last step is trimmed so the score lands exactly on the target: score 9,900, step 300
		// and target 10,000 give a step of 100.
		if (_manager.Score + _oneAddScore > _finishScore) {
			_oneAddScore = _finishScore - _manager.Score;
		}

		// The step size is the quotient plus the remainder over fps × _maxResultTime frames. For
		// example, 1,950 over 60 × 3 = 180 frames gives 10 + 150 = 160 per frame.
		_manager.AddScore (_oneAddScore);

		// SE再生
		SE ();

	}

	// HPを減らして最終值にする.
	private void SubtractHP() {

		if (_hp <= 0) {
			return;
		}

		// 計算終了したら何もしない
		if (finish) {
			return;
		}


		_subtractTimer += Time.deltaTime;

		if (_subtractTimer > _subtractInterval) {
			_subtractTimer -= _subtractInterval;
			_hp--;
			HPBar.Instance.ChangeWidth (_hp);
		}

	}

	// 残時間を減らして0秒にする.
	private void SubTime(){

		if (StageTime.Instance.ShowStageTime <= 0) {
			return;
		}

			// 計算終了したら何もしない
			if (finish) {
				return;
			}

			StageTime.Instance.SetTimeText(StageTime.Instance.ShowStageTime - _oneSubTime);
	}

	/// <summary>
	/// HPと残り時間をかけて追加するスコアの計算
	/// </summary>
	private void CalcAddTotalScore() {

		// 3 HP and 45 s left give 1,500 + 450 = 1,950 bonus.
		int _playerScore = _player.HP * ONE_HP_ADD_SCORE;
		
		int _remainingTimeScore = _manager.StageTime * ONE_TIME_ADD_SCORE;

		_totalAddScore = _playerScore + _remainingTimeScore;

		_finishScore = _manager.Score + _totalAddScore;

		if (_finishScore > Manager.MAX_SCORE) {
			_finishScore = Manager.MAX_SCORE;
			// The cap also shrinks _totalAddScore, so the step sizes come from the amount actually
			// added.
			_totalAddScore = Manager.MAX_SCORE - Manager.Instance.Score;
		}
	}

	/// <summary>
	/// 何フレームスコアを加算するかの計算
	/// </summary>
	private void CalcAddResultTime() {
		
		// FPS参照
		int _fps = Application.isEditor ? 60 : Application.targetFrameRate;

		// 表示基準2.5秒.
		_oneAddScore = _totalAddScore / (_fps * _maxResultTime);

		// 表示される数値が小さい時の扱い
		_oneAddScore += _totalAddScore % (_fps * _maxResultTime);
	}

	/// <summary>
	/// 何フレームごとに残り時間を加算するかの計算
	/// </summary>
	private void CalcSubTime() {

		// FPS参照
		int _fps = Application.isEditor ? 60 : Application.targetFrameRate;

		// Uses the same frame count as the score step: 300 s over the editor's 60 × 3 = 180 frames
		// gives 1 per frame. Under 180 s the step is 0, leaving the display still until finish
		// sets it to 0.
		_oneSubTime = Manager.Instance.StageTime / (_fps * _maxResultTime);
	}

	/// <summary>
	/// SEの再生
	/// </summary>
	private  void SE() {

		// SEが発声終わっていたら何もしない
		if (finish) {
			return;
		}

		// Called only from AddScore, so the sound ticks at most once per _seInterval while score
		// is being added.
		_seTimer += Time.deltaTime;

		if (_seTimer > _seInterval) {
			SoundManager.Instance.PlaySE ("14_Score");
			_seTimer -= _seInterval;
		}

	}

	/// <summary>
	/// 入力スキップ
	/// </summary>
	private void InputSkip() {

		// 表示処理が終了したら何もしない
		if (finish) {
			return;
		}

		// スキップ
		if (Gamepad.GetButtonDown ("Punch") || Input.GetKeyDown (KeyCode.X)) {

			// スコア増加反映
			_manager.AddScore (_finishScore - _manager.Score);

			// HPを０にする.
			_hp = 0;

			// HPの値表示
			HPBar.Instance.ChangeWidth (_hp);

			// 残り時間を表示しない
			StageTime.Instance.SetTimeText (0);

			Custom.Debug.Log ("Finish Score [" + _manager.Score + "]");

		}

	}
}
