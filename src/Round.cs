/*
 * Shows Manager's round number in this object's Text and refreshes it only when the round changes.
 */
using UnityEngine;
using UnityEngine.UI;
//#################################################################### 
// ゲームログクラス
// ラウンドテキストを記入してもらうクラス
//#################################################################### 
public class Round : MonoBehaviour
{
    //==================================================================== 
    // プロパティ
    //==================================================================== 
    Text _text;     // 入れ物
    /// <summary>
    /// -1 differs from any round of 0 or more, so the first frame after the Text is found always
    /// writes it.
    /// </summary>
    int _round = -1; // ラウンド保持用

    //==================================================================== 
    // 毎フレーム呼ばれる更新時の処理
    //==================================================================== 
    void Update ()
    {
        if (_text == null)
        {
            // The Text is looked up without a try-catch. The frame that finds it returns early, so
            // writing starts on the next frame.
            Initialize();
            return;
        }

        if (Manager.Instance == null)
        {
            return;
        }

        // An unchanged round leaves the text alone instead of building a new string each frame.
        if(_round == Manager.Instance.Round)
        {
            return;
        }
        _round = Manager.Instance.Round;
        _text.text = _round.ToString();
	}

    //==================================================================== 
    // 初期化処理
    //==================================================================== 
    void Initialize()
    {
        if (_text == null)
        {
            _text = gameObject.GetComponent<Text>();
        }
    }
}
