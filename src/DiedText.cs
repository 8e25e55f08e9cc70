using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 死んだ時のUGUIのテキストを生成するクラス
/// </summary>
public class DiedText : MonoBehaviour {

	// インスタンス
	private static DiedText _instance;
	public static DiedText Instance {
		get {
			return _instance;
		}
	}

	private Text _text;

	/// <summary>
	/// 1フレーム目
	/// </summary>
	private void Awake() {
		// インスタンスの実装
		if (_instance == null) {
			// The first DiedText becomes the instance. Later ones are destroyed, but the rest of
			// Awake still runs on them.
			_instance = this;
		}
		else {
			Destroy(this.gameObject);
		}

		// 自身の設定
		this.gameObject.transform.SetParent(UICanvas.Parent.transform, false);

		// テキスト情報の実装
		_text = this.gameObject.GetComponent<Text>();

		// 強制作成
		if (_text == null) {
			// This ensures _text is never null for Visible and Invisible.
			_text = this.gameObject.AddComponent<Text>();
		}

		// 透過させる
		Invisible();
	}

	/// <summary>
	/// タイムオーバーのテキストを出す
	/// </summary>
	public void ShowTimeOverText() {

		// Both Show methods clear the text and only raise alpha to 1.
		_text.text = string.Empty;

		// 現れさせる
		Visible();
	}

	/// <summary>
	/// プレイヤー死亡時のテキストを出す
	/// </summary>
	public void ShowDeadText() {

		_text.text = string.Empty;

		// 現れさせる
		Visible();
	}

	/// <summary>
	/// 見えるように設定
	/// </summary>
	private void Visible() {

		var col = _text.color;
		col.a = 1;
		_text.color = col;
	}

	/// <summary>
	/// 見えないように設定
	/// </summary>
	private void Invisible() {
		
		var col = _text.color;
		col.a = 0;
		_text.color = col;
	}
}
