/*
 * Points a StandaloneInputModule's axes and submit/cancel buttons at the names bound to X, Y,
 * Punch and Kick in GamepadManager.Instance.Pair. The first instance registers itself in Start,
 * and any later one removes only its own component. The module is configured once, on the first
 * Update. UpdateInputSetting is public, so it can be run again to apply changed bindings.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Custom;

public class SetInputModule : MonoBehaviour
{
    [SerializeField] StandaloneInputModule _module;
    static SetInputModule _instance;

    bool _init;

    static public SetInputModule Instance
    {
        get
        {
            return _instance;
        }
    }

    // リファレンス取得
    void Start()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            Destroy(this);
            return;
        }

        _module = this.gameObject.GetComponent<StandaloneInputModule>();

    }

    void Update()
    {
        // 入力デバイスに合わせてInputModuleを設定する
        // BootからOPメニューに移行すると_moduleがnullになるためここで更新
        if (!_init)
        {
            UpdateInputSetting();
            _init = true;
        }

    }


    public void UpdateInputSetting()
    {
        var gamepad = GamepadManager.Instance;
        Custom.Debug.Log(gamepad.Pair["X"].name);
        // The module reads these input names as strings, so each Pair entry's name must be a name
        // that Unity's input system knows.
        _module.horizontalAxis = gamepad.Pair["X"].name;
        _module.verticalAxis = gamepad.Pair["Y"].name;
        _module.submitButton = gamepad.Pair["Punch"].name;
        _module.cancelButton = gamepad.Pair["Kick"].name;
    }

}
