/*
 * Controls a club-swinging enemy that walks toward the player and runs a cycle of four flags.
 * attackWait starts within 2 units, attack lasts one play of the attack clip, back moves away for
 * 0.2 s, and backAfterWait lasts a random 0.2 to 1.0 s before the enemy approaches again. Each
 * step method returns unless its own flag is set, then hands over to the next flag when time runs
 * out; all of them share one _waitTimer that is reset at each handover. FixedUpdate turns the
 * flags into velocity.
 */
using UnityEngine;

/// <summary>
/// 敵 バブキの制御
/// </summary>
public class ClubMan : Enemy
{
    /// <summary>攻撃アニメのファイルへのパス</summary>
    private const string _ATTACK_ANIM = "Animations/BUBUKI_Police/Police@Attack";

    /// <summary>プレイヤーのレイヤー値</summary>
    private const int _PLAYER_LAYER_MASK = 1 << 10;

    /// <summary>攻撃回数最大値</summary>
    private const int _MAX_ATTACK_COUNT = 3;

    /// <summary>攻撃回数最小値</summary>
    private const int _MIN_ATTACK_COUNT = 1;

    /// <summary>攻撃範囲値</summary>
    private const float _MAX_ATTACK_RANGE = 2.0f;

    /// <summary>移動力</summary>
    private const float _MOVE_POWER = 7.0f;

    /// <summary>アニメーター倍率</summary>
    private float _animatorStateSpeed = 1.0f;

    /// <summary>経過時間</summary>
    private float _waitTimer;

    /// <summary>待ち時間</summary>
    private float _waitTime;

    /// <summary>
    /// 攻撃待機時間
    /// </summary>
    public float attackWaitTime = 0.5f;
    /// <summary>
    /// バック後の待機時間
    /// </summary>
    public float backAfterWaitTime = 0.5f;
    [SerializeField]
    private bool _playerCollision;

    /// <summary>現在の状態が攻撃</summary>
    public bool attack;
    /// <summary>現在の状態がバック</summary>
    public bool back;
    /// <summary>現在の状態が攻撃待機</summary>
    public bool attackWait;
    /// <summary>現在の状態がバック後の待機</summary>
    public bool backAfterWait;

    /// <summary>
    /// Static, so all instances share one clip, loaded by the first Start that finds it null.
    /// </summary>
    private static AnimationClip _attackAnimClip = null;

    /// <summary>
    /// 起床時
    /// </summary>
    private void Start()
    {
        Initialize();
        InitializeMovePower(_MOVE_POWER);

        // 攻撃クリップを取得する
        try
        {
            if (_attackAnimClip == null)
            {
                _attackAnimClip = Resources.Load<AnimationClip>(_ATTACK_ANIM);
            }
        }
        catch (System.NullReferenceException ex)
        {
            ExceptionMessage.Message(ex);
        }
        catch (MissingReferenceException ex)
        {
            ExceptionMessage.Message(ex);
        }
    }

