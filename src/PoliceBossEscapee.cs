/*
 * Runs a boss that stands still while follower enemies are spawned, then hops and runs off the
 * stage. In the Wait state, Update fires the Generate animation trigger, and FollowerGenerate
 * spawns a follower and counts followerGenerateCount down. Once that count is zero and no
 * Follower-tagged object remains, Dead switches to JumpUp. FixedUpdate then moves the boss by
 * state until a wall contact in Escape ends the boss battle.
 */
using UnityEngine;

public class PoliceBossEscapee : MonoBehaviour
{
    private const float _JUMP_UP_Y = -0.8f;
    private const float _ON_GROUND_Y = -2.23f;
    /// <summary>
    /// SetFollowerPosition indexes _followerObjects with 3 - followerGenerateCount, so this must
    /// stay between 1 and 3 while spawning, and the array needs three entries.
    /// </summary>
    [SerializeField] public int followerGenerateCount = 3;
    [SerializeField] private float _movePower = 50f;
    [SerializeField] public GameObject[] _followerObjects;
    /// <summary>
    /// Serialized, so the starting state comes from the inspector; Wait is the zero value.
    /// </summary>
    [SerializeField] State _state;
    private Animator _animator;
        
    private Rigidbody2D _rigid;
    private int _direction = 1;
    private Player _player;

    private GameObject _exitObject;
    private bool _dead;
    private bool _gameQuit;

    private bool _jumpUp;
    private float _jumpMoveDistance;

    private float _timer;

    private enum State
    {
        Wait,
        JumpUp,
        Escape,
    }

    private void Awake()
    {
        try
        {
            _animator = gameObject.GetComponent<Animator>();
            _rigid = gameObject.GetComponent<Rigidbody2D>();
            _exitObject = GameObject.Find("RightWall");
        }
        catch (MissingComponentException error)
        {
            ExceptionMessage.Message(error);
        }

        _jumpUp = true;
        _direction = -1;
    }

    private void Start()
    {
        // Step size for both halves of the jump, which assumes the boss starts below _JUMP_UP_Y.
        // For example, a start at y -1.47 gives 0.67, so each step is 0.08375: eight steps up,
        // then eighteen down, the last one clamped at _ON_GROUND_Y.
        _jumpMoveDistance = _JUMP_UP_Y - transform.position.y;
        _player = GameObject.Find("Player").GetComponent<Player>();
    }

    private void Update()
    {
        Dead();
        StateAction();
    }

