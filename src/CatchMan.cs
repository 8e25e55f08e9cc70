/*
 * Controls a grabbing enemy that walks toward the player and, after 0.2 s of unbroken contact,
 * binds the player and deals damage every 0.9 s while the bind holds. A grabber adds itself to
 * CatchManager when it latches on. CheckCatchManager runs when this enemy's grab and the player's
 * bind disagree, and on destruction. In a boss battle, non-boss instances escape and let go
 * instead of advancing.
 */
using UnityEngine;

/// <summary>
/// 敵 ガエルマンの制御
/// </summary>
public class CatchMan : Enemy
{
    /// <summary>移動力</summary>
    private const float _MOVE_POWER = 8.0f;

    /// <summary>最大経過時間</summary>
    private const float _MAX_ELAPSE_TIME = 0.9f;

    /// <summary>可能になるまでの待機時間</summary>
    private const float _CATCH_WAIT_TIME = 0.2f;

    /// <summary>経過時間</summary>
    private float _elapseTime;

    /// <summary>攻撃可能になるまでの待機時間</summary>
    private float _catchWaitTimer;

    /// <summary>捕獲攻撃のダメージ量</summary>
    [SerializeField]
    private int _catchDamage = 1;

    /// <summary>
    /// 起床時
    /// </summary>
    private void Start()
    {
        Initialize();
        InitializeMovePower(_MOVE_POWER);

        _elapseTime = 0.0f;
        catchAttack = false;
        // A boss instance on round 1 or later starts with 7 HP.
        if (IsBoss && Manager.Instance.Round >= 1)
        {
            HP = 7;
        }
    }

    /// <summary>
    /// 生成されたとき
    /// </summary>
    private void Update()
    {
        // These run before the scene-load check, so death, animator values, collision and the
        // contact timer update even during a load.
        this.Dead<CatchMan>();
        UpdateAnimator();
        CheckCollision();
        CatchWait();

        if (Manager.Instance.SceneLoad)
        {
            Animator.speed = 0;
            return;
        }
        Animator.speed = 1;

        // Non-boss grabbers skip grab logic during a boss battle; FixedUpdate makes them escape
        // instead.
        if (Manager.Instance.BossBattle && !_boss)
        {
            return;
        }

        if (!IsCatchWait()
            && _collidedPlayer
            && !catchAttack
            && !_player.rocketPunch)
        {
            // No grab starts during a rocket punch or while the player punches in midair; a punch
            // on the ground does not prevent it.
            if (!_player.punch || _player.onGround)
            {
                _player.bind = true;
                catchAttack = true;
                _stop = true;
                CatchManager.Instance.catchEnemies.Add(this);
            }
        }

        // Damage continues only while both this grab and the player's bind hold; a mismatch either
        // way goes to CheckCatchManager.
        if (catchAttack && _player.bind)
        {
            CatchAttack();
        }
        else if ((!catchAttack && _player.bind)
            || (catchAttack && !_player.bind))
        {
            CheckCatchManager();
        }
    }

    /// <summary>
    /// 固定フレーム
    /// </summary>
    private void FixedUpdate()
    {
        if (_player.IsDead)
        {
            Rigid.velocity = Vector3.zero;
            return;
        }

        if (Manager.Instance.BossBattle && !_boss)
        {
            Escape();

            if (catchAttack)
            {
                Release();
            }
        }
        else
        {
            ChangeMovePower();
            Rigid.velocity = new Vector3(_movePower, 0.0f, 0.0f);
        }

        Gravity();
    }

