using UnityEngine;

/// <summary>
/// 投げキャラのクラス
/// </summary>
public class KnifeMan : Enemy
{
	/// <summary>
	/// 最大攻撃間隔
	/// </summary>
	private const float _MAX_ATTACK_INTERVAL = 2f;
	
	/// <summary>
	/// 移動力
	/// </summary>
	private const float _MOVE_POWER = 5f;
	
	/// <summary>
	/// 投擲物のY値（下）
	/// </summary>
	private const float _KNIFE_DOWN_POS = -3.26f;
	
	/// <summary>
	/// 投擲物のY値（上）
	/// </summary>
	private const float _KNIFE_UP_POS = -1.8f;

	/// <summary>
	/// 上攻撃用アニメーションクリップ
	/// </summary>
	private const string _UP_ATTACK_ANIM = 
		@"Animations/KnifeMan/KnifeMan@UpAttack";
	
	/// <summary>
	/// 下攻撃用アニメーションクリップ
	/// </summary>
	private const string _DOWN_ATTACK_ANIM = 
		@"Animations/KnifeMan/KnifeMan@DownAttack";
	
	/// <summary>
	/// ナイフオブジェクト名
	/// </summary>
	private const string _KNIFE_OBJECT_NAME = "Prefab/Knife";
	
	/// <summary>
	/// 攻撃をする最小距離
	/// </summary>
	private const float _MIN_ATTACK_RANGE = 2f;
	
	/// <summary>
	/// 攻撃をする最大距離
	/// </summary>
	private const float _MAX_ATTACK_RANGE = 5f;

	/// <summary>
	/// プレイヤーのレイヤーマスク
	/// </summary>
	private const int _PLAYER_LAYER_MASK = 1024;
	
	/// <summary>
	/// 待機時間
	/// </summary>
	private float _waitTime = 0.8f;
	
	/// <summary>
	/// 上攻撃アニメーションクリップ
	/// </summary>
	private static AnimationClip _upAttackAnimClip = null;
	
	/// <summary>
	/// 下攻撃アニメーションクリップ
	/// </summary>
	private static AnimationClip _downAttackAnimClip;
	
	/// <summary>
	/// ナイフオブジェクト
	/// </summary>
	private static GameObject _knife;
	
	/// <summary>
	/// プレイヤーと当たっているかどうか
	/// </summary>
	public bool playerCollision = false;

	/// <summary>
	/// 攻撃中かどうかのフラグ
	/// </summary>
	public bool attack = false;
	
	/// <summary>
	/// 歩行中かどうかのフラグ
	/// </summary>
	public bool walk = false;
	
	/// <summary>
	/// 待機中かどうかのフラグ
	/// </summary>
	public bool wait = false;
	
	/// <summary>
	/// 時間を計るタイマー
	/// </summary>
	private float _waitTimer = 0;
	
	/// <summary>
	/// 近づくかどうか
	/// </summary>
	private bool _isAproach = false;

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		Initialize();
		InitializeMovePower(_MOVE_POWER);
		// The ground height is fixed here and is used by Gravity to snap the Y position.
		_onGroundY = -2.64f;
		walk = true;
		_waitTime = 0.8f;

