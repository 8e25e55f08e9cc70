/*
 * Runs a timed bonus round as a state machine. Ready waits for the fade-in and counts down. Play
 * ticks the round timer and wakes a random enemy at random intervals. Finish shows the finish
 * text. CalcAddScore adds a bonus when no miss happened. Result moves the pending bonus into
 * Manager's score a slice per frame. SceneLoad fades out and loads the next scene. Update runs the
 * current state's handler and then ChangeState, which advances once that state's timer or score
 * condition is met. A singleton instance exposes enemies, player and Pause, and AddMissCount
 * lowers the pending bonus for each miss.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class BonusStageManager : MonoBehaviour
{
    #region Const

    /// <summary>
    /// エネミーのタグ.
    /// </summary>
    public static readonly string ENEMY_TAG = "Enemy";

    /// <summary>
    /// レディ表示時間.
    /// </summary>
    private const float _READY_TIME = 1.5f;
    /// <summary>
    /// フィニッシュ表示時間.
    /// </summary>
    private const float _FINISH_TIME = 1.5f;
    /// <summary>
    /// スコアの加算時にSEを再生する間隔.
    /// </summary>
    private const float _RESULT_SE_TIME = 0.09f;
    /// <summary>
    /// フェードアウト前の待機時間.
    /// </summary>
    private const float _FADE_WAIT_TIME = 1f;
    /// <summary>
    /// 加算されるスコアの計算するまでの時間.
    /// </summary>
    private const float _ADD_SCORE_CALC_TIME = 1f;

    /// <summary>
    /// スコアの加算にかける秒数.
    /// </summary>
    private const int _MAX_RESULT_TIME = 2;

    /// <summary>
    /// 1秒間のフレームレート.
    /// </summary>
    private const int _EDITOR_FRAME_RATE = 60;
    /// <summary>
    /// 獲得できる最大のボーナスポイント.
    /// </summary>
    private const int _MAX_POINT = 30000;
    /// <summary>
    /// 無被弾だった時にボーナスされるポイント.
    /// </summary>
    private const int _BONUS_POINT = 20000;
    /// <summary>
    /// １ミスで減るポイント.
    /// </summary>
    private const int _ONE_SUB_POINT = 1000;

    /// <summary>
    /// 限界ミス数.
    /// </summary>
    private const int _MAX_DAMAGE_COUNT = 30;

    #endregion

    /// <summary>
    /// 出現させたいエネミーのタグ.
    /// </summary>
    [SerializeField]
    private string[] _enemytags;

    /// <summary>
    /// 出現までの最短時間.
    /// </summary>
    [SerializeField]
    private float _minGenetateTime;

    /// <summary>
    /// 出現までの最長時間.
    /// </summary>
    [SerializeField]
    private float _maxGenerateTime;

    /// <summary>
    /// 残り時間が20秒より多い時のエネミーの時間.
    /// </summary>
    [SerializeField]
    private float _firstSpeed;

    /// <summary>
    /// 残り時間が10秒より多い時のエネミーの時間.
    /// </summary>
    [SerializeField]
    private float _secondSpeed;

    /// <summary>
    /// 残り時間が10秒以下の時のエネミーの時間.
    /// </summary>
    [SerializeField]
    private float _therdSpeed;

    /// <summary>
    /// 残り時間がなくなるまでのカウント時間.
    /// </summary>
    [SerializeField, Range(10, 30)]
    private float _gamePlayTimer;

    /// <summary>
    /// シングルトン参照用変数.
    /// </summary>
    private static BonusStageManager _instance;
    /// <summary>
    /// シングルトンプロパティ.
    /// </summary>
    public static BonusStageManager Instance { get { return _instance; } }

    // 出現判定用のタイマー.
    private float _generateTimer;
    // ランダムタイム出力用.
    private float _generateTime;
    // Ready用のタイマー.
    private float _readyTimer;
    // Finish用のタイマー.
    private float _finishTimer;
    // リザルト演出用SE切り替え用のタイマー.
    private float _resultSETimer;
    // SceneLoadまで待機時間.
    private float _fadeWaitTimer;
    /// <summary>
    /// Counts down how long CalcAddScore lasts before Result begins.
    /// </summary>
    private float _addScoreCalcTimer;
    /// <summary>
    /// Set by the first miss; CalcAddScore also sets it after granting the no-miss bonus, so the
    /// bonus is added only once.
    /// </summary>
    private bool _isMissed;
    private int _missCount = 0;
    /// <summary>
    /// Score that Manager should reach when Result ends.
    /// </summary>
    private int _totalScore;
    /// <summary>
    /// Points moved into Manager's score per frame during Result.
    /// </summary>
    private int _oneAddScore;
    /// <summary>
    /// Pending bonus; starts at 30000 and is lowered by misses, raised by the no-miss bonus, then
    /// drained by Result.
    /// </summary>
    private int _addScore;
    // 管理を行うために取得するエネミー値.
    private EnemyController[] _enemyControllers;
    private Raijoudou _player;

    /// <summary>
    /// 出現アニメーション用Animator.
    /// </summary>
    [SerializeField]
    private Animator _target;

    // ステート管理用.
    private State _state;
    /// <summary>
    /// States run in declaration order; ChangeState only moves one step forward, and SceneLoad has
    /// no exit.
    /// </summary>
    private enum State
    {
        Ready,
        Play,
        Finish,
        CalcAddScore,
        Result,
        SceneLoad
    }

    // フェードアウト管理用.
    private bool _fadeOutFlag;

    /// <summary>
    /// エネミー.
    /// </summary>
    public EnemyController[] Enemies { get { return _enemyControllers; } }
    /// <summary>
    /// プレイヤー.
    /// </summary>
    public Raijoudou Player { get { return _player; } }

    /// <summary>
    /// ゲーム停止用プロパティ.
    /// </summary>
    public bool Pause { get; set; }
    /// <summary>
    /// Targetアニメーションを取得するプロパティ.
    /// </summary>
    public Animator Target { get { return _target; } }

    /// <summary>
    /// ミス数.
    /// </summary>
    public int MissCount { get { return _missCount; } }

    /// <summary>
    /// ミスした時に加算ポイントを減らす.
    /// </summary>
    public void AddMissCount()
    {
        // ミス数を加算する.
        _missCount++;

        // 0よりスコアが少ないなら処理しない.
        if (_addScore <= 0)
        {
            // Once the pending bonus has reached zero, misses are still counted but take nothing
            // more off.
            return;
        }

        // ミスしたフラグを立てる.
        if (!_isMissed)
        {
            _isMissed = true;
        }

        // Each miss takes 1000 off, so three misses leave 27000 and thirty leave 0.
        _addScore -= _ONE_SUB_POINT;
        // UIにも反映させる.
        _addScoreText.text = _addScore.ToString();
    }

    // UIデータ.
    #region UI

    [SerializeField]
    private Text _timeText;
    [SerializeField]
    private Text _readyText;
    [SerializeField]
    private Text _finishText;
    [SerializeField]
    private Text _scoreText;
    [SerializeField]
    private Text _plusText;
    [SerializeField]
    private Text _addScoreText;
    [SerializeField]
    private Text _perfectText;

    #endregion

    /// <summary>
    /// UIがnullになっているかを確認する関数.
    /// </summary>
    private bool UIIsNull()
    {
        if (this._timeText == null) return true;
        if (this._readyText == null) return true;
        if (this._finishText == null) return true;
        if (this._scoreText == null) return true;
        if (this._plusText == null) return true;
        if (this._addScoreText == null) return true;
        if (this._perfectText == null) return true;
        return false;
    }
    /// <summary>
    /// リザルト演出中にSEを鳴らす処理.
    /// </summary>
    private void PlayResultSE()
    {
        _resultSETimer -= Time.deltaTime;
        if (_resultSETimer <= 0)
        {
            // Carrying the overshoot keeps the sound about 0.09 s apart on average; a timer at
            // -0.01 is reset to 0.08.
            _resultSETimer = (_RESULT_SE_TIME + _resultSETimer);

            SoundManager.Instance.PlaySE("14_Score");
        }
    }


    #region MonoBehaviour

    private void Awake()
    {
        // Any later instance destroys itself and returns before touching timers or UI.
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        

        // UIがnullではないことを確認する処理.
        if (UIIsNull())
        {
            Custom.Debug.LogError("UI objest is null.");
            // Stopping time also stops Update, which returns early while timeScale is zero, so the
            // round never starts.
            Time.timeScale = 0;
            return;
        }

        // タイマーの初期化.
        this._readyTimer = _READY_TIME;
        this._finishTimer = _FINISH_TIME;
        this._resultSETimer = _RESULT_SE_TIME;
        this._fadeWaitTimer = _FADE_WAIT_TIME;
        this._addScore = _MAX_POINT;
        this._missCount = 0;
        _addScoreCalcTimer = _ADD_SCORE_CALC_TIME;

        // エネミー出現時間の初期化.
        _generateTime = Random.Range(_minGenetateTime, _maxGenerateTime);

        // UIの初期化.
        this._timeText.text = this._gamePlayTimer.ToString();
        this._addScoreText.text = this._addScore.ToString();
        this._finishText.enabled = false;
    }

    private void Start()
    {
        // エネミー初期化.
        InitializeEnemies();

        // プレイヤーを初期化.
        _player = new Raijoudou();
        
        // エネミー生成用のタイマー初期化.
        this._generateTimer = 0;
    }

    private void Update()
    {
        if (Time.timeScale == 0)
        {
            return;
        }

        switch (_state)
        {
            case State.Ready:
                this.Ready();
                break;
            case State.Play:
                Play();
                break;
            case State.Finish:
                Finish();
                break;
            case State.CalcAddScore:
                CalcAddScore();
                break;
            case State.Result:
                Result();
                break;
            case State.SceneLoad:
                SceneLoad();
                break;
        }

        // Running this after the handler lets a transition react to values updated in the same
        // frame.
        ChangeState();
    }
    #endregion

    /// <summary>
    /// エネミー初期化.
    /// </summary>
    private void InitializeEnemies()
    {
        // tagの要素数が0以下の場合処理を返す.
        if (_enemytags.Length <= 0)
        {
            Custom.Debug.LogError("Enemy tags : 0 tags.");
            return;
        }

        // ゲームオブジェクト(タグ:Enemy)の要素数が0の場合処理を返す.
        GameObject[] targets = GameObject.FindGameObjectsWithTag(ENEMY_TAG);
        if (targets.Length <= 0)
        {
            Custom.Debug.LogError("GameObject Tag[Enemy] : 0 objects.");
            return;
        }

        // エネミーを生成.
        _enemyControllers = new EnemyController[_enemytags.Length];
        for (int i = 0; _enemyControllers.Length > i; i++)
        {
            _enemyControllers[i] = new EnemyController(targets,_enemytags[i]);
        }

        return;
    }
    
    /// <summary>
    /// ゲームプレイのカウントダウンの更新.
    /// </summary>
    private void UpdateGamePlayTimer()
    {
        // 時間がすでに0.0f以下の場合更新しない.
        if (_gamePlayTimer <= 0.0f) return;

        // ゲームプレイの経過時間を計算する.
        float tempTimer = _gamePlayTimer - Time.deltaTime;

        // 残り時間が0.0秒以下の場合0.0秒にする.
        if (0.0f > tempTimer)
        {
            tempTimer = 0.0f;
        }

        // タイマーを反映する.
        _gamePlayTimer = tempTimer;

        // タイマーのカウントテキストの更新をする.
        _timeText.text = Mathf.CeilToInt(_gamePlayTimer).ToString();
    }

    /// <summary>
    /// エネミーの生成判定用のタイマーを更新する.
    /// </summary>
    private void UpdateGenerateTimer()
    {
        // 判定用のタイマーを更新する.
        _generateTimer += Time.deltaTime;
    }

    /// <summary>
    /// キャラクターの処理更新.
    /// </summary>
    private void UpdateCharacters()
    {
        // エネミーの更新.
        for (int i = 0, l = _enemyControllers.Length; i < l; ++i)
        {
            _enemyControllers[i].Update(Time.deltaTime);
        }

        // プレイヤーの更新.
        _player.Update();
    }

    /// <summary>
    /// 敵を出現させる.
    /// </summary>
    private void GenerateEnemy()
    {
        // 生成条件を満たしているか.
        if (CanGenerate())
        {
            // Subtracting keeps any overshoot; a timer of 2.1 s against a 2.0 s delay starts the
            // next wait at 0.1 s.
            _generateTimer -= _generateTime;

            // 生成時間をランダムにする.
            _generateTime = Random.Range(_minGenetateTime, _maxGenerateTime);
            
            // エネミーのいずれかのスイッチをON/OFFする.
            int enemyIndex = Random.Range(0, _enemyControllers.Length);
            _enemyControllers[enemyIndex].OnMoveSwitch();

            // More than 20 s left uses the first value, more than 10 s the second, otherwise the
            // third.
            _enemyControllers[enemyIndex].MaxTime = (_gamePlayTimer > 20.0f) ? _firstSpeed : (_gamePlayTimer > 10.0f) ? _secondSpeed : _therdSpeed;
        }
    }

    /// <summary>
    /// 生成していいか
    /// </summary>
    private bool CanGenerate()
    {
        // 生成条件を満たしているか.
        return _generateTimer >= _generateTime;
    }

    /// <summary>
    /// ステートを切り替える.
    /// </summary>
    private void ChangeState()
    {
        switch (_state)
        {
            case State.Ready:
                if (_readyTimer <= 0)
                {
                    _readyText.enabled = false;
                    _state = State.Play;
                }
                break;

            case State.Play:
                if (_gamePlayTimer == 0)
                {
                    _finishText.enabled = true;
                    _state = State.Finish;
                }
                break;

            case State.Finish:
                if (_finishTimer <= 0)
                {
                    _state = State.CalcAddScore;
                }
                break;

            case State.CalcAddScore:
                if (_addScoreCalcTimer <= 0)
                {
                    _state = State.Result;
                    // If the sum would pass Manager.MAX_SCORE, the target is capped and the bonus
                    // shrunk so the counting display matches.
                    _totalScore = Manager.Instance.Score + _addScore;
                    
                    if (_totalScore > Manager.MAX_SCORE)
                    {
                        _totalScore = Manager.MAX_SCORE;
                        _addScore = Manager.MAX_SCORE - Manager.Instance.Score;
                    }

                    // 1秒データを移行する規定値をフレームレートで割る(未設定なら60、1フレーム最低1点).
                    _oneAddScore = Mathf.Max(1, _addScore / ((Application.targetFrameRate > 0 ? Application.targetFrameRate : _EDITOR_FRAME_RATE) * _MAX_RESULT_TIME));
                }
                break;

            case State.Result:
                // Result clamps its last step to the remainder, so the score lands exactly on the
                // target and this equality is reached.
                if (Manager.Instance.Score == _totalScore)
                {
                    _state = State.SceneLoad;
                }
                break;
        }
    }

    private void Play()
    {
        // 制限時間中にポーズしていない場合.
        if (!Pause)
        {
            // Pause freezes only the round and spawn timers; waking enemies and character updates
            // still run.
            UpdateGamePlayTimer();
            UpdateGenerateTimer();
        }

        GenerateEnemy();
        UpdateCharacters();
    }

    private void Ready()
    {
        // The ready countdown starts only once the fade-in has fully finished.
        if (FadeController.Instance.IsFullIn())
        {
            _readyTimer -= Time.deltaTime;
        }
    }

    private void Finish()
    {
        _finishTimer -= Time.deltaTime;
    }

    /// <summary>
    /// ノーミスならボーナスを入れる.
    /// </summary>
    private void CalcAddScore()
    {
        if (!_isMissed)
        {
            _isMissed = true;

            // With no misses the pending bonus becomes 30000 + 20000 = 50000.
            _addScore += _BONUS_POINT;

            _addScoreText.text = _addScore.ToString();

            // パーフェクトテキストを表示させる.
            _perfectText.enabled = true;
            SoundManager.Instance.PlaySE("20_AngerMax");
        }

        _addScoreCalcTimer -= Time.deltaTime;
    }

    private void Result()
    {
        float tempScore = Manager.Instance.Score + _oneAddScore;

        // When the next slice would overshoot, only the remaining difference is added and the
        // pending bonus is shown as zero.
        if (tempScore > _totalScore)
        {
            Manager.Instance.AddScore(_totalScore - Manager.Instance.Score);
            _addScore = 0;
        }
        else
        {
            Manager.Instance.AddScore(_oneAddScore);
            _addScore -= _oneAddScore;
        }

        _addScoreText.text = _addScore.ToString();

        PlayResultSE();
    }

    private void SceneLoad()
    {
        // Waits one second after counting ends before starting the fade-out.
        if (_fadeWaitTimer > 0)
        {
            _fadeWaitTimer -= Time.deltaTime;
            return;
        }

        // The fade-out is requested once; later frames wait until it is complete, then load
        // NextStage and start fading back in.
        if (!_fadeOutFlag)
        {
            _fadeOutFlag = true;

            FadeController.Instance.FadeOut();
        }
        else
        {
            if (FadeController.Instance.IsFullOut())
            {
                SceneManager.LoadScene("NextStage");
                FadeController.Instance.FadeIn();
            }
        }
    }
}
