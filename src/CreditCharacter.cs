/*
 * Plays the end-credits character parade as a sequence of steps counted by _index. Each step sets
 * the height, fires the animator "next" trigger and stores a per-tick action in _fixedAction,
 * which FixedUpdate runs. Walk moves the object left by a fixed step and starts the next step once
 * it passes the left edge. Wait and NotMove do nothing. AnimationStart starts the first step when
 * called from outside. IsAnimationEnd moves on from steps whose action does not walk, and IsWait
 * reports whether no step has started yet.
 */
using UnityEngine;

public class CreditCharacter : MonoBehaviour
{
    enum CharacterNumber
    {
        Police, Police_C, Police_R, Police_R_C, PoliceBoss, PoliceBoss_R, Arabashiri, Zetsubi, Tsuwabuki, Matobai, Kogane,
    }


    const float _FIXED_UPDATE_DELTA_TIME = 0.02f;
    /// <summary>
    /// 0.02 × 200 = 4 seconds, which is 200 fixed ticks for one crossing.
    /// </summary>
    const float _MAX_WALK_TIME = (_FIXED_UPDATE_DELTA_TIME * 200);
    const float _MAX_WALK_DISTANCE = 19f;
    const float _START_POS_X = 9.5f;
    const float _END_POS_X = -9.5f;

    /// <summary>
    /// Walking is allowed up to index _MAX_CHARACTER + 1 = 10, the last enum member, Kogane; from
    /// index 11 on the character stays still.
    /// </summary>
    const int _MAX_CHARACTER = 9;

    [SerializeField] bool _enable = true;
    // コンポーネント格納用
    Animator _animator;
    Transform _transform;

    float _velocity;
    /// <summary>
    /// Step counter, cast to CharacterNumber in AnimationStart, so it must follow the enum order:
    /// Police is 0 and Kogane is 10.
    /// </summary>
    int _index;

    // FixedUpdateの処理格納用
    System.Action _fixedAction;

    float X
    {
        get { return _transform.position.x; }
        set
        {
            // 現在の座標を変数に記録
            Vector3 tmp = _transform.position;
            // 更新
            tmp.x = value;
            // 記録した変数を代入
            _transform.position = tmp;
        }
    }

    float Y
    {
        get { return _transform.position.y; }
        set
        {
            // 現在の座標を変数に記録
            Vector3 tmp = _transform.position;
            // 更新
            tmp.y = value;
            // 記録した変数を代入
            _transform.position = tmp;
        }
    }

    public bool IsWait
    {
        get
        {
            if (_fixedAction == null)
            {
                return false;
            }

            // Compares the stored delegate's method name, so this is true only from Awake until
            // the first AnimationStart replaces Wait.
            return _fixedAction.Method.Name == nameof(Wait) ? true : false;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // 19 / (4 / 0.02) = 19 / 200 = 0.095 units per tick, so a crossing from 9.5 to -9.5 takes
        // 200 FixedUpdate calls.
        _velocity = (_MAX_WALK_DISTANCE / (_MAX_WALK_TIME / _FIXED_UPDATE_DELTA_TIME)); // 約 : 0.095
        _transform = transform;
        _animator = gameObject.GetComponent<Animator>();
        _fixedAction = Wait;
        _index = 0;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        if (!_enable)
        {
            return;
        }
        _fixedAction();
    }

    // 歩く
    void Walk()
    {
        // 範囲外にいっていたら、
        if (X <= _END_POS_X)
        {
            // 次のキャラクターへ
            _index++;
            // アニメーションを開始する
            AnimationStart();
            // AnimationStart has already reset X to the start for walking steps, so returning
            // keeps this tick from moving it again.
            return;
        }

        X -= _velocity;
    }

    // 待つ
    void Wait()
    {
    }

    void NotMove()
    {
    }

    // animatorでアニメーションが終わったら呼ばれる
    void IsAnimationEnd()
    {
        // Turns root motion back on, because the Arabashiri and Zetsubi steps switch it off.
        _animator.applyRootMotion = true;

        _index++;
        AnimationStart();
    }

    // やられたアニメーション開始
    public void AnimationStart()
    {

        // This checks the component's own enabled flag, not _enable: a disabled component only
        // fires the trigger and keeps its index and position.
        if (!enabled)
        {
            _animator.SetTrigger("next");
            return;
        }

        if (_animator == null)
        {
            return;
        }

        // sceneによって、左右向き、地面との距離を変更
        switch ((CharacterNumber)_index)
        {
            case CharacterNumber.Kogane:
                Y = -3.0f;
                break;
            case CharacterNumber.Tsuwabuki:
            case CharacterNumber.Matobai:
                Y = -2.77f;
                break;
            case CharacterNumber.Police:
            case CharacterNumber.Police_C:
            case CharacterNumber.Police_R:
            case CharacterNumber.Police_R_C:
                Y = -2.78f;
                break;
            case CharacterNumber.PoliceBoss:
            case CharacterNumber.PoliceBoss_R:
                Y = -2.76f;
                break;
        }

        _animator.SetTrigger("next");

        // 歩くかどうか
        if (_index == (int)CharacterNumber.Arabashiri || _index == (int)CharacterNumber.Zetsubi)
        {
            _fixedAction = NotMove;
            _animator.applyRootMotion = false;
            X = _START_POS_X;
        }
        else if (_index <= _MAX_CHARACTER + 1) // 名前ボードも歩かせたい
        {
            _fixedAction = Walk;
            X = _START_POS_X;
        }
        else
        {
            _fixedAction = NotMove;
        }
    }
}
