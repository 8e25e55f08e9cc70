/*
 * Runs a boss enemy that loops through the states listed in _statePattern: approaching,
 * retreating, attacking with a club and warping across the arena. Start takes state durations from
 * the loaded attack and teleport clip lengths, reads the wall positions and enters the first
 * entry. Each Update, unless the game is paused, the player is dead or a scene is loading, it
 * checks death, counts invincibility, refreshes wall contact and facing, then polls the current
 * state's exit predicate and advances when it holds. FixedUpdate turns the state into horizontal
 * velocity. Animation events count swings, warp, throw and play sounds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

/// <summary>
/// Works through Enemy members such as _player, _movePower, _direction, Animator and Rigid, and
/// overrides its movement, collision and damage hooks.
/// </summary>
public class Tsuwabuki : Enemy
{
    /*----------------------------------------
	 * 定数定義
	 ----------------------------------------*/
    /*--- 文字列 ---*/
    // アニメーションのリソースパス
    private const string _UP_ATTACK_ANIM = "Animations/Tsuwabuki/Tsuwabuki@UpAttack";
    private const string _DOWN_ATTACK_ANIM = "Animations/Tsuwabuki/Tsuwabuki@DownAttack";
    private const string _TELEPO_ANIM = "Animations/Tsuwabuki/Tsuwabuki@Teleportation";

    /*--- マスク値 ---*/
    // レイヤーのマスク値
    private const int _WALL_LAYER_MASK = (1 << 8);

    /*--- 数 ---*/
    // 攻撃の回数の上限
    private const int _MAX_ATTACK_COUNT = 3;

    // 攻撃の回数の下限
    private const int _MIN_ATTACK_COUNT = 1;

    // 上段攻撃ダメージ
    private const int _UP_ATTACK_DAMAGE = 9;

    // 下段攻撃ダメージ
    private const int _DOWN_ATTACK_DAMAGE = 15;

    /*--- 数値 ---*/
    // 攻撃の上限射程
    private const float _MAX_ATTACK_RANGE = 2.0f;

    // 移動時に与える力
    private const float _MOVE_POWER = 7.0f;

    // ThrowObjectのy座標値
    private const float _THROW_OBJECT_Y = -0.9f;

    // ノックバック率
    private const float _KNOCK_BACK_RATE = 0.8f;

    /*----------------------------------------
	 * フィールド
	 ----------------------------------------*/
    /*--- プライベート ---*/
    #region こんぼうバカのステート
    public enum State
    {
        /// <summary>
        /// Each member's numeric value indexes _stateTimes, so reordering the members changes which
        /// duration a state reads.
        /// </summary>
        Wait,
        FrontMove,
        BackMove,
        UpAttack,
        DownAttack,
        Attack,
        /// <summary>
        /// Teleportation only starts its animation while touching a wall; when not touching one, it
        /// ends at the next check.
        /// </summary>
        Teleportation,
    }

    // すべてのステートの待機時間
    [SerializeField]
    private float[] _stateTimes = Common.CreateArray<float>(System.Enum.GetNames(typeof(State)).Length, 1f);

    // ステートパターン
    [SerializeField]
    private State[] _statePattern = Common.CreateArray(3, State.Wait);

    // ステート終了条件を満たしかチェックする処理
    private Func<bool> _changeQualification = () => false;
    #endregion

    private float _stateTimer;      // ステートを待機する時間
    private float _invincibleTimer; // 無敵時間
    /// <summary>
    /// Both wall coordinates are read in Start from scene objects named RightWall and LeftWall, and
    /// Teleporte treats them as the bounds of a warp.
    /// </summary>
    private float _rightWallX;      // 右側の壁のx座標
    private float _leftWallX;       // 左側の壁のx座標

    /// <summary>
    /// Refreshed every Update by CheckCollision. It gates knockback, the teleport trigger, the
    /// teleport exit check and retreating into a wall.
    /// </summary>
    private bool _collidedWall; // 壁に衝突したか
    /// <summary>
    /// Set by OnApplicationQuit, so that destruction during shutdown does not spawn the stage-clear
    /// object.
    /// </summary>
    private bool _gameQuit;     // ゲームを終了するか

    /// <summary>
    /// Swings left in the current attack state. OtherSetting rolls it on entry, the SubAttackCount
    /// animation event lowers it, and the attack states end once it reaches zero.
    /// </summary>
    private int _attackCount;   // 攻撃回数
    /// <summary>
    /// Starts at 0 to match the entry Start picks, so the first advance goes to index 1.
    /// </summary>
    private int _stateIndex;    // _statePatternの配列番号

    [SerializeField]
    private State _nowState;    // 現在のステート

    // 攻撃タイプ
    private State _attackType;

    // こん棒
    [SerializeField]
    private Club _club;

    // アニメーションクリップ
    private AnimationClip _upAttackAnimClip;
    private AnimationClip _downAttackAnimClip;
    private AnimationClip _telepoAnimClip;

    /*--- パブリック ---*/
    public bool isInvincible;           // 無敵状態か
    public float _maxInvincibleTime;    // 最大無敵時間

    /*----------------------------------------
	 * メソッド
	 ----------------------------------------*/
    /*--- モノビヘイビアメソッド ---*/
    #region ゲーム開始時の処理
    void Start()
    {
        // 初期化
        this.Initialize();

        // ↓移動速度も初期化HPも初期化
        this.InitializeMovePower(_MOVE_POWER);

        // アニメーションクリップの読み込み
        this._upAttackAnimClip = Resources.Load<AnimationClip>(_UP_ATTACK_ANIM);
        // These clips must exist at their Resources paths, because their lengths are read right
        // after loading.
        this._downAttackAnimClip = Resources.Load<AnimationClip>(_DOWN_ATTACK_ANIM);
        this._telepoAnimClip = Resources.Load<AnimationClip>(_TELEPO_ANIM);

        // ステートの待機時間を設定
        this._stateTimes[(int)State.UpAttack] = this._upAttackAnimClip.length;
        // UpAttack and DownAttack last as long as their clips, but their exit predicates watch
        // _attackCount rather than time. Attack keeps the array's existing value.
        this._stateTimes[(int)State.DownAttack] = this._downAttackAnimClip.length;
        this._stateTimes[(int)State.BackMove] = 1.0f;
        this._stateTimes[(int)State.FrontMove] = 1.0f;
        this._stateTimes[(int)State.Wait] = 0.3f;
        this._stateTimes[(int)State.Teleportation] = this._telepoAnimClip.length;

        // 左右の壁のx座標を取得
        this._rightWallX = GameObject.Find("RightWall").transform.position.x;
        // GameObject.Find only finds active objects with the exact name, so both walls must be
        // active when Start runs.
        this._leftWallX = GameObject.Find("LeftWall").transform.position.x;

        // 現在のステートを_statePatternの配列番号0のステートに設定する
        this._nowState = this._statePattern[0];

        // stateの待機時間を設定
        this.SetStateTime();

        // ステートチェック処理を設定
        this.SetChangeQualification();

        // ステート移行時の処理
        this.OtherSetting();

        // アニメーターのトリガーをステートに適したものに設定する
        this.SetAnimatorTrigger();
    }
    #endregion

    #region フレーム更新時の処理
    /// <summary>
    /// Order matters: wall contact and facing are refreshed before StateTimer, so exit checks and
    /// entry setup see this frame's values.
    /// </summary>
    void Update()
    {
        // ポーズ中は処理をしない
        if (Time.timeScale == 0.0f) return;

        // プレイヤーが死んでいたらアニメーションを止める
        if (_player.IsDead)
        {
            // A zero speed freezes the animator on its current frame while the player is dead.
            this.Animator.speed = 0.0f;
            return;
        }

        // シーンロード中はコライダーやステート変更などの処理はしない
        if (!Manager.Instance.SceneLoad)
        {
            // 死亡処理
            this.BossDead<Tsuwabuki>();

            // 死んでいたら他の動作はしない
            if (this.IsDead()) return;
            
            // 無敵時間カウント
            this.UpdateInvincibleTimer();

            // 当たり判定をチェック
            this.CheckCollision();

            // 移動する方向をチェックする
            this.CheckDirection();

            // ステートの経過時間を計測する
            this.StateTimer();

            // アニメーションパラメータを設定
            this.Animator.SetFloat("movement", Mathf.Abs(this._movePower) > 0.0f ? 1 : 0);
        }
    }
    #endregion
    #region 定期実行
    void FixedUpdate()
    {
        // ポーズ中は処理をしない
        if (Time.timeScale == 0.0f) return;

        // 移動に与える力を変化する
        this.ChangeMovePower();

        // 移動する
        this.Rigid.velocity = new Vector3(this._movePower, 0.0f, 0.0f);

        // 重力をかける
        this.Gravity();
    }
    #endregion
    #region ゲームオブジェクトが破棄されるときの処理
    /// <summary>
    /// Spawns StageClear only when HP is exactly zero and the destruction is not part of quitting
    /// the application.
    /// </summary>
    void OnDestroy()
    {
        // クリップを破棄
        this._telepoAnimClip = null;
        this._downAttackAnimClip = null;
        this._upAttackAnimClip = null;

        // ゲーム終了時以外にゲームオブジェクトが破壊されたらステージクリアする
        if (!this._gameQuit && (this.HP == 0)) Instantiate(CommonObjects.GetResource("StageClear"));
    }
    #endregion
    #region 衝突したときの処理
    void OnCollisionEnter2D(Collision2D collision)
    {
        // 地面と接触したら
        if (collision.gameObject.CompareTag("Ground")) this._onGround = true;
    }
    #endregion
    #region 衝突をやめたとき
    void OnCollisionExit2D(Collision2D collision)
    {
        // 地面から離れたら
        if (collision.gameObject.CompareTag("Ground")) this._onGround = false;
    }
    #endregion

    #region ゲーム終了するとき
    void OnApplicationQuit()
    {
        // ゲーム終了フラグを立てる
        this._gameQuit = true;
    }
    #endregion

    #region ステートの実行時間を計測する
    /// <summary>
    /// Because the exit predicate is polled every frame, move and teleport states can end before
    /// their time is up. On a change the steps run in a fixed order: next index, duration,
    /// predicate, entry setup, then animator triggers, which read the values OtherSetting has just
    /// rolled.
    /// </summary>
    private void StateTimer()
    {
        // 時間をカウントする
        this._stateTimer -= Time.deltaTime;

        // ステートの時間を超えていなかったら処理をしない
        if (!this._changeQualification()) return;

        // ステートの待機時間をゼロにする
        this._stateTimer = 0.0f;

        // 次のステートを設定する
        this.UpdateStateIndex();

        // 現在のステートを設定する
        this.SetStateTime();

        // ステート終了条件チェック処理を設定
        this.SetChangeQualification();

        // ステート移行時の処理
        this.OtherSetting();

        // アニメーターのトリガーをステートに適したものに設定する
        this.SetAnimatorTrigger();
    }
    #endregion
    #region _stateIndexを更新する
    /// <summary>
    /// Example with three entries: index 2 gives 3, which is not below the length, so it wraps to
    /// 0. Start reads _statePattern[0], so the pattern needs at least one entry.
    /// </summary>
    private void UpdateStateIndex()
    {
        // 配列番号を増やす
        int tmpIndex = this._stateIndex + 1;

        // _statePatternの配列番号が上限に達したら
        if (tmpIndex >= this._statePattern.Length)
        {
            // _stateIndexを0番目に戻す
            tmpIndex = 0;
        }

        // _stateIndexを更新
        this._stateIndex = tmpIndex;

        // _nowStateを更新
        this._nowState = this._statePattern[this._stateIndex];
    }
    #endregion
    #region ステートの待機時間を設定する
    private void SetStateTime()
    {
        // 現在のステートに適した値を設定
        this._stateTimer = this._stateTimes[(int)this._nowState];
    }
    #endregion
    #region アニメーターのトリガーを設定する
    /// <summary>
    /// Wait, FrontMove and BackMove set no trigger; walking shows through the movement float that
    /// Update writes every frame.
    /// </summary>
    private void SetAnimatorTrigger()
    {
        // 現在のステートに適したトリガーを設定する
        switch (this._nowState)
        {
            // 待機状態
            case State.Wait:break;

            // 攻撃
            case State.Attack:

                // Attack uses the kind rolled in OtherSetting, and attackCount hands the Animator
                // the rolled swing count.
                if (this._attackType == State.UpAttack) this.Animator.SetTrigger("upAttack");
                else this.Animator.SetTrigger("downAttack");
                this.Animator.SetInteger("attackCount", this._attackCount);
                break;

            // 上段攻撃
            case State.UpAttack:
                this.Animator.SetTrigger("upAttack");
                this.Animator.SetInteger("attackCount", this._attackCount);
                break;

            // 下段攻撃
            case State.DownAttack:
                this.Animator.SetTrigger("downAttack");
                this.Animator.SetInteger("attackCount", this._attackCount);
                break;

            // 歩き
            case State.FrontMove:
            case State.BackMove:
                break;

            // テレポート
            case State.Teleportation:
                // Without wall contact no trigger is set, and the Teleportation exit predicate
                // ends the state at the next check.
                if (this._collidedWall) this.Animator.SetTrigger("teleportation");
                break;
        }
    }
    #endregion

    #region 移動方向を変更する
    /// <summary>
    /// Facing flips only when the player is on the other side. The dir float takes the enum's
    /// numeric value, and scale.x is mirrored by sign while keeping its magnitude.
    /// </summary>
    private void CheckDirection()
    {
        // プレイヤーが左にいたら
        if (this.IsPlayerToLeft() && (this._direction == Direction.Right))
        {
            // 左を向かせる
            this._direction = Direction.Left;
            this.Animator.SetFloat("dir", (float)this._direction);
            // スケールがマイナスだと左を向く
            this.Scale = new Vector2(-Mathf.Abs(this.Scale.x), this.Scale.y);
        }
        // プレイヤーが右にいたら
        else if (this.IsPlayerToRight() && (this._direction == Direction.Left))
        {
            // 右を向かせる
            this._direction = Direction.Right;
            this.Animator.SetFloat("dir", (float)this._direction);
            // スケールがプラスだと右を向く
            this.Scale = new Vector2(Mathf.Abs(this.Scale.x), this.Scale.y);
        }
    }
    #endregion

    #region ステートに移行したときの設定
    /// <summary>
    /// Runs once on entering a state and must come before SetAnimatorTrigger, which reads what it
    /// rolls.
    /// </summary>
    private void OtherSetting()
    {
        switch (this._nowState)
        {
            // 無効
            case State.Wait:break;

            // 上段攻撃か下段攻撃なら
            case State.UpAttack:
            // Integer Random.Range excludes its upper bound, so adding one gives 1, 2 or 3 swings.
            case State.DownAttack:
                // 攻撃回数決定
                this._attackCount = UnityEngine.Random.Range(_MIN_ATTACK_COUNT, _MAX_ATTACK_COUNT + 1);
                break;

            // 攻撃
            case State.Attack:

                // 攻撃タイプ決定
                this._attackType = UnityEngine.Random.Range(0, 2) == 0 ? State.UpAttack : State.DownAttack;

                // 上段攻撃なら
                this._attackCount = this._attackType == State.UpAttack ?
                    UnityEngine.Random.Range(_MIN_ATTACK_COUNT, _MAX_ATTACK_COUNT + 1) :
                    _MIN_ATTACK_COUNT;
                
                // こん棒が付いていたら
                if(this._club != null)
                {
                    // こん棒のダメージを設定
                    this._club.damage = (this._attackType == State.UpAttack) ?
                        _UP_ATTACK_DAMAGE : _DOWN_ATTACK_DAMAGE;
                }
                // For Attack, Range(0, 2) yields 0 or 1 for an even pick. An up attack gets 1 to 3
                // swings at 9 damage and a down attack one swing at 15; the damage is written to
                // the club only when one is assigned.
                break;

            // 前進移動
            case State.FrontMove:
                break;

            // 後退移動
            case State.BackMove:
                break;
        }
    }
    #endregion

    #region ステートの待機時間が終了しているか
    private bool IsStateEndTime()
    {
        return (this._stateTimer <= 0.0f);
    }
    #endregion

    #region ステートチェック処理を設定する
    /// <summary>
    /// Stores a closure that StateTimer polls every frame. The closures read fields live, so a
    /// later change to _attackCount or _collidedWall takes effect without reassigning them.
    /// </summary>
    private void SetChangeQualification()
    {
        switch (this._nowState)
        {
            // 待機状態
            case State.Wait:

                this._changeQualification = () =>
                {
                    // 時間で判定
                    return this.IsStateEndTime();
                };

                break;

            // 攻撃回数を逆手に取るパターン
            case State.UpAttack:
            // All three attack kinds ignore time and end only when the swing count has dropped to
            // zero or below.
            case State.DownAttack:
            case State.Attack:

                this._changeQualification = () =>
                {
                    // 残り攻撃回数で判定
                    return this._attackCount <= 0;
                };

                break;

            // 前進移動
            case State.FrontMove:

                // FrontMove ends on time or once the player is within 2.2 units; BackMove below
                // ends on time or once the player is more than 5.5 units away.
                this._changeQualification = () =>
                {
                    // 時間でプレイヤー射程圏内なら通常判定
                    return this.IsStateEndTime() || this.IsPlayerNearerThan(2.2f);
                };

                break;

            // 後退移動
            case State.BackMove:

                this._changeQualification = () =>
                {
                    // 時間でプレイヤーが離れすぎなら判定
                    return this.IsStateEndTime() || this.IsPlayerFarerThan(5.5f);
                };

                break;

            // ワープ
            case State.Teleportation:

                this._changeQualification = () =>
                {
                    // 時間かワープできる場所がなかったら判定
                    return this.IsStateEndTime() || !this._collidedWall;
                };

                break;
        }
    }
    #endregion

    #region 無敵時間のカウントをする
    /// <summary>
    /// Counts only while isInvincible is set. With a maximum of 1.0, the flag clears on the first
    /// frame whose running total exceeds 1.0, and the counter restarts from zero.
    /// </summary>
    private void UpdateInvincibleTimer()
    {
        // 無敵状態じゃなかったら何もしない
        if (!this.isInvincible) return;

        // 時間をカウントする
        this._invincibleTimer += Time.deltaTime;

        // 無敵時間を超えたら
        if (this._invincibleTimer > _maxInvincibleTime)
        {
            // 時間計測をリセットする
            this._invincibleTimer = 0.0f;
            
            // 無敵を解除する
            this.isInvincible = false;
        }
    }
    #endregion
    #region 現在の移動に与える力を変更する
    /// <summary>
    /// Picks a signed speed in priority order. Scene load and death stop it. Touching a player who
    /// moves against this enemy's facing copies the player's x velocity. Touching the player at a
    /// wall while the player's direction is None stops it, as does retreating toward this side's
    /// wall. Otherwise the state gives 0 or plus or minus _maxMovePower, turned by the facing
    /// value.
    /// </summary>
    protected override void ChangeMovePower()
    {
        // シーンロード中は移動できない
        if (Manager.Instance.SceneLoad)
        {
            this._movePower = 0.0f;
            return;
        }

        // 死んでいたら移動できない
        if (this.IsDead())
        {
            this._movePower = 0.0f;
            this.Rigid.velocity = Vector2.zero;
            return;
        }

        // プレイヤーの方向からプレイヤーの進行方向を特定する
        Direction playerDir = _player.onGround ? _player.Horizontal : _player.JumpDirection;

        // プレイヤーと衝突していたら
        if (this._collidedPlayer)
        {
            // プレイヤーと向いている方向が違ったら
            if (playerDir != this._direction && playerDir != Direction.None)
            {
                // プレイヤーと向かい合っているので併走する
                this._movePower = _player.Rigid.velocity.x;
                // Returning here skips the facing multiply below, so the player's velocity is used
                // with its own sign.
                return;
            }
            // 壁に衝突してプレイヤーに行くのに行く手を阻まれていたら
            else if (this._collidedWall && playerDir == Direction.None)
            {
                this._movePower = 0.0f;
                return;
            }
        }

        // 壁にぶつかっていたら
        if (this._collidedWall)
        {
            // シーンの中心位置を基準に自分はどちら側にいるのか計測する
            Direction tmpDir = (Direction)(this.Position.x > 0 ? 1 : -1);

            // 後退移動で且つ向いている側に壁があったら動作しない
            if (this._nowState == State.BackMove && this._direction != tmpDir)
            {
                // tmpDir is 1 for x above 0 and -1 otherwise. Retreating moves against the facing
                // value, so when the facing differs from the side's sign, the retreat would head
                // toward that side's wall and is cancelled.
                this._movePower = 0.0f;
                return;
            }
        }

        // ストップフラグが立っているか、待機状態なら
        // もしくは攻撃か超能力によるワープをしているなら
        if (this._stop || this._nowState == State.Wait ||
            this._nowState == State.UpAttack || this._nowState == State.DownAttack ||
            this._nowState == State.Attack || this._nowState == State.Teleportation)
        {
            // 停止
            this._movePower = 0.0f;
        }
        // プレイヤーから離れる
        else if (this._nowState == State.BackMove)
        {
            this._movePower = -this._maxMovePower;
        }

        // プレイヤーに近づく
        else if (this._nowState == State.FrontMove)
        {
            this._movePower = this._maxMovePower;
        }

        // 向いている方向に応じて正負を変更し、移動方向を決定する
        this._movePower *= (int)this._direction;
    }
    #endregion
    #region 起こりうる衝突を調べる
    /// <summary>
    /// After the base checks, wall contact is re-evaluated on every call using the layer-8 mask, so
    /// the flag reflects only the current contact.
    /// </summary>
    protected override void CheckCollision()
    {
        // 接触判定取得処理
        base.CheckCollision();

        // 接触している壁があったら
        if (this.Collider.IsTouchingLayers(_WALL_LAYER_MASK))
        {
            // フラグを立てる
            this._collidedWall = true;
        }
        else
        {
            this._collidedWall = false;
        }
    }
    #endregion

    /// <summary>
    /// Invincible hits are dropped entirely. Otherwise the base applies the damage and, unless
    /// against a wall, the enemy is shoved 0.8 units against its facing value: facing value 1 moves
    /// x from 3.0 to 2.2.
    /// </summary>
    public override void AddDamage(int damage)
    {
        // 無敵状態なら
        if (isInvincible) return;

        // ダメージを加える
        base.AddDamage(damage);

        // 壁にぶつかっていたらノックバックしない
        if (this._collidedWall) return;

        // 弱ノックバック
        this.PosX = this.Position.x + -1.0f * (int)this._direction * _KNOCK_BACK_RATE;
    }

    /*--- アニメーションイベントメソッド ---*/
    #region 投げるオブジェクトを生成する
    private void CreateThrowObject()
    {
        // ThrowObjectのプレハブを複製する
        GameObject clone = Instantiate(Resources.Load<GameObject>("Prefab/Club"));

        // 自分の座標を取得
        Vector3 tmpPos = this.Position;

        // Y座標を調整する
        tmpPos.y = _THROW_OBJECT_Y;

        // ThrowObjectに座標をセットする
        clone.transform.position = tmpPos;

        // ThrowObjectに移動する方向をセットする
        clone.GetComponent<ThrowObject>().SetDirection(this._direction);
    }
    #endregion
    #region 攻撃回数を引く
    /// <summary>
    /// Called per swing from animation events. The updated count goes to the Animator, and at zero
    /// the attack exit predicate lets StateTimer advance on its next poll.
    /// </summary>
    public void SubAttackCount()
    {
        // AttackCountを引く
        this._attackCount--;

        // Animatorにセットする
        this.Animator.SetInteger("attackCount", this._attackCount);
    }
    #endregion
    #region ワープする
    /// <summary>
    /// Places the enemy at x 9 when it is left of 0 and at x -9 otherwise; with walls at -10 and
    /// 10, x -3 moves to 9.
    /// </summary>
    private void Teleporte()
    {
        // 加算する座標値
        float add = this.Position.x < 0.0f ? 9.0f : -9.0f;

        // 加算したら壁のそとに出てしまうならワープしない
        // 加算する前の座標に戻す
        if (add < this._leftWallX || add > this._rightWallX)
        {
            // A target outside the wall bounds is dropped and the current x is kept, so the warp
            // leaves the enemy where it is.
            add = this.Position.x;
        }

        // 座標をセットする
        this.PosX = add;
    }
    #endregion
    #region バット空振りSE
    private void SwingSE()
    {
        SoundManager.Instance.PlaySE("15_SwingTheBat");
    }
    #endregion

    #region シャドー生成
    /// <summary>
    /// The clone keeps the prefab's own position. Only the trigger depends on this enemy's side:
    /// "left" when its x is above 0, "right" otherwise.
    /// </summary>
    private void CreateShadow()
    {
        // エフェクト生成
        GameObject clone = Instantiate(Resources.Load<GameObject>("Prefab/Tsuwabuki_Shadow"));
        Animator anim = clone.GetComponent<Animator>();

        if (this.Position.x > 0)
        {
            anim.SetTrigger("left");
        }
        else
        {
            anim.SetTrigger("right");
        }
    }
    #endregion
}
