using UnityEngine;

/// <summary>
/// 上から地面向かっていく落下物
/// </summary>
public class DiagonallyThrow : MonoBehaviour
{
	/// <summary>
	/// 移動速度
	/// </summary>
	private const float _MAX_MOVE_POWER = 10f;
	
	/// <summary>
	/// 一回で変化させる値
	/// </summary>
	private const float _ONE_CHANGE_X = 0.4f;
	
	/// <summary>
	/// ラインレンダラーのｘ値
	/// </summary>
	private const float _LINE_RENDERER_X = 0.8f;
	
	/// <summary>
	/// ラインの頂点数
	/// </summary>
	private const int _LINE_VERTEX = 2;
	
	/// <summary>
	/// rigidbody
	/// </summary>
	private Rigidbody2D _rigid;
	
	/// <summary>
	/// box collider
	/// </summary>
	private BoxCollider2D _collider;
	
	/// <summary>
	/// ダメージ
	/// </summary>
	[SerializeField]
	private int _damage = 1;
	
	/// <summary>
	/// lineRenderer
	/// </summary>
	private LineRenderer _lineRenderer;
	/// <summary>
	/// Shared by every instance and looked up once, so the first Start fills it for all later
	/// hazards.
	/// </summary>
	private static Player _player = null;
	
	/// <summary>
	/// ラインの頂点
	/// </summary>
	private Vector3[] _positions;

	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
	{
		
		// rigidbody2Dの取得
		_rigid = gameObject.GetComponent<Rigidbody2D>();
		
		// lineレンダラーの取得
		_lineRenderer = gameObject.GetComponent<LineRenderer>();
		
		// box colliderの取得
		_collider = gameObject.GetComponent<BoxCollider2D>();

		_positions = new Vector3[_LINE_VERTEX];

		// ラインの初期化をする
		_positions[0] = new Vector3(-_LINE_RENDERER_X, 0, 0);
		_positions[1] = new Vector3(_LINE_RENDERER_X, 0, 0);

		// ラインの設定
		_lineRenderer.SetPositions(_positions);
	}

	/// <summary>
	/// Ststrt
	/// </summary>
	void Start()
	{
		if (_player == null)
		{
			_player = GameObject.Find("Player").GetComponent<Player>();
		}
	}

	/// <summary>
	/// プレイヤーにあたった場合の処理
	/// </summary>
	void OnTriggerEnter2D(Collider2D col)
	{
		// Compares the root's tag so a hit on any child collider of the player still counts.
		if (col.gameObject.transform.root.CompareTag("Player"))
		{
			_player.AddDamage(_damage);
			_player.DamageAction();
			// The effect is spawned before Destroy so it uses this object's last position.
			Instantiate(CommonObjects.GetResource("HitEffect"), transform.position, Quaternion.identity);
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// 地面にあたった場合の処理
	/// </summary>
	void OnTriggerStay2D(Collider2D col)
	{
		if (col.gameObject.CompareTag("Ground"))
		{
			// Each ground-contact frame trims the left end of the line by 0.4; starting from -0.8
			// it reaches 0.8 after four frames and the hazard is destroyed.
			_positions[0].x += _ONE_CHANGE_X;

			// 速度をなくす
			if (_rigid.velocity.x != 0 || _rigid.velocity.y != 0)
			{
				_rigid.velocity = Vector3.zero;
			}

			// ラインの長さが上限に達したら削除する
			if (_positions[0].x >= _LINE_RENDERER_X)
			{
				Destroy(gameObject);
				return;
			}

			// 現在のラインを変更する
			// ラインの設定
			_lineRenderer.SetPosition(0, _positions[0]);

			// 元の当たり判定をなくす
			Vector2 size = _collider.size;
			// The collider shrinks by the same 0.4 and its offset moves right by half of that, so
			// the hit box keeps its right edge and matches the visible line.
			size.x -= _ONE_CHANGE_X;
			_collider.size = size;
			Vector2 offset = _collider.offset;
			offset.x += _ONE_CHANGE_X * 0.5f;
			_collider.offset = offset;
		}
	}

	/// <summary>
	/// 方向の変更
	/// </summary>
	public void SetDirection(float deg = 0)
	{
		try
		{
			float rad = deg * Mathf.Deg2Rad;
			Vector2 vector = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));

			// The angle is in degrees, 0 meaning rightward; for example 270 gives a velocity of
			// (0, -10).
			_rigid.velocity = new Vector3(_MAX_MOVE_POWER * vector.x,
										 _MAX_MOVE_POWER * vector.y, 0);
		}
		catch (MissingComponentException e)
		{
            ExceptionMessage.Message(e);
		}

	}

}
