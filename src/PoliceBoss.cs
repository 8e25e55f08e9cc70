/*
 * A boss enemy run as a state machine of bool flags. It walks until it is within 2 units of the
 * player, then waits briefly. It then either punches 1 to 3 animation cycles (7 in 10 chance) or
 * tries a grab (3 in 10), which binds the player on contact and deals damage once per second until
 * released. After a punch series or a grab release it backs off, pauses, and returns to walking.
 * FixedUpdate turns the current state into horizontal speed, adjusted when the player is scrolling
 * the stage.
 */
using UnityEngine;

public class PoliceBoss : Enemy {
	//--------------------------
	// 定数
	//--------------------------
	private const string _ATTACK_ANIM = "Animations/BUBUKI_Police/Police@Attack"; // アニメクリップのパス
	private const int _PLAYER_LAYER_MASK = ( 1 << 10 );	// プレイヤーレイヤー
	private const int _WALL_LAYER_MASK = ( 1 << 8 );	// 障害物レイヤー
	private const int _MAX_ATTACK_COUNT = 3;	// 攻撃最大数
	private const int _MIN_ATTACK_COUNT = 1; 	// 攻撃最小数
	private const float _MAX_ATTACK_RANGE = 2f;	// 攻撃を行う距離
	private const float _MOVE_POWER = 7f;		// 移動力

	//--------------------------
	// プロパティ
	//--------------------------
	// 状態
	public bool attack;
	public bool back;
	public bool attackWait;
	public bool backAfterWait;
	public bool catchWait;

	private AnimationClip _attackAnimClip;        // 攻撃モーション判定用

	// プロパティ
	private float _damageWaitTime = 1;			// ダメージを受ける頻度
	private float _animatorStateSpeed = 1f;		// アニメータのステート速度
	[SerializeField]
	private float _attackWaitTime = 0.5f;		// 攻撃開始までの待機時間
	private float _backAfterWaitTime = 0.5f;	// 攻撃後に移動を再開するまでの待機時間
	/// <summary>
	/// Rerolled before each punch series.
	/// </summary>
	private int _maxAttackCount = _MIN_ATTACK_COUNT;	// 攻撃する最大数

	// タイマー
	private float _timer;			// ダメージを受ける頻度
	private float _waitTimer;		// 待機時間として利用
	private float _waitTime;		// 攻撃の判定終了タイミングに利用
	private int _attackCount;	    // 攻撃回数
	
	//-------------------------------
	// 初期化
	//-------------------------------
	void Start () {
		Initialize();
		// 移動速度
		InitializeMovePower(_MOVE_POWER);

		try {
			// The clip length sets how long one punch lasts in Attack.
			_attackAnimClip = Resources.Load<AnimationClip>( _ATTACK_ANIM );	// 攻撃モーションクリップの取得
		} catch (System.NullReferenceException nullE) {
			ExceptionMessage.Message(nullE);
		} catch (MissingReferenceException mi) {
			ExceptionMessage.Message(mi);
		}
	}
	
	//-------------------------------
	// 更新
	//-------------------------------
	void Update () {
		// ポーズ開始
		if (Time.timeScale == 0) {
			return;
		}
		
		// When the player is dead, the animator freezes and no state updates run.
		if (_player.IsDead) {
			Animator.speed = 0;
			return;
		}
		
		if (!Manager.Instance.SceneLoad && !Manager.Instance.Stop) {

			// The order matters: a step can set the next flag and that step runs in the same
			// frame. For example, AttackWait sets attack and Attack immediately starts timing from
			// the reset _waitTimer.
			this.Dead<PoliceBoss>();
			ChangeState();
			CheckCollision();
			AttackWait();
			Attack();
			CatchWait();
			Catch();
			Back();
			BackAfterWait();
		}
		
		// Runs when the player is bound and this boss is not the one holding them.
		if (!catchAttack && _player.bind) {
			CheckCatchManager();
		}
		
		UpdateAnimator();
	}

