/*
 * Spawns projectiles from a point off the side of the stage opposite the start position, aimed
 * across it. Awake rolls the first delay and lane and picks the activity rule. While the rule
 * allows it and the game is running, Update accumulates time. On each expiry it spawns a
 * ThrowObject at the top or bottom height and rolls a new delay and lane.
 */
using UnityEngine;

public class Trap : MonoBehaviour
{
    private const int _VERTICAL_STATE_INIT = -1;
    private const float _TRAP_GENERATE_POS_X = 10f;

    [SerializeField] private float _maxWaitTime;
    [SerializeField] private float _minWaitTime;
    [SerializeField] private float _topY = -0.68f;
    [SerializeField] private float _bottomY = -2.75f;
    [SerializeField] private ActivityCondition _activityCondition;
    [SerializeField] private GameObject _trapObject;
    /// <summary>
    /// Shared count of VerticalState values. With two values, the integer Random.Range(0, 2)
    /// returns 0 or 1.
    /// </summary>
    private static int _verticalKind = _VERTICAL_STATE_INIT;
    private static Player _player;
    private float _waitTimer;
    private float _waitTime;
    private Trap.VerticalState _verticalState;
    private Direction _direction;
    private bool _bossBattle;
    private System.Func<bool> _canAction;

    private enum ActivityCondition
    {
        None,
        MoreThanSecondRound,
    }

    private enum VerticalState
    {
        Top,
        Bottom,
    }

    private void Awake()
    {
        if (_trapObject == null)
        {
            _trapObject = Resources.Load<GameObject>("Prefab/Bullet");
        }

        if (_verticalKind == _VERTICAL_STATE_INIT)
        {
            _verticalKind = System.Enum.GetNames(typeof(VerticalState)).Length;
        }

        if (_player == null)
        {
            _player = GameObject.Find("Player").GetComponent<Player>();
        }


        // This stays false if _activityCondition holds a value that SetActivityCondition does not
        // handle.
        _canAction = () => { return false; };

        ResetTimer();
        SetWaitTime();
        SetVerticalState();
        SetActivityCondition();
    }

    private void Start()
    {
        Vector2 startPosisionVector = Vector2.zero;

        if (StageProperties.Instance.startPosition == "right")
        {
            // A right-side start puts the trap at x -10 shooting right; otherwise it sits at x 10
            // shooting left. Either way its y is 0.
            startPosisionVector.x = -_TRAP_GENERATE_POS_X;
            _direction = Direction.Right;
        }
        else
        {
            startPosisionVector.x = _TRAP_GENERATE_POS_X;
            _direction = Direction.Left;
        }
        transform.position = startPosisionVector;
    }

    private void Update()
    {
        if (!_canAction())
        {
            return;
        }

        // Pauses, scene loads and an unready player freeze the timer without resetting it.
        if (Manager.Instance.Stop || Manager.Instance.SceneLoad || !_player.ready || Time.timeScale == 0)
        {
            return;
        }
        // Latches on; once the battle starts, _canAction stays false and the trap stops for good,
        // from this frame on.
        if (_bossBattle == false && Manager.Instance.BossBattle == true)
        {
            _bossBattle = true;
            return;
        }

        _waitTimer += Time.deltaTime;
        if(_waitTimer >= _waitTime)
        {
            GenerateTrapObject();
            ResetTimer();
            SetWaitTime();
            SetVerticalState();
        }
    }

    private void SetWaitTime()
    {
        _waitTime = UnityEngine.Random.Range(_minWaitTime, _maxWaitTime);
    }

    private void SetVerticalState()
    {
        _verticalState = (VerticalState)UnityEngine.Random.Range(0, _verticalKind);
    }

    private void ResetTimer()
    {
        _waitTimer = 0;
    }

    private void GenerateTrapObject()
    {
        GameObject obj = Instantiate(_trapObject);
        obj.GetComponent <ThrowObject>().SetDirection(_direction);

        Vector3 objectPosition = transform.position;
        // Only the trap's x is kept; y comes from the rolled lane.
        objectPosition.y = (_verticalState == VerticalState.Top) ? _topY : _bottomY;
        obj.transform.position = objectPosition;
        SoundManager.Instance.PlaySE("06_Knife");
    }

    private void SetActivityCondition()
    {
        switch(_activityCondition)
        {
            case ActivityCondition.None:
                _canAction = () => { return (!_bossBattle); };
                break;

            case ActivityCondition.MoreThanSecondRound:
                // Round 0 is excluded, so this trap acts from the second round on.
                _canAction = () => { return (Manager.Instance.Round > 0 && !_bossBattle); };
                break;
        }
    }
}
