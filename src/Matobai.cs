/*
 * A boss enemy that works through a serialized list of states in a loop: wait, step forward or
 * back, throw, melee attack, and push back from a wall. Start and StateTimer both run the same
 * setup chain for a new state: duration, end condition, one-off physics and attack count, then the
 * animator trigger. Update ticks invincibility, wall contact, facing and the end-condition check,
 * and FixedUpdate turns the current state into a signed horizontal speed and applies hand-rolled
 * gravity. _attackCount is shared by OtherSetting, SubAttackCount, the animator and the end
 * condition. A fake variant takes its own death path.
 */
using UnityEngine;
using System;

public class Matobai : Enemy {
    /// <summary>
    /// Each value's integer is an index into _stateTimes, so reordering the enum changes which
    /// duration each state reads.
    /// </summary>
    public enum State {
        Wait,
        FrontStep,
        BackStep,
        ThrowAttack,
        Attack,
        PushBackAttack
    }
    #region Resource path

    private const string _PUSH_BACK_ANIM = "Animations/Matobai/Matobai@PushBackAttack";
    private const string _DIAGONALLY_OBJECT = "Prefab/DiagonallyBullet";
    private const string _THROW_OBJECT = "Prefab/Bullet";

    #endregion Resource path

    #region Amount necessary for operation

    /// <summary>
    /// Bitmask for layer 8, checked against the collider in CheckCollision to set _collidedWall.
    /// </summary>
    private const int _WALL_LAYER_MASK = 1 << 8;
    private const int _MAX_ATTACK_COUNT = 3;
    private const int _MIN_ATTACK_COUNT = 1;

    private const float _MOVE_POWER = 10;
    private const float _STEP_MOVE_POWER_RATE = 1.2f;
    /// <summary>
    /// The Y values replace the spawn height outright rather than offsetting it, while the X value
    /// is added ahead of the boss in its facing direction.
    /// </summary>
    private const float _THROW_OBJECT_Y = -1.05f;
    private const float _DOWN_THROW_OBJECT_Y = -2.02f;
    private const float _THROW_OBJECT_X = 1.9f;
    /// <summary>
    /// World units the boss is shoved back, away from its facing, on each damaging hit.
    /// </summary>
    private const float _KNOCK_BACK_RATE = 0.5f;

    private const string _THROW_SE = "06_Knife";

    #endregion

    #region Visual

    public bool isInvincible;
    /// <summary>
    /// Seconds isInvincible stays set before UpdateInvincibleTimer clears it.
    /// </summary>
    public float _maxInvincibleTime;

    [SerializeField, Range(0.0f, 5.0f)]
    private float _stepVelocityY = 3.0f;
    [SerializeField]
    private State[] _statePattern = Common.CreateArray<State>(_MAX_ATTACK_COUNT, State.Wait);
    [SerializeField, Range(0, 10)]
    private float _attackLangeMax;
    [SerializeField]
    private float[] _stateTimes = Common.CreateArray<float>(Enum.GetNames(typeof(State)).Length, 1.0f);

    #endregion Visual

    #region Check state

    /// <summary>
    /// Counts down every Update, but only the Wait and PushBackAttack end conditions read it.
    /// </summary>
    private float _stateTimer;
    private float _invincibleTimer;
    private bool _collidedWall = false;
    private bool _gameQuit;
    /// <summary>
    /// Stays false until the first ground contact, so the step-landing check never runs before the
    /// boss has landed once.
    /// </summary>
    private bool _init = false;
    private bool _deadAnimation = false;
    [SerializeField]
    private bool _isFake = false;

    #endregion Check state

    #region For Valiables

    /// <summary>
    /// Throws or attacks left in the current state; reaching 0 ends ThrowAttack and Attack.
    /// </summary>
    private int _attackCount;
    /// <summary>
    /// Starts at -1 so the first UpdateStateIndex lands on entry 0.
    /// </summary>
    private int _stateIndex;
    [SerializeField]
    private State _nowState;

    #region Resource

    private GameObject _throwObject = null;
    private GameObject _downThrowObject = null;
    private GameObject _shootEffect = null;

    #endregion Resource

    /// <summary>
    /// Never allows a change until SetChangeQualification replaces it in Start.
    /// </summary>
    private Func<bool> _changeQualification = () => { return false; };

    #endregion For Valiables

    #region Init and Destroy

