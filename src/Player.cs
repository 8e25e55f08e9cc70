/*
 * Drives the player character: Update reads per-frame input (anger gauge, mashing out of a grab,
 * attacks, jumps) and FixedUpdate turns input and state into movement, applying its own gravity on
 * top of the rigidbody. The public bool flags are shared state that the animator and other objects
 * read or set; bind, for example, is set by a grabbing enemy and cleared here after enough
 * presses. Horizontal motion either moves the body or, when the player stands at x = 0 on a
 * scrolling stage, advances _scrollX so the world scrolls instead. Awake sets _start, so
 * FixedUpdate first plays an intro walk to x = 0 before normal control begins once ready is set.
 */
using UnityEngine;
using System.Collections;

public class Player : BaseCharacter
{
	//---------------------
	// 定数
	//---------------------
	public const float ON_GROUND_Y = -2.4f;			// 地面とのY軸距離
	public const float MAX_JUMP_DURATION = 0.1f;	// ジャンプの入力時間の最大値(ジャンプ力に影響)
	public const float MAX_JUMP_POWER = 23f;		// ジャンプの最大値
	public const float MAX_MOVE_POWER = 1.5f;		// 水平移動の最大値
	public const float NO_DAMAGE_TIME = 0.3f;		// 被ダメージ後の無敵時間
	public const float START_WAIT_TIME = 1f;        // スタート時の移動を開始するまでの時間
	public const int MAX_INPUT_RAPIDLY = 15;		// 掴まれた状態で脱出するためのキー入力回数
	public const int MAX_HP = 50;					// 体力の最大値
	public const int MAX_ANGER = 40;				// 怒りゲージの最大値
	private const float _MIN_ATTACK_ANIM_LOOP = 1f;    // 攻撃アニメーションの最小ループ回数
	private const float _MIN_ATTACK_INPUT_FRAME = 0.2f;  // 攻撃の入力フレームの最小値
	private const float _MIN_INPUT_THRESHOLD = -1f;    // 最小しきい値
	private const float _MAX_INPUT_THRESHOLD = 1f;     // 最大しきい値
	private const string _START_SE_KOGANETAN = "23_Koganetan_Start";    // 開始台詞
	private const string _JUMP_ATTACK_SE = "01_JumpAttack";        // ジャンプ攻撃SE
	private const string _MIDDLE_ATTACK_SE = "10_MiddleAttack";     // ジャンプ攻撃以外のパンチ攻撃SE
	private const string _CROUCH_ATTACK_SE = "18_LowAttack";       // しゃがみ攻撃SE
	private const string _ROCKET_PUNCH_SE = "01_JumpAttack";       // ロケットパンチSE
	private const string _WALK_SE = "19_Walk";                     // 走りSE
	private const string _DEAD_SE = "04_Dead";                     // 死亡SE

	// 状態
	[HideInInspector] public bool onGround;
	[HideInInspector] public bool jump;
	[HideInInspector] public bool crouch;
	[HideInInspector] public bool rocketPunch;
	[HideInInspector] public bool punch;
	[HideInInspector] public bool damage;
	[HideInInspector] public bool bind;
	[HideInInspector] public bool ready;
	[HideInInspector] public bool wall;
	[HideInInspector] public bool attackWait;
	[HideInInspector] public bool pushBack;
	// オブジェクト
	public GameObject rocketObject;

	// プロパティ
	[SerializeField, HideInInspector] private int _anger;	
	private int    _inputRapidly;	// 掴まれたときのキー入力回数
	private int    _pushBackCount;	// 歩行不可処理の実行回数
	private Direction _jumpDirection;	// ジャンプする際に移動していたか
	private Direction _pushBackDir;	// 歩行不可になった向き

	[SerializeField, HideInInspector] private float _scrollX;   // スクロールX軸

	// タイマー
	private float _jumpDurationTimer;
	private float _noDamageTimer;
	private Direction _horizontal;
	private float _startWaitTimer;
	private float _oldHrizontal;
	private float _oldVertical;
	private float _angerTimer;
	private float _startSETimer;

