/*
 * Pulses a UI Image's color between transparent black and _maxColor in a triangle wave while
 * drawing is allowed. Each physics step moves the timer up or down according to the phase sign,
 * scales _maxColor by timer/_cycle, clamps the result and writes it to the image. When the timer
 * leaves the range 0 to _cycle, the phase flips. On() starts the pulse; Off() stops it, blanks the
 * image and resets the timer.
 */
using UnityEngine;

public class FlashingEffect : MonoBehaviour 
{
    private const int STATE_IS_ADD = 1;     // 明るくしていくフェーズ
    private const int STATE_IS_SUB = -1;    // 暗くしていくフェーズ

    private UnityEngine.UI.Image ThisImage; // 自分の画像
    
    private float timer;                    // 時間計測用タイマー
    private Color tmpColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);     // 色情報
    /// <summary>
    /// Holds +1 or -1. Multiplying the time step by it lets one addition count the timer either up
    /// or down.
    /// </summary>
    private int STATE = STATE_IS_ADD;       // 現在のフェーズ
    [SerializeField]
    private Color _maxColor;                // 最大色情報
    [SerializeField]
    private bool _canDraw;                  // 描画していいか

    [SerializeField]
    private float _cycle = 1; //一周する時間

    /*--- プロパティー ---*/
    public bool CanDraw
    {
        get { return this._canDraw; }
    }

    void Start () 
    {
        try
        {
            this.ThisImage = this.gameObject.GetComponent<UnityEngine.UI.Image>();
        }
        catch (MissingComponentException e)
        {
            ExceptionMessage.Message<MissingComponentException>(e);
        }

        //何も映っていないようにしておく
        this.ThisImage.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
	}

    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime reads the fixed step, so the pulse speed follows physics
    /// ticks rather than rendered frames.
    /// </summary>
    void FixedUpdate()
    {
        // 描画
        this.FlashDraw();
    }

    // 描画処理
    private void FlashDraw()
    {
        // 描画不許可状態だったらスルー
        if (!this._canDraw) return;

        // 時間計測
        this.timer += Time.deltaTime * this.STATE;

        // 色計算
        this.CalcColor();

        // 明るくしていくフェーズなら
        if (this.STATE == STATE_IS_ADD)
        {
            // 画像の色が最大値を超えないか確認し、安全装置として働かせる
            this.CheckLimitValue();
        }
        else
        {
            // 画像の色が最低値以下ならないか確認し、安全装置として働かせる
            this.CheckUnderValue();
        }

        // 認識した色情報を元に画像に色を描画
        this.ThisImage.color = this.tmpColor;

        // 周期の範囲を外れていたら
        if (this.timer > this._cycle || this.timer < 0.0f)
        {
            // フェーズを反転する
            this.STATE *= -1;
        }
    }

    // 画像の色を計算する
    private void CalcColor()
    {
        // 色用の値を用意
        float calcAmount = this.timer / this._cycle;

        // The timer can overshoot 0 or _cycle by one step before the phase flips, so the factor
        // may briefly leave 0 to 1, and the clamp for that phase pulls it back. Example: with
        // _cycle 1, timer 0.25 gives a quarter of each _maxColor channel.
        this.tmpColor.r = this._maxColor.r * calcAmount;
        this.tmpColor.g = this._maxColor.g * calcAmount;
        this.tmpColor.b = this._maxColor.b * calcAmount;
        this.tmpColor.a = this._maxColor.a * calcAmount;
    }

    /*--- 安全装置メソッド ---*/
    // 色情報が最低値にあるか確認し、安全装置として働かせる
    private void CheckUnderValue()
    {
        if (this.tmpColor.r < 0.0f) this.tmpColor.r = 0.0f; // 赤
        if (this.tmpColor.g < 0.0f) this.tmpColor.g = 0.0f; // 緑
        if (this.tmpColor.b < 0.0f) this.tmpColor.b = 0.0f; // 青
        if (this.tmpColor.a < 0.0f) this.tmpColor.a = 0.0f; // 透明値
    }

    // 色情報の最大値があるか確認し、安全装置として働かせる
    private void CheckLimitValue()
    {
        if (this.tmpColor.r > this._maxColor.r) this.tmpColor.r = this._maxColor.r; // 赤
        if (this.tmpColor.g > this._maxColor.g) this.tmpColor.g = this._maxColor.g; // 緑
        if (this.tmpColor.b > this._maxColor.b) this.tmpColor.b = this._maxColor.b; // 青
        if (this.tmpColor.a > this._maxColor.a) this.tmpColor.a = this._maxColor.a; // 透明値
    }

    /*--- パブリックメソッド ---*/

    // 非表示にする
    public void Off()
    {
        this._canDraw = false;
        // The next On() starts from dark. STATE is not reset, so after an Off during a darkening
        // phase the first step goes below zero, clamps to black and flips the phase back to
        // brightening.
        this.timer = 0.0f;
        this.ThisImage.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        this.tmpColor = this.ThisImage.color;
    }

    // 描画する
    public void On()
    {
        this._canDraw = true;
    }
}
