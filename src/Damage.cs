/*
 * Applies the player's punch damage to enemies during a check window opened by OnHitSwitch,
 * scanning every Enemy-tagged object each LateUpdate. An enemy is eligible when it is within 6
 * units horizontally, touches the attack layer and is not dead. On the ground only the nearest
 * eligible enemy takes 1 damage, and the window then closes. In the air every eligible enemy takes
 * 3 damage, and its instance ID goes into _checkID so it is hit at most once per window. The
 * window and the ID list reset when the player is neither punching nor rocket-punching, or through
 * OffHitSwitch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ダメージ判定
/// Enemyを拾いながら行う
/// </summary>
public class Damage : MonoBehaviour
{
	private const int _ON_GROUND_DAMAGE = 1;					// 地面にいる時に与える攻撃力
	private const int _JUMP_DAMAGE = 3;								// 宙に舞っている時に与える攻撃力
	private const float _MIN_HIT_CHECK_LENGTH = 6.0f;	// 攻撃が当たる距離
	/// <summary>
	/// 16384 is 1 &lt;&lt; 14, so only layer index 14 is tested.
	/// </summary>
	private const int _PLAYER_ATTACK_LAYER_MASK = 16384; 	// プレイヤーに近づいている敵を取得するマスク 
	private Player _player;																// プレイヤー
	private List<int> _checkID;														// 複数体を指定して当たり判定を行う時に重複を避ける
	private bool _canHitCheck;														// 当たり判定を取るかどうか

	/*
	 * 初期化
	 */
	private void Start() {
		_player = gameObject.GetComponentInParent<Player> ();
		_checkID = new List<int>();
	}


	/// <summary>
	/// Lateに更新
	/// </summary>
	private void LateUpdate()
	{
		// プレイヤーがパンチしていないなら、当たり判定を無視する
		if (!_player.punch && !_player.rocketPunch) {
			// This runs before the _canHitCheck test, so a window still open when the punch ends
			// is closed and its hit list emptied.
			_canHitCheck = false;
			_checkID.Clear ();
		}
		
		if (!_canHitCheck) {
			return;
		}

		// 地上にいるなら地上判定
		if (_player.onGround) {
			OnGroundHitCheck ();
		}
		else {	// そうでないなら空中判定
			NotOnGroundHitCheck ();
		}
	}

	/*
	 * 当たり判定を取る
	 */
	public void OnHitSwitch() {
		_checkID.Clear();
		_canHitCheck = true;
	}

	/*
	 * 当たり判定を無視する
	 */
	public void OffHitSwitch() {
		_canHitCheck = false;
		_checkID.Clear();
	}
	
	/*
	 * 地上にいる時の当たり判定
	 */
	private void OnGroundHitCheck() {

		// Enemyを取得する
		IEnumerable<Enemy> enemys = 
				GameObject.FindGameObjectsWithTag("Enemy")
				.Select(e => 
				e.GetComponent<Enemy>());
						
		// Enemyがいなかったら返す・・・
		if (enemys.Count() <= 0) {
			// Each Count() enumerates the lazy query again, so the tag search and every filter
			// before it run again on each check.
			return;
		}

		// Enemyがプレイヤーから一定距離にいるか確認・・・
		enemys = enemys.Where(e =>
			 Mathf.Abs(e.Position.x - _player.Position.x) < _MIN_HIT_CHECK_LENGTH);
		// 一定距離のEnemyがいなかったら返す・・・
		if (enemys.Count() <= 0) {
			return;
		}

		// これでいる敵はプレイヤーから一定距離の敵・・・

		// プレイヤー側にいるEnemyを取得する・・・
		// 上の処理でプレイヤーから一定距離にいるenemysを使わないと
		// 無駄な判定が入るので気をつける・・・
		enemys = enemys.Where(e => 
			e.Collider.IsTouchingLayers(_PLAYER_ATTACK_LAYER_MASK) &&
			!e.IsDead());
		
		// いなかったら返す・・・
		if (enemys.Count() <= 0) {
			return;
		}

		// 近い順に並び替える・・・
		enemys = enemys.OrderBy(e => 
			Mathf.Abs(e.Position.x - _player.Position.x));
		// 近いEnemyだけを取得
		Enemy enemy = enemys.ElementAt(0);
		// The ordering makes ElementAt(0) the enemy with the smallest horizontal gap; for enemies
		// 2 and 4.5 units away, the one at 2 takes the hit.
		enemy.AddDamage(_ON_GROUND_DAMAGE);		// その敵にダメージを与える

		// エフェクトの作成
		GameObject effect = Instantiate<GameObject> (CommonObjects.GetResource ("HitEffect"));
		Vector3 pos = enemy.Position;
		// The effect keeps the enemy's x but uses this object's height.
		pos.y = transform.position.y;
		effect.transform.position = pos;

		// Closing the window limits a ground punch to one enemy for each OnHitSwitch.
		_canHitCheck = false;
	}

	/*
	 * 宙に投げている時の当たり判定
	 */
	private void NotOnGroundHitCheck() {
		// Enemyを取得する
		IEnumerable<Enemy> enemys = 
				GameObject.FindGameObjectsWithTag("Enemy")
				.Select(e => 
				e.GetComponent<Enemy>());
						
		// Enemyがいなかったら返す・・・
		if (enemys.Count() <= 0) {
			return;
		}

		// Enemyがプレイヤーから一定距離にいるか確認・・・
		enemys = enemys.Where(e =>
			 Mathf.Abs(e.Position.x - _player.Position.x) < _MIN_HIT_CHECK_LENGTH);
		// 一定距離のEnemyがいなかったら返す・・・
		if (enemys.Count() <= 0) {
			return;
		}

		// これでいる敵はプレイヤーから一定距離の敵・・・

		// プレイヤー側にいるEnemyを取得する・・・
		// 上の処理でプレイヤーから一定距離にいるenemysを使わないと
		// 無駄な判定が入るので気をつける・・・
		enemys = enemys.Where(e => 
			e.Collider.IsTouchingLayers(_PLAYER_ATTACK_LAYER_MASK) &&
			!e.IsDead());

		// Drops enemies already damaged in the current window.
		enemys = enemys.Where( e => !IsIdDuplication( e.Object.GetInstanceID()));
		
		// いなかったら返す・・・
		if (enemys.Count() <= 0) {
			return;
		}

		foreach (var enemy in enemys) {
			// 訴えて置かなければ、何回も判定しまくるので、注意・・・
			_checkID.Add( enemy.Object.GetInstanceID() );
			enemy.AddDamage( _JUMP_DAMAGE );
			// エフェクトの作成
			GameObject effect = Instantiate<GameObject> (CommonObjects.GetResource ("HitEffect"));
			Vector3 pos = enemy.Position;
			pos.y = this.transform.position.y;
			effect.transform.position = pos;
		}
	}


	/*
	 * 被ってないか調べる
	 */
	private bool IsIdDuplication( int id ) {

		// True when id is already in _checkID.
		return _checkID.Where(i => i == id).Count () > 0;
	}
}//class end