	// フラグ
	private bool	_jumpAttack;		// ジャンプ攻撃したかチェック
	private bool	_start;				// スタートしたかをチェック
	private bool    _isScroll;			// スクロール可能か
	private bool	_JumpKeyReleased;					// ジャンプキーを離したかチェック
	private bool    _walkSE;			// 走りＳＥ
	private bool    _startSound;        // 開始台詞

	private Damage	_attackController;

	// 向き
	[SerializeField, HideInInspector] public Direction direction = Direction.Right;

	// プロパティ
	
	public bool Play {
		get { return _start; }
	}

	// スクロール可能かチェック
	public bool IsScroll {
		get { return _isScroll; }
	}
	
	// 移動方向
	public Direction Horizontal {
		get { return _horizontal; }
	}
	
	// ジャンプした際に移動していた方向  
	public Direction JumpDirection {
		get { return _jumpDirection; }
	}

	
	// スクロールX軸
	public float ScrollX {
		get { return _scrollX; }
		set {
			// Clamps to the range 0 to Background.Instance.width, so a value of -3 is stored as 0.
			if (value < 0f) {
				_scrollX = 0;
			} else if (value > Background.Instance.width) {
				_scrollX = Background.Instance.width;
			} else {
				_scrollX = value;
			}
		}
	}
	
	// 怒りゲージの値
	public int Anger {
		get { return _anger; }
	}


	//---------------------------------------------------
	// 初期化
	//---------------------------------------------------
	void Awake() {
		// _start keeps FixedUpdate on StartMove until the intro walk reaches x = 0. onGround
		// starts true so StartMove does not return early on the first physics step.
		_start   = true;
		onGround = true;
	}

	//---------------------------------------------------
	// 初期化
	//---------------------------------------------------
	void Start() {

		Initialize();
		// Starting at the right edge means the player faces left and walks left toward the centre.
		direction = (StageProperties.Instance.startPosition == "right") ? Direction.Left : Direction.Right;
		
		// プレイヤーの体力を設定
		HP = MAX_HP;

		// The child Damage component is switched off and on by Attack to reset the punch hit
		// detection.
		_attackController = GetComponentInChildren<Damage>();
	}

	//---------------------------------------------------
	// 更新処理
	//---------------------------------------------------
	void Update() {
		// ポーズ開始
		if (Time.timeScale == 0) {
			return;
		}

		// 開始と同時に音を鳴らす
		if (!_startSound && FadeController.Instance.IsFullIn()) {
			// The start voice plays only on stage 1, but _startSound is set either way, so this
			// check passes once, on the first frame after the fade-in completes. PlayStartSE also
			// delays StartMove for the clip's length.
			if (Manager.Instance.StageNumber == 1) {
				PlayStartSE();
			}
			_startSound = true;
		}
		
		// 死亡時
		if (IsDead) { 
			// After death only the start sound check runs. Dead() on the next line is what detects
			// HP 0 or time 0 and sets IsDead.
			return; 
		}
		
		// 倒れているかチェック
		Dead ();
		
		// フラグ全てオフになっている場合
		if (!_start && ready && !Manager.Instance.SceneLoad) {

			// 怒り時間の追加
			UpdateAngerPoint();

			// 連打しているかチェック
			InputRapidly();

			// 攻撃
			Attack();

			// ジャンプキー入力
			InputJump();
		}
		
		// Runs even during the intro and while input is locked, so the walk and idle animations
		// still receive values.
		UpdateAnimator();
	}

	//---------------------------------------------------
	// 物理更新処理
	//---------------------------------------------------
	void FixedUpdate() {
		// ポーズ開始
		if (Time.timeScale == 0) {
			return;
		}
		if (IsDead) { 
			return; 
		}
		
		// Runs before the SceneLoad check so that on stage clear it can freeze the animator.
		InputHorizontal(); // 移動キー判定
		
		if (Manager.Instance.SceneLoad) {
			Rigid.velocity = Vector3.zero;
			return;
		}
		
		if (_start) {  // 初めに移動する
			StartMove();	
		} else if (ready && !Manager.Instance.Stop) {
			
			// Priority is crouch, then airborne or jumping, then grounded. Only one movement
			// routine runs per physics step.
			if (crouch) {  // しゃがみ状態
				Crouch ();
			} else if (!onGround || jump) { // ジャンプ中
				// A held jump keeps this branch running while the player is still on the ground,
				// until the upward push ends.
				Jump ();
			} else if (onGround) { // 通常
				OnGround ();
			} 
		}
		
		// 演出中
		if(Manager.Instance.Stop) {
			// Clearing _horizontal during a stop also changes what enemies read through
			// Horizontal.
			_horizontal = Direction.None;
		}
		
		// 地面にいないときに計算する
		CheckOnGround();
	}

