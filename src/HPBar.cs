/*
 * Sizes a UI bar to the player's HP, unless the public cutting flag hands control of its width to
 * outside code through ChangeWidth. Awake keeps one instance, reachable through the static
 * Instance, and destroys any others. Start caches this object's RectTransform and its authored x
 * scale as the full width. Update finds the player lazily and then follows HP each frame.
 */
using System;
using UnityEngine;

//#################################################################### 
// ゲームログクラス
// プレイヤーのHPを視覚化するクラス
//#################################################################### 
public class HPBar: MonoBehaviour
{
    //==================================================================== 
    // インスタンス
    // UI User:DamageUI
    // プレイヤーの視覚化バー設定
    //==================================================================== 
    public static HPBar Instance { get; private set; }

    //==================================================================== 
    // プロパティ
    //==================================================================== 
    RectTransform _transform;   // 相対位置管理
    Player _player;             // プレイヤー取得用

    /// <summary>
    /// This is null until Start has run, so callers reading it in Awake get nothing.
    /// </summary>
    public RectTransform Transform
    {
        get { return _transform; }
    }

    float _maxWidth = 1;            // バーの最大値

    //==================================================================== 
    // 取得したHPを変動させないフラグ
    // 有効化しているときはChangeWidthを使わないと変動しない
    //==================================================================== 
    public bool cutting = false;    

    //==================================================================== 
    // アクティブ直後に一度だけ呼ばれる
    //==================================================================== 
    void Awake()
    {
        // The first HPBar becomes Instance, and later ones destroy their own GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    //==================================================================== 
    // 初期化処理
    //==================================================================== 
    void Start()
    {
        // エラー用にtry-catch
        try
        {
            _transform = gameObject.GetComponent<RectTransform>();
            _maxWidth = _transform.localScale.x;
        }
        catch (NullReferenceException e)
        {
            Custom.Debug.Log(e);
            // If the RectTransform cannot be read, the game is frozen with a time scale of 0 after
            // logging.
            Time.timeScale = 0;
        }
    }

    //==================================================================== 
    // 毎フレーム呼ばれる更新時の処理
    //==================================================================== 
    void Update()
    {
        // プレイヤーがnullのとき
        if (_player == null)
        {
            // プレイヤーを取得する
            Initialize();
        }
        // プレイヤーが取得できていたとき
        else
        {
            // While cutting is set the bar keeps whatever width it last had, and only ChangeWidth
            // moves it.
            if(!cutting)
            {
                // The float full width is multiplied first, so HP at half of MAX_HP draws the bar
                // at half of _maxWidth.
                _transform.localScale = new Vector2(_maxWidth * _player.HP / Player.MAX_HP, _transform.localScale.y);
            }
        }
    }

    //==================================================================== 
    // 初期化処理
    //==================================================================== 
    void Initialize()
    {
        try
        {
            // If this lookup fails, the exception is only logged and _player stays null, so Update
            // tries again on the next frame.
            _player = GameObject.Find("Player").GetComponent<Player>();
        }
        catch (MissingReferenceException e)
        {
            Custom.Debug.Log(e);
        }
        catch (MissingComponentException e)
        {
            Custom.Debug.Log(e);
        }
        catch (NullReferenceException e)
        {
            Custom.Debug.Log(e);
        }
    }

    //==================================================================== 
    // バーのサイズ調整をするメソッド
    // cuttingフラグを有効化しているときにヘルパーから呼ばれる
    //
    // hp : 調整に使う体力
    //==================================================================== 
    public void ChangeWidth(int hp)
    {
        // This works only while cutting is set, and hp must be within 0..MAX_HP; calls outside
        // that range leave the bar unchanged.
        if(cutting && !(hp > Player.MAX_HP || hp < 0))
        {
            // The cast to float avoids integer division: with MAX_HP at 100 and hp 25 this gives
            // 0.25, where the integer 25 / 100 would give 0.
            float rate = hp / (float)Player.MAX_HP;
            _transform.localScale = new Vector2(_maxWidth * rate, _transform.localScale.y);
        }
    }
}
