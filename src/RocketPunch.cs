/*
 * Moves a punch horizontally at constant speed and damages each enemy once. It wraps from one wall
 * to the opposite wall a single time. It removes itself after reaching the player's Collision
 * part, which triggers RocketCatch.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RocketPunch : MonoBehaviour
{
    [SerializeField] private float _movePower = 10;

    /// <summary>
    /// Holds instance IDs of enemy roots already hit, so an enemy with several colliders takes the
    /// 6 damage only once.
    /// </summary>
    private List<int> _hitId;
    private Rigidbody2D _rigid;
    private int _direction;
    private bool _return;
    private bool _dead;

    public void SetDirection(int dir)
    {
        // The x scale takes the magnitude of the y scale, negated for a direction of 0 or below.
        float absScaleY = Mathf.Abs(transform.localScale.y);
        if (dir > 0)
        {
            _direction = 1;
        }
        else
        {
            _direction = -1;
            absScaleY *= -1;
        }
        transform.localScale = new Vector2(absScaleY, transform.localScale.y);
    }

    private void Awake()
    {
        try
        {
            _rigid = gameObject.GetComponent<Rigidbody2D>();
        }
        catch (MissingComponentException error)
        {
            Custom.Debug.LogError(error);
        }
        _hitId = new List<int>();
    }

    private void LateUpdate()
    {
        if (_dead)
        {
            Destroy(gameObject);
        }
    }
    private void FixedUpdate()
    {
        // Defaults to moving right if SetDirection was never called.
        if (_direction == 0)
        {
            _direction = 1;
        }
        _rigid.velocity = new Vector2(_movePower * _direction, 0);
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        GameObject hitObject = collider.gameObject;

        if (hitObject.CompareTag("Joint") || hitObject.CompareTag("Attack"))
        {
            return;
        }

        if (hitObject.transform.root.CompareTag("Enemy"))
        {
            int id = hitObject.transform.root.gameObject.GetInstanceID();
            if (_hitId.Where((i) => (i == id)).Count() == 0)
            {
                _hitId.Add(id);
                GameObject enemy = collider.gameObject.transform.root.gameObject;
                enemy.GetComponent<Enemy>().AddDamage(6);
                GameObject hitObj = 
                    Instantiate(CommonObjects.GetResource("HitEffect"));
                hitObj.transform.position = transform.position;
                hitObj.transform.localScale = new Vector2(1.0f, 1.0f);
            }
        }

        // On the first wall hit the punch jumps to the opposite wall's x and keeps its velocity.
        // _return stops any further wrap, including from the wall it lands on.
        if (!_return && hitObject.CompareTag("Wall"))
        {
            float wallPositionX = 0;
            if (collider.gameObject.name == "RightWall")
            {
                wallPositionX = GameObject.Find("LeftWall").transform.position.x;
            }
            else
            {
                wallPositionX = GameObject.Find("RightWall").transform.position.x;
            }
            transform.position = new Vector2(wallPositionX, transform.position.y);
            _return = true;
        }

        // _dead keeps RocketCatch to one call if several player colliders touch the punch before
        // LateUpdate destroys it.
        if (!_dead && hitObject.transform.root.CompareTag("Player") && hitObject.CompareTag("Collision"))
        {
            _dead = true;
            hitObject.transform.root.gameObject.GetComponent<Player>().RocketCatch();
        }
    }
}