	// 地面の当たり判定
	void OnTriggerEnter2D( Collider2D collider ) {
		if ( IsDead ) {
			return;
		}
		
		// Landing snaps to ON_GROUND_Y and zeroes vertical speed. It also ends the jump, and
		// clearing _jumpAttack lets Attack accept input again.
		if (collider.gameObject.CompareTag( "Ground" ) == true) {
            onGround = true;
            jump = false;
            _jumpAttack = false;
            Rigid.velocity = new Vector2(Rigid.velocity.x, 0);
            PosY = ON_GROUND_Y;
		}
	}

	// 地面を離れたらプレイヤーの状態を切り替える
	void OnTriggerExit2D( Collider2D collider ) {
		if ( IsDead ) {
			return;
		}
		
		if (collider.gameObject.CompareTag( "Ground" ) == true) {
			onGround = false;
		}
	}

	// 地面に触れているかどうかの確認
	private void CheckOnGround() {
		// 地面以外では常にY軸に下に移動させる
		if ( !onGround ) {
			float velocityY = 0f;
			// Extra gravity is applied manually every physics step while airborne. With
			// gravityScale 1 and a step of 0.02 s, 0.02 × GRAVITY is taken off the vertical speed
			// per step.
			velocityY = Rigid.velocity.y - Rigid.gravityScale * Time.deltaTime * Manager.GRAVITY;
			Rigid.velocity = new Vector3( Rigid.velocity.x, velocityY, 0 );
			if (!IsDead) {
				// A fallback landing for when the body has sunk below ground height without the
				// trigger firing. It applies the same reset as OnTriggerEnter2D.
				if (Position.y < ON_GROUND_Y ) {
					onGround = true;
					jump = false;
					_jumpAttack = false;
					Rigid.velocity = new Vector2(Rigid.velocity.x, 0);
					PosY = ON_GROUND_Y;
				}
			}
		}
	}
	
	// 通常移動
	private void OnGround() {
		if (_horizontal != Direction.None) {
			// Facing keeps the last non-None input, so releasing the keys does not turn the
			// player.
			direction = _horizontal;
		}
		
		// Move runs before the bind check so a grabbed player still gets its horizontal velocity
		// zeroed. Move treats bind as a frozen state.
		Move(_horizontal);
		
		if (bind) {
			return;
		}
		
		// しゃがみ判定
		if (Input.GetKey(KeyCode.DownArrow) || Gamepad.GetAxis("Y") <= _MIN_INPUT_THRESHOLD || Gamepad.GetButton("DownArrow")) {
			// Triggered by the down key, the stick fully down (axis ≤ -1), or the down button.
			// Crouch clears it once all three are released.
			crouch = true;
		}
	}

