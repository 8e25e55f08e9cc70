/*
 * Sets the player's wall flag each frame from two box colliders and the name of the last
 * Wall-tagged trigger touched. The flag is true only when a collider touches the wall layer and
 * the player points toward that wall: by jump direction in the air, or by horizontal input on the
 * ground.
 */
using UnityEngine;

/// <summary>
/// 側面の壁に当たっているのかのチェック
/// </summary>
public class SideWallChecker : MonoBehaviour
{
	/// <summary>
	/// 256 is 1 &lt;&lt; 8, so only layer index 8 is tested.
	/// </summary>
	private const int WALL_LAYER_MASK = 256;	// 壁のレイヤー

	private Player _player;																// プレイヤー
	public BoxCollider2D[] myCollider = new BoxCollider2D[2];			// 自分の足元用と頭用の壁判定

	/// <summary>
	/// Holds the name of the last Wall-tagged trigger; nothing here clears it.
	/// </summary>
	private string collisionWallName = string.Empty;							// プレイヤーが接触している壁の名前

	/*
	 * 初期化 
	 */
	private void Start() {
		try {
			_player = gameObject.GetComponent<Player>();
		}
		catch(MissingComponentException e) {
			ExceptionMessage.Message<MissingComponentException>(e);
		}
	}

	/*
	 * 更新
	 */
	private void Update ()
	{
		// 足元と頭の２つを調べる
		for (int i = 0; i < myCollider.Length; i++) {
			// 壁に当たっているか
			if (myCollider [i].IsTouchingLayers (WALL_LAYER_MASK)) {
				// 壁が指定の名前の壁か
				if (RightWall () || LeftWall ()) {
					_player.wall = true;
					return;
				}
			}
			// Cleared after each collider that does not confirm a wall; a later collider that
			// confirms one sets it true, because that branch returns.
			_player.wall = false;
		}
	}
	
	/// <summary>
	/// トリガーに入っている間触る
	/// </summary>
	private void OnTriggerStay2D( Collider2D collider ) {
		
		// 壁ならその名前を取ってくる
		if (collider.gameObject.CompareTag("Wall")) {
			collisionWallName = collider.gameObject.name;
		}
	}

	/*
	 * 右側になんか当たっているか
	 */
	private bool RightWall() {

		// 判定結果
		bool hit = false;

		// 右に壁が無いなら返す
		if (collisionWallName != "RightWall") {
			return hit;
		}

		// 空中にいて、ジャンプ方向が右向きだったら
		if (!_player.onGround && (int)_player.JumpDirection > 0) {
			hit = true;
		}
		// 地上にいて、右を向いていたら
		else if (_player.onGround && (int)_player.Horizontal >= 0) {
			// On the ground, a Horizontal of 0 passes both this test and the left one.
			hit = true;
		}

		return hit;
	}

	/*
	 * 左側になんか当たっているか
	 */
	private bool LeftWall() {
		// 判定結果
		bool hit = false;
		
		// 左に壁が無いなら返す
		if (collisionWallName != "LeftWall") {
			return hit;
		}
		
		// 空中にいて、ジャンプ方向が左向きだったら
		if (!_player.onGround && (int)_player.JumpDirection < 0) {
			hit = true;
		}
		// 地上にいて、左を向いていたら
		else if (_player.onGround && (int)_player.Horizontal <= 0) {
			hit = true;
		}
		
		return hit;
	}

}
