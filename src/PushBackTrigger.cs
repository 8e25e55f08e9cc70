/*
 * When a Collision-tagged object under a Player-tagged root enters the trigger, the player is
 * pushed back and takes _damage, unless a rocket punch is active.
 */
using UnityEngine;

/// <summary>
/// 敵に触れたら押し戻され、ダメージを受ける
/// </summary>
public class PushBackTrigger : MonoBehaviour
{
	[SerializeField]
	private int _damage;			// 敵から受けるダメージ

	private void OnTriggerEnter2D(Collider2D col) {
		
		// 当たり判定じゃないなら無視
		if (!col.gameObject.CompareTag ("Collision")) {
			return;
		}

		// プレイヤーでもないなら何もするな
		if (!col.gameObject.transform.root.CompareTag("Player")) {
			return;
		}

		var player = col.transform.root.gameObject.GetComponent<Player>();

		// アッパー発動中ならそもそも入らない
		if (player.rocketPunch) {
			return;
		}

		// 押し戻され状態にする
		player.SetPushBack();

		// ダメージを与える
		player.AddDamage (_damage);
	}
}
