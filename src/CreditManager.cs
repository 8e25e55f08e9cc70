/*
 * Runs the credits scene as a three-stage action swapped in Update. First it counts _waitTime down
 * and then starts the character parade. Next it waits for a skip press or for the person animator
 * to finish, then stops the music and fades out. Last, it loads "NextStage" once the fade is fully
 * out. Nothing runs while Time.timeScale is 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CreditManager : MonoBehaviour
{
    float _personTimer;
    [SerializeField] float _waitTime;

    // Updateで実行させる処理
    System.Action _action;

    // アニメーターをアタッチ
    [SerializeField] Animator _person;
    [SerializeField] CreditCharacter _character;
    // Use this for initialization
    void Start()
    {
        _action = UpdateWaitTimer;
        SoundManager.Instance.PlayBGM("21_Koganetan_BGM");
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.timeScale == 0)
        {
            return;
        }

        _action();
    }

    void UpdateWaitTimer()
    {
        // 時間計測
        _waitTime -= Time.deltaTime;

        // 指定の時間を超えていたら、
        if (_waitTime <= 0.0f)
        {
            // 入力待ちに移行
            _action = WaitInput;

            _character.AnimationStart();
        }
    }
    void WaitInput()
    {

        if (CanLoadNextScene())
        {
            SoundManager.Instance.StopBGM();
            FadeController.Instance.FadeOut();
            _action = LoadNextStage;
        }
    }

    void LoadNextStage()
    {
        if (FadeController.Instance.IsFullOut())
        {
            // フェードイン開始
            FadeController.Instance.FadeIn();
            // The fade-in is started before the load call, so it plays over the new scene.
            SceneManager.LoadScene("NextStage");
        }
    }


    bool CanLoadNextScene()
    {
        // A key or pad press skips only when Manager.Instance.Round is above 0; otherwise only a
        // normalizedTime of 1 or more, one full play of layer 0, ends the credits.
        return ((Manager.Instance.Round > 0) && (Input.GetKeyDown(KeyCode.X) || Gamepad.GetButtonDown("Punch"))) || _person.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f;
    }
}
