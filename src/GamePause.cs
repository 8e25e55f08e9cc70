/*
 * Handles a pause menu opened and closed with Escape once the fade is fully in. Opening the menu
 * sets the time scale to 0, activates the listed objects, pauses the music and sound effects and
 * shows the background; closing it undoes each of these. While the menu is open, each frame moves
 * the cursor, acts on a selection and watches for the fade-out that leads back to the title scene.
 * Update is still called when the time scale is 0, which lets the menu keep reading input.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//####################################################################
// ゲームログクラス
// ゲームでのポーズ処理記述クラス
//####################################################################
public class GamePause : MonoBehaviour
{
    int minMenu;
    int maxMenu;

    /// <summary>
    /// This is an index into image, kept between minMenu (never assigned, so 0) and image.Length -
    /// 1.
    /// </summary>
    int menuIndex;

    public GameObject[] useObject;
    public Image[] image;
    public Image background;
    public Image cursor;

    bool enable = false;

    /// <summary>
    /// This flag makes a stick push step the cursor once: a full push clears it, and it is set
    /// again only when the Y axis returns strictly between -1 and 1.
    /// </summary>
    bool _released = true;

    //====================================================================
    // インスタンス
    //====================================================================
    static GamePause _instance = null;

    //====================================================================
    // アクティブ直後に一度だけ呼び出される
    //====================================================================
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    //====================================================================
    // 初期化
    //====================================================================
    void Start()
    {
        if (image == null)
        {
            Destroy(gameObject);
            return;
        }

        if(cursor == null)
        {
            Destroy(gameObject);
            return;
        }

        if(background == null)
        {
            Destroy(gameObject);
            return;
        }

        // The menu size comes from the number of item images, and the cursor starts on the first
        // item.
        maxMenu = image.Length;
        menuIndex = 0;

        if (maxMenu <= 0)
        {
            Custom.Debug.LogError("Memu count : 0");
            return;
        }
    }

	//====================================================================
	// 更新
	//====================================================================
	void Update ()
    {
        // Escape is ignored unless the fade reports fully in, so the menu cannot be toggled during
        // a transition.
        if (FadeController.Instance != null && FadeController.Instance.IsFullIn() && Input.GetKeyDown(KeyCode.Escape))
        {
            enable = !enable;
            if (enable)
            {
                Time.timeScale = 0;
                for (int i = 0, length = useObject.Length; i < length; ++i)
                {
                    useObject[i].SetActive(true);
                }
                SoundManager.Instance.PauseBGM();
                SoundManager.Instance.PauseSE();
                background.enabled = true;
            }
            else
            {
                Time.timeScale = 1.0f;
                for (int i = 0, length = useObject.Length; i < length; ++i)
                {
                    useObject[i].SetActive(false);
                }
                SoundManager.Instance.UnPauseBGM();
                SoundManager.Instance.UnPauseSE();
                background.enabled = false;
            }
        }

        // After item 1 is chosen, enable stays true, which keeps LoadTitle checking every frame
        // until the fade reports fully out.
        if(enable)
        {
            MoveCursor();
            Select();
            LoadTitle();
        }
	}

    void MoveCursor()
    {
        if (!FadeController.Instance.IsFullIn())
            return;

        if (!_released)
        {
            // While a stick push is still held, no step is taken and the cursor position is not
            // refreshed.
            if (Gamepad.GetAxis("Y") < 1f && Gamepad.GetAxis("Y") > -1f)
            {
                _released = true;
            }
        }
        else
        {
            // 上
            if (Input.GetKeyDown(KeyCode.UpArrow) || Gamepad.GetButtonDown("UpArrow") || Gamepad.GetAxis("Y") >= 1f)
            {
                // Holding the stick at full up moves the cursor once, at the index 2 to 1 step,
                // and does not repeat every frame; arrow keys and pad buttons use GetKeyDown or
                // GetButtonDown and need no latch.
                if (menuIndex - 1 >= minMenu)
                {
                    menuIndex -= 1;
                }

                if (Gamepad.GetAxis("Y") >= 1f)
                {
                    _released = false;
                }
            }
            // 下
            else if (Input.GetKeyDown(KeyCode.DownArrow) || Gamepad.GetButtonDown("DownArrow") || Gamepad.GetAxis("Y") <= -1f)
            {
                if (menuIndex + 1 < maxMenu)
                {
                    menuIndex += 1;
                }

                if (Gamepad.GetAxis("Y") <= -1f)
                {
                    _released = false;
                }
            }

            // The cursor is placed at the anchored position of the highlighted item's image.
            cursor.GetComponent<RectTransform>().anchoredPosition = image[menuIndex].GetComponent<RectTransform>().anchoredPosition;
        }
    }

    void Select()
    {
        if (!FadeController.Instance.IsFullIn())
            return;

        if (Input.GetKeyDown(KeyCode.X) || Gamepad.GetButtonDown("Punch"))
        {
            // Item 0 resumes by undoing every step that opening the pause performed.
            if (menuIndex == 0)
            {
                Time.timeScale = 1.0f;
                for (int i = 0, length = useObject.Length; i < length; ++i)
                {
                    useObject[i].SetActive(false);
                }
                SoundManager.Instance.UnPauseBGM();
                SoundManager.Instance.UnPauseSE();
                enable = false;
                background.enabled = false;
            }
            else if (menuIndex == 1)
            {
                // Item 1 restores normal time, starts the fade-out and raises the Manager's
                // scene-load flag; LoadTitle finishes the change once the fade is complete.
                Time.timeScale = 1.0f;
                FadeController.Instance.FadeOut();
                Manager.Instance.SceneLoad = true;
            }
            else
            {
                // Any other index saves the high score and then asks the application to quit.
                Manager.Instance.SaveHighScore();
                Application.Quit();
                SoundManager.Instance.StopBGM();
                Custom.Debug.Log("Quit");
            }
        }
    }

    void LoadTitle()
    {
        // This only acts once the fade reports fully out, which in practice happens after item 1
        // has started FadeOut.
        if (!FadeController.Instance.IsFullOut())
            return;

        FadeController.Instance.FadeIn();
        SoundManager.Instance.StopBGM();
        SoundManager.Instance.StopSE();
        // SceneManager.LoadScene completes on the next frame, so Manager.Instance is still there
        // for the save that follows.
        SceneManager.LoadScene("Title");
        Manager.Instance.SaveHighScore();
        Custom.Debug.Log("Return title.");
        // The persistent Manager object is destroyed so that the title scene starts with a new
        // one.
        GameObject manager = GameObject.Find("Manager");
        if (manager != null)
        {
            Destroy(manager);
        }
    }
}