    /// <summary>
    /// 生成された時
    /// </summary>
    private void Update()
    {
        if (Time.timeScale == 0)
        {
            return;
        }

        // In a boss battle a non-boss drops its attack flag and skips the cycle, but
        // UpdateAnimator still runs.
        if (Manager.Instance.BossBattle && !_boss)
        {
            attack = false;
        }
        else if (!Manager.Instance.SceneLoad)
        {
            Animator.speed = 1;
            this.Dead<ClubMan>();
            // The order matters: a flag set by ChangeState or a handover gets its first deltaTime
            // from the next method in the same frame.
            ChangeState();
            CheckCollision();
            AttackWait();
            Attack();
            Back();
            BackAfterWait();
        }
        else if (Manager.Instance.SceneLoad)
        {
            Animator.speed = 0;
        }

        UpdateAnimator();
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

        // Unlike Update, this applies to every instance, boss included, for the whole boss battle.
        if (Manager.Instance.BossBattle)
        {
            Escape();
        }
        else
        {
            ChangeMovePower();
            Rigid.velocity = new Vector3(_movePower, 0.0f, 0.0f);
        }

        Gravity();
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
    /// ステートごとの状態チェック
    /// </summary>
    private void ChangeState()
    {
        // Only an enemy with no cycle flag set can start a new attack.
        if (attack) { return; }
        if (back) { return; }
        if (attackWait) { return; }
        if (backAfterWait) { return; }

        // プレイヤーと一定距離内入った場合
        float distance = Mathf.Abs(_player.Position.x - this.Position.x);
        if (distance <= _MAX_ATTACK_RANGE)
        {
            attackWait = true;
        }
    }

    /// <summary>
    /// 攻撃までの待機状態
    /// </summary>
    private void AttackWait()
    {
        if (!attackWait)
        {
            return;
        }

        _waitTimer += Time.deltaTime;
        if (_waitTimer < attackWaitTime)
        {
            return;
        }
        attackWait = false;
        attack = true;
        _waitTimer = 0.0f;
        // The attack phase lasts one clip length; the clip is loaded in Start.
        _waitTime = _attackAnimClip.length;
    }

    /// <summary>
    /// 攻撃ステート
    /// </summary>
    private void Attack()
    {
        if (!attack)
        {
            return;
        }

        _waitTimer += Time.deltaTime;
        // Dividing by the animator state speed keeps the phase matched to playback: a 0.6 s clip
        // at speed 2 ends after 0.3 s.
        if(_waitTimer < _waitTime * (1.0f / _animatorStateSpeed))
        {
            return;
        }
        attack = false;
        back = true;
        _waitTimer = 0.0f;
        // The back phase lasts 0.2 s, scaled by the same animator speed.
        _waitTime = 0.2f;
    }

    /// <summary>
    /// バック中
    /// </summary>
    private void Back()
    {
        if (!back)
        {
            return;
        }

        _waitTimer += Time.deltaTime;
        if (_waitTimer < _waitTime * (1.0f / _animatorStateSpeed))
        {
            return;
        }
        back = false;
        backAfterWait = true;
        // Overwrites the public field each cycle, so an inspector value only matters before the
        // first back phase.
        backAfterWaitTime = Random.Range(0.2f, 1.0f);
        _waitTimer = 0.0f;
    }

    /// <summary>
    /// バック後の待機
    /// </summary>
    private void BackAfterWait()
    {
        if (!backAfterWait)
        {
            return;
        }

        _waitTimer += Time.deltaTime;
        if (_waitTimer < backAfterWaitTime)
        {
            return;
        }
        backAfterWait = false;
        _waitTimer = 0.0f;
    }

    /// <summary>
    /// 現在の状態をアニメーター更新
    /// </summary>
    private void UpdateAnimator()
    {
        // The walk animation plays unless attacking, waiting or loading; the back phase counts as
        // moving.
        bool moveState = !attack && !backAfterWait && !attackWait && !Manager.Instance.SceneLoad;

        // ボス戦が始まったら無条件に移動
        if (Manager.Instance.BossBattle)
        {
            moveState = true;
        }

        Animator.SetBool("attack", attack);

        // 向いている方向を伝える
        Animator.SetFloat("direction", (float)_direction);

        // 移動しているかのフラグをアニメーターへ
        Animator.SetFloat("movement", (moveState ? 1 : 0));

        // Speed of the base layer's current state, read after the parameters are set; Attack and
        // Back use it on the next frame.
        _animatorStateSpeed = Animator.GetCurrentAnimatorStateInfo(0).speed;
    }

    protected override void ChangeMovePower()
    {
        // シーン遷移中は止まる
        if (Manager.Instance.SceneLoad)
        {
            _movePower = 0.0f;
            return;
        }

        Direction playerDir = _player.onGround
                              ? _player.Horizontal
                              : _player.bind
                              ? Direction.None
                              : _player.JumpDirection;

        // A player who touches this enemy while pushing against its facing carries it at the
        // player's x velocity, skipping the flag logic.
        if (_collidedPlayer)
        {
            if (  playerDir != _direction
                && playerDir != Direction.None)
            {
                _movePower = _player.Rigid.velocity.x;
                return;
            }
        }

        // 移動を止めるか
        if (_stop
            || attackWait
            || backAfterWait
            || attack)
        {
            _movePower = 0;
        }
        // プレイヤーから離れる移動
        else if (back)
        {
            // Backing off is negative relative to facing, and the final multiply turns it into
            // world x.
            _movePower = -_maxMovePower;
        }
        // プレイヤーに近づくように移動
        else
        {
            _movePower = _maxMovePower;
        }

        if (_player.IsScroll)
        {
            if (playerDir == _direction)
            {
                // During scroll, a zero speed becomes ∓_maxMovePower; otherwise the speed is
                // scaled by _minMulti or _maxMulti, with the two swapped while backing off.
                _movePower = _movePower == 0 ? -_maxMovePower : _movePower * (back ? _maxMulti : _minMulti);
            }
            else if (playerDir != _direction
                && playerDir != Direction.None)
            {
                _movePower = _movePower == 0 ? _maxMovePower : _movePower * (back ? _minMulti : _maxMulti);
            }
        }
        _movePower *= (int)_direction;
    }

    /// <summary>
    /// バット振りSEを流す
    /// </summary>
    public void SwingSE()
    {
        // Public entry that plays the swing sound; no method in this class calls it.
        SoundManager.Instance.PlaySE("15_SwingTheBat");
    }
}
