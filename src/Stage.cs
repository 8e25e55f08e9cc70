/*
 * Writes the current stage number as a label in this object's Text, once, when the Text is first
 * found. Stages 3 and 6 show as Bonus 1 and Bonus 2, and the other stages are numbered with the
 * bonus stages skipped.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
//#################################################################### 
// ゲームログクラス
// ステージナンバーテキストを記入してもらうクラス
//#################################################################### 
public class Stage : MonoBehaviour
{
    //==================================================================== 
    // プロパティ
    //==================================================================== 
    Text _text;     // 入れ物

    //==================================================================== 
    // 毎フレーム呼ばれる更新時の処理
    //==================================================================== 
    void Update ()
    {
        // After the Text is found, Initialize is no longer called, so the label is written once
        // and does not follow later stage changes.
        if (_text == null)
        {
            Initialize();
        }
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

        // The label is written only in the call that found the Text.
        if(_text != null)
        {
            int sn = Manager.Instance.StageNumber;
            // Stage number 3 shows "Bonus 1" and 6 shows "Bonus 2".
            if(sn == 3 || sn == 6)
            {
                _text.text = "Bonus " + ((sn == 3) ? "1" : "2");
            }
            else if(sn < 3)
            {
                // Stages 1 and 2 show as themselves.
                _text.text = sn.ToString();
            }
            else if(sn > 6)
            {
                // Stage 7 shows 5, skipping both bonus stages.
                _text.text = (sn - 2).ToString();
            }
            else if(sn > 3 && sn < 6)
            {
                // Stages 4 and 5 show 3 and 4, skipping the first bonus stage.
                _text.text = (sn - 1).ToString();
            }
        }
    }
}
