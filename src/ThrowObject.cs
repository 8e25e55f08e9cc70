/*
 * Moves a thrown projectile horizontally, rescaling its speed while the screen scrolls; club
 * projectiles also spin. On contact it hurts the player and destroys itself. SetDirection sets the
 * facing, scale and starting velocity, and ChangeVelocity maintains that velocity every frame.
 */
using UnityEngine;

public class ThrowObject : MonoBehaviour
{
    /// <summary>
    /// Shared by all projectiles and looked up once. A destroyed Player compares equal to null, so
    /// a later Start finds the new one.
    /// </summary>
    private static Player _player = null;
    private Rigidbody2D _rigid;
    private Direction _direction;

    [SerializeField] private float _movePower = 10.0f;
    [SerializeField] private int _damage = 1;

    [SerializeField] private bool _isClub;
    private float _timer;


    void Awake()
    {
        _rigid = gameObject.GetComponent<Rigidbody2D>();
    }

    void Start()
    {
        if (_player == null)
        {
            _player = GameObject.Find("Player").GetComponent<Player>();
        }
    }

    private void Update()
    {
        ChangeVelocity();
    }

    private void FixedUpdate()
    {
        if (!_isClub || Manager.Instance.SceneLoad)
        {
            return;
        }
        
        // The club turns 80 degrees every 0.0833333 s, about twelve times a second. The first turn
        // happens at once because _timer starts at 0.
        _timer -= Time.deltaTime;
        if (_timer <= 0)
        {
            _timer += 0.0833333f;
            transform.Rotate(new Vector3(0, 0, 80.0f * -((int)_direction)));
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.CompareTag("Attack"))
        {
            return;
        }

        if (col.gameObject.transform.root.CompareTag("Player"))
        {
            _player.AddDamage(_damage);
            
            // DamageAction is skipped while the player is already being pushed back.
            if(!_player.pushBack)
            {
                _player.DamageAction();
            }
            
            Instantiate(CommonObjects.GetResource("HitEffect"), transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
    }

    private void ChangeVelocity()
    {
        if (Manager.Instance.SceneLoad)
        {
            _rigid.velocity = Vector2.zero;
            return;
        }    
          
        float movePower = (int)_direction * _movePower;
        
        Direction playerDirection = (_player.onGround) ? _player.Horizontal : _player.JumpDirection;

        if(_player.IsScroll)
        {
            // While scrolling, speed drops to 80% when the player moves the same way and rises to
            // 130% when moving against it, so 10 becomes 8 or 13.
            if (playerDirection == _direction)
            {
                movePower *= 0.8f;
            }
            else if (playerDirection != _direction && playerDirection != 0)
            {
                movePower *= 1.3f;
            }
        }

        if (movePower == _rigid.velocity.x)
        {
            return;
        }
        
        _rigid.velocity = new Vector2(movePower, 0);
    }
    
    public void SetDirection(Direction dir)
    {
        _direction = (dir == Direction.None) ? Direction.Right : dir;
        Vector3 localScale = transform.localScale;
        // This multiplies the current x scale, so every call with a negative direction mirrors the
        // sprite again.
        transform.localScale = new Vector3(localScale.x * (int)_direction, localScale.y, 1);
        try
        {
            _rigid.velocity = new Vector3((int)_direction * _movePower, 0, 0);
        }
        catch (MissingComponentException error)
        {
            ExceptionMessage.Message(error);
        }
    }
}