	// しゃがみ状態
	private void Crouch() {
		if (pushBack) {
			return;
		}
		
		// The body is held still every step while crouching. The push-back state is exempt, so
		// PushBack can keep moving it.
		Rigid.velocity = Vector3.zero;
		if ( !Input.GetKey(KeyCode.DownArrow) && Gamepad.GetAxis("Y") > _MIN_INPUT_THRESHOLD && !Gamepad.GetButton("DownArrow")) {
			crouch = false;
		}
	}
	
	
	// 打撃攻撃
	private void Attack () {

		// 掴まれた場合
		if (bind) {
			// Being grabbed cancels any punch or rocket punch in progress and disables the punch
			// hit.
			punch = false;
			rocketPunch = false;
			_attackController.OffHitSwitch();
			return;
		}

		// Only one attack at a time. _jumpAttack stays set until landing, so only one air punch is
		// allowed per jump.
		if (pushBack || damage || punch || rocketPunch || _jumpAttack || Manager.Instance.Stop) {
			return;
		}
		
		if (Input.GetKeyDown(KeyCode.X) || Gamepad.GetButtonDown("Punch")) {
			Animator.SetTrigger("Punch");
			// A punch started while airborne counts as a jump attack.
			_jumpAttack = !onGround;
			// Switching off and then on re-arms the hit, so a new punch can hit even if the
			// previous one left the switch on.
			_attackController.OffHitSwitch();
			_attackController.OnHitSwitch();
			return;
		}

		if (Input.GetKeyDown(KeyCode.Z) || Gamepad.GetButtonDown("Kick")) {	// キック攻撃: ロケットパンチ
			// A rocket punch needs the player on the ground and a full gauge of 40. Firing empties
			// the gauge and restarts the one-second fill timer.
			if (!onGround || Anger < MAX_ANGER) {
				// 地面以外では撃てない
				// または 怒りゲージが溜まっていない
				return;
			}
			
			Animator.SetTrigger("Kick");
			_anger       = 0;
			_angerTimer = 0;
		}
	}

	// ジャンプの状態
	private void Jump() {
		if(jump && !pushBack) {
			_jumpDurationTimer += Time.deltaTime;
			// The upward push shrinks as the hold time grows. At a 0.02 s step, the first step
			// adds 23 × 0.08 = 1.84. A step whose remaining time is zero or less uses 0.5 instead,
			// adding 11.5.
			float jumpDuration = MAX_JUMP_DURATION - _jumpDurationTimer;
			if (jumpDuration <= 0) {
				jumpDuration = 0.5f;
			}
			float velocityY = MAX_JUMP_POWER * jumpDuration + Rigid.velocity.y;
			Rigid.velocity = new Vector3(Rigid.velocity.x, velocityY, 0);
			// The push ends once the held time passes MAX_JUMP_DURATION or the player is hit, and
			// the timer is reset for the next jump.
			if (_jumpDurationTimer > MAX_JUMP_DURATION || damage) {
				jump = false;
				_jumpDurationTimer = 0;
			}
		}
		// Air movement follows the direction held at take-off, not the current input.
		Move(_jumpDirection);
	}

	// ボタンを長押しするとずっと飛んでしまうのを防ぐ
	private void InputJump() {
		// 演出中
		if (Manager.Instance.Stop) {
			return;
		}

		// ジャンプ入力
		if (!bind && !crouch && !rocketPunch && !punch && !damage && onGround && !attackWait) { 
			if (Input.GetKeyDown(KeyCode.UpArrow) || GamepadInputUp()) {   // ジャンプ開始
				// A jump needs the up input to be released since the last jump. Otherwise holding
				// up, or the stick resting fully up, would jump again on every landing.
				// _JumpKeyReleased starts false, so the first jump needs one frame without up
				// input.
				if (_JumpKeyReleased) {
					jump = true;
					_JumpKeyReleased = false;
					_jumpDirection = _horizontal;
					return;
				}
			}
		}

		// ボタンを離したらフラグを立てる
		if (!Input.GetKey(KeyCode.UpArrow) && Gamepad.GetAxis("Y") < _MAX_INPUT_THRESHOLD && !Gamepad.GetButton("UpArrow")) {
			// Released only when the up key, the stick (below fully up) and the up button are all
			// off.
			_JumpKeyReleased = true;
		}
	}

	// 水平方向の入力判定
	private void InputHorizontal() {
		if (pushBack) {
			return;
		}

		// 演出中
		if (Manager.Instance.Stop) {
			return;
		}

		// ステージクリア
		if (Manager.Instance.SceneLoad) {
			Animator.speed = 0;
			return;
		}
		
		// Facing changes only on the ground after ready. In the air, facing stays as it was at
		// take-off.
		if (onGround && ready) {
			if (Input.GetKey(KeyCode.RightArrow) || GamepadInputRight()) {
				direction = Direction.Right;
			} else if (Input.GetKey(KeyCode.LeftArrow) || GamepadInputLeft()) {
				direction = Direction.Left;
			}
		}
		
		bool cancelInput = false;
		// Any of these states forces no horizontal input, so Move receives None.
		if (damage || bind || Manager.Instance.SceneLoad || !ready || crouch) {
			cancelInput = true;
		} else if ((onGround && (rocketPunch || punch)) || attackWait) {
			cancelInput = true;
		}
		
		if (cancelInput) {
			_horizontal = Direction.None;
		} else if (Input.GetKey(KeyCode.LeftArrow) || GamepadInputLeft()) {
			_horizontal = Direction.Left;
		} else if (Input.GetKey(KeyCode.RightArrow) || GamepadInputRight()) {
			_horizontal = Direction.Right;
		} else {
			_horizontal = Direction.None;
		}
	}

