/*
 * Holds game-wide state in one instance that persists across scenes: score and high score,
 * remaining lives, stage number, round, stage timer and a set of flags. Awake keeps the first
 * Manager and destroys copies that load with later scenes. Start reads the saved high score from
 * PlayerPrefs and fills the timer. While time is not paused, each frame raises the in-memory high
 * score to the current score and counts the timer down. AddScore and Over change lives and create
 * game-over or retry prefabs, and SaveHighScore writes the high score back to PlayerPrefs.
 */
using UnityEngine;

//####################################################################
// マネージャークラス
// 各ゲームの構成に必要になるパラメータを管理するクラス
// シーン遷移時に削除されないようにしている
//####################################################################
public class Manager : MonoBehaviour
{
    //====================================================================
    // 定数
    //
    // GRAVITY : 重力
    // MAX_SCORE : スコアの最大値
    // MIN_SCORE : スコアの最小値
    // MAX_REMAINING : 残機の最大値
    // INIT_REMAINING : 残機の初期値
    // MIN_STAGE : ステージ数の下限値
    // MAX_STAGE : ステージ数の上限値
    // MAX_STAGE_TIME : ステージタイマーの上限値
    // REMAINING_UP_SCORE : 残機追加となるスコアの下限値
    //====================================================================
    public const float GRAVITY = 9.8f;
    public const int MAX_SCORE = 999999;
    public const int MIN_SCORE = 0;
    public const int MAX_REMAINING = 5;
    public const int INIT_REMAINING = 2;
    public const int MAX_STAGE = 7;
    public const int MIN_STAGE = 1;
    public const int REMAINING_UP_SCORE = 50000;
    public const string HIGH_SCORE_KEY = "HighScore";
    /// <summary>
    /// 1 &lt;&lt; 10 is a layer mask that selects only layer 10.
    /// </summary>
    public const int PLAYER_LAYER_MASK = 1 << 10;

    //====================================================================
    // インスタンス
    //====================================================================
    static Manager instance = null;

    /// <summary>
    /// This is the value the stage timer is filled with, both at start-up and by TimeReset.
    /// </summary>
    [SerializeField] int MAX_STAGE_TIME = 500;
    [SerializeField] int _maxEnemies = 8;
    [SerializeField] int _round = 0;
    int _score = 0;
    int _highScore = 0;
    int _remaining = INIT_REMAINING;
    int _stageNumber = 1;
    int _time = 0;
    [SerializeField] SceneList _sceneList = null;

    /// <summary>
    /// This is the score at which the next extra life is granted; it moves up by REMAINING_UP_SCORE
    /// each time the score reaches it.
    /// </summary>
    int _nextRemainingUp = REMAINING_UP_SCORE;

    /// <summary>
    /// This holds real time left over between timer ticks, so ticks stay evenly spaced whatever the
    /// frame rate.
    /// </summary>
    float _elapseTime = 0;
    [SerializeField] bool _stop = false;
    bool _timerStart = false;
    bool _sceneLoad = false;
    bool _bossBattle = false;

    [SerializeField] float _addDamageMagnification = 0f;

    /// <summary>
    /// This is the number of seconds between timer decrements; at 0.5, a timer of 500 runs out
    /// after about 250 seconds.
    /// </summary>
    public float updateTimerSec = 0.5f;

    //====================================================================
    // プロパティ
    //====================================================================
    // ラウンド数
    public int Round
	{
		get
		{
			return _round;
		}
		set
		{
            // Round is clamped to 0..99: 120 is stored as 99 and -5 as 0.
            _round = (value > 99) ? 99 : (0 > value) ? 0 : value;
		}
	}

    // マネージャーインスタンス
    public static Manager Instance
	{
		get
        {
            return instance;
        }
	}

    // 選択しているステージの構成
    public SceneList Stage
	{
        get
        {
            return _sceneList;
        }
    }

    // スコア
    public int Score
	{
		get
        {
            return _score;
        }
	}

    // ハイスコア
    public int HighScore
	{
        get
        {
            return _highScore;
        }
	}

