/*
 * Moves one lit marker along every object tagged Player, ordered by SpriteController.number, in
 * response to left and right input from keys, gamepad buttons or the gamepad X axis. Only the
 * sprite at _index is switched on by this class. NowPositionTag returns that sprite's
 * SpriteController tag field so enemies can compare against it. Update does nothing while
 * BonusStageManager reports Pause.
 */
using UnityEngine;

public class Raijoudou
{
    private SpriteController[] _spriteControlleres;
    private int _index;
    private const string _PLAYER_TAG = "Player";

    private bool _inputAxisRight;
    private bool _inputAxisLeft;

    public Raijoudou()
    {
        _index = 0;
        GameObject[] objs = GameObject.FindGameObjectsWithTag(_PLAYER_TAG);
        _spriteControlleres = new SpriteController[objs.Length];
        for (int i = 0; i < _spriteControlleres.Length; i++)
        {
            _spriteControlleres[i] = objs[i].GetComponent<SpriteController>();
        }

        // numberの昇順に並び替える
        System.Array.Sort(_spriteControlleres, (i, j) => {return i.number - j.number;});

        // Needs at least one object tagged Player.
        _spriteControlleres[_index].On();
    }

    public int Index
    {
        get{return _index;}
    }

    public string NowPositionTag
    {
        get{return _spriteControlleres[_index].tag;}
    }

    public void Update()
    {
        if (BonusStageManager.Instance.Pause) return;

        Move();
    }

    private void Move()
    {
        int inputAxisX = InputAxisX();
        // Left raises _index and Right lowers it, and each stops at the ends of the array.
        if (inputAxisX <= -1 || Gamepad.GetButtonDown("LeftArrow") || Input.GetKeyDown(KeyCode.LeftArrow))
        {
            if (_index < _spriteControlleres.Length - 1)
            {
                _index++;
                _spriteControlleres[_index-1].Off();
                _spriteControlleres[_index].On();
                SoundManager.Instance.PlaySE("14_Score");
                return;
            }
        }
        if (inputAxisX >= 1 || Gamepad.GetButtonDown("RightArrow") || Input.GetKeyDown(KeyCode.RightArrow))
        {
            if (_index > 0)
            {
                _index--;
                _spriteControlleres[_index+1].Off();
                _spriteControlleres[_index].On();
                SoundManager.Instance.PlaySE("14_Score");
                return;
            }
        }
    }

    /// <summary>
    /// Edge detector: it returns ±1 only on the first frame the axis reads exactly ±1 after being
    /// centred or pushed the other way. X readings of 0, 1, 1, 0.5, 1 return 0, 1, 0, 0, 0.
    /// </summary>
    private int InputAxisX()
    {
        float axisX = Gamepad.GetAxis("X");
        if (!_inputAxisRight && axisX == 1)
        {
            _inputAxisRight = true;
            _inputAxisLeft = false;
            return 1;
        }
        else if (!_inputAxisLeft && axisX == -1)
        {
            _inputAxisRight = false;
            _inputAxisLeft = true;
            return -1;
        }
        else if (axisX == 0)
        {
            _inputAxisRight = false;
            _inputAxisLeft = false;
            return 0;
        }
        return 0;
    }
}