    private void Start() {
        Initialize();
        this.InitializeMovePower(_MOVE_POWER);

        _throwObject = Resources.Load<GameObject>(_THROW_OBJECT);
        _downThrowObject = Resources.Load<GameObject>(_DIAGONALLY_OBJECT);
        _shootEffect = Resources.Load<GameObject>("Prefab/BulletShootEffect");

        // Wait is fixed at 0.35 s whatever the inspector holds, and PushBackAttack lasts exactly
        // as long as its clip.
        _stateTimes[(int)State.Wait] = 0.35f;
        _stateTimes[(int)State.PushBackAttack] = Resources.Load<AnimationClip>(_PUSH_BACK_ANIM).length;

        // The first state is always Wait, not _statePattern[0]; the first transition then moves to
        // entry 0.
        _stateIndex = -1;
        _nowState = State.Wait;
        SetStateTime();
        SetChangeQualification();
        this.OtherSetting();
        SetAnimatorTrigger();
    }

    private void Update() {
        if(Time.timeScale == 0) {
            return;
        }

        // Freezes the boss's animation in place once the player has died.
        if(_player.IsDead) {
            this.Animator.speed = 0;
            return;
        }

        if(!Manager.Instance.SceneLoad) {
            BossDead<Matobai>();

            if(this.IsDead()) {
                return;
            }

            UpdateInvincibleTimer();
            this.CheckCollision();
            this.CheckDirection();
            this.StateTimer();
        }
    }

    private void FixedUpdate() {
        if(Time.timeScale == 0) {
            return;
        }

        this.ChangeMovePower();
        // Only X is driven here; the current Y velocity is kept so jumps and gravity carry on.
        this.Rigid.velocity = new Vector3(this._movePower, Rigid.velocity.y);
        this.Gravity();
    }

    private void OnDestroy() {
        _throwObject = null;
        _downThrowObject = null;
        _shootEffect = null;

        // OnDestroy also runs when the application quits, so the flag stops the stage-clear object
        // from spawning then; HP must be exactly 0.
        if(!_gameQuit && this.HP == 0) {
            Instantiate(CommonObjects.GetResource("StageClear"));
        }
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        if(collision.gameObject.CompareTag("Ground")) {
            this._onGround = true;
            // Once landed before, touching ground while still in the Step animation and falling
            // ends the step animation.
            if(_init)
                if(Animator.GetCurrentAnimatorStateInfo(0).IsName("Step"))
                    if(Rigid.velocity.y < 0) {
                        Animator.SetTrigger("stepEnd");
                    }

            if(!_init) {
                _init = true;
            }
        }
    }

    private void OnCollisionExit2D(Collision2D collision) {
        if(collision.gameObject.CompareTag("Ground")) {
            this._onGround = false;
        }
    }

    private void OnApplicationQuit() {
        this._gameQuit = true;
    }

    #endregion init and destroy

    #region Control

    #region Status

    private void StateTimer() {
        _stateTimer -= Time.deltaTime;

        if(!_changeQualification()) {
            return;
        }

        // _attackCount is cleared before setup so states that never set it, such as Wait, start at
        // 0; the calls below must stay in this order because the condition depends on the new
        // state and OtherSetting sets the count that SetAnimatorTrigger reads.
        this._stateTimer = 0;
        _attackCount = 0;
        this.UpdateStateIndex();
        this.SetStateTime();
        this.SetChangeQualification();
        this.OtherSetting();
        this.SetAnimatorTrigger();
    }

    private void UpdateStateIndex() {
        // With three entries, index 2 becomes 3, which wraps to 0.
        var nextIndex = this._stateIndex + 1;

        if(nextIndex >= this._statePattern.Length) {
            nextIndex = 0;
        }

        this._stateIndex = nextIndex;
        this._nowState = this._statePattern[_stateIndex];
    }

    private void SetStateTime() {
        // A real boss's push-back from the wall lasts half its configured time; every other
        // state gets its full configured duration.
        if(!_isFake && this._nowState == State.PushBackAttack && this._collidedWall) {
            _stateTimer = this._stateTimes[(int)_nowState] / 2;
            return;
        }

        _stateTimer = _stateTimes[(int)_nowState];
    }