    // ステージ数
    public int StageNumber
	{
		get
		{
            return _stageNumber;
        }
		set
        {
            // The stage number is clamped to MIN_STAGE..MAX_STAGE: 0 becomes 1 and 9 becomes 7.
            if(value < MIN_STAGE)
            {
                _stageNumber = MIN_STAGE;
            }
            else if(value > MAX_STAGE)
            {
                _stageNumber = MAX_STAGE;
            }
            else
            {
                _stageNumber = value;
            }
		}
	}

    // 残機
    public int Remaining
	{
		get
		{ 
            return _remaining;
        }
	}

    // ステージタイマー
    public int StageTime
    {
        get
        {
            return _time;
        }
    }

    // 雑魚敵生成の最大数
    public int MaxEnemies
    {
        get
        {
            return _maxEnemies;
        }
    }

    // シーン移動フラグ
    public bool SceneLoad
	{
		get
		{
			return _sceneLoad;
		}
		set
		{
			_sceneLoad = value;
		}
	}

    // ボス戦フラグ
    public bool BossBattle
    {
        get
        {
            return _bossBattle;
        }
        set
        {
            _bossBattle = value;
        }
    }

    // ヒット時のダメージ倍率増減値
    public float AddDamageMagnification
    {
        get
        {
            return _addDamageMagnification;
        }
        set
        {
            // The extra damage factor is clamped to 0..2: -0.5 becomes 0 and 3 becomes 2.
            if(value < 0f)
            {
                _addDamageMagnification = 0f;
            }
            else if(value > 2f)
            {
                _addDamageMagnification = 2f;
            }
            else
            {
                _addDamageMagnification = value;
            }
        }
    }

    // ポーズフラグ
    public bool Stop
    {
        get
        {
            return _stop;
        }
        set
        {
            _stop = value;
        }
    }

