/*
 * Shows Manager's high score in this object's Text. The number is written only when the value
 * differs from the last one shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
//#################################################################### 
// ゲームログクラス
// ハイスコアテキストを記入してもらうクラス
//#################################################################### 
public class HighScore : MonoBehaviour
{
    //==================================================================== 
    // プロパティ
    //==================================================================== 
    Text _text;     // 入れ物
    /// <summary>
    /// This cache starts at 0, so the text is first rewritten only when Manager reports a high
    /// score other than 0.
    /// </summary>
    int _highScore; // ハイスコア保持用

    //==================================================================== 
    // 毎フレーム呼ばれる更新時の処理
    //==================================================================== 
    void Update()
    {
        if (_text == null)
        {
            // The frame that finds the Text returns right away, so the first value is written on
            // the next frame.
            Initialize();
            return;
        }

        // Manager may not exist yet, for example before the persistent object has loaded; the
        // display waits until it does.
        if (Manager.Instance == null)
        {
            return;
        }

        // Skipping unchanged values avoids building a new string and assigning the text on every
        // frame.
        if (_highScore == Manager.Instance.HighScore)
        {
            return;
        }
        _highScore = Manager.Instance.HighScore;
        _text.text = _highScore.ToString();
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
