/*
 * Plays one short motion on a sprite, chosen by a string state that maps to a handler. Start
 * records the resting position and builds that map, and Update calls the handler for the current
 * state every frame. StartAction picks a motion and resets position, timers and direction. Jump
 * and Shiver each put the sprite back at the recorded position and switch to Stop when they
 * finish. ChangeSprite swaps the sprite for one loaded from Resources/Sprites by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoardAction : MonoBehaviour
{
    [SerializeField]
    private string _state = ACTION_TAG.STOP;
    /// <summary>
    /// These strings are the dictionary keys; a serialized _state that is not one of them makes the
    /// lookup in Update throw.
    /// </summary>
    public struct ACTION_TAG
    {
        public static string STOP = "Stop";
        public static string JUMP = "Jump";
        public static string SHIVER = "Shiver";
    }

    /// <summary>
    /// Always +1 or -1; it multiplies the per-frame step so the same formula moves in either
    /// direction.
    /// </summary>
    private int _direction = 1;
    private Vector3 _initPosition;
    private SpriteRenderer _renderer;
    private Dictionary<string, Action> _action;
    private static float _jumpLength = 0.5f;
    private static float _jumpTime = 0.2f;
    private static float _shiverHelf;
    private static float _shiverLength = 0.1f;
    private static int _shiverCount = 6;
    private static float _oneMoveTime = 0.1f;
    private float _timer;
    private float _count;

    private void Start()
    {
        _initPosition = transform.position;
        _renderer = gameObject.GetComponent<SpriteRenderer>();
        // Half the shake width, used for the first and last swing so the sprite moves out half a
        // width, swings full widths, then returns half a width to centre.
        _shiverHelf = _shiverLength / 2;
        _action = new Dictionary<string, Action>();
        _action.Add(ACTION_TAG.JUMP, Jump);
        _action.Add(ACTION_TAG.SHIVER, Shiver);
        _action.Add(ACTION_TAG.STOP, Stop);
    }

    private void Update()
    {
        _action[_state]();
    }

    public void StartAction(string set)
    {
        // Unknown names are ignored, so the motion that is already running continues.
        if (!_action.ContainsKey(set))
        {
            return;
        }

        _direction = 1;
        _state = set;
        _timer = 0;
        _count = 0;
        transform.position = _initPosition;
    }

    public void ChangeSprite(string name)
    {
        _renderer.sprite = Resources.Load<Sprite>("Sprites/" + name);
    }

    private void Stop()
    {
        // 処理なし.
    }

    private void Shiver()
    {
        Custom.Debug.Log(ACTION_TAG.SHIVER);
        _timer += Time.deltaTime;

        // 左右移動回数を処理.
        if (_timer >= _oneMoveTime)
        {
            // Subtracting instead of zeroing carries leftover time into the next swing; every 0.1
            // s the swing flips direction and the count rises, so six swings take about 0.6 s.
            _timer -= _oneMoveTime;
            _direction *= -1;
            _count++;
        }

        if (_count < _shiverCount)
        {
            // 初回と最終処理はシェイク幅の半分.
            float shiverSize = (_count == 0 || _count == _shiverCount - 1) ? _shiverHelf : _shiverLength;
            // Each frame adds a step scaled by the elapsed fraction of the current swing to the
            // current x, so steps grow within a swing.
            float nextPos = transform.position.x + _direction * (shiverSize * (_timer / _oneMoveTime));

            // 最終処理はポジションを固定する.
            if (_count == _shiverCount - 1)
            {
                // On the final swing the sprite is clamped so it cannot pass the starting x in its
                // direction of travel.
                if ((_direction == 1 && nextPos > _initPosition.x) || 
                    (_direction == -1 && nextPos < _initPosition.x)) {
                    nextPos = _initPosition.x;
                }
            }
            transform.position = new Vector3(nextPos, _initPosition.y, 0);
        }
        else
        {
            // 処理を終了.
            _state = ACTION_TAG.STOP;
            // Reset _count here, so that the next shake starts from its first swing.
            transform.position = _initPosition;
            _timer = 0;
            _count = 0;
        }
    }

    private void Jump()
    {
        Custom.Debug.Log(ACTION_TAG.JUMP);
        _timer += Time.deltaTime;

        // 上昇の半分の時間以上経過すると下へ移動.
        if (_direction == 1 && _timer > (_jumpTime / 2))
        {
            _direction = -1;
        }
        // 移動し終えたら動作終了.
        else if (_direction == -1 && _timer > _jumpTime)
        {
            transform.position = _initPosition;
            _timer = 0;
            _state = ACTION_TAG.STOP;

            return;
        }

        // 上昇の半分の距離を1サイクルで動く.
        float nowMoveTime = (_direction == 1) ? _jumpTime / 2 : _jumpTime;
        float nextPos = transform.position.y + _direction * (_jumpLength * (_timer / nowMoveTime));

        // 移動後の位置が下方の初期値を下回った時は初期値に合わせる.
        if (_direction == -1 && nextPos < _initPosition.y)
        {
            nextPos = _initPosition.y;
        }

        transform.position = new Vector3(_initPosition.x, nextPos, 0);
    }
}
