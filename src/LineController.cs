/*
 * Draws a line from this object through each _center weight to the player's line anchor,
 * refreshing the LineRenderer points every frame until the player dies and then hiding it. The
 * last weight's SpringJoint2D is tied to the player's Rigidbody2D. In LateUpdate each weight's
 * velocity is clamped per axis to at most 3 horizontally and 0.3 vertically.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// 線の次の速度制御の制御
/// </summary>
public class LineController : MonoBehaviour
{
	private const float _MAX_VELOCITY_X = 3.0f;
	private const float _MAX_VELOCITY_Y = 0.3f;

	private LineRenderer _lineRenderer;		//線の描画クラス
	private GameObject _playerLineAnchor;	//プレイヤーの線の始点を含んだゲームオブジェクト
	private Player _player;									//プレイヤー

	public GameObject[] _center;	//中間部分の錘の配列

	// リジッド(速度制御で使用)
	private Rigidbody2D[] _rigid;

	// 位置
	private Vector2[] _pos;

	private void Start()
	{
		_player = GameObject.Find("Player").GetComponent <Player>();

		_playerLineAnchor = GameObject.Find("LineAnchor");

		_lineRenderer = this.gameObject.GetComponent<LineRenderer>();
		_lineRenderer.probeAnchor = this.transform;
		// Point 0 is this object, points 1 to _center.Length are the weights, and the final index
		// is the anchor end.
		_lineRenderer.SetVertexCount( _center.Length + 2 );	// 中間部分 + 始点と終点分の2つ

		_lineRenderer.SetPosition(0, this.transform.position);

		for (int i = 0; i < _center.Length; i++) {
			_lineRenderer.SetPosition(i + 1, _center[i].transform.position);
		}

		_lineRenderer.SetPosition(_center.Length, _player.Position);

		// 線の幅を設定
		_lineRenderer.SetWidth(0.25f, 0.25f);

		// 要素数を中間部分の個数と同じにする
		_rigid = new Rigidbody2D[_center.Length];
		_rigid = _center.Select(t => 
				t.GetComponent<Rigidbody2D>()).ToArray();

		// 本来なら継承させてもよいが、SPHERE(t)にSpringJoint2Dを付与させたスクリプト作るのがめんどい
		_center[_center.Length - 1].GetComponent<SpringJoint2D>().connectedBody = _player.Rigid;
	}

	private void Update()
	{
		// プレイヤーが死亡していたら線を消す
		if (_player.IsDead) {
			// The renderer is disabled once, and the early return also stops all point updates
			// after death.
			if (_lineRenderer.enabled) {
				_lineRenderer.enabled = false;
			}
			return;
		}

		_lineRenderer.SetPosition(0, this.transform.position);
		for (int i = 0; i < _center.Length; i++) {
			_lineRenderer.SetPosition(i + 1, _center[i].transform.position);
		}
		// The last point follows the LineAnchor object rather than the player position.
		_lineRenderer.SetPosition(_center.Length + 1, _playerLineAnchor.transform.position);
	}

	/// <summary>
	/// Lateに更新
	/// </summary>
	private void LateUpdate()
	{
		// Runs after Update, so the clamped velocities apply before the next physics step.
		for (int i = 0; i < _rigid.Length; i++) {
			VelocityController(_rigid[i]);
		}
	}

	/// <summary>
	/// 速度制御
	/// </summary>
	private void VelocityController(Rigidbody2D rigid)
	{
		// 一定以上の速度を出させないようにする
		if (Mathf.Abs(rigid.velocity.y) > _MAX_VELOCITY_Y) {
			// The sign is kept; for example, a y velocity of -0.8 becomes -0.3.
			float velocity = rigid.velocity.y > 0 ? _MAX_VELOCITY_Y : -_MAX_VELOCITY_Y;
			rigid.velocity = new Vector2(rigid.velocity.x, velocity);
		}

		// 一定以上の速度を出させないようにする
		if (Mathf.Abs(rigid.velocity.x) > _MAX_VELOCITY_X) {
			float velocity = rigid.velocity.x > 0 ? _MAX_VELOCITY_X : -_MAX_VELOCITY_X;
			rigid.velocity = new Vector2(velocity, rigid.velocity.y);
		}
	}
}//class end
