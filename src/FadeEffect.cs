/*
 * Fades the object's SpriteRenderer alpha linearly from its starting value to zero over _maxTime
 * seconds and then destroys the object. If there is no SpriteRenderer, the object destroys itself
 * in Start.
 */
using UnityEngine;

public class FadeEffect : MonoBehaviour
{
    [SerializeField]
    private float _maxTime;     // 消えるまでの時間

    private float _timer;                       // タイマー
    private SpriteRenderer _renderer;           // レンダラー
    private Color _color;       // 色情報

	void Start ()
    {
        // レンダラーを取得
        this._renderer = this.gameObject.GetComponent<SpriteRenderer>();

        // 画像がなかったら
        if (this._renderer == null)
        {
            // 自分を破棄し、処理をとめる
            Destroy(this.gameObject);
            return;
        }

        // 初期化
        this._color = this._renderer.color;
        // The timer counts down from _maxTime, so its ratio to _maxTime falls from 1 to 0.
        this._timer = this._maxTime;
	}
	
	void Update ()
    {
        // タイマーを進める
        this._timer -= Time.deltaTime;

        // 時間を超えていたら
        if (this._timer <= 0.0f)
        {
            // 自分を破棄、処理をとめる
            Destroy(this.gameObject);
            return;
        }

        // 残り時間を元に透明値を決める
        Color color = this._color;
        // Alpha scales with the fraction of time left: with _maxTime 2 and 0.5 s remaining, it is
        // a quarter of the original alpha.
        color.a *= this._timer / this._maxTime;

        // 色情報を代入
        this._renderer.color = color;
    }
}