    private void FixedUpdate()
    {
        if (_state == State.Wait)
        {
            Wait();
        }
        else if (_state == State.JumpUp)
        {
            JumpUp();
        }
        else if(_state == State.Escape)
        {
            EscapeMove();
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (_state == State.Escape && col.gameObject.CompareTag("Wall"))
        {
            Manager.Instance.BossBattle = false;
            Destroy(gameObject);
        }
        // Attack hits only spawn a hit effect here, and none appears while escaping.
        if (_state != State.Escape && col.gameObject.CompareTag("Attack"))
        {
            GameObject hitObject =
                Instantiate(CommonObjects.GetResource("HitEffect"));
            hitObject.transform.position = transform.position;
        }
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        // Catches walls the boss already overlaps when it enters Escape, which OnTriggerEnter2D
        // would not report.
        if (_state == State.Escape && col.gameObject.CompareTag("Wall"))
        {
            Manager.Instance.BossBattle = false;
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        // Unity calls OnApplicationQuit before destroying objects at shutdown, so quitting never
        // spawns the clear screen.
        if (!_gameQuit && BossHPBar.Instance.Width == 0)
        {
            Instantiate(CommonObjects.GetResource("StageClear"));
        }
    }

    private void OnApplicationQuit()
    {
        _gameQuit = true;
    }

    private void Dead()
    {
        if (_dead)
        {
            return;
        }
        if (followerGenerateCount <= 0 && !FollowersExist())
        {
            _dead = true;
            _state = State.JumpUp;
            _animator.SetTrigger("Next");
        }
    }

    private void EscapeMove()
    {
        float directoin = _exitObject.transform.position.x < transform.position.x ? -1 : 1;
        // Inside FixedUpdate, Time.deltaTime is the fixed step, so the speed is _movePower times
        // that step, e.g. 50 × 0.02 = 1 unit per second.
        _rigid.velocity = new Vector3(directoin * _movePower * Time.deltaTime, 0, 0);
    }

    private void Wait()
    {
        _rigid.velocity = Vector2.zero;
    }

    private void JumpUp()
    {
        // Holds for 0.5 s of fixed steps and fires Next once, in the step where the timer passes
        // 0.5. _timer is never reset, so this pause happens only once.
        if (_timer <= 0.5f)
        {
            _timer += Time.deltaTime;
            if (_timer > 0.5f)
            {
                _animator.SetTrigger("Next");
            }
            return;
        }
        if (_jumpUp)
        {
            Vector3 pos = transform.position;
            pos.y += _jumpMoveDistance / 8.0f;
            if (pos.y >= _JUMP_UP_Y)
            {
                _jumpUp = false;
                pos.y = _JUMP_UP_Y;
            }
            transform.position = pos;
        }
        else
        {
            Vector3 pos = transform.position;
            pos.y -= _jumpMoveDistance / 8.0f;
            if (pos.y <= _ON_GROUND_Y)
            {
                pos.y = _ON_GROUND_Y;
                _animator.SetTrigger("Next");
                _state = State.Escape;
                transform.localScale = new Vector2(-transform.localScale.x, transform.localScale.y);
            }
            transform.position = pos;
        }
    }

    private void StateAction()
    {
        if (_state == State.Wait)
        {
            if (Manager.Instance.Stop)
            {
                return;
            }
            GenerateAnimation();
        }
    }

    private bool FollowersExist()
    {
        return GameObject.FindGameObjectsWithTag("Follower").Length > 0;
    }

    private void GenerateAnimation()
    {
        if (followerGenerateCount <= 0)
        {
            return;
        }
        float distance = Mathf.Abs(_player.Position.x - transform.position.x);
        // A new follower is requested only when none is alive or the player is within 8 units
        // horizontally, and only from the Idle animation state.
        if (FollowersExist() && distance > 8f)
        {
            return;
        }
        if (!_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            return;
        }
        _animator.SetTrigger("Generate");
    }
    private void SetFollowerPosition(GameObject target)
    {
        // Markers are used in order: a count of 3 picks element 0, 2 picks 1, and 1 picks 2. The
        // chosen marker's sprite and collider are switched off.
        GameObject nextGenerationPosition = _followerObjects[3 - followerGenerateCount];
        nextGenerationPosition.GetComponent<SpriteRenderer>().enabled = false;
        nextGenerationPosition.GetComponent<BoxCollider2D>().enabled = false;
        Vector3 pos = nextGenerationPosition.transform.position;
        target.transform.position = new Vector2(pos.x, _ON_GROUND_Y);
        string direciton = pos.x > _player.Position.x ? "right" : "left";
        target.GetComponent<CatchMan>().SetDirection(direciton);
    }

    private void SetFollowerTagObject(GameObject target)
    {
        GameObject followerTag = Instantiate(Resources.Load<GameObject>("Prefab/FollowerTag"));
        followerTag.transform.SetParent(target.transform);
    }

    public void SetDireciton(int dir)
    {
        _direction = dir;
        float absBossSizeX = Mathf.Abs(transform.localScale.x);
        transform.localScale = new Vector2(_direction * absBossSizeX, transform.localScale.y);
        transform.position = new Vector2(transform.position.x, -1.47f);
    }

    /// <summary>
    /// The count is decremented last because SetFollowerPosition reads it to choose the marker.
    /// </summary>
    public void FollowerGenerate()
    {
        if (followerGenerateCount <= 0)
        {
            return;
        }
        GameObject follower = Instantiate(Resources.Load<GameObject>("Prefab/PoliceR_Catch"));
        follower.GetComponent<CatchMan>().IsBoss = true;

        SetFollowerPosition(follower);
        SetFollowerTagObject(follower);

        followerGenerateCount--;
    }
}
