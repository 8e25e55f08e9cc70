/*
 * Shows Manager's remaining lives in this object's Text, rewriting it only when the count changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
//#################################################################### 
// ゲームログクラス
// 残機テキストを記入してもらうクラス
//#################################################################### 
public class Remaining : MonoBehaviour
{
    //==================================================================== 
    // プロパティ
    //==================================================================== 
    Text _text;     // 入れ物
    /// <summary>
    /// -1 differs from any count of zero or more, so the text is written on the first frame after
    /// the Text is found.
    /// </summary>
    int _remaining = -1; // 残機保持用

    //==================================================================== 
    // 毎フレーム呼ばれる更新時の処理
    //==================================================================== 
    void Update()
    {
        if (_text == null)
        {
            // The frame that finds the Text returns right away; the value is shown on the next
            // frame.
            Initialize();
            return;
        }

        if (Manager.Instance == null)
        {
            return;
        }

        // Skipping unchanged counts avoids building and assigning a new string on every frame.
        if (_remaining == Manager.Instance.Remaining)
        {
            return;
        }
        _remaining = Manager.Instance.Remaining;
        _text.text = _remaining.ToString();
    }

    //==================================================================== 
    // 初期化処理
    //==================================================================== 
    void Initialize()
    {
        try
        {
            if (_text == null)
            {
                _text = gameObject.GetComponent<Text>();
            }
        }
        catch (MissingComponentException e)
        {
            // Each catch logs through the error channel and leaves _text null, so the lookup is
            // tried again on the next frame.
            Custom.Debug.LogError(e);
        }
        catch (UnityException e)
        {
            Custom.Debug.LogError(e);
        }
        catch (NullReferenceException e)
        {
            Custom.Debug.LogError(e);
        }
    }
}
