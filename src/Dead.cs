/*
 * Moves a knocked-out body. Each physics step adds its own gravity term to the vertical velocity
 * and sets the horizontal velocity to direction * 5. On entering a Destroy-tagged trigger, a
 * Player-tagged object ends the game through Manager and any other object is destroyed, and this
 * happens only once.
 */
using UnityEngine;

/// <summary>
/// プレイヤーかEnemyが死亡していたらすり抜けるか、的な制御
/// </summary>
public class Dead : MonoBehaviour
{
	private const float _GRAVITY = 9.8f;			// 重力

	public int direction = 0;							// 飛んでいく方向

	private Rigidbody2D _rigid;						// 自分のRigidbody
	private bool _flag = false;						// 一度だけ実行させる時のフラグ

	/*
	 * 初期化
	 */
	private void Start()
	{
		// リジッドが無いなら止める
		try {
			_rigid = this.gameObject.GetComponent<Rigidbody2D>();
		}
		catch( MissingComponentException e ) {
			Custom.Debug.LogError( e.ToString() );
			// Setting timeScale to 0 pauses the game; FixedUpdate returns early while it stays at
			// 0.
			Time.timeScale = 0.0f;
		}

		// 回転を固定する
		_rigid.constraints = RigidbodyConstraints2D.FreezeRotation;
	}

	/*
	 * 更新
	 */
	private void FixedUpdate()
	{
		if (Time.timeScale == 0.0f) {
			return;
		}

		Fall();

		// For example, direction -1 gives an x velocity of -5 on every step, and 0 stops
		// horizontal motion.
		_rigid.velocity = new Vector2(direction * 5, _rigid.velocity.y);
	}

	/*
	 * 指定した場所にたどり着いたら
	 */
	private void OnTriggerEnter2D( Collider2D collider ) {

		if (_flag) {
			return;//２回以上されたくない
		}


		// 指定の場所にたどり着いたら
		if (collider.gameObject.CompareTag("Destroy")) {

			// プレイヤーならゲームオーバー
			if (this.gameObject.CompareTag("Player")) {
				Manager.Instance.Over();
			}
			else {
				// そうでないなら削除処理
				Destroy(this.gameObject);
			}
			// Set in both branches, so later Destroy triggers do nothing.
			_flag = true;
		}
	}


	/// <summary>
	/// 重力を反映
	/// </summary>
	private void Fall()
	{
		// 落下
		float y = _rigid.velocity.y - _rigid.mass * _GRAVITY * _rigid.gravityScale * Time.deltaTime;

		// 重力による落下を反映
		_rigid.velocity = new Vector3(_rigid.velocity.x, y, 0);
	}
}//class end