	// 死亡時の判定
	private void Dead () {
		if (Manager.Instance.SceneLoad) {
			return;
		}
		
		// Death occurs when HP is 0 or the stage timer has run out.
		if(HP > 0 && Manager.Instance.StageTime > 0) {
			return;
		}

		IsDead = true;
		HP = 0;
		Animator.SetTrigger("dead");
		SoundManager.Instance.StopBGM();
		SoundManager.Instance.PlaySE( _DEAD_SE );
		Manager.Instance.TimerStop();
		
		// Setting SceneLoad makes later calls return at the top of this method, so the death
		// sequence runs once. It also stops input and movement.
		Manager.Instance.SceneLoad = true;
		// The died text is shown only when more than one is remaining.
		if (Manager.Instance.Remaining > 1) {
			Instantiate (Resources.Load<GameObject>( "Prefab/DiedText" ));
			DiedText.Instance.ShowDeadText();
		}
		
		gameObject.AddComponent<Dead>();
		// The added Dead component receives the negated facing value, opposite to where the player
		// faced.
		GetComponent<Dead>().direction = -1 * (int)direction;
	}
	
	// キーの連打
	private void InputRapidly () {
		if (!bind) {
			return;
		}

		// Every newly pressed key or button adds one press. Several pressed in the same frame each
		// count.
		if (Input.GetKeyDown(KeyCode.UpArrow)) {
			_inputRapidly++;
		}
		if (Input.GetKeyDown(KeyCode.DownArrow)) {
			_inputRapidly++;
		}
		if (Input.GetKeyDown(KeyCode.LeftArrow)) {
			_inputRapidly++;
		}
		if (Input.GetKeyDown(KeyCode.RightArrow)) {
			_inputRapidly++;
		}
		if (Input.GetKeyDown(KeyCode.X)) {
			_inputRapidly++;
		}
		if (Input.GetKeyDown(KeyCode.Z)) {
			_inputRapidly++;
		}
		
		// ゲームパッド入力
		if (Gamepad.GetButtonDown("UpArrow")) {
			_inputRapidly++;
		}
		if (Gamepad.GetButtonDown("DownArrow")) {
			_inputRapidly++;
		}
		if (Gamepad.GetButtonDown("RightArrow")) {
			_inputRapidly++;
		}
		if (Gamepad.GetButtonDown("LeftArrow")) {
			_inputRapidly++;
		}
		if (Gamepad.GetButtonDown("Punch")) {
			_inputRapidly++;
		}
		
		float xVel = Gamepad.GetAxis("X");
		// Any change in the stick value counts as a press, so wiggling the stick adds one on each
		// frame its value differs from the last.
		if (_oldHrizontal != xVel) {
			_oldHrizontal = xVel;
			_inputRapidly++;
		}
		
		float yVel = Gamepad.GetAxis("Y");
		if (_oldVertical != yVel) {
			_oldVertical = yVel;
			_inputRapidly++;
		}
		
		// 一定数連打していたら脱出する
		if (_inputRapidly >= MAX_INPUT_RAPIDLY) {
			bind = false;
			CatchManager.Instance.Release();
			_inputRapidly = 0;
		}
	}

