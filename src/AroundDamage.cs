/*
 * When enabled, an Enemy-tagged root entering the trigger takes 6 damage, unless the root is named
 * exactly Knife, in which case it is destroyed instead.
 */
using UnityEngine;

public class AroundDamage : MonoBehaviour
{
	[SerializeField]
	private bool _enable = true;

	/// <summary>
	/// トリガーを検知した時の処理
	/// </summary>
	private void OnTriggerEnter2D( Collider2D collider )
	{
		if (!_enable) {
			return;
		}

		// 検知した対象を取る
		var obj = collider.gameObject.transform.root.gameObject;
		
		// タグが敵なら
		if (obj.CompareTag ("Enemy")) {

			// ナイフならそもそも消す
			if (obj.name != "Knife") {
				// ダメージを与える
				obj.GetComponent<Enemy> ().AddDamage (6);
				return;
			}

			Destroy (obj.gameObject);
		}//if end
	}
}
