/*
 * Animates one tag's group of SpriteControllers: path sprites light one after another on a timer,
 * and when the path runs out the enemy strikes. The strike is checked against the player's
 * NowPositionTag. A mismatch counts a miss and shows the attack sprite, and a match shows the
 * guard sprite. The owner calls Update every frame and OnMoveSwitch to start a run.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class EnemyController
{
    private List<SpriteController> _spriteControlleres;
    private SpriteController _attackSpriteController;
    private SpriteController _guardSpriteController;
    private int _index;
    private string _tag;
    private float _timer;
    private float _maxTime;

    private bool _isMove;
    private bool _attack;
    private bool _guard;

    private float _attackEffectTimer;
    private float _guardEffectTimer;

    private BonusStageManager _parent;

    /// <summary>
    /// Seconds the attack and guard sprites stay lit, counted down with Time.deltaTime rather than
    /// the delta passed to Update.
    /// </summary>
    private const float _MAX_ATTACK_EFFECT_TIME = 0.5f;
    private const float _MAX_GUARD_EFFECT_TIME = 0.3f;

    public EnemyController(GameObject[] objects, string tag)
    {
        _tag = tag;
        _index = 0;
        _timer = 0.0f;
        _maxTime = 0.5f;
        _attackEffectTimer = _MAX_ATTACK_EFFECT_TIME;
        _guardEffectTimer = _MAX_GUARD_EFFECT_TIME;

        // 自身が管理するスプライトコントローラーのみを取得
        GameObject[] objs = objects.Where(e => e.GetComponent<SpriteController>().tag == tag).ToArray();
        // もしスプライトが3未満だった場合
        if (objs.Length < 3) Custom.Debug.LogError("Error [" + tag + "]: Sprite length < 3");

        _spriteControlleres = new List<SpriteController>();
        for (int i = 0; i < objs.Length; i++)
        {
            _spriteControlleres.Add(objs[i].GetComponent<SpriteController>());
        }

        SetEffects();
        _parent = BonusStageManager.Instance;
    }

    public float MaxTime
    {
        get{return _maxTime;}
        // Seconds between steps. Negative values clamp to 0, which makes the path advance one step
        // on every Update.
        set{_maxTime = (value >= 0.0f) ? value : 0.0f;}
    }

    public bool IsMove
    {
        get{return _isMove;}
    }

    public string Tag
    {
        get{return _tag;}
    }

    public void Update(float delta)
    {
        // Effects tick before the idle and Pause checks, so they still expire while paused or
        // between runs.
        HitEffectControl();
        GuardEffectControl();

        if (!_isMove) return;

        if (_parent.Pause) return;

        UpdateTimer(delta);
        if (CanMove())
        {
            // Subtracting instead of zeroing carries any overshoot forward. For example, with
            // _maxTime 0.5 and _timer 0.62, the step fires and 0.12 remains.
            TimerReset();

            _index++;
            // With 3 path sprites, OnMoveSwitch lights sprite 0, the next steps light 1 and 2, and
            // the step reaching index 3 ends the run and strikes.
            if (MoveFinish())
            {
                HitCheck(); // 移動完了時に攻撃する

                _spriteControlleres[_spriteControlleres.Count()-1].Off();
                _index = 0;
                _isMove = false;
            }
            else
            {
                Move();
            }
        }
    }

    private void Move()
    {
        if (_index <= 0)
        {
            // 0番目OnにするだけでOK
            _spriteControlleres[_index].On();
        }
        else
        {
            _spriteControlleres[_index-1].Off();
            _spriteControlleres[_index].On();
        }

        SoundManager.Instance.PlaySE("06_Knife");
    }

    public void OnMoveSwitch()
    {
        // Ignored while a run is in progress. It lights the first path sprite at once, and _timer
        // is not reset here.
        if (_isMove) return;

        _isMove = true;
        _index = 0;
        Move();
    }

    private void HitCheck()
    {
        if (_parent.Player.NowPositionTag != _tag)
        {
            _attack = true;
            _parent.AddMissCount();
            _attackSpriteController.On();
            SoundManager.Instance.PlaySE("15_SwingTheBat");
            _parent.Target.SetTrigger("damage");
        }
        else
        {
            _guard = true;
            _guardSpriteController.On();
            SoundManager.Instance.PlaySE("07_KnockDown");
        }
    }

    private void HitEffectControl()
    {
        if (!_attack) return;

        _attackEffectTimer -= Time.deltaTime;

        if (_attackEffectTimer <= 0)
        {
            _attackSpriteController.Off();
            _attack = false;
            _attackEffectTimer = _MAX_ATTACK_EFFECT_TIME;
            _parent.Target.SetTrigger("idle");
        }
    }

    private void GuardEffectControl()
    {
        if (!_guard) return;

        _guardEffectTimer -= Time.deltaTime;

        if (_guardEffectTimer <= 0)
        {
            _guardSpriteController.Off();
            _guard = false;
            _guardEffectTimer = _MAX_GUARD_EFFECT_TIME;
        }
    }

    private void UpdateTimer(float delta)
    {
        _timer += delta;
    }

    private void TimerReset()
    {
        _timer -= _maxTime;
    }

    private bool CanMove()
    {
        return _timer >= _maxTime;
    }

    private bool MoveFinish()
    {
        return _index >= _spriteControlleres.Count();
    }

    /// <summary>
    /// After sorting by number, the highest becomes the guard sprite, the next highest the attack
    /// sprite, and the rest form the path. For example, numbers 0 to 4 give guard 4, attack 3 and
    /// path 0 to 2.
    /// </summary>
    private void SetEffects()
    {
        // numberの昇順に並び替える
        _spriteControlleres.Sort((i, j) => {return i.number - j.number;});

        _guardSpriteController = _spriteControlleres[_spriteControlleres.Count()-1];
        _spriteControlleres.RemoveAt(_spriteControlleres.Count()-1);
        _spriteControlleres.Sort((i, j) => {return i.number - j.number;});

        _attackSpriteController = _spriteControlleres[_spriteControlleres.Count()-1];
        _spriteControlleres.RemoveAt(_spriteControlleres.Count()-1);
    }
}
