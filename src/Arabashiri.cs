/*
 * Drives a boss enemy through a repeating list of action states set in the inspector: waiting,
 * hopping toward or away from the player, throwing, and a fast dash that is only allowed when it
 * starts against a wall. Each time a state begins, Start or StateTimer runs the same four steps in
 * order. They set the state's timer, install the predicate that decides when the state ends, apply
 * one-off setup such as the hop velocity, and fire the matching animator trigger. Update polls
 * that predicate each frame, while FixedUpdate turns the state, player contact, wall contact and
 * screen scroll into a horizontal velocity and applies hand-rolled gravity.
 */
using UnityEngine;

/// <summary>
/// 敵 アラバシリの制御
/// </summary>
public class Arabashiri : Enemy
{
    /// <summary>
    /// 状態
    /// </summary>
    public enum ActionState
    {
        /// <summary>
        /// Values are cast to int to index _stateTimes, so this enum's order and count must stay in
        /// step with that array, which is sized from the number of names here.
        /// </summary>
        Wait,
        FrontStep,
        BackStep,
        ThrowAttack,
        FastMovement,
    }

    /// <summary>
    /// Start reads this clip's length so that the throw state lasts exactly one play of the
    /// animation.
    /// </summary>
    private const string _THROW_ANIM = "Animations/Arabashiri/Arabashiri@Throw";

    /// <summary>エネミーの弾生成オブジェクトへのパス</summary>
    private const string _THROW_OBJECT = "Prefab/Laser";

    /// <summary>エネミー（不死）の弾生成オブジェクトへのパス</summary>
    private const string _DIAGONALLY_THROW_OBJECT = "Prefab/DiagonallyLaser";

    /// <summary>壁のレイヤー</summary>
    private const int _WALL_LAYER_MASK = 1 << 8;

    /// <summary>移動力</summary>
    private const float _MOVE_POWER = 10.0f;

    /// <summary>ステップ時の移動力の倍率</summary>
    private const float _STEP_MOVE_POWER_RATE = 1.1f;

    /// <summary>高速移動の倍率</summary>
    private const float _FAST_MOVE_POWER_RATE = 5.0f;

    /// <summary>原点の位置X値</summary>
    private const float _STOP_POSITION_X = 0.0f;

    /// <summary>投げオブジェクト生成Y位置</summary>
    private const float _THROW_OBJECT_Y = -1.25f;

    /// <summary>斜め投げオブジェクト生成X位置</summary>
    private const float _DIAGONALLY_THROW_OBJECT_X = 1.6f;

    /// <summary>上投げオブジェクト生成X位置</summary>
    private const float _UP_THROW_OBJECT_X = 2.4f;

    /// <summary>ノックバック率</summary>
    private const float _KNOCK_BACK_RATE = 0.5f;

    /// <summary>投げる方向</summary>
    private const float _THROW_DEGREES = 25.0f;

    /// <summary>投げ（ブーメラン）SE</summary>
    private const string _THROW_SE = "03_Boomerang";

    /// <summary>移動終了を伝えるトリガー</summary>
    private const string _MOVE_END_TRIGGER = "movementEnd";

    /// <summary>ステート時間</summary>
    [SerializeField]
    private float[] _stateTimes =
        Common.CreateArray(System.Enum.GetNames(typeof(ActionState)).Length, 1.0f);

    /// <summary>ジャンプ力倍率</summary>
    [Range(0.0f, 5.0f)]
    [SerializeField]
    private float _stepVelocityY = 3.0f;

    /// <summary>状態パターン</summary>
    [SerializeField]
    private ActionState[] _statePattern = Common.CreateArray(3, ActionState.Wait);

