/*
 * Base for characters that hold hit points, facing, a state number and a dead flag, with cached
 * shortcuts to this object's transform, sprite renderer, rigidbody, animator and box collider.
 * Awake calls the virtual Initialize, so a subclass override runs at that point, resetting facing
 * to Right, the state number to zero and the dead flag to false.
 */
using UnityEngine;

public class BaseCharacter : MonoBehaviour
{
    private Rigidbody2D _rigid;
    private Transform _transform;
    private SpriteRenderer _renderer;
    private Animator _animator;
    private BoxCollider2D _collider;

    [SerializeField, HideInInspector]
    private int _hitPoint;

    /// <summary>
    /// ヒットポイントのプロパティー
    /// </summary>
    public int HP
    {
        get { return _hitPoint; }
        protected set { _hitPoint = value; }
    }
    public bool IsDead { get; set; }
    public Direction Direction { get; protected set; }
    public int State { get; protected set; }

    public GameObject Object { get { return this.gameObject; } }

    public bool IsDraw
    {
        get
        {
            return Renderer.enabled;
        }
        set { Renderer.enabled = value; }
    }

    public Vector3 Position
    {
        get { return Transform.position; }
        set { Transform.position = value; }
    }
    
    /// <summary>
    /// Each setter rebuilds the whole vector because Transform.position returns a copy, so one axis
    /// cannot be assigned in place.
    /// </summary>
    public float PosX { set { Position = new Vector3(value, Position.y, Position.z); } }
    public float PosY { set { Position = new Vector3(Position.x, value, Position.z); } }
    public float PosZ { set { Position = new Vector3(Position.x, Position.y, value); } }

    public Vector3 Scale
    {
        get { return Transform.localScale; }
        set { Transform.localScale = value; }
    }

    public float ScaleX { set { Scale = new Vector3(value, Scale.y, Scale.z); } }
    public float ScaleY { set { Scale = new Vector3(Scale.x, value, Scale.z); } }
    public float ScaleZ { set { Scale = new Vector3(Scale.x, Scale.y, value); } }

    /// <summary>
    /// Each component is looked up on first use and then kept in its backing field.
    /// </summary>
    public Transform Transform { get { return _transform ?? (_transform = transform); } }
    public SpriteRenderer Renderer { get { return _renderer ?? (_renderer = gameObject.GetComponent<SpriteRenderer>()); } }
    public Rigidbody2D Rigid { get { return _rigid ?? (_rigid = gameObject.GetComponent<Rigidbody2D>()); } }
    public Animator Animator { get { return _animator ?? (_animator = gameObject.GetComponent<Animator>()); } }
    public BoxCollider2D Collider { get { return _collider ?? (_collider = gameObject.GetComponent<BoxCollider2D>()); } }

    /// <summary>
    /// 起床時の初期化処理
    /// </summary>
    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public virtual void Initialize()
    {
        Direction = Direction.Right;
        State = 0;
        IsDead = false;
    }

    /// <summary>
    /// 被ダメージ処理
    /// </summary>
    /// <param name="damage">ダメージ量</param>
    public virtual void AddDamage(int damage)
    {
        int hp = HP - damage;
        // Clamped at zero: HP 2 taking 5 becomes 0, not -3, which is what Arabashiri's HP == 0
        // check relies on.
        hp = Mathf.Max(0, hp);
        HP = hp;
    }
}