		try
		{
			// 攻撃用のナイフのロード
			if (_knife == null)
			{
				_knife = Resources.Load<GameObject>(_KNIFE_OBJECT_NAME);
			}

			// クリップのロード
			if (_upAttackAnimClip == null)
			{
				_upAttackAnimClip =
					Resources.Load<AnimationClip>(_UP_ATTACK_ANIM);
			}
			
			if (_downAttackAnimClip == null)
			{
				_downAttackAnimClip =
					Resources.Load<AnimationClip>(_DOWN_ATTACK_ANIM);
			}
		}
		catch (MissingReferenceException e)
		{
			ExceptionMessage.Message(e);
		}
		catch (System.NullReferenceException e)
		{
			ExceptionMessage.Message(e);
		}
	}

	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{
		// チュートリアル中はここで処理を終わらせる
		if (Time.timeScale == 0) return;

		if (!Manager.Instance.SceneLoad)
		{	
			Animator.speed = 1;
			// Dead runs before the state machine, and once it triggers it disables this script.
			Dead<KnifeMan>();
			CheckCollision();

			// 待機処理
			Wait();
			
			// 歩き処理
			Walk();

			// 攻撃処理
			Attack();
		}
		else
		{
			// Freezes the animation during a scene load while UpdateAnimator still runs; it plays
			// again once the load ends.
			Animator.speed = 0;
		}

		UpdateAnimator();
	}

	/// <summary>
	/// FixedUpdate
	/// </summary>
	void FixedUpdate()
	{
		// チュートリアル中はここで処理を終わらせる
		if (Time.timeScale == 0) return;

		// 動く力の変更
		if (Manager.Instance.BossBattle) {
						// During the boss battle the knife thrower only flees, so its usual speed
						// logic is skipped.
						Escape ();
				} else {
						ChangeMovePower ();
						Rigid.velocity = new Vector3 (_movePower, 0, 0);
				}

		Gravity();
	}

	/// <summary>
	/// 接地判定
	/// </summary>
	/// <param name="collision">Collision.</param>
	void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.gameObject.tag == "Ground")
		{
			_onGround = true;
		}
	}
	
	/// <summary>
	/// 空中判定
	/// </summary>
	/// <param name="collision">Collision.</param>
	void OnCollisionExit2D(Collision2D collision)
	{
		if (collision.gameObject.tag == "Ground")
		{
			_onGround = false;
		}
	}

	/// <summary>
	/// 歩行時の処理
	/// </summary>
	private void Walk()
	{
		if (!walk)
		{
			return;
		}
		
		_waitTimer += Time.deltaTime;

		// 何かしらの条件になったら待機状態にして待機時間を変更する
		if (_isAproach)
		{
			// Hysteresis: it starts approaching beyond 5 units and stops only within 3, which
			// keeps it from switching every frame at the edge.
			if (Mathf.Abs(_player.Position.x - Position.x)
				<= 3f)
			{
				_isAproach = false;
			}
		}
		
		if (!_isAproach)
		{
			if (Mathf.Abs(_player.Position.x - Position.x)
				> _MAX_ATTACK_RANGE)
			{
				_isAproach = true;
			}	
		}

		// 待機時間になったら処理を切り替え
		if (_waitTime <= _waitTimer)
		{
			walk = false;
			wait = true;
			// After walking it waits 0.8s; after attacking it walks for 1.2s. The cycle is walk,
			// wait, attack, then walk again.
			_waitTime = 0.8f;
			_waitTimer = 0;
		}
	}
	
	/// <summary>
	/// 攻撃中の処理
	/// </summary>
	private void Attack()
	{
		if (!attack)
		{
			return;
		}
		
		_waitTimer += Time.deltaTime;

		// 待機時間になったら処理を切り替え
		if (_waitTime <= _waitTimer)
		{
			attack = false;
			walk = true;
			_waitTime = 1.2f;
			_waitTimer = 0;
		}
	}
	
	/// <summary>
	/// 待機中の処理
	/// </summary>
	private void Wait()
	{
		if (!wait)
		{
			return;
		}
		
		_waitTimer += Time.deltaTime;
		
		// 待機時間になったら処理を切り替え
		if (_waitTime <= _waitTimer)
		{
			wait = false;
			attack = true;
			
			// 上か下かどちらで攻撃するか1/2で決める
			string trigger = (Random.Range(0, 2) == 0) ?
				"upAttack" : "downAttack";
			
			Animator.SetTrigger(trigger);
			_waitTimer = 0;
			// The attack lasts as long as the chosen attack's clip, so this needs the clips to have
			// loaded.
			_waitTime = (trigger == "upAttack") ?
				_upAttackAnimClip.length : _downAttackAnimClip.length;
		}
	}

	/// <summary>
	/// アニメーター更新
	/// </summary>
	private void UpdateAnimator()
	{
		float movement = 
			(walk && !Manager.Instance.SceneLoad) ? 1 : 0;
		Animator.SetFloat("movement", movement);
	}
	
	/// <summary>
	/// 攻撃用オブジェクトを生成
	/// </summary>
	public void CreateThrowObject()
	{
		GameObject obj = Instantiate(_knife);
		Vector3 pos = Position;
		// Knife height depends on the animator state that is playing when the clip calls this
		// method.
		pos.y = (Animator.
		         GetCurrentAnimatorStateInfo(0).IsName("UpAttack"))
			? _KNIFE_UP_POS : _KNIFE_DOWN_POS;
			obj.transform.position = pos;
		obj.GetComponent<ThrowObject>().SetDirection(_direction);
		SoundManager.Instance.PlaySE("Damage_02");
	}

	/// <summary>
	/// 動く速さを変更する
	/// </summary>
	protected override void ChangeMovePower()
	{
		if (Manager.Instance.SceneLoad)
		{
			_movePower = 0;
			return;
		}
		
		Direction dir = _player.onGround ? _player.Horizontal :
			_player.JumpDirection;
		
		// プレイヤーにあたっているときは処理しない
		if (_collidedPlayer && dir != _direction && dir !=  0)
		{
			_movePower = _player.Rigid.velocity.x;
			return;
		}
		
		// 攻撃時は動かさない
		if (_stop || wait || attack)
		{
			_movePower = 0;
		}

		// 射程によって変化
		else if (walk && !_isAproach)
		{
			_movePower = -_maxMovePower;
		}
		else if (walk && _isAproach)
		{
			_movePower = _maxMovePower;
		}

		if (_player.IsScroll)
		{
			if (dir == _direction)
			{
				// The multipliers are swapped by sign so that retreating (negative) and
				// approaching (positive) get opposite scroll corrections.
				_movePower = (_movePower == 0) ?
				-_maxMovePower : (_movePower < 0) ?
					_movePower * _maxMulti :  _movePower * _minMulti; 
			}
			else if (dir != _direction && dir != 0)
			{
				
				_movePower = (_movePower == 0) ? _maxMovePower:
					(_movePower < 0) ?
					_movePower * _minMulti :  _movePower * _maxMulti;
			}
		}
		
		_movePower *= (int)_direction;
	}
}