    /// <summary>
    /// Counts down from the current state's entry in _stateTimes and may go below zero; states
    /// whose predicate uses IsStateEndTime end once it is zero or less.
    /// </summary>
    private float _stateTimer;
    /// <summary>
    /// Accumulates only while isInvincible is set and is reset when invincibility lapses.
    /// </summary>
    private float _invincibleTimer;
    /// <summary>
    /// Refreshed every Update by CheckCollision from wall contact; read by the dash setup, the
    /// movement speed and the knockback.
    /// </summary>
    private bool _collidedWall;
    private bool _gameQuit;
    /// <summary>
    /// Becomes true on the first ground contact; until then Update returns at once, so no state
    /// runs while the boss first drops to the floor.
    /// </summary>
    private bool _init;
    /// <summary>
    /// True only for a dash that began while touching a wall; cleared whenever the dash ends.
    /// </summary>
    private bool _canFastMove;
    private int _attackCount;
    /// <summary>
    /// Position in _statePattern; wraps to zero after the last entry.
    /// </summary>
    private int _stateIndex;
    /// <summary>
    /// Points toward x = 0 from the side the dash starts on, and is reset to None when the dash
    /// ends.
    /// </summary>
    private Direction _fastMoveDirection;
    [SerializeField]
    private ActionState _nowState;
    /// <summary>
    /// Replaced by SetChangeQualification each time a state begins; this always-false default
    /// applies only before Start runs.
    /// </summary>
    private System.Func<bool> _changeQualification = () => { return false; };

    /// <summary>
    /// While true, AddDamage ignores hits until more than _maxInvincibleTime seconds have
    /// accumulated.
    /// </summary>
    public bool isInvincible;
    public float _maxInvincibleTime;

    // 共通/一度の生成で良いもの
    private AnimationClip _throwAnimClip = null;
    /// <summary>
    /// Loaded once in Start and reused by every up throw; the diagonal prefab is loaded on each
    /// throw instead.
    /// </summary>
    private GameObject _throwObject = null;

    /// <summary>
    /// 初期化
    /// </summary>
    private void Start()
    {
        Initialize();
        InitializeMovePower(_MOVE_POWER);
        _throwObject = Resources.Load<GameObject>(_THROW_OBJECT);
        _throwAnimClip = Resources.Load<AnimationClip>(_THROW_ANIM);
        // These three lines overwrite any inspector values for those states: a throw lasts one
        // clip length, a wait 0.5 s and a dash 0.2 s.
        _stateTimes[(int)ActionState.ThrowAttack] = _throwAnimClip.length;
        _stateTimes[(int)ActionState.Wait] = 0.5f;
        _stateTimes[(int)ActionState.FastMovement] = 0.2f;
        // Starts at the first pattern entry with _stateIndex at its default of zero, so the
        // pattern needs at least one entry; the following calls are the same ones a state change
        // uses.
        _nowState = _statePattern[0];
        SetStateTime();
        SetChangeQualification();
        OtherSetting();
        SetAnimatorTrigger();
    }

    /// <summary>
    /// 生成されたとき
    /// </summary>
    private void Update()
    {
        if (!_init)
        {
            return;
        }

        if (Time.timeScale == 0)
        {
            return;
        }

        // プレイヤーが死んだら処理しない
        if (_player.IsDead)
        {
            // Only the animation is frozen here; FixedUpdate keeps applying velocity.
            Animator.speed = 0;
            return;
        }

        if (!Manager.Instance.SceneLoad)
        {
            // Runs only while no scene load is in progress, so the state timer and invincibility
            // timer pause during a load.
            BossDead<Arabashiri>();
            UpdateInvincibleTimer();
            CheckCollision();
            CheckDirection();
            StateTimer();
            CreateFadeEffect();
        }

        
    }

    /// <summary>
    /// 固定フレーム
    /// </summary>
    private void FixedUpdate()
    {
        if (Time.timeScale == 0)
        {
            return;
        }

        ChangeMovePower();
        // The x velocity is replaced on every physics step; y is kept from the rigidbody and then
        // adjusted by Gravity.
        Rigid.velocity = new Vector3(_movePower, Rigid.velocity.y, 0.0f);
        Gravity();
    }

    /// <summary>
    /// エネミー削除、地面のあたり判定無いなら消す
    /// </summary>
    private void OnDestroy()
    {
        _throwObject = null;
        _throwAnimClip = null;
        // A zero HP at destruction spawns the stage clear object; the quit flag stops this from
        // happening while the application is shutting down and destroying every object.
        if (!_gameQuit && HP == 0)
        {
            Instantiate(CommonObjects.GetResource("StageClear"));
        }
    }