    //====================================================================
    // 説明：初期化処理　キャッシュなどを行う
    //
    // 説明：Sceneが読み込まれる都度、Managerも読み込まれるのを防ぐ
    //====================================================================
    void Awake()
    {
        // A missing scene list is reported through ExceptionMessage, and Awake then goes on.
        if(_sceneList == null)
        {
            ExceptionMessage.Message<string>("Not Scene list.");
        }

        // DontDestroyOnLoad keeps only the first Manager alive. Each scene that includes another
        // copy destroys that copy, so state carries over between stages.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    //====================================================================
    // 説明：１番目のUpdateが呼ばれる前に１回だけ呼ばれる
    //====================================================================
    void Start()
    {
        Initialzie();
    }

    //====================================================================
    // 説明：毎フレーム呼ばれる更新時の処理
    //====================================================================
    void Update()
    {
        // Time.deltaTime is scaled, so it is 0 while the time scale is 0. Paused frames therefore
        // neither update the high score nor run the timer.
        if (Time.deltaTime == 0)
            return;
        CheckHighScore();
        UpdateTimer();
    }

    //====================================================================
    // スコアを追加するメソッド
    //
    // score : 追加するスコア
    //====================================================================
    public void AddScore(int score)
    {
        // Once the score has reached the cap, further points are ignored.
        if (_score == MAX_SCORE)
            return;

        int new_score = _score + score;
        // The total is capped: 998000 plus 5000 is stored as 999999.
        if(new_score > MAX_SCORE)
        {
            new_score = MAX_SCORE;
        }

        // For example, 49000 plus 1500 reaches the 50000 threshold: lives go from 2 to 3 if that
        // stays within MAX_REMAINING, and the next threshold becomes 100000. The threshold
        // advances even when lives are already full, and by one step per call.
        if(new_score >= _nextRemainingUp)
        {
            if(_remaining + 1 <= MAX_REMAINING)
            {
                ++_remaining;
                SoundManager.Instance.PlaySE("13_OneUp");
            }
            _nextRemainingUp += REMAINING_UP_SCORE;
        }

        _score = new_score;
    }

    //====================================================================
    // 死んだときに残機を減らすメソッド
    //====================================================================
    public void Over()
    {
        // The high score is saved on every death before either follow-up prefab is created.
        --_remaining;
        SaveHighScore();

        // Falling to 0 lives creates the game-over prefab; otherwise the prefab that loads the
        // retry is created.
        if (_remaining <= 0)
        {
            Instantiate(Resources.Load<GameObject>("Prefab/GameOver"));
        }
        else
        {
            Instantiate(Resources.Load<GameObject>("Prefab/LoadRemainingScene"));
        }
    }

    //====================================================================
    // 投げられたオブジェクトを削除するメソッド
    //====================================================================
    public static void DestroyThrowObjects()
    {
        // This is static, so it works without an instance and destroys every object currently
        // tagged ThrowObject.
        var objs = GameObject.FindGameObjectsWithTag("ThrowObject");
        for (int i = 0; i < objs.Length; ++i)
            Destroy(objs[i]);
    }

    //====================================================================
    // 初期化処理
    //====================================================================
    void Initialzie()
    {
        _time = MAX_STAGE_TIME;
        try
        {
            if (PlayerPrefs.HasKey(HIGH_SCORE_KEY))
            {
                // An existing saved high score is loaded; otherwise 0 is written so the key exists
                // from then on.
                _highScore = PlayerPrefs.GetInt(HIGH_SCORE_KEY);
            }
            else
            {
                _highScore = 0;
                PlayerPrefs.SetInt(HIGH_SCORE_KEY, 0);
            }
        }
        catch (System.NullReferenceException e)
        {
            Custom.Debug.LogError(e);
            Time.timeScale = 0;
        }
        catch (PlayerPrefsException e)
        {
            Custom.Debug.LogError(e);
            Time.timeScale = 0;
        }
    }

    //====================================================================
    // ハイスコアを現在のスコアとの比較から設定する
    //====================================================================
    void CheckHighScore()
    {
        // This changes only the in-memory value; it reaches PlayerPrefs only through
        // SaveHighScore.
        if (_score > _highScore)
        {
            _highScore = _score;
        }
    }

    //====================================================================
    // ゲームのタイマーを、減らすメソッド
    //====================================================================
    void UpdateTimer()
    {
        if (!_timerStart) return;
        if (_time <= 0) return;

        _elapseTime += Time.deltaTime;
        // The timer counts down only after TimerStart, and only while time remains.
        if (_elapseTime < updateTimerSec) return;

        // Subtracting the interval keeps the leftover: with 0.5 second ticks and 0.3 second
        // frames, the totals run 0.3, then 0.6, which ticks and leaves 0.1. A very long frame
        // still ticks only once.
        _elapseTime -= updateTimerSec;
        --_time;

        if (_time <= 0)
        {
            _time = 0;
        }
    }

    //====================================================================
    // ハイスコアを保存しておくメソッド
    //
    // https://docs.unity3d.com/ja/current/ScriptReference/PlayerPrefs.Save.html
    // この機能は、Webplayer ターゲットでのみ有効です。
    // しかし、ほかのすべてのターゲットでデータを（暗黙のうちに）直接保存するので、
    // このメソッドを呼び出すことが推奨されます。(Android とiOS を含む)
    //====================================================================
    public void SaveHighScore()
    {
        PlayerPrefs.SetInt(HIGH_SCORE_KEY, _highScore);
        // PlayerPrefs.Save writes pending preferences to storage at once, so the score survives a
        // quit that follows straight after.
        PlayerPrefs.Save();
    }

    //====================================================================
    // タイマーを開始させるメソッド
    //====================================================================
    public void TimerStart()
    {
        _timerStart = true;
    }

    //====================================================================
    // タイマーを止めるメソッド
    //====================================================================
    public void TimerStop()
    {
        _timerStart = false;
    }

    //====================================================================
    // タイマーを初期化するメソッド
    //====================================================================
    public void TimeReset()
    {
        // Only the remaining time is refilled; the running flag and any partial tick in
        // _elapseTime are left as they were.
        _time = MAX_STAGE_TIME;
    }
}
