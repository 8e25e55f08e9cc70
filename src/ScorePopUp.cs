using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スコアの加算時に出るポップアップ
/// </summary>
public class ScorePopUp : MonoBehaviour {

	public float deleteTime = 0.5f;		// 表示時間

	private int _score;						// 取得スコア
	private Text _text;						// 自分のテキストのコンポネント
	private RectTransform _transform;		// 自分のRectTransformのコンポネント
	private float _timer;					// 表示する為の経過時間

	private Vector2 _position = new Vector2();		// イベントが起こったオブジェクトの位置

	/// <summary>
	/// 取得スコアのプロパティ
	/// </summary>
	public int Score {
		get {
			return _score;
		}
		
		set {
			// Negative scores are stored as 0.
			_score = value <= 0 ? 0 : value;
			
		}
	}

	public Vector2 Position {
		get {
			return _position;
		}

		set {
			_position = value;
		}
	}

	/// <summary>
	/// ポジションの設定
	/// </summary>
	private void SetPosition() {

		// カメラから見たワールド座標を見る
		Vector2 pos = Camera.main.WorldToViewportPoint( _position );

		// 親のサイズを取ってくる
		var rect = UICanvas.Parent.GetComponent<RectTransform>();

		// 座標修正
		pos.Set( pos.x * rect.sizeDelta.x - rect.sizeDelta.x * 0.5f , pos.y * rect.sizeDelta.y - rect.sizeDelta.y * 0.5f );

		// 画面座標の位置を設置
		_transform.anchoredPosition = pos;
	}


	/// <summary>
	/// 最初に行う初期化
	/// </summary>
	private void Awake() {

		// テキストの初期化
		_text = gameObject.GetComponent<Text>();
		_transform = gameObject.GetComponent<RectTransform> ();
		transform.SetParent( UICanvas.Parent.transform, false );
	}

	/// <summary>
	/// 次に行う初期化
	/// </summary>
	private void Start() {
		// Position is used only once, in Start, so it must be set right after the object is
		// created. Later changes do not move the popup.
		SetPosition ();
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update() {

		// スコアをテキストに反映
		_text.text = _score.ToString();

		// 表示時間を超えたなら削除
		_timer += Time.deltaTime;
		if (_timer >= deleteTime) {
			Destroy(this.gameObject);
		}
	}
}