    /// <summary>
    /// ガエルマンが消える瞬間
    /// </summary>
    private void OnDestroy()
    {
        CheckCatchManager();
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
    /// プレイヤーと触れてから攻撃までの待機時間
    /// </summary>
    private void CatchWait()
    {
        // Counts only while touching and not yet grabbing; losing contact resets it, so the 0.2 s
        // must be unbroken.
        if (_collidedPlayer && !catchAttack)
        {
            _catchWaitTimer += Time.deltaTime;
        }
        else
        {
            _catchWaitTimer = 0;
        }
    }
    /// <summary>
    /// 待機時間中か
    /// </summary>
    /// <returns>待機中</returns>
    private bool IsCatchWait()
    {
        return _catchWaitTimer < _CATCH_WAIT_TIME;
    }

    /// <summary>
    /// 各アニメーター更新
    /// </summary>
    private void UpdateAnimator()
    {
        Animator.SetBool("attack", catchAttack);
        Animator.SetFloat("movement", _stop || Manager.Instance.SceneLoad ? 0 : 1);
        Animator.SetFloat("distance", CanHandUp() ? 1 : 0);
    }

    /// <summary>
    /// 捕獲攻撃
    /// 経過時間に合わせて、ダメージ
    /// </summary>
    private void CatchAttack()
    {
        _elapseTime += Time.deltaTime;

        // 経過時間が最大を超えた場合
        if (_elapseTime > _MAX_ELAPSE_TIME)
        {
            // At 60 fps the total passes 0.9 after about 55 frames; then 1 damage is dealt and the
            // timer restarts from zero, dropping any overshoot.
            _player.AddDamage(_catchDamage);
            _elapseTime = 0.0f;
        }
    }

    /// <summary>
    /// プレイヤーの手が届く範囲
    /// </summary>
    /// <returns>届く範囲</returns>
    private bool CanHandUp()
    {
        float distance = Mathf.Abs(Position.x - _player.Position.x);
        if (distance < 8)
        {
            return true;
        }
        return false;
    }

    protected override void ChangeMovePower()
    {
        // シーン遷移中は止まる
        if (Manager.Instance.SceneLoad)
        {
            _movePower = 0.0f;
            return;
        }

        // A bound player in the air counts as not pushing, so jump direction is ignored while
        // bound.
        Direction playerDir = _player.onGround
                            ? _player.Horizontal
                            : _player.bind
                              ? Direction.None
                              : _player.JumpDirection;

        // プレイヤーと触れているか
        if (_collidedPlayer)
        {
            //プレイヤーの向きが異なる場合
            if (playerDir != _direction
                && playerDir != Direction.None)
            {
                _movePower = _player.Rigid.velocity.x;
                return;
            }
            // プレイヤーが止まっている場合
            if (playerDir == Direction.None)
            {
                // A still player stops this enemy while they touch, grab or not.
                _movePower = 0.0f;
                return;
            }
        }

        if (_stop || catchAttack)
        {
            _movePower = 0;
        }
        else
        {
            _movePower = _maxMovePower;
        }

        if (_player.IsScroll)
        {
            if (playerDir == _direction)
            {
                // A stopped enemy that is not grabbing drifts at -_maxMovePower during scroll,
                // while a grabbing one stays at 0 because 0 × _minMulti is 0.
                _movePower = _movePower == 0 && !catchAttack ? -_maxMovePower : _movePower * _minMulti;
            }
            else if (playerDir != _direction
                && playerDir != Direction.None)
            {
                _movePower = _movePower == 0 && !catchAttack ? _maxMovePower : _movePower * _maxMulti;
            }
        }
        _movePower *= (int)_direction;
    }

    protected override void Dead<T>()
    {
        // 体力が0以下の場合
        if (IsDeada())
        {
            // deadDir is 1 when the player is left of the enemy, otherwise -1.
            int deadDir = _player.Position.x < Position.x ? 1 : -1;
            _player.AddAngerPoint(_angerPoint);
            this.gameObject.AddComponent<Dead>();
            gameObject.GetComponent<Dead>().direction = deadDir;
            T enemy = gameObject.GetComponent<T>();
            enemy.enabled = false;
            Collider.isTrigger = true;
            Animator.SetTrigger("dead");

            // Calls Enemy's Release directly, skipping this class's override, so _minScore is left
            // as it is for CalcAddScore.
            base.Release();

            int score = CalcAddScore();
            CreateScorePopUp(score);
            Manager.Instance.AddScore(score);
        }
    }

    public override void Release()
    {
        base.Release();
        // After the base release, HP and _minScore are both zeroed.
        HP = 0;
        _minScore = 0;
    }
}