	// アニメータの状態を切り替える
	private void UpdateAnimator () {
		Animator.SetBool("crouch", crouch);
		Animator.SetBool("onGround", onGround);

		// スタート時の入力防止
		Animator.SetFloat("hVelocity", (_start && _startWaitTimer >= START_WAIT_TIME) ? 1 : bind ? 0 : Mathf.Abs((int)_horizontal));
		Animator.SetFloat("vVelocity", Rigid.velocity.y);
		Animator.SetFloat("direction", (int)direction);
		Animator.SetBool("jump", jump);
		// 掴まれてもロケットパンチを撃てるように
		if (!rocketPunch) {
			Animator.SetBool("bind", bind);
		}
	}
	
	// 怒りの時間を更新
	private void UpdateAngerPoint() {
		_angerTimer += Time.deltaTime;
		if (_angerTimer < 1) {
			return;
		}

		// Subtracting 1 rather than zeroing keeps the leftover time, so 1.3 s leaves 0.3 s. The
		// gauge gains 1 point per second of active play and fills from empty in 40 seconds.
		_angerTimer -= 1; 
		if (_anger >= MAX_ANGER) {
			return; 
		}
		
		AddAngerPoint(1);
	}

	// 移動処理と移動制限
	private void Move(Direction dir) {
		float hVelocity = 0;

		// During push-back the velocity is left entirely to PushBack.
		if (pushBack) {
			return;
		}
		
		// Recomputed on every call. Enemies read it through IsScroll to adjust their own speed.
		_isScroll = CanScroll(dir);
		if ( onGround && (punch || rocketPunch) || (damage || bind || attackWait || wall) ) {
			hVelocity = 0;
		} else if (!StageProperties.Instance.CanScroll) {
			// On stages that cannot scroll, ground speed is the direction × 1.5 × 5 = 7.5. In the
			// air the current x speed is kept.
			hVelocity = onGround ? (int)dir * MAX_MOVE_POWER * 5f : Rigid.velocity.x;
		} else if (_isScroll) {
			// Scrolling keeps the body still (hVelocity stays 0) and moves _scrollX by 1.5 per
			// physics step, clamped to the stage width. At 0, moving left gives -1.5, which is
			// stored as 0.
			float scrollX = _scrollX + (int)dir * MAX_MOVE_POWER;
			scrollX = ( scrollX < 0 ) ? 0 : ( scrollX > StageProperties.Instance.Width ) ? StageProperties.Instance.Width : scrollX;
			_scrollX = scrollX;
		} else {
			if (!onGround && (int)dir != 0) {
				// With input in the air, the speed is set to 7.5 in that direction instead of
				// keeping momentum.
				hVelocity = (int)dir * MAX_MOVE_POWER * 5f;
			} else {
				hVelocity = onGround ? (int)dir * MAX_MOVE_POWER * 5f : Rigid.velocity.x;
			}
			
			// ステージの端の場合はプレイヤーのみ動かす
			if ((IsStageRightEdge() && Position.x < 0) || (IsStageLeftEdge() && Position.x > 0)) {
				// At a stage edge, once the player comes back past the centre the body is snapped
				// to x = 0. This lets CanScroll see exactly 0 and resume scrolling.
				hVelocity = 0;
				Position = new Vector3(0, Position.y, 0);	// スクロールに合わせてプレイヤーも動かす
			}
		}
		
		Rigid.velocity = new Vector3(hVelocity, Rigid.velocity.y, 0);
	}
	
	// 移動処理
	private void StartMove() {
		if (!onGround) {
			return;
		}
		
		// Waits for the start voice to finish; _startSETimer holds its clip length.
		if (_startSETimer > 0) {
			_startSETimer -= Time.deltaTime;
			return;
		}
		
		// ステージ初期処理が終わるまで移動させない
		if (!StageProperties.Instance.Initialize) {
			return;
		}
		
		// フェードが終了するまで移動させない
		if (!FadeController.Instance.IsFullIn()) {
			return;
		}
		
		// Also waits START_WAIT_TIME (1 s) after the checks above first pass.
		if (!CanStartMove()) {
			return;
		}
		
		if (!_walkSE) {
			_walkSE = true;
			SoundManager.Instance.PlaySE( _WALK_SE );
		}

		// ステージの左右によって処理を分ける
		if(StageProperties.Instance.startPosition == "right") {
			// The player walks toward the centre at 4.5. Crossing x = 0 snaps it there, ends the
			// intro (_start false) and spawns the ready message.
			Rigid.velocity = new Vector3(-4.5f, 0, 0);
			if(Position.x < 0) {
				Rigid.velocity = Vector3.zero;
				Position = new Vector3(0 , ON_GROUND_Y, 0);
				_start = false;
				Instantiate(CommonObjects.GetResource("ReadyMessage"));
			}
		} else if(StageProperties.Instance.startPosition == "left") {
			Rigid.velocity = new Vector3(4.5f, 0, 0);
			if(Position.x > 0) {
				Rigid.velocity = Vector3.zero;
				Position = new Vector3(0, ON_GROUND_Y, 0);
				_start = false;
				Instantiate(CommonObjects.GetResource("ReadyMessage"));
			}
		}
		
	}
	
