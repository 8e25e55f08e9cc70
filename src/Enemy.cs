/*
 * Shared enemy behaviour built on BaseCharacter, driven by subclass Update and FixedUpdate calls.
 * Initialize caches the Player and the score popup prefab in static fields shared by all enemies,
 * so later helpers that read _player assume Initialize has already run. ChangeMovePower and
 * Gravity produce the velocity each frame. CheckCollision supplies the player-contact flag that
 * ChangeMovePower reads. Dead<T> and BossDead<T> do nothing until HP reaches zero, then disable
 * the concrete script, award score and show a popup.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// 敵の個々が持つクラス
/// </summary>
public class Enemy : BaseCharacter
{

	/// <summary>
	/// 接地した時のY値
	/// </summary>
	public float OnGroundY
	{
		get { return _onGroundY; }
	}

	/// <summary>
	/// デバッグ用
	/// </summary>
	[SerializeField]
	protected bool _stop = false;

	/// <summary>
	/// 動く速さ
	/// </summary>
	[Range(0, 20)]
	[SerializeField]
	protected float _maxMovePower;

	/// <summary>
	/// 地面にいるかどうか
	/// </summary>
	protected bool _onGround;
	
	/// <summary>
	/// 接地した時のy値
	/// </summary>
	[HideInInspector]
	[SerializeField]
	protected float _onGroundY;
	
	// 処理の負荷軽減のためstaticで
	protected static GameObject _popUp;

	/// <summary>
	/// プレイヤークラス
	/// </summary>
	protected static Player _player = null;

	/// <summary>
	/// 移動力
	/// </summary>
	protected float _movePower;

	/// <summary>
	/// 方向
	/// </summary>
	[SerializeField]
	[HideInInspector]
	protected Direction _direction;

	/// <summary>
	/// 怒りポイント
	/// </summary>
	[HideInInspector]
	[SerializeField]
	protected int _angerPoint;

	/// <summary>
	/// スコア（最低点）
	/// </summary>
	[HideInInspector]
	[SerializeField]
	protected int _minScore;

	/// <summary>
	/// スコア（中点）
	/// </summary>
	[HideInInspector]
	[SerializeField]
	protected int _middleScore;

	/// <summary>
	/// スコア（最大点）
	/// </summary>
	[HideInInspector]
	[SerializeField]
	protected int _maxScore;

	/// <summary>
	/// プレイヤーにあたっているかどうかのフラグ
	/// </summary>
	protected bool _collidedPlayer;
	
	/// <summary>
	/// ボスかどうか
	/// </summary>
	[SerializeField]
	protected bool _boss;
	
	/// <summary>
	/// ボスかどうか混じ処理
	/// </summary>
	public bool IsBoss { get { return _boss; } set { _boss = value; } }

	// キャッチ攻撃されているかどうか
	public bool catchAttack = false;
	
	// 最小倍率
	protected float _minMulti = 0.5F;
	
	// 最大倍率
	protected float _maxMulti = 1.7F;

	/// <summary>
	/// 方向のセット
	/// </summary>
	public void SetDirection(string dir)
	{
		// "left" maps to Direction.Right and "right" to Direction.Left; any other string falls
		// back to Direction.Right.
		if (dir == "left")
		{
			_direction = Direction.Right;
		}
		else if (dir == "right")
		{
			_direction = Direction.Left;
		}
		else
		{
			_direction = Direction.Right;
		}

		// The current scale x is multiplied rather than assigned, so each call compounds with any
		// earlier flip.
		Scale = new Vector3(Scale.x * (int)_direction, Scale.y, 1);
	}
	
	/// <summary>
	/// 死んでいるかどうかのチェック（外部処理用）
	/// </summary>
	/// <returns>死んでたらtrue≒HP0以下</returns>
	public bool IsDead()
	{
		return HP <= 0;
	}
	
	/// <summary>
	/// スコアの初期化
	/// </summary>
	public void ResetScore()
	{
		_minScore = 0;
	}	

	/// <summary>
	/// キャッチ攻撃からの解放
	/// </summary>
	public virtual void Release()
	{
		catchAttack = false;
	}
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	public override void Initialize()
	{
		// The base initialization runs before the static lookups and the HP and speed resets
		// below.
		base.Initialize();
		try
		{
			// Only the first enemy to initialize performs the lookup; every later instance reuses
			// the cached reference.
			if (_player == null)
			{
				_player = GameObject.Find("Player").GetComponent<Player>();
			}

			if (_popUp == null)
			{
				_popUp = Resources
					.Load<GameObject>("Prefab/ScorePopUp");
			}
		}
		catch (MissingComponentException e)
		{
			ExceptionMessage.Message(e);
		}
		catch (MissingReferenceException e)
		{
			ExceptionMessage.Message(e);
		}
                                                                          
		// An HP of 0 or below is raised to 1, so a freshly initialized enemy is not taken as dead
		// by Dead<T> on its first frame.
		_stop = false;
		HP = (HP <= 0) ? 1 : HP;
		_movePower = _maxMovePower;
	}
	
	
	/// <summary>
	/// 動く力の初期化
	/// </summary>
	protected void InitializeMovePower(float power)
	{
		// Only the maximum is stored; _movePower picks it up on the next ChangeMovePower call.
		_maxMovePower = power;
	}

	/// <summary>
	/// 重力処理
	/// </summary>
	protected virtual void Gravity()
	{
		// 地面にいなければ、重力分落下させる
		if (!_onGround)
		{
			// Vertical speed drops by deltaTime × gravityScale × GRAVITY on each call, for example
			// by 0.02 × GRAVITY per call with gravityScale 1 and a deltaTime of 0.02.
			float y = Rigid.velocity.y - Time.deltaTime * 
				Rigid.gravityScale * Manager.GRAVITY;
			Rigid.velocity = new Vector3(Rigid.velocity.x, y, 0);
		}
		else
		{
			Rigid.velocity = new Vector3(Rigid.velocity.x, 0, 0);
			// While grounded, Y is snapped to _onGroundY, so the enemy rests at a fixed height
			// rather than wherever physics leaves it.
			PosY = _onGroundY;
		}
	}
	
	/// <summary>
	/// 死んだ時の処理
	/// </summary>
	protected virtual void Dead<T>() where T : Enemy
	{
		// 生きてたら処理しない
		if (!IsDeada()) return;

		// プレイヤーがSEの方向を決める
		int seDirection = (_player.Position.x < Position.x) ? 1 : -1;
		
		_player.AddAngerPoint(_angerPoint);
		
		// スクリプトの有効を無効にする
		gameObject.AddComponent<Dead>();
		// The SE direction is 1 when the player is left of the enemy and -1 otherwise.
		gameObject.GetComponent<Dead>().direction = seDirection;
		T enemy = gameObject.GetComponent<T>();
		// With the concrete script disabled its Update stops, so this death path does not run
		// again on later frames.
		enemy.enabled = false;
		
		// 当たり判定を消す
		Collider.isTrigger = true;
		
		// アニメーションを開始する
		Animator.SetTrigger("dead");

		// The score depends on how the player struck, and a zero score produces no popup.
		int score = CalcAddScore();
		
		// ポップアップ表示
		CreateScorePopUp(score);
		
		// スコアの追加
		Manager.Instance.AddScore(score);
	}
	

	/// <summary>
	/// ボスが死んだ時の処理
	/// </summary>
	protected virtual void BossDead<T>() where T : Enemy
	{
		// 生きてたら処理しない
		if (!IsDeada()) return;

		// プレイヤーがSEの方向を決める
		int seDirection = (_player.Position.x < Position.x) ? 1 : -1;
		
		// スクリプトの有効を無効にする
		gameObject.AddComponent<Dead>();
		gameObject.GetComponent<Dead>().direction = seDirection;
		T enemy = gameObject.GetComponent<T>();
		enemy.enabled = false;
		
		// 当たり判定を消す
		Collider.isTrigger = true;
		
		// アニメーションを開始する
		Animator.SetTrigger("dead");
		
		// スコアの追加
		Manager.Instance.AddScore(_minScore);
		
		// ポップアップ表示
		CreateScorePopUp(_minScore);
		
		// The boss path awards _minScore directly, so after ResetScore it adds 0 and shows no
		// popup.
		Manager.Instance.BossBattle = false;
		SoundManager.Instance.PlaySE("04_Dead");
		
		// ステージをクリアした時間を記録する
		Manager.Instance.TimerStop();
		
		// ボス戦終了時の投射物を削除する
		Manager.DestroyThrowObjects();
		
		// HPバーも消す
		BossHPBar.Instance.DeleteBoss();
	}

	/// <summary>
	/// ボールが当たったときの処理判定を行うための処理
	/// </summary>
	protected virtual void CheckCollision()
	{
		// レイヤーが10//のものにあったら
		if (Collider.IsTouchingLayers(Manager.PLAYER_LAYER_MASK))
		{
			// Recomputed on every call from contact with the player layer, and read by
			// ChangeMovePower.
			_collidedPlayer = true;
		}
		else
		{
			_collidedPlayer = false;
		}
	}
	
	/// <summary>
	/// 動く力の変更
	/// </summary>
	protected virtual void ChangeMovePower()
	{
		if (Manager.Instance.SceneLoad)
		{
			// During a scene load the enemy stops, and direction scaling is skipped.
			_movePower = 0;
			return;
		}

		// On the ground the player's horizontal input counts, and in the air the jump direction
		// counts.
		Direction dir = _player.onGround ? _player.Horizontal :
			_player.JumpDirection;

		// プレイヤーにあたっているときは処理しない
		if (_collidedPlayer && dir != _direction && dir !=  0)
		{
			// When the player pushes against the enemy's facing, the enemy takes the player's x
			// speed and returns before the direction multiply below.
			_movePower = _player.Rigid.velocity.x;
			return;
		}

		if (_stop)
		{
			_movePower = 0;
		}
		else
		{
			_movePower = _maxMovePower;
		}

		// While scrolling, take a max of 4 as an example. Moving with the player, 4 becomes 4 ×
		// 0.5 = 2 and a stopped enemy gets -4. Moving against the player, 4 becomes 4 × 1.7 = 6.8
		// and a stopped enemy gets 4.
		if (_player.IsScroll)
		{
			if (dir == _direction)
			{
				_movePower = (_movePower == 0) ?
				-_maxMovePower : _movePower * _minMulti;
			}
			else if (dir != _direction && dir != 0)
			{
				
				_movePower = (_movePower == 0) ? _maxMovePower:
				_movePower * _maxMulti;
			}
		}

		// Finally scaled by the integer value of the facing direction.
		_movePower *= (int)_direction;
	}

	protected void Escape() 
	{
		Custom.Debug.Log ("Escape");
        // Runs away from the player at full speed, keeps the vertical speed, and flips scale x so
        // its sign matches the direction of travel.
        if (_player.Position.x > Position.x)
        {
            Rigid.velocity = new Vector2(-_maxMovePower, Rigid.velocity.y);
            if (Scale.x > 0)
            {
                Scale = new Vector2(Scale.x * -1, Scale.y);
            }
        } 
        else 
        {
            Rigid.velocity = new Vector2(_maxMovePower, Rigid.velocity.y);
            if (Scale.x < 0) 
            {
                Scale = new Vector2(Scale.x * -1, Scale.y);
            }
        }

	}

	/// <summary>
	/// 死んでいるかどうかのチェック
	/// </summary>
	/// <returns>死んでたらtrue</returns>
	protected bool IsDeada()
	{
		return HP <= 0;
	}
	
	/// <summary>
	/// キャッチマネージャーに登録されているかどうかの確認
	/// 登録されていたら削除する
	/// </summary>
	protected void CheckCatchManager()
	{
		// Without a CatchManager there is nothing to unregister.
		if (CatchManager.Instance == null)
		{
			return;
		}
		
		// 登録されていたら削除する
		Enemy enemy = CatchManager.Instance.catchEnemies
			.FirstOrDefault(e => e.GetInstanceID() == GetInstanceID());

		// 登録されていたら削除する
		if (enemy != null)
		{
			// Entries are matched by instance ID, so only this object's entry is removed.
			CatchManager.Instance.catchEnemies.Remove(enemy);
		}
	}

	/// <summary>
	/// スコアポップアップの生成
	/// </summary>
	protected void CreateScorePopUp(int score)
	{
		// 0なら処理しない
		if (score <= 0 || _popUp == null)
		{
			return;
		}

		// The popup is placed two units above the enemy and given the score.
		GameObject tmpObject = Instantiate(_popUp);
		tmpObject.GetComponent<ScorePopUp>().Position =
			new Vector2(Position.x, Position.y + 2);
		tmpObject.GetComponent<ScorePopUp>().Score = score;
	}
	
	/// <summary>
	/// プレイヤーが近いかどうかの判定
	/// </summary>
	/// <param name="distance">近いと判定する距離</param>
	/// <returns>近いならtrue</returns>
	protected bool IsPlayerNearerThan(float distance)
	{
		// Only horizontal distance counts. At exactly `distance` this returns false, and so does
		// IsPlayerFarerThan.
		float playerDistance = Mathf.Abs(Position.x - _player.Position.x);
		return playerDistance < distance;
	}

	/// <summary>
	/// プレイヤーが遠いかどうかの判定
	/// </summary>
	/// <param name="distance">近いと判定する距離</param>
	/// <returns>遠いならtrue</returns>
	protected bool IsPlayerFarerThan(float distance)
	{
		float playerDistance = Mathf.Abs(Position.x - _player.Position.x);
		return playerDistance > distance;
	}

	/// <summary>
	/// プレイヤーとの左右の位置を比較して、正なら左
	/// </summary>
	/// <returns>左ならtrue</returns>
	protected bool IsPlayerToLeft()
	{
		// When both x values are equal, this and IsPlayerToRight are both false.
		return (Position.x - _player.Position.x) > 0;
	}
	
	/// <summary>
	/// プレイヤーとの左右の位置を比較して、正なら右
	/// </summary>
	/// <returns>右ならtrue</returns>
	protected bool IsPlayerToRight()
	{
		return (Position.x - _player.Position.x) < 0;
	}

	/// <summary>
	/// 追加するスコアを計算する
	/// </summary>
	/// <returns>計算結果</returns>
	protected int CalcAddScore()
	{
		int score = 0;

		// The punch checks come first, so a grounded hit with both punch and rocketPunch set
		// scores _minScore. A rocket punch in the air, or no punch flag at all, scores 0.
		if (_player.onGround && _player.punch)
		{
			score = _minScore;
		}
		else if (!_player.onGround && _player.punch)
		{
			score = _middleScore;
		}
		else if (_player.onGround && _player.rocketPunch)
		{
			score = _maxScore;
		}

		return score;
	}

	public void SetHP(int hp)
	{
		// Negative values are ignored, while 0 is accepted and makes IsDead true.
		if (hp < 0)
		{
			return;
		}
		
		HP = hp;
	}
}
