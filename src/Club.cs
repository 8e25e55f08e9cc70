/*
 * Damages the player once for each time this object's collider is active. A trigger touching a
 * Player-tagged root sets the _isHitted latch, applies damage, runs the player's damage reaction
 * and spawns a hit effect. Update clears the latch only while the collider is disabled, so
 * switching the collider off and on allows another hit.
 */
using UnityEngine;

/// <summary>
/// バットによる攻撃
/// </summary>
public class Club : MonoBehaviour
{
	private static Player _player;		// プレイヤー

	[SerializeField]
	public int damage = 2;					// プレイヤーに与えるダメージ
	[SerializeField]
	private Collider2D _collider;		// 自分のコライダー

	private bool _isHitted = false;		// 当たったか

	private void Start()
	{
		// コライダー
		if (_collider == null) {
			_collider = gameObject.GetComponent<Collider2D> ();
		}

		// プレイヤー
		if (_player == null) {
			_player = GameObject.Find("Player").GetComponent<Player>();
		}
	}


	private void Update()
	{
		if (_collider != null) {
			// 非アクティブ状態だったら
			if (!_collider.enabled && _isHitted) {
				// もう一度当てることができる
				_isHitted = false;
			}
		}
	}


	private void OnTriggerEnter2D( Collider2D collider )
	{
		// プレイヤーに当たったら、かつ判定を行うなら
		if (_isHitted) {
			return;
		}


		// プレイヤーに衝突したら
		if (collider.gameObject.transform.root.CompareTag ("Player")) {
			// あたり判定解除
			_isHitted = true;
			_player.AddDamage (damage);				// ダメージを与える
			_player.DamageAction ();					// プレイヤーに当てた時の行動をする
			Instantiate (CommonObjects.GetResource ("HitEffect"), transform.position,Quaternion.identity);
		}
	}

	/// <summary>
	/// ダメージを設定
	/// </summary>
	/// <param name="dmg">ダメージ量</param>
	public void SetDamage(int dmg) {
		// Zero is accepted; a negative value leaves the current damage unchanged.
		if (dmg < 0) {
			return;//0のダメージ範囲外・・・
		}

		damage = dmg;
	}
}
