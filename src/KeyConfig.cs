/*
 * Backs the gamepad key-config screen as a single instance. Start reads the child names under
 * "GamepadButton" as the keys into GamepadManager.Instance.Pair and labels each child with its
 * bound name. A Set* handler puts the screen into setting mode for one input. On later frames,
 * Update turns off the config input module and asks GamepadManager to capture a binding until it
 * succeeds, then relabels and turns input back on. Exit restores the saved useAxis, fades out and
 * sets _load, which blocks every other handler; ExitProcess then loads "Title" once the fade is
 * complete.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class KeyConfig : MonoBehaviour
{

    /// <summary>
    /// Its values index _text directly, so the Text components under "GamepadButton" must come in
    /// this order.
    /// </summary>
    enum UsedInput
    {
        X, Y,
        Punch, Kick,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        Pause,
    }

    /// <summary>
    /// True while waiting for a physical input, with settingName as the Pair key being rebound.
    /// </summary>
    public bool setting = false;
    public string settingName = "";

    /// <summary>
    /// The useAxis value when the screen opened or at the last Save; Exit puts it back, so an
    /// unsaved toggle is undone.
    /// </summary>
    bool _oldUseAxis;

    Text[] _text;
    string[] lableNames = new string[0];
    [SerializeField] Toggle _useAxis;
    /// <summary>
    /// Set only by Exit and never cleared here; once true, every setting handler returns early.
    /// </summary>
    bool _load;
    static public KeyConfig Instance { get; private set; }

    // リファレンス取得
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // This removes only the duplicate component, not its GameObject.
            Destroy(this);
        }

    }
    // Use this for initialization
    void Start()
    {
        // Without a GamepadManager there is nothing to configure, so the whole object is removed.
        if (GamepadManager.Instance == null)
        {
            Destroy(this.gameObject);
            return;
        }

        _oldUseAxis = GamepadManager.Instance.useAxis;

        var buttons = GameObject.Find("GamepadButton");

        // gamepadボタンの数を取得
        lableNames = new string[buttons.transform.childCount];
        for (int i = 0; i < buttons.transform.childCount; i++)
        {
            // 名前の取得
            lableNames[i] = buttons.transform.GetChild(i).name;
        }

        // Repaint reads lableNames at each position in _text, so one Text per child, in child
        // order, is expected.
        _text = buttons.GetComponentsInChildren<Text>();

        // ボタンのラベル更新
        Repaint();

        // チェックボックスに現在の状態を反映
        _useAxis.isOn = _oldUseAxis;
        if (!_oldUseAxis)
        {
            _text[(int)UsedInput.X].text = "Not used";
            _text[(int)UsedInput.Y].text = "Not used";
        }

    }

    // Update is called once per frame
    void Update()
    {
        ExitProcess();

        GamepadSetting();


    }

    public void Repaint()
    {
        for (int i = 0; i < _text.Length; i++)
        {
            // When analog input is off, the X and Y entries are shown as "Not used" instead of
            // their bound name.
            string setname = GamepadManager.Instance.Pair[lableNames[i]].name;
            if (!GamepadManager.Instance.useAxis)
            {
                if (lableNames[i] == "X" || lableNames[i] == "Y")
                {
                    setname = "Not used";
                }
            }
            _text[i].text = setname;

        }

    }
    public void SettingCancel()
    {
        if (!setting)
        {
            return;
        }

        Repaint();
        setting = false;
        // Turns the config screen's input module back on, which GamepadSetting turned off while
        // waiting.
        ConfigInputModule.Instance.InputEnable = true;
    }

    void ExitProcess()
    {
        if (!_load)
        {
            return;
        }

        // The scene change waits until the fade is fully out, then a fade-in starts on the new
        // scene.
        if (FadeController.Instance != null && FadeController.Instance.IsFullOut())
        {
            // ゲームシーンへ移行
            SceneManager.LoadScene("Title");

            // フェードイン開始
            FadeController.Instance.FadeIn();
        }

    }

    void GamepadSetting()
    {
        // コンフィグ終了処理中なら、セッティングはしない
        if (_load)
        {
            return;
        }

        // 設定中でないなら行わない
        if (!setting)
        {
            return;
        }

        // 入力を受け付けていたら、更新は行わない
        if (ConfigInputModule.Instance.InputEnable)
        {
            // The first frame after a Set* call only turns the module's input off, so capturing
            // starts on the next frame.
            ConfigInputModule.Instance.InputEnable = false;
            return;
        }

        // X and Y are bound as axes and every other name as a button; setting stays true and this
        // runs again each frame until the capture call returns true.
        if (settingName == "X" || settingName == "Y")
        {
            if (GamepadManager.Instance.SetAxisPair(settingName))
            {
                // ボタンのラベル更新
                Repaint();

                setting = false;
                ConfigInputModule.Instance.InputEnable = true;

            }
        }
        else
        {
            if (GamepadManager.Instance.SetButtonPair(settingName))
            {
                // ボタンのラベル更新
                Repaint();

                setting = false;
                ConfigInputModule.Instance.InputEnable = true;
            }
        }
    }

    /// <summary>
    /// Every Set* handler has the same guards: it needs MoreThanOneConnections, is ignored after
    /// Exit and while another capture is pending, and the X and Y handlers also need useAxis.
    /// </summary>
    public void SetXAxis()
    {
        if (!GamepadManager.Instance.MoreThanOneConnections)
        {
            return;
        }

        // コンフィグ終了処理中なら、セッティングはしない
        if (_load)
        {
            return;
        }

        // s設定中なら行わない
        if (setting)
        {
            return;
        }

        // アナログ入力が無効なら、行わない
        if (!GamepadManager.Instance.useAxis)
        {
            return;
        }

        settingName = "X";
        // The waiting text stays until Repaint or SettingCancel writes the bound name back.
        _text[(int)UsedInput.X].text = "Wait for input ...";
        setting = true;

    }

    public void SetYAxis()
    {
        if (!GamepadManager.Instance.MoreThanOneConnections)
        {
            return;
        }

        // コンフィグ終了処理中なら、セッティングはしない
        if (_load)
        {
            return;
        }

        // s設定中なら行わない
        if (setting)
        {
            return;
        }

        // アナログ入力が無効なら、行わない
        if (!GamepadManager.Instance.useAxis)
        {
            return;
        }

        settingName = "Y";
        _text[(int)UsedInput.Y].text = "Wait for input ...";
        setting = true;
    }

    public void SetPunch()
    {
        if (!GamepadManager.Instance.MoreThanOneConnections)
        {
            return;
        }

        // コンフィグ終了処理中なら、セッティングはしない
        if (_load)
        {
            return;
        }

        // s設定中なら行わない
        if (setting)
        {
            return;
        }

        settingName = "Punch";
        _text[(int)UsedInput.Punch].text = "Wait for input ...";
        setting = true;
    }

    public void SetKick()
    {
        if (!GamepadManager.Instance.MoreThanOneConnections)
        {
            return;
        }

        // コンフィグ終了処理中なら、セッティングはしない
        if (_load)
        {
            return;
        }

        // s設定中なら行わない
        if (setting)
        {
            return;
        }

        settingName = "Kick";
        _text[(int)UsedInput.Kick].text = "Wait for input ...";
        setting = true;
    }

    public void SetUpArrow()
    {
        if (!GamepadManager.Instance.MoreThanOneConnections)
        {
            return;
        }

        // コンフィグ終了処理中なら、セッティングはしない
        if (_load)
        {
            return;
        }

        // s設定中なら行わない
        if (setting)
        {
            return;
        }

        settingName = "UpArrow";
        _text[(int)UsedInput.UpArrow].text = "Wait for input ...";
        setting = true;
    }

    public void SetDownArrow()
    {
        if (!GamepadManager.Instance.MoreThanOneConnections)
        {
            return;
        }

        // コンフィグ終了処理中なら、セッティングはしない
        if (_load)
        {
            return;
        }

        // s設定中なら行わない
        if (setting)
        {
            return;
        }

        settingName = "DownArrow";
        _text[(int)UsedInput.DownArrow].text = "Wait for input ...";
        setting = true;
    }

    public void SetRightArrow()
    {
        if (!GamepadManager.Instance.MoreThanOneConnections)
        {
            return;
        }

        // コンフィグ終了処理中なら、セッティングはしない
        if (_load)
        {
            return;
        }

        // s設定中なら行わない
        if (setting)
        {
            return;
        }

        settingName = "RightArrow";
        _text[(int)UsedInput.RightArrow].text = "Wait for input ...";
        setting = true;
    }

    public void SetLetfArrow()
    {
        if (!GamepadManager.Instance.MoreThanOneConnections)
        {
            return;
        }

        // コンフィグ終了処理中なら、セッティングはしない
        if (_load)
        {
            return;
        }

        // s設定中なら行わない
        if (setting)
        {
            return;
        }

        settingName = "LeftArrow";
        _text[(int)UsedInput.LeftArrow].text = "Wait for input ...";
        setting = true;
    }

    public void SetPause()
    {
        if (!GamepadManager.Instance.MoreThanOneConnections)
        {
            return;
        }

        // コンフィグ終了処理中なら、セッティングはしない
        if (_load)
        {
            return;
        }

        // s設定中なら行わない
        if (setting)
        {
            return;
        }

        settingName = "Pause";
        _text[(int)UsedInput.Pause].text = "Wait for input ...";
        setting = true;
    }

    public void Save()
    {
        // コンフィグ終了処理中なら、セッティングはしない
        if (_load)
        {
            return;
        }

        // セッティング中なら行わない
        if (setting)
        {
            return;
        }

        // Records the saved useAxis as the value Exit will restore from now on.
        GamepadManager.Instance.Save();

        _oldUseAxis = GamepadManager.Instance.useAxis;
    }


    public void UseAxis(bool useAxis)
    {
        if (_load)
        {
            return;
        }

        // Takes effect in GamepadManager at once but lasts past Exit only if Save is called.
        GamepadManager.Instance.useAxis = useAxis;

        if (!GamepadManager.Instance.useAxis)
        {
            _text[(int)UsedInput.X].text = "Not used";
            _text[(int)UsedInput.Y].text = "Not used";
        }
        else
        {
            _text[(int)UsedInput.X].text = GamepadManager.Instance.Pair[lableNames[(int)UsedInput.X]].name;
            _text[(int)UsedInput.Y].text = GamepadManager.Instance.Pair[lableNames[(int)UsedInput.Y]].name;
        }

    }


    public void Exit()
    {
        if (_load)
        {
            return;
        }

        // コンフィグ終了処理中フラグON
        _load = true;

        GamepadManager.Instance.Load();
        // Put back after Load so a useAxis toggle not followed by Save is dropped.
        GamepadManager.Instance.useAxis = _oldUseAxis;
        FadeController.Instance.FadeOut();

    }



    /// <summary>
    /// The five threshold handlers pass 0.2, 0.4, 0.6, 0.8 and 1.0, which ThresholdLabel shows as
    /// levels 5 down to 1.
    /// </summary>
    public void SetAxisThreshold_20()
    {
        // コンフィグ終了処理中なら、セッティングはしない
        if (_load)
        {
            return;
        }

        // s設定中なら行わない
        if (setting)
        {
            return;
        }

        GamepadManager.Instance.SetAxisThreshold(0.2f);
    }

    public void SetAxisThreshold_40()
    {
        // コンフィグ終了処理中なら、セッティングはしない
        if (_load)
        {
            return;
        }

        // s設定中なら行わない
        if (setting)
        {
            return;
        }

        GamepadManager.Instance.SetAxisThreshold(0.4f);
    }

    public void SetAxisThreshold_60()
    {
        // コンフィグ終了処理中なら、セッティングはしない
        if (_load)
        {
            return;
        }

        // s設定中なら行わない
        if (setting)
        {
            return;
        }

        GamepadManager.Instance.SetAxisThreshold(0.6f);
    }

    public void SetAxisThreshold_80()
    {
        // コンフィグ終了処理中なら、セッティングはしない
        if (_load)
        {
            return;
        }

        // s設定中なら行わない
        if (setting)
        {
            return;
        }

        Custom.Debug.Log("test");
        GamepadManager.Instance.SetAxisThreshold(0.8f);
    }

    public void SetAxisThreshold_100()
    {
        // コンフィグ終了処理中なら、セッティングはしない
        if (_load)
        {
            return;
        }

        // s設定中なら行わない
        if (setting)
        {
            return;
        }

        GamepadManager.Instance.SetAxisThreshold(1.0f);
    }

}
