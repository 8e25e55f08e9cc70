/*
 * Shows Manager's current score in this object's Text, rewriting it only when the score changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
//#################################################################### 
// ゲームログクラス
// スコアテキストを記入してもらうクラス
//#################################################################### 
public class Score : MonoBehaviour
{
    //==================================================================== 
    // プロパティ
    //==================================================================== 
    Text _text;     // 入れ物
    /// <summary>
    /// -1 differs from any non-negative score, so the first frame after the Text is found writes
    /// it, even for a score of 0.
    /// </summary>
    int _score = -1; // スコア保持用

    //==================================================================== 
    // 毎フレーム呼ばれる更新時の処理
    //==================================================================== 
    void Update ()
    {
        if (_text == null)
        {
            // The frame that finds the Text returns early, so the score first appears on the next
            // frame.
            Initialize();
            return;
        }

        if (Manager.Instance == null)
        {
            return;
        }

        // An unchanged score leaves the text as it is rather than rebuilding the string every
        // frame.
        if(_score == Manager.Instance.Score)
        {
            return;
        }
        _score = Manager.Instance.Score;
        _text.text = _score.ToString();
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
        catch(MissingComponentException e)
        {
            // The handlers only log and leave _text null, so Update tries again on the next frame.
            Custom.Debug.LogError(e);
        }
        catch(UnityException e)
        {
            Custom.Debug.Log(e);
        }
        catch(NullReferenceException e)
        {
            Custom.Debug.Log(e);
        }
    }
}