    private void SetAnimatorTrigger() {

        switch(_nowState) {
            case State.Wait:
                return;
            case State.ThrowAttack:
                // One throw uses the diagonal downward throw; two or three use the straight throw.
                if(_attackCount <= 0) {
                    return;
                }

                if(_attackCount == 1) {
                    Animator.SetTrigger("downThrow");
                } else {
                    Animator.SetTrigger("throw");
                }

                break;
            case State.FrontStep:
                // The same 2.5 distance check in OtherSetting skips the jump too, so velocity.y
                // can stay 0 and the step's end condition can hold at once.
                if(this.IsPlayerNearerThan(2.5f)) {
                    return;
                }

                Animator.ResetTrigger("stepEnd");
                Animator.SetTrigger("step");
                break;
            case State.BackStep:
                if(this.IsPlayerFarerThan(5.0f)) {
                    return;
                }

                Animator.ResetTrigger("stepEnd");
                Animator.SetTrigger("step");
                break;
            case State.PushBackAttack:
                // Without wall contact no animation plays, though the state still lasts its full
                // timer.
                if(!this._collidedWall) {
                    return;
                }

                Animator.SetTrigger("pushBackAttack");
                break;
        }
    }

    private void CheckDirection() {
        // Facing is frozen during the push-back so it cannot turn mid-attack.
        if(this._nowState == State.PushBackAttack) {
            return;
        }

        // Direction is cast to its integer (Left is -1, Right is 1, judging by the wall-side cast)
        // for the animator, and the X scale sign is set to match.
        if(this.IsPlayerToLeft() && this._direction != Direction.Left) {
            this._direction = Direction.Left;
            this.Animator.SetFloat("dir", (int)this._direction);

            this.Scale = new Vector2(-Mathf.Abs(this.Scale.x), this.Scale.y);
        } else if(this.IsPlayerToRight() && this._direction != Direction.Right) {
            this._direction = Direction.Right;
            this.Animator.SetFloat("dir", (int)this._direction);

            this.Scale = new Vector2(Mathf.Abs(this.Scale.x), this.Scale.y);
        }
    }

    private void OtherSetting() {
        switch(this._nowState) {
            case State.Wait:
                // Entering Wait ends a step animation that is still playing.
                if(Animator.GetCurrentAnimatorStateInfo(0).IsName("Step")) {
                    Animator.SetTrigger("stepEnd");
                }
                return;
            case State.ThrowAttack:

                // Integer Random.Range excludes its maximum, so 3 or 4 of 0–4 gives a 2-in-5
                // chance of 2 or 3 throws; otherwise 1.
                if(UnityEngine.Random.Range(0, 5) > 2) {
                    _attackCount = UnityEngine.Random.Range(2, 4);
                } else {
                    _attackCount = 1;
                }

                Animator.SetInteger("attackCount", _attackCount);
                break;
            case State.Attack:
                // When the player is out of range the count stays 0, so the Attack end condition
                // fires on the next Update.
                if(this.IsPlayerFarerThan(this._attackLangeMax)) {
                    return;
                }

                _attackCount = 1;
                Animator.SetInteger("attackCount", 1);
                break;
            case State.FrontStep:
                if(this.IsPlayerNearerThan(2.5f)) {
                    return;
                }

                // The upward velocity starts the step; ChangeMovePower adds horizontal speed only
                // while Y velocity is nonzero.
                this.Rigid.velocity = new Vector2(this.Rigid.velocity.x, _stepVelocityY);
                break;
            case State.BackStep:
                if(this.IsPlayerFarerThan(5.0f)) {
                    return;
                }

                this.Rigid.velocity = new Vector2(this.Rigid.velocity.x, _stepVelocityY);
                break;
            case State.PushBackAttack:
                return;
        }
    }

    #endregion Status

    private bool IsStateEndTime() {
        return this._stateTimer <= 0;
    }

    private void SetChangeQualification() {
        switch(_nowState) {
            case State.Wait:
                this._changeQualification = () => {
                    return IsStateEndTime();
                };
                break;
            case State.ThrowAttack:
                this._changeQualification = () => {
                    return this._attackCount <= 0;
                };
                break;
            case State.Attack:
                this._changeQualification = () => {
                    // Attack also ends early once the player is more than 4.5 away.
                    return this._attackCount <= 0 || this.IsPlayerFarerThan(4.5f);
                };
                break;
            case State.FrontStep:
            case State.BackStep:
                this._changeQualification = () => {
                    // Ends on landing, when Gravity has pinned the Y velocity to exactly 0.
                    return Rigid.velocity.y == 0;
                };
                break;
            case State.PushBackAttack:
                this._changeQualification = () => {
                    return IsStateEndTime();
                };
                break;
        }
    }

    private void UpdateInvincibleTimer() {
        if(!this.isInvincible) {
            return;
        }

        this._invincibleTimer += Time.deltaTime;
        // The timer resets to 0 so the next invincibility period starts fresh.
        if(_invincibleTimer > _maxInvincibleTime) {
            _invincibleTimer = 0;
            this.isInvincible = false;
        }
    }

    #endregion Control

    #region Move