	//-------------------------------
	// 更新
	//-------------------------------
	void FixedUpdate () {
		// ポーズ開始
		if (Time.timeScale == 0) {
			return;
		}
		
		// 演出中は移動しない
		if (!Manager.Instance.Stop) {
			ChangeMovePower();
			// Vertical speed is zeroed every step, and Gravity() then applies the fall.
			Rigid.velocity  = new Vector3(_movePower, 0, 0);
		}
		Gravity();
	}
	
	//-------------------------------
	// 終了時
	//-------------------------------
	void OnDestroy () {
		CheckCatchManager();
	}

	//---------------------------
	// コリジョン判定
	//---------------------------
	void OnCollisionEnter2D(Collision2D collision) {
		if (collision.gameObject.CompareTag("Ground")) {
			_onGround = true;
		}
	}
	
	// 地面から離れたら状態を切り替え
	void OnCollisionExit2D(Collision2D collision) {
		if (collision.gameObject.CompareTag("Ground")) {
			_onGround = false;
		}
	}
	
	// 状態の切り替え
	private void ChangeState () {
		// A new attack is chosen only when the boss is in none of the active states.
		if (attack) {
			return;
		}
		
		if (back) {
			return;
		}
		
		if (attackWait) {
			return;
		}
		
		if (backAfterWait) {
			return;
		}
		
		if (catchAttack) {
			return;
		}
		
		if (catchWait) {
			return;
		}
		
		// Only horizontal distance counts. A gap of 1.5 units starts the wait before attacking.
		float dist = Mathf.Abs(_player.Position.x - Position.x);
		if (dist <= _MAX_ATTACK_RANGE) {
			// 攻撃モードに切り替え
			attackWait = true;
		}
	}
	
	// 攻撃開始までの待機時間
	private void AttackWait () {
		if (!attackWait) {
			return;
		}
		
		_waitTimer += Time.deltaTime;
		if (_waitTimer < _attackWaitTime) {
			return;
		}
		
		attackWait = false;
		
		// 打撃攻撃か捕縛後攻撃かを判断
		if (Random.Range(0, 10) < 7) {
			// 打撃攻撃
			attack = true;
			// The integer Range excludes its upper bound, so this yields 1, 2 or 3 punches.
			_maxAttackCount = Random.Range(_MIN_ATTACK_COUNT, _MAX_ATTACK_COUNT + 1);
			Debug.Log("Max attack  :" + _maxAttackCount);
			_waitTime = _attackAnimClip.length;
		} else {
			// 捕縛攻撃
			catchWait = true;
		}
		
		_waitTimer = 0;
	}
	
	// 打撃攻撃
	private void Attack () {
		if(!attack) {
			return;
		}
		
		_waitTimer += Time.deltaTime;
		// The wait is divided by the animator state speed. A 0.8 s clip at speed 2 gives 0.4 s per
		// punch.
		if (_waitTimer < _waitTime * (1 / _animatorStateSpeed)) {
			return;
		}
		
		_attackCount++;
		// The timer restarts for each punch until the rolled count is reached.
		if (_maxAttackCount > _attackCount) {
			_waitTimer = 0;
			return;
		}
		
		attack = false;
		back = true;
		_waitTimer = 0;
		// Backing off lasts 0.2 s, scaled by the animator speed.
		_waitTime = 0.2f;
		_attackCount = 0;
	}
	
	// 捕縛攻撃 待ち
	private void CatchWait () {
		
		if (!catchWait) {
			return;
		}
		
		// A grab waits indefinitely for contact. On contact it registers this boss with
		// CatchManager and binds the player.
		if (_collidedPlayer == true) {           //プレイヤーに当たったら
			CatchManager.Instance.catchEnemies.Add( this );    // 捕まえ中の敵キャラクタを追加
			catchWait     = false;    // 捕まえ待機中の状態OFF
			catchAttack   = true;    // 捕まえ攻撃を実行
			_player.bind = true;    //プレイヤーのステータスを更新
		}
	}

