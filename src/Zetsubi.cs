/*
 * Runs a boss enemy that stands its ground and loops through _statePattern: waiting, swinging high
 * or low at random, and teleporting in front of or behind the player. Durations come from the
 * attack and teleport clip lengths, and every exit check here watches only time. Each Update,
 * unless the game is paused, the player is dead or a scene is loading, it checks death, counts
 * invincibility, refreshes wall contact and facing, then advances states. FixedUpdate sets
 * velocity, which is zero unless it is moving alongside the player. Animation events pick each
 * teleport's landing point and play sounds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Works through Enemy members such as _player, _movePower, _direction, Animator and Rigid, and
/// overrides its movement, collision and damage hooks.
/// </summary>
public class Zetsubi : Enemy
{
    /*---------------------------
     * 定数定義
     ---------------------------*/

    /*--- 文字列 ---*/
    // アニメーションのリソースのパス
    private const string _ATTACK_ANIM = "Animations/Zetsubi/Zetsubi@Attack";

    /// <summary>
    /// One clip serves both teleport states, and its length becomes the duration of each.
    /// </summary>
    private const string _TELEPO_ANIM = "Animations/Zetsubi/Zetsubi@BackTeleporte";

    /*--- マスク値 ---*/
    // プレイヤーのレイヤーのマスク値
    private const int _PLAYER_LAYER_MASK = (1 << 10);

    // 壁のレイヤーのマスク値
    private const int _WALL_LAYER_MASK = (1 << 8);

    /*--- 数 ---*/
    // 攻撃の回数の上限
    private const int _MAX_ATTACK_COUNT = 3;

    // 攻撃の回数の下限
    private const int _MIN_ATTACK_COUNT = 1;

    /*--- 数値 ---*/
    //攻撃の射程
    private const float _MAX_ATTACK_RANGE = 2.0f;

    // 移動時に与える力
    private const float _MOVE_POWER = 7.0f;

    // ノックバック率
    private const float _KNOCK_BACK_RATE = 0.5f;

    /*----------------------------
	 * フィールド
	 ----------------------------*/
    /*--- プライベート ---*/
    #region ぜつびバカのステート
    public enum State
    {
        /// <summary>
        /// Each member's numeric value indexes _stateTimes, so reordering the members changes which
        /// duration a state reads.
        /// </summary>
        Wait,
        Walk,
        FrontTeleportation,
        BackTeleportation,
        Attack,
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

    /// <summary>
    /// Counts down from the state's duration; the exit closures test it for zero or below.
    /// </summary>
    private float _stateTimer;      // ステートを待機する時間
    private float _invincibleTimer; // 無敵時間
    /// <summary>
    /// Read in Start from RightWall and LeftWall. SetFrontTeleportePosition uses them as bounds,
    /// and SetBackTeleportePosition measures the gap to one of them.
    /// </summary>
    private float _rightWallX;      // 右側の壁のx座標
    private float _leftWallX;       // 左側の壁のx座標

    /// <summary>
    /// Refreshed every Update; here it only decides whether a hit knocks the enemy back.
    /// </summary>
    private bool _collidedWall; // 壁に衝突したか
    /// <summary>
    /// Set by OnApplicationQuit, so that destruction during shutdown does not spawn the stage-clear
    /// object.
    /// </summary>
    private bool _gameQuit;     // ゲームを終了するか

    private int _attackCount;   // 攻撃回数
    private int _stateIndex;    // _statePatternの配列番号

    [SerializeField]
    private State _nowState;        // 現在のステート

    // アニメーションクリップ
    private AnimationClip _attackAnimClip;
    private AnimationClip _telepoAnimClip;

    /*--- パブリック ---*/
    public bool isInvincible;           // 無敵状態か
    public float _maxInvincibleTime;    // 最大無敵時間

    /*---------------------------
     * メソッド
     ---------------------------*/
    /*--- モノビヘイビアメソッド ---*/
    #region ゲーム開始時の処理
    void Start()
    {
        // 初期化
        this.Initialize();
        
        // ↓移動速度も初期化HPも初期化
        this.InitializeMovePower(_MOVE_POWER);

        // 向きを右に設定する
        this._direction = Direction.Right;

        // Failures in this block are logged through ExceptionMessage and Start carries on; the
        // clip lengths below are read regardless.
        try
        {
            // アニメーションクリップの読み込み
            this._attackAnimClip = Resources.Load<AnimationClip>(_ATTACK_ANIM);
            this._telepoAnimClip = Resources.Load<AnimationClip>(_TELEPO_ANIM);
            // If RightWall cannot be found, the exception also skips the LeftWall line, leaving
            // both coordinates at their default of 0.
            this._rightWallX = GameObject.Find("RightWall").transform.position.x;
            this._leftWallX = GameObject.Find("LeftWall").transform.position.x;
        }
        catch (System.NullReferenceException e)
        {
            ExceptionMessage.Message<System.NullReferenceException>(e);
        }
        catch (MissingReferenceException e)
        {
            ExceptionMessage.Message<MissingReferenceException>(e);
        }

        // ステートの待機時間を設定
        this._stateTimes[(int)State.Attack] = this._attackAnimClip.length;
        // Both teleports last one clip length and Wait lasts 0.1 s; Walk keeps the array's
        // existing value.
        this._stateTimes[(int)State.BackTeleportation] = this._telepoAnimClip.length;
        this._stateTimes[(int)State.FrontTeleportation] = this._telepoAnimClip.length;
        this._stateTimes[(int)State.Wait] = 0.1f;
        
        // 現在のステートを_statePatternの配列番号0のステートに設定する
        this._nowState = this._statePattern[0];
        
        // stateの待機時間を設定
        this.SetStateTime();

        // ステートチェック処理を設定
        this.SetChangeQualification();

        // アニメーターのトリガーをステートに適したものに設定する
        this.SetAnimatorTrigger();
    }
    #endregion

    #region フレーム更新時の処理
    /// <summary>
    /// Order matters: wall contact and facing are refreshed before StateTimer, so a trigger set
    /// this frame follows the current facing.
    /// </summary>
    void Update()
    {
        // ポーズ中は処理をしない
        if (Time.timeScale == 0.0f) return;

        // プレイヤーが死んでいたらアニメーションを止める
        if (_player.IsDead)
        {
            this.Animator.speed = 0.0f;
            return;
        }

        // シーンロード中はコライダーやステート変更などの処理はしない
        if (!Manager.Instance.SceneLoad)
        {
            // 死亡処理
            this.BossDead<Zetsubi>();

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
    #region ゲームオブジェクトが破棄される時
    void OnDestroy()
    {
        // クリップを破棄
        this._attackAnimClip = null;
        this._telepoAnimClip = null;

        // ゲーム終了時以外にゲームオブジェクトが破壊されたらステージクリアする
        if (!this._gameQuit && (this.HP == 0)) Instantiate(CommonObjects.GetResource("StageClear"));
    }
    #endregion
    #region 衝突した時の処理
    void OnCollisionEnter2D(Collision2D collision)
    {
        // 地面と接触したら
        if (collision.gameObject.CompareTag("Ground")) this._onGround = true;
    }
    #endregion
    #region 衝突をやめた時
    void OnCollisionExit2D(Collision2D collision)
    {
        // 地面から離れたら
        if (collision.gameObject.CompareTag("Ground")) this._onGround = false;
    }
    #endregion

    #region ゲーム終了する時
    void OnApplicationQuit()
    {
        // ゲーム終了フラグを立てる
        this._gameQuit = true;
    }
    #endregion

    #region ステートの実行時間を計測する
    /// <summary>
    /// On a change the steps run in order: next index, duration, exit closure, then the animator
    /// trigger for the new state.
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
    /// Wait and Walk set no trigger. Attack re-rolls its height on each entry, with Range(0, 2)
    /// giving 0 or 1 for an even split between upAttack and downAttack.
    /// </summary>
    private void SetAnimatorTrigger()
    {
        // 現在のステートに適したトリガーを設定する
        switch (this._nowState)
        {
            // 待機状態
            case State.Wait:
            case State.Walk:
                break;

            // 攻撃
            case State.Attack:

                // ランダムにトリガーを設定
                if (UnityEngine.Random.Range(0, 2) == 0) this.Animator.SetTrigger("upAttack");
                else this.Animator.SetTrigger("downAttack");

                break;

            // 手前テレポート
            case State.FrontTeleportation:

                // テレポートをトリガーにセットする
                this.Animator.SetTrigger("fTeleporte");

                break;

            // 後方テレポート
            case State.BackTeleportation:

                // テレポートをトリガーにセットする
                this.Animator.SetTrigger("bTeleporte");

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

    #region ステートの待機時間が終了しているか
    private bool IsStateEndTime()
    {
        return (this._stateTimer <= 0.0f);
    }
    #endregion

    #region ステートチェック処理を設定する
    /// <summary>
    /// Every closure assigned here checks only the state timer, so each of these states ends on the
    /// first frame after its duration runs out.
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

            // 攻撃
            case State.Attack:

                this._changeQualification = () =>
                {
                    // 時間で判定
                    return this.IsStateEndTime();
                };

                break;

            // 後方テレポート
            case State.BackTeleportation:

                this._changeQualification = () =>
                {
                    // 時間を判定
                    return this.IsStateEndTime();
                };

                break;

            // 手前テレポート
            case State.FrontTeleportation:

                this._changeQualification = () =>
                {
                    // 時間で判定
                    return this.IsStateEndTime();
                };

                break;
        }
    }
    #endregion

    #region 無敵時間をカウントする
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
    /// Speed is zero during scene load, on death and by default. It is non-zero only while touching
    /// a player who moves against this enemy's facing; then it copies the player's x velocity so
    /// the two move together.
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
            if (this._direction != playerDir && playerDir != Direction.None)
            {
                // プレイヤーと向かい合っているので併走する
                this._movePower = _player.Rigid.velocity.x; 
                return;
            }
        }

        // どれでもなかったから止める
        this._movePower = 0.0f;
    }
    #endregion
    #region 起こりうる衝突を調べる
    /// <summary>
    /// After the base checks, wall contact is re-evaluated on every call with the layer-8 mask.
    /// </summary>
    protected override void CheckCollision()
    {
        // 接触判定取得処理
        base.CheckCollision();

        // 接触した壁があったら
        if (this.Collider.IsTouchingLayers(_WALL_LAYER_MASK))
        {
            // フラグを立てる
            this._collidedWall = true;
        }
        else this._collidedWall = false;
    }
    #endregion

    /// <summary>
    /// Invincible hits are dropped entirely. Otherwise the base applies the damage and, unless
    /// against a wall, the enemy is shoved 0.5 units against its facing value: facing value -1
    /// moves x from 3.0 to 3.5.
    /// </summary>
    public override void AddDamage(int damage)
    {
        // 無敵状態なら
        if (isInvincible) return;

        // ダメージを加える
        base.AddDamage(damage);

        // 壁にぶつかっていたら    
        if (this._collidedWall) return;

        // 弱ノックバックする
        this.PosX = this.Position.x + -1.0f * (int)this._direction * _KNOCK_BACK_RATE;
    }

    /*--- アニメーションイベントメソッド ---*/
    #region ワープ音
    public void TeleportationSE()
    {
        // Plays the sound registered under "14_Score" when the teleport animation calls it.
        SoundManager.Instance.PlaySE("14_Score");
    }
    #endregion
    #region 手前テレポートポジション設定
    /// <summary>
    /// The target x sits a random 2.0 to 2.5 units from the player, on the side opposite the sign
    /// of the player's facing when grounded or jump direction otherwise. With the player at x 1,
    /// direction value 1 and distance 2.2, the target is -1.2. If that lies outside the walls, the
    /// same distance on the other side is used, here 3.2.
    /// </summary>
    public void SetFrontTeleportePosition()
    {
        // プレイヤーの進行方向を索敵して向いている方向と進行方向を元にエネミーの座標を決める
        Direction direction = _player.onGround ? _player.direction : _player.JumpDirection;

        // ワープ時にプレイヤーとの距離
        float distance = UnityEngine.Random.Range(2.0f, 2.5f);

        // ワープ先の座標値
        float add = _player.Position.x + (distance * -(int)direction);

        // 壁際に行ったら
        if (add < this._leftWallX || add > this._rightWallX)
        {
            // 逆側に行く
            add = _player.Position.x + (distance * (int)direction);
        }

        // 座標を代入
        this.PosX = add;

        // ワープ音
        SoundManager.Instance.PlaySE("20_AngerMax_C");
    }
    #endregion
    #region 後退テレポートポジション設定
    /// <summary>
    /// Picks the wall behind the facing (the left wall when facing Right), measures the gap to it
    /// and moves a random part of that gap against the facing value. At x 2 facing Right, with a
    /// left wall at -8, the gap is 10 and it lands anywhere from 2 down to -8.
    /// </summary>
    private void SetBackTeleportePosition()
    {
        // 後方ワープ座標値
        float add = this.Position.x;
        // 壁までのベクトルを取得
        float wallX = _direction == Direction.Right ? this._leftWallX : this._rightWallX;
        // 壁までの距離を求める
        float dis = Mathf.Abs(add - wallX);

        // テレポートする
        add += UnityEngine.Random.Range(0f, dis) * -(float)_direction;

        // 座標をセット
        this.PosX = add;

        // ワープ音
        SoundManager.Instance.PlaySE("20_AngerMax_C");
    }
    #endregion
    #region バット空振りSE
    /// <summary>
    /// Plays the bat swing sound when called from the attack animation.
    /// </summary>
    public void SwingSE()
    {
        SoundManager.Instance.PlaySE("15_SwingTheBat");
    }
    #endregion
}
