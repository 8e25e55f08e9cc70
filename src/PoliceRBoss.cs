/*
 * Runs a melee boss as boolean phase flags stepped once per frame from Update. ChangeState starts
 * a cycle, AttackWait picks a catch, a club combo or a throw, and each phase hands over to back,
 * backAfterWait and idle again, sharing _waitTimer and _waitTime. FixedUpdate turns the flags into
 * a horizontal speed through ChangeMovePower. UpdateAnimator mirrors the flags into animator
 * parameters and reads the state speed back for the club and back timings.
 */
using System;
using UnityEngine;

public class PoliceRBoss : Enemy
{
    private const string _ATTACK_ANIM
        = "Animations/BUBUKI_PoliceRBoss/PoliceBossR@Attack";

    private const string _THROW_ANIM
        = "Animations/BUBUKI_PoliceRBoss/PoliceBossR@Throw";

    private        float        _damageWaitTime    = 1.0f;

    /// <summary>
    /// Attack and Back divide their waits by this, so at speed 2 a 0.6 s wait becomes 0.3 s.
    /// </summary>
    private        float        _animatorStateSpeed        = 1.0f;
    [SerializeField] private float _attackWaitTime    = 0.5f;
    private        float        _backAfterWaitTime = 0.5f;
    private        int          _maxAttackCount    = 1;

    [SerializeField]    private int _catchDamage = 2;
    private             float _timer;
    private             float _waitTimer;
    /// <summary>
    /// Reused by every phase as the idle limit, the catch window, the clip length or the retreat
    /// time. It starts at 0, so the first ChangeState outside scene loading starts a cycle at once.
    /// </summary>
    private             float _waitTime;
    private             float _invincibleTimer;

    private             bool _collidedWall;
    private             bool _gameQuit;
    private             int  _attackCount;
    public              bool attack;
    public              bool back;
    public              bool attackWait;
    public              bool backAfterWait;
    public              bool catchWait;
    public              bool throwAttack;
    public              bool isInvincible;
    public              float _maxInvincibleTime;

    private AnimationClip _attackAnimClip;
    private AnimationClip _throwAnimClip;
    private GameObject    _throwObject;

    private const         int _PLAYER_LAYER_MASK = 1024;
    /// <summary>
    /// 256 is bit 8, so CheckCollision reacts only to contacts on layer 8.
    /// </summary>
    private const         int _WALL_LAYER_MASK   = 256;
    private const         int _MAX_ATTACK_COUNT  = 3;
    private const         int _MIN_ATTACK_COUNT  = 1;
    private const         float _MAX_ATTACK_RANGE = 2f;
    private const         float _MOVE_POWER       = 7.0f;

    public enum AttackState
    {
        Catch,
        Club,
        Throw
    };

    void Start()
    {
        Initialize();
 
        InitializeMovePower(_MOVE_POWER);

        if (Manager.Instance.Round >= 1)
        {
            // Multiplies HP by 1.2 plus a tenth of the round and truncates. Round 1 turns 100 into
            // 130 and round 2 into 140; round 0 keeps the base value.
            HP = (int)((1.2f + Manager.Instance.Round / 10.0f) * HP);
        }

        _attackAnimClip = Resources.Load<AnimationClip>(_ATTACK_ANIM);
        _throwAnimClip = Resources.Load<AnimationClip>(_THROW_ANIM);
        _throwObject = Resources.Load<GameObject>("Prefab/Club");
        if (_attackAnimClip == null || _throwAnimClip == null || _throwObject == null)
        {
            Custom.Debug.Log("Data is null");
        }
    }

