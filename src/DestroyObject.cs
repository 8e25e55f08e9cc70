/*
 * Destroys the root object of anything arriving by trigger or by collision if it is tagged
 * ThrowObject, or if it is tagged Enemy and its Enemy component is not a boss.
 */
using UnityEngine;

/// <summary>
/// オブジェクトをぶっ壊す
/// </summary>
public class DestroyObject : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D collider) {
		var obj = collider.gameObject.transform.root.gameObject;

		// 敵か投擲物だったら
		if ((obj.CompareTag("Enemy") && !obj.GetComponent<Enemy>().IsBoss) || obj.CompareTag("ThrowObject")) {
			Destroy(obj);
		}
	}

	private void OnCollisionEnter2D( Collision2D collision ) {
		var obj = collision.gameObject.transform.root.gameObject;

		// 敵か投擲物だったら
		if ((obj.CompareTag("Enemy") && !obj.GetComponent<Enemy>().IsBoss) || obj.CompareTag("ThrowObject")) {
			Destroy(obj);
		}
	}
}
