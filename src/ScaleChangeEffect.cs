using UnityEngine;

/// <summary>
/// スケールや色合いを変更するエフェクト
/// Animationの方が使いやすいかもしれない
/// </summary>
public class ScaleChangeEffect : MonoBehaviour
{
	private SpriteRenderer _rendere;	// レンダラー
	private Color _color;							// 色 RGBA
	private float _timer;							// 経過時間

	[SerializeField]
	private float _maxTime = 1.0f;		// 終了時間
	[SerializeField]
	private float _maxScale = 1.0f;		// 拡大率
	
	// スケールを変更するか
	[SerializeField]
	private bool _canChangeScale;

	// Transformを抱えておく
	private Transform _transform;

	/// <summary>
	/// 起動時処理
	/// </summary>
	private void Awake()
	{
		// The scale starts at zero so the effect grows from nothing when scaling is on. If scaling
		// is off, it keeps its own scale.
		_transform = this.transform;
		// 初期化
		if (_canChangeScale) {
			_transform.localScale = new Vector3(0, 0, 1);
		}
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	private void Start () 
	{
		try {
			// 画像を取ってくる
			_rendere = gameObject.GetComponent<SpriteRenderer> ();
			_color = _rendere.color;
		}
		catch( MissingComponentException e ) { Custom.Debug.LogError( e ); }
	}


	/// <summary>
	/// fixed更新
	/// </summary>
	private void FixedUpdate()
	{
		// 経過時間を計算する
		_timer += Time.deltaTime;

		// スケールを変更できるなら
		// 拡大率までの設定を終了する
		if (_canChangeScale) {
			// Scale grows in a straight line with time. With _maxScale 2 and _maxTime 1, it is 1
			// at 0.5 seconds and is capped at 2.
			CalcSpriteScale ();
		}

		// 透過度も変更
		CalcSpriteAlpha ();

		// 削除するなら
		if (CanDestroy ()) {
			Destroy (this.gameObject);
		}
	}

	/// <summary>
	/// 削除できるかどうか
	/// </summary>
	private bool CanDestroy()
	{
		 // Alpha reaches 0 at the same moment this becomes true, so the object is removed just as
		 // it fades out.
		 return _timer >= _maxTime;
	}

	/// <summary>
	/// 明るさを調整
	/// </summary>
	private void CalcSpriteAlpha()
	{
		// Alpha goes from 1 to 0 over _maxTime. At half time it is 0.5, and after that it goes
		// below 0 rather than being clamped.
		_color.a = 1.0f - _timer / _maxTime;		// 透過度

		//alpha <= 1に補正
		_color.a = _color.a > 1.0f ? 1.0f : _color.a;
		
		_rendere.color = new Color (_color.r, _color.g, _color.b, _color.a);
	}

	/// <summary>
	/// スケールを調整
	/// </summary>
	private void CalcSpriteScale()
	{
		float scale = _maxScale * _timer / _maxTime;

		//scale <= 拡大率に補正
		scale = scale > _maxScale ? _maxScale : scale;
		
		//設定
		_transform.localScale = new Vector2(scale, scale);
	}
}