    private void Update()
    {
        if (Time.timeScale == 0)
        {
            return;
        }

        if (_player.IsDead)
        {
            // A dead player freezes the boss animator and stops all further logic and animator
            // updates.
            Animator.speed = 0;
            return;
        }

        if (!Manager.Instance.SceneLoad)
        {
            // Handlers run in this order and each checks its own flag, so a phase set earlier in
            // the list starts accumulating time in the same frame.
            BossDead<PoliceRBoss>();
            UpdateInvincibleTimer();
            ChangeState();
            CheckCollision();
            AttackWait();
            Attack();
            ThrowAttack();
            CatchWait();
            Catch();
            Back();
            BackAfterWait();
            CheckDirection();
        }
        // This runs even during scene loading, whenever the player is bound by something other
        // than this boss.
        if (!catchAttack && _player.bind)
        {
            CheckCatchManager();
        }
        UpdateAnimator();
    }

    private void FixedUpdate()
    {
        if (Time.timeScale == 0)
        {
            return;
        }
        ChangeMovePower();
        // Setting the whole velocity replaces any vertical speed each step; Gravity from Enemy
        // runs after that.
        Rigid.velocity = new Vector3(_movePower, 0, 0);
        Gravity();
    }

    private void OnDestroy()
    {
        _attackAnimClip = null;
        _throwAnimClip = null;
        _throwObject = null;

        // The clear screen appears only when HP is exactly 0 and the application is not shutting
        // down.
        if (!_gameQuit && HP == 0)
        {
            Instantiate(CommonObjects.GetResource("StageClear"));
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ground"))
        {
            _onGround = true;
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ground"))
        {
            _onGround = false;
        }
    }

    private void OnApplicationQuit()
    {
        _gameQuit = true;
    }

    private void ChangeState()
    {
        if (attack)
        {
            return;
        }
        if (back)
        {
            return;
        }
        if (attackWait)
        {
            return;
        }
        if (backAfterWait)
        {
            return;
        }
        if (catchAttack)
        {
            return;
        }
        if (catchWait)
        {
            return;
        }
        if (throwAttack)
        {
            return;
        }

        _waitTimer += Time.deltaTime;

        float distance = Mathf.Abs(Enemy._player.Position.x - Position.x);
        // A cycle starts when the player is within 2 units or the idle time rolled in
        // BackAfterWait has passed; both timers are cleared for AttackWait.
        if (distance <= _MAX_ATTACK_RANGE || _waitTimer >= _waitTime)
        {
            attackWait = true;
            _waitTimer = 0;
            _waitTime = 0;
        }
    }

    private void AttackWait()
    {
        if (!attackWait)
        {
            return;
        }

        _waitTimer += Time.deltaTime;
        if (_waitTimer < _attackWaitTime)
        {
            return;
        }
        attackWait = false;

        // Moves are chosen only after the serialized wind-up, 0.5 s by default.
        AttackState nextState = AttackStateSelector();
        switch (nextState)
        {
            case AttackState.Catch:
                catchWait = true;
                _waitTime = UnityEngine.Random.Range(0.6f, 1.0f);
                break;

            case AttackState.Club:
                attack = true;
                // Integer Random.Range excludes its upper bound, hence the +1, giving 1 to 3
                // swings, each one clip length long.
                _maxAttackCount = UnityEngine.Random.Range(_MIN_ATTACK_COUNT, _MAX_ATTACK_COUNT + 1);
                _waitTime = _attackAnimClip.length;
                break;

            case AttackState.Throw:
                throwAttack = true;
                _waitTime = _throwAnimClip.length;
                break;

            default:
                break;
        }
        _waitTimer = 0;
    }

    private void Attack()
    {
        if (!attack)
        {
            return;
        }

        _waitTimer += Time.deltaTime;
        if (_waitTimer < _waitTime * (1 / _animatorStateSpeed))
        {
            return;
        }

        _attackCount++;
        // The timer restarts for each remaining swing. With 3 swings the phase lasts three clip
        // lengths, then back follows with a 0.2 s retreat.
        if (_maxAttackCount > _attackCount)
        {
            _waitTimer = 0;
            return;
        }

        attack = false;
        back = true;
        _waitTimer = 0;
        _waitTime = 0.2f;
        _attackCount = 0;
    }

    private void ThrowAttack()
    {
        if (!throwAttack)
        {
            return;
        }

        _waitTimer += Time.deltaTime;
        if (_waitTimer < _waitTime)
        {
            return;
        }
        throwAttack = false;
        back = true;
        _waitTimer = 0;
        _waitTime = 0.3f;
    }

    private void CatchWait()
    {
        if (!catchWait)
        {
            return;
        }

        _timer += Time.deltaTime;
        // A catch needs real contact while the player is not in rocketPunch. The boss registers
        // with CatchManager and binds the player, and Catch then deals damage.
        if (_collidedPlayer && !_player.rocketPunch)
        {
            CatchManager.Instance.catchEnemies.Add(this);
            catchWait = false;
            catchAttack = true;
            _player.bind = true;
            _timer = 0;
            return;
        }
        // With no contact inside the 0.6 to 1.0 s window, the boss moves on to BackAfterWait. That
        // phase times against _backAfterWaitTime, which holds the value from the last Back, or 0.5
        // initially.
        if (_timer < _waitTime)
        {
            return;
        }
        _timer = 0;
        _waitTimer = 0;
        _waitTime = 0.3f;
        catchWait = false;
        backAfterWait = true;
    }

    private void Catch()
    {
        if (!catchAttack)
        {
            return;
        }

        _timer += Time.deltaTime;
        if (_timer >= _damageWaitTime)
        {
            // Subtracting keeps the overshoot so ticks stay one per second. For example, at 1.03 s
            // the player takes 2 damage and 0.03 s carries over.
            _timer -= _damageWaitTime;
            _player.AddDamage(_catchDamage);
        }
    }

    private void Back()
    {
        if (!back)
        {
            return;
        }

        _waitTimer += Time.deltaTime;
        if (_waitTimer < _waitTime * (1 / _animatorStateSpeed))
        {
            return;
        }
        // The retreat lasts _waitTime: 0.2 after clubs, 0.3 after a throw, 0.5 after Release,
        // scaled by state speed. A 0.5 to 0.8 s pause follows.
        back = false;
        backAfterWait = true;
        _backAfterWaitTime = UnityEngine.Random.Range(0.5f, 0.8f);
        _waitTimer = 0;
    }

    private void BackAfterWait()
    {
        if (!backAfterWait)
        {
            return;
        }

        _waitTimer += Time.deltaTime;
        if (_waitTimer < _backAfterWaitTime)
        {
            return;
        }
        backAfterWait = false;
        _waitTimer = 0.0f;
        // This rolls the idle time that ChangeState compares against.
        _waitTime = UnityEngine.Random.Range(0.1f, 0.4f);
    }

    private void UpdateAnimator()
    {
        // movement is 0 while attacking, waiting or loading. Back, catch and throw phases still
        // report 1, and ChangeMovePower decides the real speed.
        bool isMove = !attack && !backAfterWait && !attackWait && !Manager.Instance.SceneLoad;
        Animator.SetBool("attack", attack);
        Animator.SetBool("catch", catchAttack);
        Animator.SetBool("catchWait", catchWait);
        Animator.SetBool("throw", throwAttack);
        Animator.SetFloat("movement", isMove ? 1 : 0);
        _animatorStateSpeed = Animator.GetCurrentAnimatorStateInfo(0).speed;
    }

    protected override void CheckCollision()
    {
        base.CheckCollision();
        if (Collider.IsTouchingLayers(_WALL_LAYER_MASK))
        {
            _collidedWall = true;
        }
        else
        {
            _collidedWall = false;
        }
    }

    AttackState AttackStateSelector()
    {
        // Beyond 5 units the boss always throws. Closer in, a roll of 0 to 9 gives a catch on 0 to
        // 3 (40%) and a club combo otherwise (60%).
        float distance = Position.x;
        distance -= Enemy._player.Position.x;
        distance = Mathf.Abs(distance);
        if (distance > 5f)
        {
            return AttackState.Throw;
        }

        int r = UnityEngine.Random.Range(0, 10);
        if (r < 4)
        {
            return AttackState.Catch;
        }

        return AttackState.Club;
    }

    private void CheckDirection()
    {
        // The boss turns only when the player is strictly on the other side; an equal x keeps the
        // current facing.
        if (Position.x > Enemy._player.Position.x && _direction == Direction.Right)
        {
            _direction = Direction.Left;
            Scale = new Vector2(-Mathf.Abs(Scale.x), Scale.y);
        }
        else if (Position.x < Enemy._player.Position.x && _direction == Direction.Left)
        {
            _direction = Direction.Right;
            Scale = new Vector2(Mathf.Abs(Scale.x), Scale.y);
        }
        if (_direction == 0)
        {
            _direction = Direction.Right;
        }
    }

    private void UpdateInvincibleTimer()
    {
        if (!isInvincible)
        {
            return;
        }
        _invincibleTimer += Time.deltaTime;
        if (_invincibleTimer > _maxInvincibleTime)
        {
            _invincibleTimer = 0.0f;
            isInvincible = false;
        }
    }

    protected override void ChangeMovePower()
    {
        if (Manager.Instance.SceneLoad)
        {
            _movePower = 0;
            return;
        }

        // Uses the player's input direction on the ground and its jump direction in the air.
        Direction playerDirection = (Enemy._player.onGround) ? Enemy._player.Horizontal : Enemy._player.JumpDirection;
        if (_collidedPlayer)
        {
            // Against a player moving the other way, the boss copies the player's world x
            // velocity. It returns before the facing multiplication, so it is pushed along.
            if (playerDirection != _direction && playerDirection != 0)
            {
                _movePower = Enemy._player.Rigid.velocity.x;
                return;
            }
            else if (catchWait && playerDirection == 0)
            {
                _movePower = 0.0f;
                return;
            }
        }

        if (_collidedWall && back)
        {
            _movePower = 0.0f;
            return;
        }

        // Speed relative to facing: 0 in stop or attack phases, full backward in back, otherwise
        // full forward.
        if (_stop || attackWait || backAfterWait || attack || catchAttack || throwAttack)
        {
            _movePower = 0;
        }
        else if (back)
        {
            _movePower = -1 * _maxMovePower;
        }
        else
        {
            _movePower = _maxMovePower;
        }

        if (Enemy._player.IsScroll)
        {
            // During scrolling with the player moving the boss's way, a stop becomes full backward
            // and other speeds scale by _minMulti. Moving against it, a stop becomes full forward
            // and others scale by _maxMulti.
            if (playerDirection == _direction)
            {
                _movePower = (_movePower == 0) ? -1 * _maxMovePower : _movePower * _minMulti;
            }
            else if (playerDirection != _direction && playerDirection != 0)
            {
                _movePower = (_movePower == 0) ? _maxMovePower : _movePower * _maxMulti;
            }
        }
        // The sign of the direction value turns the facing-relative speed into world x.
        _movePower *= (int)_direction;
    }

    public override void AddDamage(int damage)
    {
        if (isInvincible)
        {
            return;
        }

        base.AddDamage(damage);
        if (catchAttack || catchWait || _collidedWall)
        {
            return;
        }
        // Knockback of 0.8 units away from the facing direction, skipped while catching, waiting
        // to catch or touching a wall.
        PosX = Position.x + (-1 * (int)_direction) * 0.8f;
    }

    public override void Release()
    {
        base.Release();
        _timer = 0;
        _waitTime = 0.5f;
        catchAttack = false;
        back = true;
    }

    public void CreateThrowObject()
    {
        GameObject obj = Instantiate(_throwObject);
        Vector3 pos = Position;
        // The projectile spawns at the boss's x at a fixed height and flies in the facing
        // direction.
        pos.y = -1.35f;
        obj.transform.position = pos;
        obj.GetComponent<ThrowObject>().SetDirection(_direction);
        SoundManager.Instance.PlaySE("03_Boomerang");
    }
}
