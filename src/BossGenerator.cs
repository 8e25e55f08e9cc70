/*
 * Spawns one boss after the stage's vertical scroll has stopped. It then registers the boss with
 * the boss HP bar, sets Manager.BossBattle and releases every caught enemy. Finally it latches
 * _generated so later frames do nothing.
 */
using UnityEngine;
using System;

public class BossGenerator : MonoBehaviour {

	bool _generated;

	[SerializeField]
	private GameObject[] _boss;

	[SerializeField]
	GameObject rightPoint;
	[SerializeField]
	GameObject leftPoint;

	// Use this for initialization
	void Start () {
		if(_boss == null)
			Custom.Debug.LogError("Not find boss object...");
	}
	
	// Update is called once per frame
	void Update () {

		if (_generated) {
			return;
		}

		// Playerの縦スクロールが終了したらBossを生成する.
		if(!StageProperties.Instance.CanScroll){

			// 生成位置の決定
			string generatePos = StageProperties.Instance.startPosition;
			// A start of "right" spawns at leftPoint and passes "left" to SetDirection; any other
			// start spawns at rightPoint and passes "right".
			float x = generatePos == "right" ? leftPoint.transform.position.x : rightPoint.transform.position.x;
			generatePos = generatePos == "right" ? "left" : "right";

			// 敵ステージと警官ステージで使うボスを決める.
			int number = _boss.Length == 1 ? 0 : UnityEngine.Random.Range(0, 3);

			// 生成
			var enemy = Instantiate (_boss[number]);
			enemy.transform.position = new Vector2 (x, -1.4f);
			enemy.GetComponent<Enemy> ().SetDirection (generatePos);
			BossHPBar.Instance.SetBoss <Enemy>(enemy.GetComponent<Enemy> ());
			Manager.Instance.BossBattle = true;


			// つかんでいる敵を解放
			CatchManager.Instance.Release();

			_generated = true;
		}		
	}
}
