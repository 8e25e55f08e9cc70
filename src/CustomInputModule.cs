/*
 * Drives a title menu by hand. Awake gathers every object tagged Button and orders them top to
 * bottom. Each frame, Process lets the keyboard, the gamepad and the mouse move one shared
 * selection index or submit a button. A handler that changes the index sets _updateDraw, which
 * makes the handlers after it in the same frame skip their work; Process then sends select to the
 * chosen button and deselect to all the others. Input waits until FadeController reports Idle, and
 * _canAnalogInput limits the stick to one step per push.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;

/// <summary>
/// タイトルメニューのみの入力モジュール
/// タイトルメニュー以外は使わないこと
/// </summary>
public class CustomInputModule : BaseInputModule {

    /// <summary>
    /// メニューにあるボタン
    /// </summary>
    private GameObject[] _target;

    /// <summary>
    /// マウスでSubmitする対象
    /// </summary>
    private GameObject _mouseSubmit;

    /// <summary>
    /// 選択中のインデックス
    /// </summary>
    private int _selectIndex;

    /// <summary>
    /// 描画更新フラグ
    /// </summary>
    private bool _updateDraw;

    /// <summary>
    /// アナログスティックの入力を制限する
    /// </summary>
    private bool _canAnalogInput;

    /// <summary>
    /// マウスの位置
    /// 基本的にタイトルメニュー内はカーソルの入力は無しだが、
    /// マウスカーソルを動かされると元の位置に戻ってもう一度押さないといけないがめんどうだったので
    /// カーソルの位置で処理するようにした
    /// ここに前回のカーソル位置を保持しておく
    /// </summary>
    private Vector3 _mousePosition;

    /// <summary>
    /// ソート用
    /// </summary>
    private GameObject _temp;

    /// <summary>
    /// シングルトン
    /// </summary>
    public static CustomInputModule Instance {get; private set;}

    /// <summary>
    /// 選択中のインデックスを返します
    /// </summary>
    public int SelectIndex {
        get { return this._selectIndex; }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake() {

        // シングルトン
        if ( Instance == null ) {
            Instance = this;
        } else {
            Destroy( gameObject );
        }

        _target = GameObject.FindGameObjectsWithTag( "Button" );
        // Sorts by descending anchored y, so the topmost button gets index 0. For example, y = 100
        // and y = -50 compare as -50 - 100 = -150, which puts the y = 100 button first. The int
        // cast truncates, so buttons less than one unit apart compare as equal.
        System.Array.Sort( _target , ( i , j ) => { //タイトルのボタンの位置に合わせて並び替え
            return (int)( j.GetComponent<RectTransform>().anchoredPosition.y - i.GetComponent<RectTransform>().anchoredPosition.y );
        } );

        // Index 0 matches the button that Start highlights.
        _selectIndex = 0;

        _canAnalogInput = true;
    }

    /// <summary>
    /// 最初のボタンを選択
    /// </summary>
    void Start() {
        // Start needs at least one Button-tagged object, or indexing _target[0] throws.
        ExecuteEvents.Execute<ISelectHandler>( _target[ 0 ] , new BaseEventData( base.eventSystem ) , ExecuteEvents.selectHandler );
        // Records the starting cursor position, so a mouse that never moves cannot override the
        // keyboard or gamepad selection.
        _mousePosition = Input.mousePosition;
    }

    /// <summary>
    /// 入力などなど
    /// </summary>
    public override void Process() {

        if ( _target.Length <= 0 || _target == null )
            return;

        // Input is ignored while a fade is in progress. With no FadeController present, input runs
        // normally.
        if ( FadeController.Instance != null && !FadeController.Instance.IsFullIn() )
            return;

        // Cleared every frame, so the redraw below reflects only this frame's changes.
        this._updateDraw = false;

        // The order of these calls matters: a move made by the keys makes GamepadEvent skip, and
        // it makes the mouse pointer update skip as well.
        KeyEvent();
        GamepadEvent();
        MouseEvent();

        // Runs after the handlers, so the stick re-arms only on a frame after the move it allowed.
        CheckAnalogInput();

        // ここで画面を更新させないと1Fずれる
        if ( _updateDraw )
            UpdateDraw();
    }

    /// <summary>
    /// キー入力の場合
    /// </summary>
    private void KeyEvent() {

        if ( _updateDraw )
            return;

        // While the selected button is hidden, all key input is ignored.
        if ( !_target[ _selectIndex ].activeInHierarchy ) // ボタンが非表示か
            return;

        // The index is clamped to 0..Length-1 without wrapping, so Up on the first button does
        // nothing.
        if ( Input.GetKeyDown( Constants.UP_KEY ) && _selectIndex > 0 ) {
            _selectIndex--;
            this._updateDraw = true;
            MoveSE();
        } else if ( Input.GetKeyDown( Constants.DOWN_KEY ) && _selectIndex < _target.Length - 1 ) {
            _selectIndex++;
            this._updateDraw = true;
            MoveSE();
        } else if ( Input.GetKeyDown( Constants.PUNCH_KEY ) ) {
            SelectSE();
            // Sends Submit to the selected button's handlers, just as a UI click would.
            ExecuteEvents.Execute<ISubmitHandler>( _target[ _selectIndex ] , new BaseEventData( base.eventSystem ) , ExecuteEvents.submitHandler );
        }
    }

    /// <summary>
    /// マウス入力の場合
    /// </summary>
    private void MouseEvent() {

        if ( !_target[ _selectIndex ].activeInHierarchy ) // ボタンが非表示か
            return;

        UpdateMousePointer();

        // A click submits the button last found under the cursor, not the keyboard selection.
        // _mouseSubmit is null whenever the cursor left the buttons, so clicking elsewhere does
        // nothing.
        if ( Input.GetMouseButtonDown( 0 ) && _mouseSubmit != null ) {
            SelectSE();
            ExecuteEvents.Execute<ISubmitHandler>( _mouseSubmit , new BaseEventData( base.eventSystem ) , ExecuteEvents.submitHandler );
        }

    }

    /// <summary>
    /// ゲームパッド入力の場合
    /// </summary>
    private void GamepadEvent() {

        if ( _updateDraw )
            return;

        if ( !_target[ _selectIndex ].activeInHierarchy ) // ボタンが非表示か
            return;

        // && binds tighter than ||, so _canAnalogInput gates only the stick and not the
        // directional button. The stick must reach a full 1.0: a reading of 0.9 does not move the
        // selection.
        if ( ( Gamepad.GetAxis( Constants.ANALOG_INPUT_Y ) >= 1.0f && _canAnalogInput || Gamepad.GetButtonDown( Constants.UP_BUTTON ) ) && _selectIndex > 0 ) {
            _selectIndex--;
            this._updateDraw = true;
            // Cleared even on a button press. Only a centred stick sets it true again.
            _canAnalogInput = false;
            MoveSE();
        } else if ( ( Gamepad.GetAxis( Constants.ANALOG_INPUT_Y ) <= -1.0f && _canAnalogInput || Gamepad.GetButtonDown( Constants.DOWN_BUTTON ) ) && _selectIndex < _target.Length - 1 ) {
            _selectIndex++;
            this._updateDraw = true;
            _canAnalogInput = false;
            MoveSE();
        } else if ( Gamepad.GetButtonDown( Constants.PUNCH_BUTTON ) ) {
            SelectSE();
            ExecuteEvents.Execute<ISubmitHandler>( _target[ _selectIndex ] , new BaseEventData( base.eventSystem ) , ExecuteEvents.submitHandler );
        }
    }

    /// <summary>
    /// 見た目更新
    /// 選択中のボタンと、それ以外のボタンを描き分ける
    /// </summary>
    public void UpdateDraw() {

        if ( !_target[ _selectIndex ].activeInHierarchy ) // ボタンが非表示か
            return;


        // Sends Select to exactly one button and Deselect to every other, so only one button shows
        // as highlighted.
        for ( int i = 0 ; i < _target.Length ; i++ ) {
            if ( _selectIndex == i ) {
                ExecuteEvents.Execute<ISelectHandler>( _target[ i ] , new BaseEventData( base.eventSystem ) , ExecuteEvents.selectHandler );
            } else {
                ExecuteEvents.Execute<IDeselectHandler>( _target[ i ] , new BaseEventData( base.eventSystem ) , ExecuteEvents.deselectHandler );
            }
        }
    }

    /// <summary>
    /// アナログスティックの入力
    /// アナログスティックと十字キーは別の入力結果になるため、アナログスティックの入力結果を考慮しなければならない
    /// </summary>
    private void CheckAnalogInput() {

        // Only an exact 0 reading re-arms the stick, so holding it at the edge gives one step per
        // push.
        if ( Gamepad.GetAxis( Constants.ANALOG_INPUT_Y ) == 0.0f ) {
            _canAnalogInput = true;
        }
    }

    /// <summary>
    /// マウスポインタ更新
    /// </summary>
    private void UpdateMousePointer() {

        // なんか描画をループさせちゃうからここではじく
        if ( _updateDraw )
            return;

        // Acts only when the cursor actually moved, so a cursor resting over a button does not
        // fight the keyboard selection.
        if ( Input.mousePosition == _mousePosition )
            return;

        _mousePosition = Input.mousePosition;

        var data = new PointerEventData( EventSystem.current );
        data.position = _mousePosition;
        var results = new System.Collections.Generic.List<RaycastResult>();
        // Collects every UI element under the cursor, not just the topmost one.
        base.eventSystem.RaycastAll( data , results );

        // ボタンに当たりが無ければ処理しない
        if ( results.Count() <= 0 ) {
            _mouseSubmit = null;
            return;
        }

        // Buttonタグが検出できなければ処理しない
        var buttonHit = results.FirstOrDefault( r => r.gameObject.CompareTag( "Button" ) );
        // RaycastResult is a struct, so when no hit is tagged Button, FirstOrDefault returns a
        // default value whose gameObject is null.
        if ( buttonHit.gameObject == null ) {
            _mouseSubmit = null;
            return;
        }

        // マウスの位置にあるボタンによる処理
        for ( int i = 0 ; i < _target.Length ; i++ ) {
            // Buttons are matched by name, so they need distinct names; the first target with an
            // equal name wins.
            if ( _target[ i ].name == buttonHit.gameObject.name ) {
                if ( _selectIndex != i ) {
                    // The move sound plays only when the hovered button differs from the current
                    // selection.
                    MoveSE();
                }
                _selectIndex = i;
                _mouseSubmit = _target[ i ];
                this._updateDraw = true;
                return;
            }
        }
    }


    /// <summary>
    /// オプション用
    /// </summary>
    public bool useSE = true;

    /// <summary>
    /// 選択音
    /// </summary>
    private void SelectSE() {
        // When useSE is false, both menu sounds are silenced.
        if ( useSE ) {
            SoundManager.Instance.PlaySE( "06_Knife" );
        }
    }

    /// <summary>
    /// ボタン移動音
    /// </summary>
    private void MoveSE() {
        if ( useSE ) {
            SoundManager.Instance.PlaySE( "14_Score" );
        }
    }
}