    protected override void ChangeMovePower() {
        if(Manager.Instance.SceneLoad) {
            this._movePower = 0;
            return;
        }

        if(this.IsDead()) {
            this._movePower = 0;
            this.Rigid.velocity = Vector2.zero;
            return;
        }

        // 初段をプレイヤーの方向を向いて攻撃したいので、地面にいない時のみ空中での方向を向く。
        Direction playerDirection
            = _player.onGround ? _player.Horizontal : _player.JumpDirection;

        // Playerと衝突している時
        if(this._collidedPlayer) {
            // Playerがこちらに向かっているとき
                // Playerがノックバック状態ではないときのみ
            if(playerDirection != this._direction && playerDirection != Direction.None && !_player.pushBack) {
                // While the player walks into the boss, the boss takes on the player's X velocity
                // and is pushed along.
                this._movePower = _player.Rigid.velocity.x;

                if(_collidedWall) {
                    // x座標が0以下のとき方向はLeft
                    Direction collidedWallDirection = (Direction)((this.Position.x > 0) ? 1 : -1);
                    // A back step moves against the facing, so facing away from the wall means
                    // moving into it; a front step moves into it when facing it. Either way the
                    // boss is stopped.
                    if(this._nowState == State.BackStep && this._direction != collidedWallDirection ||
                        this._nowState == State.FrontStep && this._direction == collidedWallDirection) {
                        this._movePower = 0;
                    }
                }
                return;
            }
            // こちらに向かっていないとき
            else if(playerDirection == Direction.None && this._nowState == State.FrontStep) {
                this._movePower = 0;
                return;
            }
        }

        // プレイヤーの方向から壁の位置が異なる場合、止める。
        if(_collidedWall) {
            // x座標が0以下のとき方向はLeft
            Direction collidedWallDirection = (Direction)((this.Position.x > 0) ? 1 : -1);
            if(this._nowState == State.BackStep && this._direction != collidedWallDirection ||
                this._nowState == State.FrontStep && this._direction == collidedWallDirection) {
                this._movePower = 0;
                return;
            }
        }

        // Last frame's speed is signed already and is not kept, so a step on the ground stands.
        this._movePower = 0;

        // 止まる時
        if(this._stop || this._nowState == State.ThrowAttack || this._nowState == State.Wait ||
            this._nowState == State.Attack || this._nowState == State.PushBackAttack) {
            this._movePower = 0;
        }
        else {
            // StepをしててまだStep中の場合はmovePowerを上げる
            if(this._nowState == State.BackStep && this.Rigid.velocity.y != 0) {
                _movePower = -_maxMovePower * _STEP_MOVE_POWER_RATE;
            }
            else if(this._nowState == State.FrontStep && this.Rigid.velocity.y != 0) {
                _movePower = _maxMovePower * _STEP_MOVE_POWER_RATE;
            }
        }

        // Playerが移動中のとき
        if(_player.IsScroll) {
            if(playerDirection == this._direction) {
                this._movePower = 
                    this._movePower == 0 ? 
                    -_maxMovePower : _movePower * (this._nowState == State.BackStep ? _maxMulti : _minMulti);
            } 
            else if(playerDirection != this._direction && playerDirection != Direction.None) {
                this._movePower =
                    this._movePower == 0 ? _maxMovePower : _movePower * (this._nowState == State.BackStep ? _minMulti : _maxMulti);
            }
        }

        // Applies the facing sign, so facing Left (-1) with a speed of 12 gives -12.
        this._movePower *= (int)this._direction;
    }

    protected override void Gravity() {
        if(!this._onGround) {
            // Adds gravity by hand each physics step: 9.8 times gravityScale per second while
            // airborne.
            var yVelocity = Rigid.velocity.y - Time.deltaTime * Rigid.gravityScale * 9.8f;
            this.Rigid.velocity = new Vector3(
                this.Rigid.velocity.x, yVelocity, 0.0f);
        } else {
            // Upward velocity on the ground is left alone so a step jump set in OtherSetting can
            // leave the ground.
            if(this.Rigid.velocity.y > 0) {
                return;
            }

            this.Rigid.velocity = new Vector3(this.Rigid.velocity.x, 0);
            // Landing zeroes Y velocity and snaps the height to _onGroundY.
            this.PosY = this._onGroundY;
        }
    }

    protected override void CheckCollision() {
        base.CheckCollision();
        this._collidedWall = this.Collider.IsTouchingLayers(_WALL_LAYER_MASK) ? true : false;
    }