	// スクロールできるかどうか
	private bool CanScroll (Direction dir) {
		bool canScroll = false;
		
		// Scrolling requires the body to sit exactly at x = 0. In the middle of the stage any
		// direction, including None, returns true. At an edge, only the direction away from that
		// edge does.
		if(Position.x == 0) {
			if (IsStageRightEdge() && (int)dir < -0.1f || 
				IsStageLeftEdge() && (int)dir > 0.1f || 
				(!IsStageRightEdge() && !IsStageLeftEdge())) {
				canScroll=true;
			} else {
				canScroll=false;
			}
		}
		
		return canScroll;
	}
	
	// スタート時の移動判定
	private bool CanStartMove() {
		bool canMove = false;

		//------------------------------------
		// 移動開始まで指定時間待つ
		//------------------------------------
		_startWaitTimer += Time.deltaTime;
		if (_startWaitTimer >= START_WAIT_TIME) {
			canMove = true;
		}
		
		return canMove;
	}

	// ゲームパッドの方向キー判定
	private bool GamepadInputUp() {
		// A stick held fully up counts as a press on every frame. This is why InputJump also
		// requires _JumpKeyReleased.
		return Gamepad.GetButtonDown("UpArrow") || Gamepad.GetAxis("Y") >= _MAX_INPUT_THRESHOLD;
	}
	private bool GamepadInputRight() {
		return Gamepad.GetButton("RightArrow") || Gamepad.GetAxis("X") >= _MAX_INPUT_THRESHOLD;
	}
	private bool GamepadInputLeft() {
		return Gamepad.GetButton("LeftArrow") || Gamepad.GetAxis("X") <= _MIN_INPUT_THRESHOLD;
	}
	private void PlayStartSE() {
		SoundManager.Instance.PlaySE(_START_SE_KOGANETAN);
		// StartMove counts this down before the intro walk begins.
		_startSETimer = SoundManager.Instance.AudioLength(_START_SE_KOGANETAN);
	}

	IEnumerator PlayAngerSE() {
		float timer = 0;
		int count = 0;
		// Plays the sound twice, 0.25 s apart. The first plays at once because the timer starts at
		// 0. Stage clear or a missing Manager stops it.
		do {
			// ステージがクリアしたらループを抜ける
			if (Manager.Instance == null || Manager.Instance.SceneLoad) {
				yield break;
			}
			
			timer -= Time.deltaTime;
			if (timer <= 0) {
				SoundManager.Instance.PlaySE("20_AngerMax");
				timer = 0.25f;
				count++;
			}

			yield return null;
		} while (count < 2);
	}
	
	// ダメージの増減値を加算
	// 引数( ダメージ )
	public override void AddDamage( int dmg ) {
		// Damage is ignored during a rocket punch.
		if(IsDead || rocketPunch) {
			return;
		}

		// Damage is scaled up and rounded up. With dmg 2 and a magnification of 0.3, ceil(2.6) = 3
		// is taken. HP never goes below 0.
		int hp = HP - Mathf.CeilToInt(dmg * (1f + Manager.Instance.AddDamageMagnification));
		if (hp < 0) {
			hp = 0;
		}
		
		// ダメージを受けている間は重力を加算する(浮かない)
		if (!onGround) {
			// A hit in the air replaces the velocity with no horizontal speed and one step's worth
			// of gravity downward.
			Rigid.velocity = new Vector3(0, -Manager.GRAVITY * Rigid.gravityScale * Time.deltaTime);
		}
		
		// Reaching 0 here is detected by Dead() on the next Update.
		HP = hp;
	}

