/*
 * Drives keyboard, gamepad and mouse navigation over a grid of UI objects held in targetList, and
 * sends Unity select, deselect, submit and cancel events to them directly through ExecuteEvents.
 * Each frame Process takes one of two paths. In grid mode the key, gamepad and mouse handlers move
 * RowIndex and ColumnIndex, and UpdateDraw then repaints the selection. In dropdown mode, entered
 * when a submitted target carries a Dropdown, the same inputs walk the opened list's items by
 * _dropdownIndex. The shared _updateDraw flag lets only the first handler that moves focus in a
 * frame take effect. Every way out of dropdown mode clears dropdownItems so the next opening
 * rebuilds it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class ConfigInputModule : BaseInputModule
{
    /// <summary>
    /// Set by the first instance to wake. A later instance destroys its own GameObject, so Instance
    /// keeps pointing at the first.
    /// </summary>
    public static ConfigInputModule Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// RowIndex indexes targetList and ColumnIndex indexes that row's objects array. Both start at
    /// 0 and are changed only inside this class.
    /// </summary>
    public int RowIndex
    {
        get;
        private set;
    }
    public int ColumnIndex
    {
        get;
        private set;
    }

    /******************************
    *        inspectorで代入
    *******************************/
    [SerializeField]
    public List<InputObject> targetList; // 選択可能なUIのリスト

    /// <summary>
    /// Active children tagged InputObject under the open dropdown's list, filled by SetDropdown. It
    /// is empty while in grid mode.
    /// </summary>
    private List<GameObject> dropdownItems;
    private GameObject _dropdownObject;
    /// <summary>
    /// Position in dropdownItems, seeded from the Dropdown's value when a dropdown is submitted.
    /// </summary>
    private int _dropdownIndex;

    /// <summary>
    /// Switches Process between grid and dropdown handling. It is set when a Dropdown target is
    /// submitted and cleared by any submit or cancel inside the list.
    /// </summary>
    public bool targetIsDropdown;
    public bool useSE = true;
    /// <summary>
    /// Object under the pointer that a left click submits. It is null when the pointer is over
    /// nothing that matches.
    /// </summary>
    private GameObject _mouseSubmit;
    /// <summary>
    /// Cleared at the start of each Process and set by whichever handler moved focus this frame.
    /// </summary>
    private bool _updateDraw;
    public bool InputEnable { get; set;}

    /// <summary>
    /// Analog latches: an axis at full deflection moves focus once, and the latch then stays false
    /// until CheckAnalogInput sees that axis at exactly 0. _canAnalogInputX is not set in Awake, so
    /// it starts false and opens on the first frame the X axis reads 0.
    /// </summary>
    private bool _canAnalogInputY;
    private bool _canAnalogInputX;

    /// <summary>
    /// Last pointer position seen. Raycasts run only when the pointer has moved away from it.
    /// </summary>
    private Vector3 _mousePosition;
    private GameObject _temp;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
 
        dropdownItems = new List<GameObject>();
        RowIndex = 0;
        ColumnIndex = 0;
        InputEnable = true;
        _canAnalogInputY = true;
    }

    void Start()
    {
        // Start needs at least one row with at least one object, because it selects
        // targetList[0].objects[0] (both indices are still 0 here).
        if (targetList.Count <= 0 || targetList[0].objects.Length <= 0)
        {
            Custom.Debug.LogError("Do not have target ....");
            return;
        }
        ExecuteEvents.Execute(targetList[RowIndex].objects[ColumnIndex], new BaseEventData(base.eventSystem),ExecuteEvents.selectHandler);
        

        // ポーズ画面を開いたときにマウスを更新させないため
        _mousePosition = Input.mousePosition;
    }

    public override void Process()
    {
        // While input is disabled, Escape still reaches KeyConfig.Instance.SettingCancel and
        // nothing else is processed.
        if (!InputEnable)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                KeyConfig.Instance.SettingCancel();
            }
            return;
        }

        if (targetList.Count <= 0 || targetList == null) return;

        // No input is handled while a FadeController exists and its IsFullIn returns false.
        if (FadeController.Instance != null && !FadeController.Instance.IsFullIn()) return;

        _updateDraw = false;

        // UpdateDraw is not called in dropdown mode, because the dropdown handlers repaint through
        // DrawDropdownItems themselves.
        if (targetIsDropdown)
        {
            SetDropdown();
            DropdownKeyEvent();
            DropdownGamepadEvent();
            DropdownMouseEvent();

            CheckAnalogInput();
        }
        else
        {
            // Keys go first, then gamepad, then mouse. Once one of them moves focus, the later
            // ones skip navigation, although MouseEvent still handles a click.
            KeyEvent();
            GamepadEvent();
            MouseEvent();

            // Reopens the analog latch of any axis that is centred this frame.
            CheckAnalogInput();

            if (_updateDraw) UpdateDraw();
        }
    }

    private void KeyEvent()
    {
        if (_updateDraw) return;

        // No input is taken while the focused object is inactive in the hierarchy.
        if (!targetList[RowIndex].objects[ColumnIndex].activeInHierarchy) return;

        // Each branch returns, so at most one move happens per frame. Up and Down reset
        // ColumnIndex to 0, which keeps it in range when rows differ in length. For example, Down
        // from row 1 column 2 lands on row 2 column 0.
        if (Input.GetKeyDown(KeyCode.UpArrow) && RowIndex > 0)
        {
            ColumnIndex = 0;
            RowIndex--;
            _updateDraw = true;
            MoveSE();
            return;
        }
        if (Input.GetKeyDown(KeyCode.DownArrow) && RowIndex < targetList.Count-1)
        {
            ColumnIndex = 0;
            RowIndex++;
            _updateDraw = true;
            MoveSE();
            return;
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            if (ColumnIndex < targetList[RowIndex].objects.Length - 1)
            {
                ColumnIndex++;
                _updateDraw = true;
                MoveSE();
                return;
            }
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow) && ColumnIndex > 0)
        {
            ColumnIndex--;
            _updateDraw = true;
            MoveSE();
            return;
        }
        // X submits the focused object, and submitting a UGUI Dropdown opens its list. If a
        // Dropdown is present, its current value becomes the starting _dropdownIndex, and the next
        // Process runs in dropdown mode.
        if (Input.GetKeyDown(KeyCode.X))
        {
            ExecuteEvents.Execute(targetList[RowIndex].objects[ColumnIndex], new BaseEventData(base.eventSystem),ExecuteEvents.submitHandler);

            if (targetList[RowIndex].objects[ColumnIndex].GetComponent<Dropdown>() != null)
            {
                _dropdownObject = targetList[RowIndex].objects[ColumnIndex];
                _dropdownIndex = _dropdownObject.GetComponent<Dropdown>().value;

                // dropdown用に変更
                targetIsDropdown = true;
            }
            SelectSE();
        }
    }

    private void MouseEvent()
    {
        if (!targetList[RowIndex].objects[ColumnIndex].activeInHierarchy) return;

        // Hovering can move focus here. A click then submits _mouseSubmit, which persists between
        // frames, so the click works even if the pointer did not move this frame.
        UpdateMousePointer();

        if (Input.GetMouseButtonDown(0) && _mouseSubmit != null)
        {
            ExecuteEvents.Execute(_mouseSubmit, new BaseEventData(base.eventSystem),ExecuteEvents.submitHandler);

            if (_mouseSubmit.GetComponent<Dropdown>() != null)
            {
                _dropdownObject = _mouseSubmit;
                _dropdownIndex = _dropdownObject.GetComponent<Dropdown>().value;

                // dropdown用に変更
                targetIsDropdown = true;
            }
            SelectSE();
        }
    }

    private void GamepadEvent()
    {
        if (_updateDraw) return;

        if (!targetList[RowIndex].objects[ColumnIndex].activeInHierarchy) return;

        // An up move comes from a Y axis of 1 or more while the latch is open, or from the UpArrow
        // button. Down, left and right follow the same pattern. A move closes the axis latch even
        // when a button caused it.
        if ((Gamepad.GetAxis("Y") >= 1 && _canAnalogInputY) || Gamepad.GetButtonDown("UpArrow"))
        {
            if (RowIndex > 0)
            {
                ColumnIndex = 0;
                RowIndex--;
                _updateDraw = true;
                _canAnalogInputY = false;
                MoveSE();
                return;
            }
        }
        if ((Gamepad.GetAxis("Y") <= -1 && _canAnalogInputY) || Gamepad.GetButtonDown("DownArrow"))
        {
            if (RowIndex < targetList.Count-1)
            {
                ColumnIndex = 0;
                RowIndex++;
                _updateDraw = true;
                _canAnalogInputY = false;
                MoveSE();
                return;
            }
        }
        if ((Gamepad.GetAxis("X") <= -1 && _canAnalogInputX) || Gamepad.GetButtonDown("LeftArrow"))
        {
            if (ColumnIndex > 0)
            {
                ColumnIndex--;
                _updateDraw = true;
                _canAnalogInputX = false;
                MoveSE();
                return;
            }
        }
        if ((Gamepad.GetAxis("X") >= 1 && _canAnalogInputX) || Gamepad.GetButtonDown("RightArrow"))
        {
            if (ColumnIndex < targetList[RowIndex].objects.Length - 1)
            {
                ColumnIndex++;
                _updateDraw = true;
                _canAnalogInputX = false;
                MoveSE();
                return;
            }
        }
        // Punch is the gamepad's submit and follows the same Dropdown hand-off as the X key.
        if (Gamepad.GetButtonDown("Punch"))
        {
            ExecuteEvents.Execute(targetList[RowIndex].objects[ColumnIndex], new BaseEventData(base.eventSystem),ExecuteEvents.submitHandler);

            if (targetList[RowIndex].objects[ColumnIndex].GetComponent<Dropdown>() != null)
            {
                _dropdownObject = targetList[RowIndex].objects[ColumnIndex];
                _dropdownIndex = _dropdownObject.GetComponent<Dropdown>().value;

                // dropdown用に変更
                targetIsDropdown = true;
            }
            SelectSE();
        }
    }

    /// <summary>
    /// Sends select to the focused object and deselect to every other object in every row. With 3
    /// rows of 2 objects that is 1 select and 5 deselects. Nothing is repainted while the focused
    /// object is inactive.
    /// </summary>
    public void UpdateDraw()
    {
        if (!targetList[RowIndex].objects[ColumnIndex].activeInHierarchy) return;

        for (int r = 0; r < targetList.Count; r++)
        {
            for (int c = 0; c < targetList[r].objects.Length; c++)
            {
                if (RowIndex == r && ColumnIndex == c)
                {
                    ExecuteEvents.Execute(targetList[r].objects[c], new BaseEventData(base.eventSystem),ExecuteEvents.selectHandler);
                }
                else
                {
                    ExecuteEvents.Execute(targetList[r].objects[c], new BaseEventData(base.eventSystem),ExecuteEvents.deselectHandler);
                }
            }
        }
    }

    private void CheckAnalogInput()
    {
        if (Gamepad.GetAxis("Y") == 0) _canAnalogInputY = true;
        if (Gamepad.GetAxis("X") == 0) _canAnalogInputX = true;
    }

    private void UpdateMousePointer()
    {
        // Skipped when a key or gamepad already moved focus this frame, or when the pointer has
        // not moved.
        if (_updateDraw) return;

        if (Input.mousePosition == _mousePosition) return;
        _mousePosition = Input.mousePosition;

        // マウスのレイキャストの結果を保存
        PointerEventData data = new PointerEventData(EventSystem.current);
        data.position = _mousePosition;
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        base.eventSystem.RaycastAll(data, raycastResults);

        // もしヒットするものがない場合
        if (raycastResults.Count() <= 0)
        {
            _mouseSubmit = null;
            return;
        }

        // もしinputobjectタグを持ったオブジェクトがなかった場合
        RaycastResult? r = raycastResults.FirstOrDefault(x => x.gameObject.CompareTag("InputObject"));
        if (!r.HasValue || r.Value.gameObject == null)
        {
            _mouseSubmit = null;
            return;
        }


        // Targets are matched by name in row-major order, so two targets sharing a name resolve to
        // the first one. A tagged hit that is not in targetList leaves focus and _mouseSubmit as
        // they were.
        for (int row = 0; row < targetList.Count; row++)
        {
            for (int column = 0; column < targetList[row].objects.Length; column++)
            {
                if (targetList[row].objects[column].name == r.Value.gameObject.name)
                {
                    // もし今フォーカスがあったバーチャルパッドと，これからフォーカスがあたるバーチャルパッドが違うものだったら
                    if (RowIndex != row || ColumnIndex != column)
                    {
                        MoveSE();
                    }

                    RowIndex = row;
                    ColumnIndex = column;
                    _mouseSubmit = targetList[row].objects[column];
                    // Setting _updateDraw makes Process repaint the grid and makes nothing else
                    // move focus this frame.
                    _updateDraw = true;
                    return; // ループから抜ける
                }
            }
        }
    }

    /// <summary>
    /// Both sounds play only when useSE is true. SelectSE follows submits and cancels, and MoveSE
    /// follows focus changes.
    /// </summary>
    private void SelectSE()
    {
        if (useSE) SoundManager.Instance.PlaySE("06_Knife");
    }

    private void MoveSE()
    {
        if (useSE) SoundManager.Instance.PlaySE("14_Score");
    }

    private void SetDropdown()
    {
        // Runs on every dropdown-mode frame but fills the list only while it is empty, that is
        // once per opening. It reads the list UGUI builds under the dropdown when it is shown.
        if (!targetIsDropdown) return;

        if (dropdownItems.Count == 0)
        {
            // ドロップダウン画面が出ている状態で代入
            // もし非アクティブと、タグがInputObjectではないオブジェクトがあったら省く
            Transform content = _dropdownObject.transform.FindChild("Dropdown List/Viewport/Content");
            // Only active children tagged InputObject are kept, and _dropdownIndex counts among
            // those. For example, a value of 2 focuses the third kept item.
            for (int i = 0; i < content.transform.childCount; i++)
            {
                Transform t = content.GetChild(i);
                if (t.gameObject.activeInHierarchy && t.gameObject.tag == "InputObject")
                {
                    dropdownItems.Add(t.gameObject);
                }
            }

            // A grid item still under the pointer is not a target in the list.
            _mouseSubmit = null;

            // 初期フォーカス
            ExecuteEvents.Execute(dropdownItems[_dropdownIndex], new BaseEventData(base.eventSystem),ExecuteEvents.selectHandler);
        }
    }

    private void DropdownKeyEvent()
    {
        if (_updateDraw) return;

        if (dropdownItems.Count <= 0 || !dropdownItems[_dropdownIndex].activeInHierarchy) return;

        // The else-if chain allows one action per frame. Up and Down stop at the list ends. Escape
        // and X both leave dropdown mode, and the grid then resumes with RowIndex and ColumnIndex
        // unchanged.
        if (Input.GetKeyDown(KeyCode.UpArrow) && _dropdownIndex > 0)
        {
            _dropdownIndex--;
            DrawDropdownItems();
            MoveSE();
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow) && _dropdownIndex < dropdownItems.Count - 1)
        {
            _dropdownIndex++;
            DrawDropdownItems();
            MoveSE();
        }
        else if (Input.GetKeyDown(KeyCode.Escape) == true)
        {
            // A cancel event sent to the Dropdown closes its list in UGUI without changing its
            // value.
            ExecuteEvents.Execute(_dropdownObject, new BaseEventData(base.eventSystem),ExecuteEvents.cancelHandler);

            targetIsDropdown = false;
            dropdownItems.Clear();

            SelectSE();
        }
        else if (Input.GetKeyDown(KeyCode.X))
        {
            ExecuteEvents.Execute(dropdownItems[_dropdownIndex], new BaseEventData(base.eventSystem),ExecuteEvents.submitHandler);

            targetIsDropdown = false;
            dropdownItems.Clear();
            SelectSE();
        }
    }

    private void DropdownGamepadEvent()
    {
        if (_updateDraw) return;

        // Same guards and analog latch as GamepadEvent. Punch submits the focused item and Kick
        // cancels the whole dropdown.
        if (dropdownItems.Count <= 0 || !dropdownItems[_dropdownIndex].activeInHierarchy) return;

        if ((Gamepad.GetAxis("Y") >= 1 && _canAnalogInputY) || Gamepad.GetButtonDown("UpArrow"))
        {
            if (_dropdownIndex > 0)
            {
                _dropdownIndex--;
                _canAnalogInputY = false;
        
                DrawDropdownItems();
                MoveSE();
                return;
            }
        }
        if ((Gamepad.GetAxis("Y") <= -1 && _canAnalogInputY) || Gamepad.GetButtonDown("DownArrow"))
        {
            if (_dropdownIndex < dropdownItems.Count - 1)
            {
                _dropdownIndex++;
                _canAnalogInputY = false;

                DrawDropdownItems();
                MoveSE();
                return;
            }
        }
        if (Gamepad.GetButtonDown("Punch"))
        {
            ExecuteEvents.Execute(dropdownItems[_dropdownIndex], new BaseEventData(base.eventSystem),ExecuteEvents.submitHandler);

            targetIsDropdown = false;
            dropdownItems.Clear();
            SelectSE();
        }
        else if (Gamepad.GetButtonDown("Kick") == true)
        {
            ExecuteEvents.Execute(_dropdownObject, new BaseEventData(base.eventSystem),ExecuteEvents.cancelHandler);

            targetIsDropdown = false;
            dropdownItems.Clear();
            SelectSE();
        }
    }

    private void DropdownMouseEvent()
    {
        // ドロップダウンが一個も無かったら
        if (dropdownItems.Count <= 0) return;

        if (!targetList[RowIndex].objects[ColumnIndex].activeInHierarchy) return;

        UpdateDropdownMousePointer();

        // A click over a list item submits the item at _dropdownIndex, which hovering has already
        // moved to that item. A click anywhere else cancels, because SetDropdown cleared
        // _mouseSubmit when the list opened.
        if (Input.GetMouseButtonDown(0) && _mouseSubmit != null)
        {
            ExecuteEvents.Execute(dropdownItems[_dropdownIndex], new BaseEventData(base.eventSystem),ExecuteEvents.submitHandler);

            targetIsDropdown = false;
            dropdownItems.Clear();
            SelectSE();
        }
        else if (Input.GetMouseButtonDown(0) && _mouseSubmit == null)
        {
            ExecuteEvents.Execute(_dropdownObject, new BaseEventData(base.eventSystem),ExecuteEvents.cancelHandler);

            targetIsDropdown = false;
            dropdownItems.Clear();
            SelectSE();
        }
    }

    private void UpdateDropdownMousePointer()
    {
        // Uses the same raycast as UpdateMousePointer but matches against dropdownItems. On a
        // match it repaints right away instead of setting _updateDraw.
        if (_updateDraw) return;

        if (Input.mousePosition == _mousePosition) return;
        _mousePosition = Input.mousePosition;

        // マウスのレイキャストの結果を保存
        PointerEventData data = new PointerEventData(EventSystem.current);
        data.position = _mousePosition;
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        base.eventSystem.RaycastAll(data, raycastResults);

        // もしヒットするものがない場合
        if (raycastResults.Count() <= 0)
        {
            _mouseSubmit = null;
            return;
        }

        // もしinputobjectタグを持ったオブジェクトがなかった場合
        RaycastResult? r = raycastResults.FirstOrDefault(x => x.gameObject.CompareTag("InputObject"));
        if (!r.HasValue || r.Value.gameObject == null)
        {
            _mouseSubmit = null;
            return;
        }


        for (int dropdownIndex = 0; dropdownIndex < dropdownItems.Count; dropdownIndex++)
        {
            if (dropdownItems[dropdownIndex].name == r.Value.gameObject.name)
            {

                if (_dropdownIndex != dropdownIndex)
                {
                    MoveSE();
                }

                _dropdownIndex = dropdownIndex;

                _mouseSubmit = dropdownItems[dropdownIndex];
                DrawDropdownItems();
                return; // ループから抜ける
            }
        }
    }

    /// <summary>
    /// Selects the item at _dropdownIndex and deselects every other list item.
    /// </summary>
    private void DrawDropdownItems()
    {
        for (int dropdownIndex = 0; dropdownIndex < dropdownItems.Count; dropdownIndex++)
        {
            if (_dropdownIndex == dropdownIndex)
            {
                ExecuteEvents.Execute(dropdownItems[dropdownIndex], new BaseEventData(base.eventSystem),ExecuteEvents.selectHandler);
            }
            else
            {
                ExecuteEvents.Execute(dropdownItems[dropdownIndex], new BaseEventData(base.eventSystem),ExecuteEvents.deselectHandler);
            }
        }
    }

}