    /// <summary>
    /// 地面とのあたり判定変化時
    /// </summary>
    /// <param name="collision">対象</param>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ground"))
        {
            _onGround = true;
            if (!_init)
            {
                // The first landing only arms the boss and returns, so it cannot end a step.
                _init = true;
                return;
            }

            // ステップ終了条件
            if (_nowState == ActionState.BackStep
                || _nowState == ActionState.FrontStep)
            {
                // stepEnd is only sent while the animator's base layer is playing its Step state.
                if (Animator.GetCurrentAnimatorStateInfo(0).IsName("Step"))
                {
                    Animator.SetTrigger("stepEnd");
                }
            }
        }
    }

    /// <summary>
    /// 地面とのあたり判定変化時
    /// </summary>
    /// <param name="collision">対象</param>
    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ground"))
        {
            _onGround = false;
        }
    }

    /// <summary>
    /// ゲーム終了時
    /// </summary>
    private void OnApplicationQuit()
    {
        _gameQuit = true;
    }

    /// <summary>
    /// ステートごとのタイマー処理
    /// </summary>
    private void StateTimer()
    {
        _stateTimer -= Time.deltaTime;
        if (_changeQualification())
        {
            // After the predicate passes, the state advances and the timer is refilled by
            // SetStateTime; zeroing here keeps an overshoot from carrying over.
            _stateTimer = 0.0f;

            UpdateStateIndex();
            SetStateTime();
            SetChangeQualification();
            OtherSetting();
            SetAnimatorTrigger();
        }
    }

    /// <summary>
    /// ステートIndexの更新
    /// </summary>
    private void UpdateStateIndex()
    {
        // With a three-entry pattern the index runs 0, 1, 2, 0, and so on.
        int index = _stateIndex + 1;
        // インデックスがステートパターンの要素数を超えた場合
        if (index >= _statePattern.Length)
        {
            index = 0;
        }
        _stateIndex = index;
        _nowState = _statePattern[_stateIndex];
    }

    /// <summary>
    /// ステートタイマーのセット
    /// </summary>
    private void SetStateTime()
    {
        _stateTimer = _stateTimes[(int)_nowState];
    }

    /// <summary>
    /// アニメータートリガーのセット
    /// </summary>
    private void SetAnimatorTrigger()
    {
        switch (_nowState)
        {
            //!<待機
            case ActionState.Wait:
                break;
            //!<攻撃
            case ActionState.ThrowAttack:
                // 斜め攻撃するか
                if (Random.Range(0,2) == 0)
                {
                    Animator.SetTrigger("downThrow");
                }
                else
                {
                    Animator.SetTrigger("upThrow");
                }
                break;
            //!<前歩き
            case ActionState.FrontStep:
                Animator.SetFloat("stepDirection", 1.0f);
                Animator.SetTrigger("step");
                break;
            //!<後歩き
            case ActionState.BackStep:
                Animator.SetFloat("stepDirection", 0.0f);
                Animator.SetTrigger("step");
                break;
            //!<高速移動
            case ActionState.FastMovement:
                // A dash that did not start against a wall fires no trigger, and its end predicate
                // sees _canFastMove false and ends the state at the next check.
                if (_canFastMove)
                {
                    Animator.SetTrigger("fastMovement");
                }
                break;
        }
    }

    /// <summary>
    /// 向きの更新
    /// </summary>
    private void CheckDirection()
    {
        // Facing is frozen during a dash, so the sign of the dash speed cannot flip mid-run.
        if (_nowState == ActionState.FastMovement)
        {
            return;
        }

        if (IsPlayerToLeft() && _direction == Direction.Right)
        {
            _direction = Direction.Left;
            // Facing is shown by the sign of the x scale; the magnitude is kept.
            Scale = new Vector2(-Mathf.Abs(Scale.x),Scale.y);
        }
        else if (IsPlayerToRight() && _direction == Direction.Left)
        {
            _direction = Direction.Right;
            Scale = new Vector2(Mathf.Abs(Scale.x),Scale.y);
        }
    }

    /// <summary>
    /// ステートで使う値のセット
    /// </summary>
    private void OtherSetting()
    {
        switch (_nowState)
        {
            //!<待機
            case ActionState.Wait:
                break;
            //!<攻撃
            case ActionState.ThrowAttack:
                break;
            //!<前歩き
            case ActionState.FrontStep:
                // The front step skips its hop when the player is within 2.5 units, and the back
                // step skips its hop when the player is farther than 5. Step speed only applies
                // while airborne and a step ends once y velocity is zero, so a step without a hop
                // moves nothing and ends at the next check.
                if (IsPlayerNearerThan(2.5f))
                {
                    return;
                }
                Rigid.velocity = new Vector2(Rigid.velocity.x, _stepVelocityY);
                break;
            //!<後歩き
            case ActionState.BackStep:
                if (IsPlayerFarerThan(5.0f))
                {
                    return;
                }
                Rigid.velocity = new Vector2(Rigid.velocity.x, _stepVelocityY);
                break;
            //!<高速移動
            case ActionState.FastMovement:
                // Clears a movementEnd trigger left over from an earlier dash so it cannot stop
                // this one immediately.
                Animator.ResetTrigger(_MOVE_END_TRIGGER);
                if (_collidedWall)
                {
                    _canFastMove = true;
                    // For example, touching a wall at x = -6 gives Right, toward the center.
                    _fastMoveDirection = Position.x < 0.0f ? Direction.Right : Direction.Left;
                }
                else
                {
                    _canFastMove = false;
                }
                break;
        }
    }

    private bool IsStateEndTime()
    {
        return _stateTimer <= 0.0f;
    }

    /// <summary>
    /// ステート変更判定の代入処理
    /// </summary>
    private void SetChangeQualification()
    {
        switch (_nowState)
        {
            //!<待機
            case ActionState.Wait:
                _changeQualification = () =>
                {
                    return IsStateEndTime();
                };
                break;
            //!<攻撃
            case ActionState.ThrowAttack:
                _changeQualification = () =>
                {
                    return IsStateEndTime();
                };
                break;
            //!<前歩き
            //!<後歩き
            case ActionState.FrontStep:
            case ActionState.BackStep:
                _changeQualification = () =>
                {
                    // Steps ignore their timer and end when vertical velocity is exactly zero,
                    // which Gravity sets after landing.
                    return Rigid.velocity.y == 0;
                };
                break;
            //!<高速移動
            case ActionState.FastMovement:
                _changeQualification = () =>
                {
                    // The dash ends on its timer, on passing the ±11 bound, or at once when no
                    // dash was allowed.
                    return CanFastMovementEnd() || !_canFastMove;
                };
                break;
        }
    }

    /// <summary>
    /// 無敵タイマーの更新
    /// </summary>
    private void UpdateInvincibleTimer()
    {
        if (!isInvincible)
        {
            return;
        }

        // 無敵タイマーが計測時間を上回った場合
        _invincibleTimer += Time.deltaTime;
        // With _maxInvincibleTime at 1.0, invincibility clears on the first frame whose running
        // total exceeds 1.0 s.
        if (_invincibleTimer > _maxInvincibleTime)
        {
            _invincibleTimer = 0.0f;
            isInvincible = false;
        }
    }

    /// <summary>
    /// 高速移動が終了できるか
    /// </summary>
    /// <returns></returns>
    private bool CanFastMovementEnd()
    {
        // This predicate has side effects: beyond |x| = 11 it snaps the boss to x = 0, ends the
        // animation and clears the dash, so it should only run as the dash's end check.
        if (Mathf.Abs(Position.x) >= 11.0f)
        {
            PosX = _STOP_POSITION_X;
            Animator.SetTrigger(_MOVE_END_TRIGGER);
            _canFastMove = false;
            _fastMoveDirection = Direction.None;
            Custom.Debug.LogError("Over pos.");
            return true;
        }

        // movementEnd is sent on timeout only if a dash actually ran.
        if (IsStateEndTime())
        {
            if (_canFastMove)
            {
                Animator.SetTrigger(_MOVE_END_TRIGGER);
                Custom.Debug.Log("End fast move [" + _fastMoveDirection + "]");
            }
            _canFastMove = false;
            _fastMoveDirection = Direction.None;
            return true;
        }
        return false;
    }

    // 現在の速度を変更
    protected override void ChangeMovePower()
    {
        // シーン遷移中は止まる
        if (Manager.Instance.SceneLoad)
        {
            _movePower = 0;
            return;
        }

        if (IsDead())
        {
            _movePower = 0;
            // When dead, both the stored speed and the rigidbody velocity are zeroed.
            Rigid.velocity = Vector2.zero;
            return;
        }

        // 移動方向と向いている方向が逆かつ攻撃ステートでないならスクロールの速さに合わせる
        Direction playerDir = _player.onGround ?_player.Horizontal : _player.JumpDirection;
        // While touching the player outside a dash, a player pushing against the boss's facing
        // carries the boss at the player's own x velocity. That value is already in world terms,
        // so it returns before the final multiply. A player standing still stops a front step.
        if (_collidedPlayer && _nowState != ActionState.FastMovement)
        {
            if (playerDir != _direction && playerDir != Direction.None)
            {
                _movePower = _player.Rigid.velocity.x;
                return;
            }
            if (playerDir == Direction.None && _nowState == ActionState.FrontStep)
            {
                _movePower = 0;
                return;
            }
        }

        if (_collidedWall)
        {
            // The wall is taken to be on the right when x > 0. A back step facing away from that
            // wall side, or a front step facing toward it, would push into the wall, so speed is
            // zeroed.
            Direction dir = Position.x > 0.0f ? Direction.Right : Direction.Left;
            if ((_nowState == ActionState.BackStep && _direction != dir)
                ||(_nowState == ActionState.FrontStep && _direction == dir))
            {
                _movePower = 0;
                return;
            }
        }
        
        // Last frame's speed is signed already and is not kept, so a step on the ground stands.
        _movePower = 0;
        // Base speed relative to facing: zero for wait, throw or _stop, 1.1 × _maxMovePower for an
        // airborne step (negative for the back step), and 5 × _maxMovePower for an allowed dash.
        if (_stop || _nowState == ActionState.ThrowAttack || _nowState == ActionState.Wait)
        {
            _movePower = 0;
        }
        else if (_nowState == ActionState.BackStep)
        {
            // Step speed is only set while airborne. On the ground the boss stands.
            if (Rigid.velocity.y != 0)
            {
                _movePower = -_maxMovePower * _STEP_MOVE_POWER_RATE;
            }
        }
        else if (_nowState == ActionState.FrontStep)
        {
            if (Rigid.velocity.y != 0)
            {
                _movePower = _maxMovePower * _STEP_MOVE_POWER_RATE;
            }
        }
        else if (_nowState == ActionState.FastMovement && _canFastMove)
        {
            _movePower = _maxMovePower * _FAST_MOVE_POWER_RATE;
        }

        // During scroll, a player pushing the same way as the boss faces turns a zero speed into
        // -_maxMovePower, and pushing the other way turns it into +_maxMovePower. A nonzero speed
        // is scaled by _maxMulti or _minMulti instead, with the two swapped for a back step.
        if (_player.IsScroll)
        {
            if (playerDir == _direction)
            {
                _movePower = _movePower == 0 ? -_maxMovePower : _movePower * (_nowState == ActionState.BackStep ? _maxMulti : _minMulti);
            }
            else if (playerDir != _direction && playerDir != Direction.None)
            {
                _movePower = _movePower == 0 ? _maxMovePower : _movePower * (_nowState == ActionState.BackStep ? _minMulti : _maxMulti);
            }
        }

        // Converts the facing-relative speed to world x by the integer value of the facing.
        _movePower *= (int)_direction;
    }

    protected override void Gravity()
    {
        if (!_onGround)
        {
            // While airborne, 9.8 × gravityScale per second is subtracted from y velocity on each
            // step.
            float velocityY = Rigid.velocity.y - Time.deltaTime * Rigid.gravityScale * 9.8f;
            Rigid.velocity = new Vector3(Rigid.velocity.x, velocityY, 0.0f);
            return;
        }

        // Upward velocity is kept on the ground so a hop set in OtherSetting can lift off before
        // the ground contact ends.
        if (Rigid.velocity.y > 0)
        {
            return;
        }

        Rigid.velocity = new Vector3(Rigid.velocity.x, 0.0f, 0.0f);
        // On the ground, falling velocity is zeroed and the height is snapped to _onGroundY.
        PosY = _onGroundY;
    }

    // あたり判定
    protected override void CheckCollision()
    {
        // あたり判定の処理
        base.CheckCollision();
        // 壁とのあたり判定をしている場合
        if (Collider.IsTouchingLayers( _WALL_LAYER_MASK))
        {
            // Wall contact is detected by layer 8 touching this collider.
            _collidedWall = true;
        }
        else
        {
            _collidedWall = false;
        }
    }
    // 被ダメージ処理
    public override void AddDamage(int damage)
    {
        // A dash gives full immunity; against a wall damage still applies, and only the knockback
        // is skipped.
        if (isInvincible || _nowState == ActionState.FastMovement)
        {
            return;
        }

        base.AddDamage(damage);

        if (_collidedWall)
        {
            return;
        }
        // Knockback is 0.5 units opposite the facing value: with (int)_direction at 1 and x = 3, x
        // becomes 2.5.
        PosX = Position.x + -1.0f * (int)_direction * _KNOCK_BACK_RATE;
    }

    /// <summary>
    /// 上投げ方法
    /// </summary>
    private void CreateUpThrowObject()
    {
        GameObject throwObj = Instantiate(_throwObject);
        Vector3 pos = Position;
        pos.y = _THROW_OBJECT_Y;
        // The up throw spawns 2.4 units ahead of the facing at a fixed y of -1.25.
        pos.x += (int)_direction * _UP_THROW_OBJECT_X;
        throwObj.transform.position = pos;
        throwObj.GetComponent<ThrowObject>().SetDirection(_direction);

        SoundManager.Instance.PlaySE(_THROW_SE);
    }

    /// <summary>
    /// 下投げ方法
    /// </summary>
	private void CreateDownThrowObject()
    {
        GameObject throwObj = Instantiate(
            Resources.Load<GameObject>(_DIAGONALLY_THROW_OBJECT)
        );

        Vector3 pos = Position;
        // The diagonal throw spawns 0.6 units lower than the up throw and 1.6 units ahead.
        pos.y = _THROW_OBJECT_Y - 0.6f;
        pos.x += (int)_direction * _DIAGONALLY_THROW_OBJECT_X;
        throwObj.transform.position = pos;

        // Facing right gives -25° (down and forward); facing left gives 180 + 25 = 205° (down and
        // to the left). The same angle rotates the object about z and is passed to its
        // DiagonallyThrow component.
        float setDeg = 0.0f;
        if (_direction == Direction.Right)
        {
            setDeg = -_THROW_DEGREES;
        }
        else
        {
            setDeg = 180.0f + _THROW_DEGREES;
        }
        throwObj.transform.Rotate(new Vector3(0.0f, 0.0f, setDeg));
        throwObj.GetComponent<DiagonallyThrow>().SetDirection(setDeg);
        SoundManager.Instance.PlaySE(_THROW_SE);
    }

    /// <summary>
    /// 残像表示生成
    /// </summary>
    public void CreateFadeEffect()
    {
        if (_nowState != ActionState.FastMovement)
        {
            return;
        }

        // Afterimages spawn every frame only while the animator is in FastMovement, so a dash with
        // no trigger leaves none; each copies the current position and scale, including facing.
        if (!Animator.GetCurrentAnimatorStateInfo(0).IsName("FastMovement"))
        {
            return;
        }

        GameObject effect = Instantiate(Resources.Load<GameObject>("Prefab/Arabashiri_Fade"));
        effect.transform.position = Position;
        effect.transform.localScale = Scale;
    }
}
