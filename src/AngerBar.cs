/*
 * Turns the player's anger into the width of a UI bar and flashes an effect while anger is full.
 * Awake finds the label, and Start caches this object's RectTransform, takes its authored x scale
 * as the full width, and finds a FlashingEffect among its parent's children. Update looks for the
 * player until one is found, then rescales the bar and switches the effect whenever anger reaches
 * or leaves its maximum.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

//####################################################################
// ゲームログクラス
// プレイヤーの怒り度を視覚化するクラス
//####################################################################
public class AngerBar : MonoBehaviour
{
    //====================================================================
    // プロパティ
    //====================================================================
    RectTransform _transform;   // 相対化Transform
    Player _player;             // プレイヤー取得用
    FlashingEffect _effect;     // 怒り度が溜まったときに使用する演出効果用クラスインスタンス
    float _maxWidth = 1.0f;     // バー最大値
    
	// 怒り度のラベル
	[SerializeField]
    Text _label = null;

    // 有効でないようにみえる色
	[SerializeField]
    Color _invaidColor;
    
	//====================================================================
    // アクティブになった直後に呼ばれる
    //====================================================================
    void Awake()
    {
        // A label set in the inspector is kept; the scene object named AngerLabel is looked up
        // only when that field is empty.
        if (_label == null)
        {
            _label = GameObject.Find("AngerLabel").GetComponent<Text>();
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
            // The authored x scale is taken as the bar's full length, so the bar must be laid out
            // at full size in the scene.
            _maxWidth = _transform.localScale.x;
            _effect = gameObject.transform.parent.GetComponentInChildren<FlashingEffect>();
        }
        catch(NullReferenceException e)
        {
            Custom.Debug.Log(e);
            // After logging, the time scale is set to 0, which halts scaled-time gameplay.
            Time.timeScale = 0;
        }
    }

    //====================================================================
    // 毎フレーム呼ばれる更新時の処理
    // 怒り度の分、バーを伸ばす
    //====================================================================
    void Update()
    {
        // プレイヤーがnullのとき
        if (_player == null)
        {
            // プレイヤーを取得する
            Initialize();
        }
        else
        {
            // The full width is multiplied first, so the result is a float: with a full width of 2
            // and Anger at half of MAX_ANGER, the x scale becomes 1. The y scale is left as it is.
            _transform.localScale = new Vector2(_maxWidth * _player.Anger / Player.MAX_ANGER, _transform.localScale.y);
            // CanDraw makes On and Off run only on a change of state, not every frame. The effect
            // starts only when Anger exactly equals MAX_ANGER.
            if(_player.Anger == Player.MAX_ANGER && !_effect.CanDraw)
            {
                _effect.On();
            }
            else if(_player.Anger < Player.MAX_ANGER && _effect.CanDraw)
            {
                _effect.Off();
            }
        }
    }

    //====================================================================
    // プレイヤーを取得する処理
    //
    // Article : https://answers.unity.com/questions/1053133/how-can-i-catch-the-error-i-know-is-coming.html
    //====================================================================
    void Initialize()
    {
        try
        {
            // GameObject.Find returns null when Player is absent; the NullReferenceException is
            // caught below and the lookup is tried again next frame.
            _player = GameObject.Find("Player").GetComponent<Player>();
        }
        catch (MissingReferenceException e)
        {
            // Every handler only logs, so _player stays null and the lookup and its log repeat on
            // each frame until a player exists.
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
}
