/*
 * Places the player at the start of a stage and decides when horizontal scrolling stops. A left
 * start puts the player's scroll at 0 and its position at -5.8 on the ground line; a right start
 * puts the scroll at the background width and the position at +5.8. Start normalizes startPosition
 * to left or right, Update runs the one-time placement on its first frame, and scrolling is then
 * locked once the player's scroll reaches the far end.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
//####################################################################
// ステージプロパティクラス
// ステージの開始方向からプレイヤーの初期位置を設定する
// スクロール可否の管理
//####################################################################

[Serializable]
public class SceneData
{
    /// <summary>
    /// These are plain serializable string fields, and each defaults to empty.
    /// </summary>
    public string stage = string.Empty;
    public string before = string.Empty;
    public string after = string.Empty;
}

public class StageProperties : MonoBehaviour
{
    #region Constant
    /// <summary>
    /// This is the horizontal distance from the centre at which the player is placed, made negative
    /// for a left start.
    /// </summary>
    const float _INIT_PLAYER_POS_X = 5.8f;
    #endregion

    #region Field
    // プレイヤー初期化フラグ
    bool _initialize = false;
    // プレイヤー取得保持用
    Player _player = null;
    #endregion

    #region Property
    // 起動時に有効化する要素があるため、Instance
    static StageProperties instance = null;
    /// <summary>
    /// Awake keeps the first StageProperties here and destroys later copies.
    /// </summary>
    public static StageProperties Instance { get { return instance; } }
    // 背景の幅
    public float Width
    {
        // The width is read from the Background instance on each access rather than cached.
        get { return Background.Instance.width; }
    }
    // 背景のタイリング
    public Vector2 BackgroundTiling
    {
        get { return Background.Instance.tiling; }
    }
    /// <summary>
    /// This reports whether the one-time placement in BackgroundInitialize has already happened.
    /// </summary>
    public bool Initialize
    {
        get { return _initialize; }
    }
    // スクロール可否
    public bool CanScroll
    {
        get { return _canScroll; }
        set { _canScroll = value; }
    }
    #endregion

    #region SerializedField
    [SerializeField] 
    bool _canScroll = true;
    #endregion

    #region PublicField
    public string startPosition = string.Empty;
    #endregion

    #region private
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Player取りたいだけ
        try
        {
            // If the player has no Player component, the time scale is set to 0 and _player stays
            // null.
            _player = GameObject.Find("Player").GetComponent<Player>();
        }
        catch(MissingComponentException e)
        {
            Custom.Debug.Log(e);
            Time.timeScale = 0;
        }


        // Any value other than right or left, including an empty string, is treated as left.
        if(startPosition != "right" && startPosition != "left")
        {
            startPosition = "left";
        }
    }

    void Update()
    {
        // 背景初期化
        BackgroundInitialize();
        // エレベーター用のシーンだった場合
        if(startPosition == "right")
        {
            // エレベーター用シーンの左端まで移動したらスクロール禁止
            // A right-start stage scrolls toward 0, and scrolling locks once it gets there.
            if(_player.ScrollX == 0)
            {
                _canScroll = false;
            }
        }
        else
        {
            // 右端までスクロールしたらキャンセル
            // This requires ScrollX to equal the background width exactly before scrolling stops.
            if (_player.ScrollX == Width)
            {
                _canScroll = false;
            }
        }
    }
    #endregion

    #region Method
    //====================================================================
    // 背景初期化メソッド
    //====================================================================
    void BackgroundInitialize()
    {
        // The _initialize guard makes the placement run on only the first Update.
        if (_initialize)
            return;

        Player player = GameObject.Find("Player").GetComponent<Player>();

        if (startPosition != "left" && startPosition != "right")
        {
            ExceptionMessage.Message<string>("What stage direction????");
        }

        // プレイポジション設定
        player.ScrollX = GetPlayerInitScrollX();
        if(startPosition == "left")
        {
            player.Position = new Vector3(-_INIT_PLAYER_POS_X, Player.ON_GROUND_Y, 0);
        }
        else if(startPosition == "right")
        {
            player.Position = new Vector3(_INIT_PLAYER_POS_X, Player.ON_GROUND_Y, 0);
        }
        
        // Setting this flag stops repeated placement and lets Initialize report completion.
        _initialize = true;
    }

    // スタートロケーションの向きに寄ってプレイヤー初期スクロール場所が決まる
    float GetPlayerInitScrollX()
    {
        // This is 0 for a left start and the background width for a right start, the far end from
        // the scroll-lock target in Update.
        float res = 0;

        if (startPosition == "left")
        {
            res = 0;
        }
        else if(startPosition == "right")
        {
            res = Width;
        }

        return res;
    }
    #endregion
}