	// 歩行不可処理設定
	public void SetPushBack() {
		Animator.SetTrigger("pushBack");
		// The push goes toward the centre: standing right of x = 0 pushes left. The count of 8
		// sets the starting strength.
		_pushBackDir = (Position.x > 0) ? Direction.Left : Direction.Right;
		_pushBackCount = 8;
	}

	// 歩行不可処理
	public void PushBack() {
		if (_pushBackDir == Direction.Right) {
			// Pushing stops once the player has crossed the centre in the push direction while
			// touching a wall.
			if (Position.x > 0 && wall) {
				return;
			}
		} else {
			if (Position.x < 0 && wall) {
				return;
			}
		}
		
		// The count drops by one per call with a floor of 1. Speeds run 35, 30, 25 … 5 and then
		// stay at 5.
		_pushBackCount = (_pushBackCount - 1 > 0) ? _pushBackCount - 1 : 1;
		Vector2 velocity = Rigid.velocity;
		velocity.x = (int)_pushBackDir * 40 * ((float)_pushBackCount / 8);
		Rigid.velocity = velocity;
	}

	// 怒りゲージを加算
	// 引数( 加算する値 )
	public void AddAngerPoint( int add ) {
		// A full gauge ignores further points. Reaching the cap clamps to 40 and starts the anger
		// sound once per fill.
		if (_anger == MAX_ANGER) {
			return;
		}
		int anger = _anger + add;
		if(anger >= MAX_ANGER) {
			anger = MAX_ANGER;
			StartCoroutine("PlayAngerSE");
		}
		_anger = anger;
	}

	// ダメージを受けたときのアクション
	public void DamageAction() {
		if (rocketPunch) {
			return;
		}
		
		if (!IsDead) {
			Animator.SetTrigger("damage");
		}
	}
	
	// ロケットパンチを掴んだ時の処理　射撃物を掴んだキャラと同じ処理
	public void RocketCatch() {
		Animator.SetTrigger("catchRocket");
	}

	//  攻撃SE
	public void AttackSE() {
		SoundManager.Instance.PlaySE( _MIDDLE_ATTACK_SE );
	}
	
	// ロケットパンチを撃つエフェクト発生用
	public void CreateRocketShootEffect() {
		GameObject effect = Instantiate(CommonObjects.GetResource("RocketShootEffect"));
		effect.transform.position = Position;
		// The effect's x scale is multiplied by the facing value to mirror it to the player's
		// facing.
		effect.transform.localScale = new Vector2(effect.transform.localScale.x * (int)direction, effect.transform.localScale.y);
	}
	
	// ロケットパンチを掴むエフェクト発生用
	public void CreateRocketCatchEffect() {
		GameObject effect = Instantiate(CommonObjects.GetResource("RocketCatchEffect"));
		effect.transform.position = Position;
		effect.transform.localScale = new Vector2(effect.transform.localScale.x * (int)direction, effect.transform.localScale.y);
	}

	// ロケットパンチを生成する処理
	public void CreateRocket () {
		GameObject obj = Instantiate(rocketObject);
		// The rocket spawns at the punch collision object and travels in the player's facing.
		obj.transform.position = PunchCollision.Object.transform.position;
		obj.GetComponent<RocketPunch>().SetDirection((int)direction);
        SoundManager.Instance.PlaySE("24_RocketPunch");
	}
	
	//  しゃがみ攻撃SE
	public void CrouchAttackSE() {
		SoundManager.Instance.PlaySE( _CROUCH_ATTACK_SE );
	}
	
	//  ジャンプ攻撃SE
	public void JumpAttackSE() {
		SoundManager.Instance.PlaySE( _JUMP_ATTACK_SE );
	}
	
	// ステージ右端判定
	public bool IsStageRightEdge () {
		return _scrollX >= StageProperties.Instance.Width;
	}

	// ステージ左端判定
	public bool IsStageLeftEdge () {
		return _scrollX <= 0;
	}
	
	// 回復
	public void Healing() {
		HP = MAX_HP;
	}
}
