/*
 * Moves a projectile in a straight line at a given angle and speed, damages the player on contact,
 * and destroys itself on a player hit, on ground contact or once a scene load begins. Velocity is
 * only set in SetDirection, so the spawner must call it after creating the object; Awake has
 * already cached the rigidbody by then.
 */
using UnityEngine;

/// <summary>
/// 敵（不死） エネミーの弾に使われる
/// </summary>
public class DiagonallyBullet : MonoBehaviour {
    /// <summary>最大の移動力</summary>
    private const float _MAX_MOVE_POWER = 15.0f;

    //コンポーネント参照用
    private Rigidbody2D _rigid;

    /// <summary>ダメージ値</summary>
    [SerializeField]
    private int _damage = 1;

    /// <summary>
    /// Static, so the object named "Player" is looked up once and shared by every later bullet.
    /// </summary>
    static Player _player = null;

    /// <summary>
    /// 起床直前
    /// </summary>
    private void Awake()
    {
        _rigid = gameObject.GetComponent<Rigidbody2D>();
    }
    
    /// <summary>
    /// 起床時
    /// </summary>
    private void Start () {
        if (_player == null)
        {
            _player = GameObject.Find("Player").GetComponent<Player>();
        }
    }

    /// <summary>
    /// 生成された時
    /// </summary>
    private void Update()
    {
        if (Manager.Instance.SceneLoad)
        {
            Destroy(gameObject);
        } 
    }

    /// <summary>
    /// あたり判定、すれ違った瞬間
    /// </summary>
    /// <param name="col">あたり判定を持つコンポーネント</param>
    private void OnTriggerEnter2D(Collider2D col)
    {
        //当たり判定を取る対象をタグ指定.
        if (col.gameObject.transform.root.CompareTag("Player"))
        {
            _player.AddDamage(_damage);
            _player.DamageAction();
            Instantiate(CommonObjects.GetResource("HitEffect"), transform.position, Quaternion.identity);
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// 地面についたら弾を消す
    /// </summary>
    /// <param name="col">コライダー</param>
    private void OnTriggerStay2D(Collider2D col)
    {
        // コライダー情報のタグが[Ground]の場合.
        if (col.gameObject.CompareTag("Ground"))
        {
            Instantiate(CommonObjects.GetResource("HitEffect"), transform.position, Quaternion.identity);
            //弾を破棄.
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// 出来た時に斜めに移動させる
    /// </summary>
    /// <param name="deg">角度</param>
    public void SetDirection(float deg = 0)
    {
        try
        {
            // With deg = -25, cos ≈ 0.906 and sin ≈ -0.423, giving a velocity of about (13.6,
            // -6.3).
            float rad = deg * Mathf.Deg2Rad;
            Vector2 pDir = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
            _rigid.velocity = new Vector2(_MAX_MOVE_POWER * pDir.x, _MAX_MOVE_POWER * pDir.y);
            // Adds the angle to the object's existing rotation about z.
            transform.Rotate(0.0f, 0.0f, deg);
            TrailRenderer trail = gameObject.GetComponent<TrailRenderer>();
            if (trail != null)
            {
                // Clears any trail points recorded before the direction was set.
                trail.Clear();
            }
        }
        catch (MissingComponentException ex)
        {
            ExceptionMessage.Message(ex);
        }
    }
}
