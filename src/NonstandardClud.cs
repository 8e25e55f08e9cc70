/*
 * Damages the player when either of two polygon colliders touches the player layer, polled each
 * frame instead of through trigger callbacks. A hit spawns an effect, applies damage, runs the
 * player's damage reaction and sets _hitted. _hitted blocks further hits unless _canInititlize is
 * set, in which case it clears on the next frame. No check runs while the player's damage flag is
 * set.
 */
using UnityEngine;

/// <summary>
/// 何かを当てる判定
/// </summary>
public class NonstandardClud : MonoBehaviour
{
	/// <summary>
	/// 1024 is 1 &lt;&lt; 10, so only layer index 10 is tested.
	/// </summary>
	private const int _PLAYER_LAYER = 1024;	// レイヤー

	[SerializeField]
	private PolygonCollider2D _collider_f;		// 一つ目のコライダー
	[SerializeField]
	private PolygonCollider2D _collider_s;		// ２つ目のコライダー
	private Player _player;										// プレイヤー

	private bool _hitted;											// 当たっているか

	[SerializeField]
	private bool _canInititlize;							// ダメージを初期化するかどうか
	[SerializeField]
	private int  damage;											// 与えるダメージ

	// プレイヤーに与えられたダメージ
	private int _addDamage = 0;

	/*
	 * 初期化
	 */
	private void Awake() {
		if (_collider_f == null || _collider_s == null) {
			Destroy(this.gameObject);
		}
		_player = GameObject.FindWithTag("Player").GetComponent<Player>();
		_hitted = false;
	}


	/*
	 * 更新
	 */
	private void Update() {
		
		if (_hitted && _canInititlize) {
			_hitted = false;
		}


		// Reset every frame so the debug log reports only this frame's damage.
		_addDamage = 0;

		if (_hitted) {
			return;
		}

		// コライダーの確認
		CheckCollider();

		// ダメージチェック (デバッグ用)
		if (_addDamage != 0) {
			Custom.Debug.Log("Add damage : " + _addDamage);
		}
	}
	
	/*
	 * どちらかのコライダーに入ったなら
	 */
	private void CheckCollider() {
		if (_player.damage) {
			return;
		}
		// コライダーに対するチェック

		// ポリゴンコライダー

		if (_collider_f.enabled && _collider_f.IsTouchingLayers (_PLAYER_LAYER)) {
			// 一つ目
			DamageProcess ();
			return;
		}

		// The second collider is tested only when the first did not hit, so one frame adds damage
		// at most once.
		if (_collider_s.enabled && _collider_s.IsTouchingLayers (_PLAYER_LAYER)) {
			// 二つ目
			DamageProcess ();
			return;
		}
	}

	/*
	 * ダメージ処理
	 */
	private void DamageProcess() {

		Instantiate (CommonObjects.GetResource ("HitEffect"), this._player.Position, Quaternion.identity);
		// プレイヤーにダメージを与える
		_player.AddDamage(damage);

		// 確認用のダメージ蓄積情報
		this._addDamage += damage;

		// 当たり判定をオフにする
		_hitted = true;

		// プレイヤーのダメージを与えられた時の処理
		_player.DamageAction();
	}
}
