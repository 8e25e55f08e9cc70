/*
 * Shows a per-stage sprite in this object's Image and sizes its RectTransform to match the sprite.
 * Update calls Initialize until both components are cached. The sprite is picked from an inspector
 * array by stage number, and the rect is sized from the sprite's bounds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
//#################################################################### 
// ゲームログクラス
// ステージ数を記入してもらうクラス
//#################################################################### 
public class StageNumber : MonoBehaviour
{
    //==================================================================== 
    // 定数
    //==================================================================== 
    const float _SIZE_RATE = 100.0f;    // 画像サイズの調整用倍率
    /// <summary>
    /// This is the stage number of the first bonus stage.
    /// </summary>
    public const int Bonus_1 = 3;       // 1つ目のボーナスステージ

    //==================================================================== 
    // プロパティ
    //==================================================================== 
    Image _image;               // 入れ物
    RectTransform _transform;   // 相対化Transform

    //==================================================================== 
    // インスペクタ設定
    //==================================================================== 
    [SerializeField]
    Sprite[] _stageSprites = null;   // ステージごとの画像

    //==================================================================== 
    // 毎フレーム呼ばれる更新時の処理
    //==================================================================== 
    void Update()
    {
        // Once both components are cached, Update does nothing more, so the sprite is set once.
        if (_image == null || _transform == null)
        {
            Initialize();
            return;
        }
    }

    //==================================================================== 
    // 初期化処理
    //==================================================================== 
    void Initialize()
    {
        // Without a Manager the stage number is unknown, so the attempt is repeated on the next
        // frame.
        if(Manager.Instance == null)
        {
            return;
        }

        if(_image == null)
        {
            _image = gameObject.GetComponent<Image>();
        }

        if(_transform == null)
        {
            _transform = gameObject.GetComponent<RectTransform>();
        }

        try
        {
            // Stage numbers start at 1 and the array at 0, so stage 1 uses element 0. The array
            // needs one sprite per stage in order.
            _image.sprite = _stageSprites[Manager.Instance.StageNumber - 1];
            Vector3 s = _image.sprite.bounds.size;
            // Sprite bounds are in world units, and each is multiplied by 100: bounds of 2.56 by 1
            // give a size of 256 by 100.
            _transform.sizeDelta = new Vector2(s.x * _SIZE_RATE, s.y * _SIZE_RATE);
        }
        catch (MissingComponentException e)
        {
            Custom.Debug.LogError(e);
        }
        catch (UnityException e)
        {
            Custom.Debug.Log(e);
        }
        catch (NullReferenceException e)
        {
            Custom.Debug.Log(e);
        }
    }
}
