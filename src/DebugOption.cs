/*
 * Draws an IMGUI debug menu. A toggle button at the bottom left opens a column of buttons: kill
 * the player, add score, stop or resume time, delete the saved high score, and mute. The player is
 * found in Start by the object name "Player", and a failed lookup goes to ExceptionMessage, which
 * also stops time. Buttons that act on the player do nothing while the player is dead, a scene is
 * loading or the player is not ready.
 */
using UnityEngine;
using Custom;

public class DebugOption : MonoBehaviour
{
    Player _player;

    // debufメニューが表示されているかどうか
    bool _menu;

    // ボタンの大きさと間隔
    [SerializeField] float buttonHeight = 10;
    [SerializeField] float buttonInterval = 5;

    // Use this for initialization
    void Start()
    {
        try
        {
            // GameObject.Find returns null when no object has this name, which ends up in the
            // NullReferenceException handler.
            _player = GameObject.Find("Player").GetComponent<Player>();
        }
        // コンポーネントがアタッチされていない
        catch (MissingReferenceException message)
        {
            ExceptionMessage.Message(message);
        }
        catch (System.NullReferenceException message)
        {
            ExceptionMessage.Message(message);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    // 描画処理
    void OnGUI()
    {
        DebugMenuButton();
        if (_menu)
        {
            // The argument is the button's slot, counted from the top of the screen.
            InstantDead(0);
            AddScore(1);
            StopAndRestart(2);
            DeleteHighScore(3);
            Mute(4);
        }
    }

    // debug meun生成
    void DebugMenuButton()
    {
        // The y value of Screen.height minus buttonHeight puts this button flush with the bottom
        // edge.
        if (GUI.Button(new Rect(10, Screen.height - buttonHeight, 100, buttonHeight), "Debug"))
        {
            _menu = (_menu) ? false : true;
        }
    }

    // 即死（何度も出現する）
    void InstantDead(int num)
    {
        // ボタンを押したら、
        if (CreateButton(num, 150, "Player : Instance dead"))
        {
            // プレイヤーが死んでいたら処理を実行しない
            if (_player.IsDead)
            {
                return;
            }

            // シーン遷移中ならスルー
            if (Manager.Instance.SceneLoad)
            {
                return;
            }

            // 準備が出来ていなければスルー
            if (!_player.ready)
            {
                return;
            }


            // ダメージを喰らった時に死ぬ
            _player.AddDamage(_player.HP);
        }
    }

    // スコア追加（ステージ移動で消える）
    void AddScore(int num)
    {
        if (CreateButton(num, 150, "Player : Add score"))
        {

            // プレイヤーが死んでいたら処理を実行しない
            if (_player.IsDead)
            {
                return;
            }

            // シーン遷移中ならスルー
            if (Manager.Instance.SceneLoad)
            {
                return;
            }

            // 準備が出来ていなければスルー
            if (!_player.ready)
            {
                return;
            }

            // 5000点数追加する
            Manager.Instance.AddScore(5000);
        }
    }

    // 止める => 再開 => 止めるを繰り返す
    void StopAndRestart(int num)
    {
        // The label is chosen from the current timeScale, so the same slot shows "Stop" while
        // running and "Restart" while stopped.
        bool comeBack;
        string name;

        // 動いていたら止めるに
        if (Time.timeScale > 0.0f)
        {
            comeBack = true;
            name = "Stop";
        }
        // 止まっていたら再開に
        else
        {
            comeBack = false;
            name = "Restart";
        }

        // ボタンが押されたら、
        if (CreateButton(num, 100, name))
        {
            // trueなら0にする、falseなら1にする
            Time.timeScale = (comeBack) ? 0.0f : 1.0f;
        }
    }

    // 記録していたハイスコアを削除する
    void DeleteHighScore(int num)
    {

        // ボタンが押されたら、
        if (CreateButton(num, 180, "Player : Delete high score"))
        {
            if (PlayerPrefs.HasKey("HighScore"))
            {
                Custom.Debug.Log("delete high score");
                PlayerPrefs.DeleteKey("HighScore");
            }
        }
    }

    // 音を消す
    void Mute(int num)
    {
        // ミュート反転
        if (CreateButton(num, 100, "Mute"))
        {
            SoundManager.Instance.Mute = !SoundManager.Instance.Mute;
        }
    }

    // buttonを作る
    bool CreateButton(int buttonNum, int width, string name)
    {
        // Slots are spaced by interval plus height: with interval 5 and height 10, slot 0 is at y
        // 5 and slot 2 at 5 × 3 + 10 × 2 = 35.
        return GUI.Button(
            new Rect(buttonInterval, buttonInterval * (buttonNum + 1) + buttonHeight * buttonNum, width, buttonHeight),
            name
            );
    }
}