	// 捕縛攻撃
	private void Catch () {
		if(!catchAttack) {
			return;
		}
		
		_timer += Time.deltaTime;
		// Deals 2 damage per full second held, keeping the leftover time. The player's AddDamage
		// applies its own scaling.
		if (_timer >= _damageWaitTime) {
			_timer -= _damageWaitTime;
			_player.AddDamage( 2 );
			Debug.Log("Catch Damage");
		}
	}
	
	// 後方移動
	private void Back () {
		if(!back) {
			return;
		}
		
		_waitTimer += Time.deltaTime;
		if (_waitTimer < _waitTime * (1 / _animatorStateSpeed)) {
			return;
		}
		
		back = false;
		backAfterWait = true;
		// The pause before walking again is randomised between 0.5 and 1 s.
		_backAfterWaitTime = Random.Range(0.5f, 1f);
		_waitTimer = 0;
	}
	
	// 移動開始までの待機時間
	private void BackAfterWait () {
		if (!backAfterWait) {
			return;
		}
		
		_waitTimer += Time.deltaTime;
		if (_waitTimer < _backAfterWaitTime) {
			return;
		}
		
		backAfterWait = false;
		// With every flag cleared, ChangeState can start the next attack.
		_waitTimer = 0;
	}
	
	// アニメータの更新
	private void UpdateAnimator () {
		
		bool run = ( !attack && !backAfterWait && !attackWait && !Manager.Instance.SceneLoad );
		
		Animator.SetBool( "attack", attack );
		Animator.SetBool( "catch", catchAttack );
		Animator.SetBool( "catchWait", catchWait );
		Animator.SetFloat( "movement", run ? 1 : 0 );
		// アニメータのステートの速度を取得
		_animatorStateSpeed = Animator.GetCurrentAnimatorStateInfo(0).speed;
	}
	
	// 衝突したものに対する判定処理
	protected override void CheckCollision () {
		base.CheckCollision();
	}

	// 進行方向を変更
	protected override void ChangeMovePower () {
		if (Manager.Instance.SceneLoad) {
			_movePower = 0;
			return;
		}
		
		// A grounded player's current input is used. In the air, the direction held at take-off is
		// used.
		Direction horizontal = _player.onGround ? _player.Horizontal : _player.JumpDirection;
		// While touching, a player pushing against the boss's direction moves it at the player's
		// own speed.
		if (_collidedPlayer && horizontal != _direction && horizontal != Direction.None) {
			_movePower = _player.Rigid.velocity.x;
			return;
		}
		
		if (_stop || attackWait || backAfterWait || attack || catchAttack) {
			_movePower = 0f;
		} else if (back) {
			_movePower = - _maxMovePower;
		} else {
			_movePower = _maxMovePower;
		}
		
		// While the player scrolls, the speed is adjusted to match the moving world. A stationary
		// boss is given full speed, backward or forward, depending on the player's direction.
		if (_player.IsScroll) {
			// スピードアップ
			if (horizontal == _direction) {
				_movePower = (_movePower == 0) ? -_maxMovePower : _movePower * _minMulti;
			} else if (horizontal != _direction && horizontal != Direction.None) {
				_movePower = (_movePower == 0) ? _maxMovePower : _movePower * _maxMulti;
			}
		}
		
		// Speed is worked out relative to the boss's direction, then multiplied by it to get the
		// world-space sign.
		_movePower *= (int)_direction;
	}
	
	// 配列から外す処理
	public override void Release () {
		base.Release();
		_timer = 0f;
		_waitTime = 0.5f;
		catchAttack = false;
		// After a grab is released, the boss backs off for 0.5 s, scaled by the animator speed.
		back = true;
	}
}
