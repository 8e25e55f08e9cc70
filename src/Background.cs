/*
 * Scrolls a background material sideways in step with the player's scroll progress. Start applies
 * tiling to the material and reads its current offset. Each FixedUpdate maps Player.ScrollX onto
 * 0.._MAX_OFFSET and passes the result to SetOffsetX, which other classes can also call. Only the
 * first instance is kept as Instance.
 */
using UnityEngine;

public class Background : MonoBehaviour {

	private const float _DEFAULT_WIDTH = 1000;

	#region 変数

	public float width;
	public Vector2 offset;

	// テクスチャの何個分がスクロール出来るか
	public Vector2 tiling;

	// テクスチャのオフセットXの最大値
	private float _MAX_OFFSET;
	// テクスチャのオフセットXの最小値
	private float _MIN_OFFSET;

	private Player _player;
	
	private Renderer _rendere;

	#endregion

	#region Singleton

	private static Background instance = null;
	public static Background Instance {
		get {
			return instance;
		}
	}

	// 重複生成阻止
	private void Awake() {
		if (instance == null) {
			instance = this;
		} else {
			Destroy (gameObject);
		}

	}

	#endregion

	private void Start () {

		_player = GameObject.Find ("Player").GetComponent<Player>();

		// レンダラー取得
		_rendere = GetComponent<Renderer> ();
		if (_rendere == null) {
			_rendere = this.gameObject.AddComponent<Renderer>();
		}

		// 動作確認用
		if (width <= 0) {
			width = _DEFAULT_WIDTH;
		}

		// テクスチャの繰り返し回数と縦方向へのオフセットの決定
		_rendere.sharedMaterial.SetTextureScale ("_MainTex", tiling);

		offset = _rendere.sharedMaterial.GetTextureOffset ("_MainTex");

		// With tiling.x 0.25 this is 0.75, so the sampled range offset..offset+0.25 ends exactly
		// at 1.
		_MAX_OFFSET = 1.0f - tiling.x;

	}

	/// <summary>
	/// オフセットの決定
	/// </summary>
	private void FixedUpdate () {

		// ScrollX 500 over width 1000 gives 0.5 × 0.75 = 0.375.
		float next_x = _player.ScrollX / width * _MAX_OFFSET;

		SetOffsetX (next_x);
	}

	/// <summary>
	/// テクスチャオフセットのセット
	/// （SkyManagerクラスからもアクセスさせているのでpublicにする）
	/// </summary>
	public void SetOffsetX(float nextX){

		// Values outside the range are only logged, and the previous offset stays in place.
		if(_MAX_OFFSET < nextX){
			Custom.Debug.Log ("nextX > _MAX_OFFSET - tiling.x : " + (nextX > 1.0f - tiling.x));
			return;
		}else if(nextX < 0){
			Custom.Debug.Log ("nextX < _MIN_OFFSET : "+ (nextX < _MIN_OFFSET));
			return;
		}

		offset = new Vector2(nextX, offset.y);

		_rendere.sharedMaterial.SetTextureOffset ("_MainTex", offset);

	}
}
