/*
 * Tracks the enemies the player currently holds. Release frees each one and empties the list.
 * Update clears Player.bind once the list is empty and, while the player is bound, drops entries
 * whose Enemy has been destroyed. Only the first instance is kept as Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class CatchManager : MonoBehaviour {

	/// <summary>
	/// プレイヤーが掴んでいる敵
	/// だぶっている場合の存在も考えて、リストで処理しているので
	/// Popを使う必要がある
	/// </summary>
	public List<Enemy> catchEnemies = new List<Enemy>();

	#region Singleton

	private static CatchManager _instance = null;
	public static CatchManager Instance{
		get{
			return _instance;
		}
	}
	private void Awake(){
		if (_instance == null) {
			_instance = this;
		}else{
			Destroy (this.gameObject);
			return;
		}
	}

	#endregion

	/// <summary>
	/// 開放処理
	/// </summary>
	public void Release() {
		for (int i = 0, max = catchEnemies.Count; i < max; i++) {
			catchEnemies [i].Release ();
		}
		// An empty list makes the next Update reset Player.bind.
		catchEnemies.Clear ();
	}
		
	private void Update() {

		if(catchEnemies.Count == 0 && GameObject.Find("Player").GetComponent<Player>().bind){
			GameObject.Find ("Player").GetComponent<Player> ().bind = false;
		}

		if(catchEnemies.Count > 0 && GameObject.Find("Player").GetComponent<Player>().bind){
			catchEnemies.RemoveAll (MissingObject);
		}

	}

	/// <summary>
	/// リストから消失している参照を取り除く
	/// </summary>
	/// <returns><c>true</c>, if object was missinged, <c>false</c> otherwise.</returns>
	/// <param name="obj">Object.</param>
	private bool MissingObject (Enemy obj){

		//一見、0が返ってくるのが両方NULLのように思われるが、リストが不安定な時のために確認もしておく
		if (obj.GetInstanceID () != 0 && obj == null) {
			// Unity's == reports a destroyed Enemy as null while its reference still carries an
			// instance ID.
			return true;
		}
		
		return false;
	}
}