    public override void AddDamage(int damage) {
        // Invincible hits are dropped entirely: no damage and no knock-back.
        if(isInvincible) {
            return;
        }

        base.AddDamage(damage);

        if(this._collidedWall) {
            return;
        }

        // Shoved 0.5 opposite the facing; at x = 3 facing Right this gives 2.5. Skipped against a
        // wall so the boss is not pushed into it.
        this.PosX = this.Position.x + -1.0f * (int)this._direction * _KNOCK_BACK_RATE;
    }

    #endregion Move

    #region Boss dead

    protected override void BossDead<T>() {
        if(_isFake) {
            // The fake plays its death once: _deadAnimation guards against repeats, and disabling
            // this component stops Update and FixedUpdate.
            if(IsDeada() && !_deadAnimation) {
                this.Animator.SetTrigger("dead");
                this.gameObject.GetComponent<Matobai>().enabled = false;
                this.Collider.isTrigger = true;
                _deadAnimation = true;
                this.Rigid.velocity = Vector2.zero;
            }
        } else {
            base.BossDead<Matobai>();
        }
    }

    #endregion

    #region Attack

    private void CreateThrowObject() {
        var effect = Instantiate(_shootEffect);
        // Bullet and effect share the spawn point, and the effect's X scale is flipped to the
        // facing.
        var obj = Instantiate(_throwObject);
        var pos = this.Position;
        pos.y = _THROW_OBJECT_Y;
        pos.x += (int)_direction * _THROW_OBJECT_X;
        obj.transform.position = pos;
        effect.transform.position = pos;
        obj.GetComponent<ThrowObject>().SetDirection(_direction);
        var scale = effect.transform.localScale;
        effect.transform.localScale = new Vector2(scale.x * (int)_direction, scale.y);
        SoundManager.Instance.PlaySE(_THROW_SE);
    }

    private void CreateDownThrowObject() {
        var effect = Instantiate(_shootEffect);
        var obj = Instantiate(_downThrowObject);
        var pos = this.Position;
        pos.y = _DOWN_THROW_OBJECT_Y;
        pos.x += (int)this._direction * _THROW_OBJECT_X;
        obj.transform.position = pos;
        effect.transform.position = pos;

        // The two angles mirror each other across the vertical (180 − (−12) = 192), so a left
        // throw mirrors a right one.
        int angle = _direction == Direction.Left ? 192 : -12;
        obj.GetComponent<DiagonallyBullet>().SetDirection(angle);
        var scale = effect.transform.localScale;
        effect.transform.localScale = new Vector2(scale.x * (int)_direction, scale.y);
        SoundManager.Instance.PlaySE(_THROW_SE);
    }

    /// <summary>
    /// The count never goes below 0; the animator gets the new value, and 0 ends ThrowAttack or
    /// Attack on the next Update.
    /// </summary>
    public void SubAttackCount() {
        if(_attackCount > 0)
            _attackCount--;
        Animator.SetInteger("attackCount", _attackCount);
    }

    #endregion Attack

    #region Effect

    public void CreateSmoke() {
        var obj = Instantiate(Resources.Load<GameObject>("Prefab/Smoke"));
        obj.transform.position = Position;
    }

    public void FakeDead() {
        // The Dead component gets +1 when the player is left of the boss, otherwise -1.
        var dir = (_player.Position.x < this.Position.x) ? 1 : -1;
        this.gameObject.AddComponent<Dead>();
        this.gameObject.GetComponent<Dead>().direction = dir;
        // The fake awards _minScore, shows it as a popup and clears the boss-battle flag.
        Manager.Instance.AddScore(this._minScore);
        CreateScorePopUp(this._minScore);
        Manager.Instance.BossBattle = false;
        SoundManager.Instance.PlaySE("04_Dead");
    }

    #endregion Effect

    #region Animation Event

    private void SwingSE() {
        SoundManager.Instance.PlaySE("15_SwingTheBat");
    }

    private void KickStep() {
        // Moves 1.59 forward in the facing direction, but only if the result stays within -10 to
        // _MOVE_POWER (10); at x = 9 facing Right, 10.59 is rejected.
        var stepPower = 1.59f;
        var x = this.Position.x + (int)this._direction * stepPower;
        if(x < -10 || x > _MOVE_POWER) {
            return;
        }

        this.PosX = x;
    }

    private void KickEnd() {
        // The negative step moves 0.63 back against the facing, within the same X bounds as
        // KickStep.
        var stepPower = -0.63f;
        var x = this.Position.x + (int)this._direction * stepPower;
        if(x < -10 || x > _MOVE_POWER) {
            return;
        }

        this.PosX = x;
    }

    #endregion Animation Event
}
