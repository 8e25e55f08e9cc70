/*
 * Toggles the attached UI Image on and off every interval seconds, giving a blink driven by frame
 * time.
 */
using UnityEngine;

public class BlinkEffect : MonoBehaviour
{
    // 画像
    private UnityEngine.UI.Image _image;

    // 点滅する感覚秒数
    private float _timer;
    public float interval;

    void Awake()
    {
        // 画像を取得
        this._image = this.gameObject.GetComponent<UnityEngine.UI.Image>();
        this._timer = 0.0f;
    }

    void Update()
    {
        // 時間をカウントする
        this._timer += Time.deltaTime;

        // 時間を超えたら
        if (this._timer >= this.interval)
        {
            // 時間を初期化
            this._timer -= this.interval;
            // 見えなくする
            this._image.enabled = !this._image.enabled;
        }
    }
}
