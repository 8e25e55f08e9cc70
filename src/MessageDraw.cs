/*
 * Plays dialogue read from an XML text asset in Resources. Start parses the first TextData
 * element, its Person blocks and, for the current person, the Message texts, ScenePhoto switches
 * and Interval speed changes. While fully faded in, Update draws the current message one character
 * each time interval elapses. The X key or Punch button shows the whole line at once, and on a
 * finished line it advances to the next message or the next person. After the last person it fades
 * out and loads a scene chosen in Start from the stage part. Next tells other components, such as
 * NextMarker, that input is awaited.
 */
using System;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MessageDraw : MonoBehaviour
{
    /// <summary>
    /// Only the first element with this tag is read.
    /// </summary>
    private const string PARENT_TAG = "TextData";

    private static MessageDraw _instance;
    public static MessageDraw Instance { get { return _instance; } }
    [SerializeField]
    private Text _text;

    private XmlDocument _document = new XmlDocument();
    private XmlNodeList _parent;
    private XmlNodeList _personBlocks;
    private string[] _messageData;
    private char[] _oneMessage;
    private XML_DATA.ScenePhoto[] _scenePhotoData;
    private XML_DATA.Interval[] _intervalData;
    private XML_DATA.ScenePhoto[] _nowScenePhotoData;
    private XML_DATA.Interval[] _nowIntervalData;
    
    /// <summary>
    /// Index into the current person's messages; _personNumber indexes the Person blocks.
    /// </summary>
    [SerializeField]
    private int _messageNumber;
    [SerializeField]
    private int _personNumber;
    /// <summary>
    /// Index of the next character to draw in _oneMessage.
    /// </summary>
    private int _oneMessageIndex;
    [SerializeField]
    private bool _hasNextMessage = true;
    /// <summary>
    /// True while a full line is shown and the game waits for input to continue.
    /// </summary>
    private bool _inputNext;
    /// <summary>
    /// Set once the fade-out to the next scene has been requested.
    /// </summary>
    private bool _sceneLoad;
    public string resourceName = string.Empty;
    private string _nextSceneName = string.Empty;
    public bool Next { get { return _inputNext; } }
    private float _timer;
    /// <summary>
    /// Seconds between drawn characters; Interval entries from the XML replace it while drawing.
    /// </summary>
    public float interval;
    enum StagePart
    {
        Before,
        After
    }
    [SerializeField]
    StagePart _part;

#region MonoBehaviour

    private void Awake()
    {
        if(_instance == null)
        {
            _instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // Each setup step removes the whole component on failure, so later code can assume text,
        // blocks and message data exist.
        if (_text == null)
        {
            Destroy(gameObject);
            return;
        }

        // XMLファイルの読み込み.
        if (!CreateXMLDocumnet())
        {
            Destroy(gameObject);
            return;
        }

        // parentブロックの生成.
        if (!CreateParent())
        {
            Destroy(gameObject);
            return;
        }

        // personブロックの生成.
        if (!CreatePersonBlock())
        {
            Destroy(gameObject);
            return;
        }

        // 1人ぶんのデータを生成.
        if (!CreateOnePersonData(0))
        {
            Destroy(gameObject);
            return;
        }

        // テキストの初期化.
        _text.text = string.Empty;

        // 最初の文章を生成.
        CreateOneMessage();
        ChangeScenePhoto();

        // After the last stage, a round where Round + 1 is divisible by 5 goes to Finish_Secret;
        // Round 4 gives 5 % 5 == 0.
        switch (_part)
        {
            case StagePart.Before:
                _nextSceneName = Manager.Instance.Stage.Scenes(Manager.Instance.StageNumber).stage;
                break;
            case StagePart.After:
                if (Manager.Instance.StageNumber == Manager.MAX_STAGE)
                {
                    _nextSceneName = (Manager.Instance.Round + 1) % 5 == 0 ? 
                        "Finish_Secret" : "Finish";
                }
                else
                {
                    _nextSceneName = "NextStage";
                }
                break;
        }
    }

    private void Update()
    {
        if (Time.timeScale == 0)
        {
            return;
        }

        // シーン遷移する.
        if (_sceneLoad && FadeController.Instance.IsFullOut())
        {
            // The scene is loaded first, then the fade-in starts so the new scene appears from
            // black.
            SceneManager.LoadScene(_nextSceneName);
            FadeController.Instance.FadeIn();
        }

        // シーン遷移しない.
        if (!_sceneLoad && FadeController.Instance.IsFullIn())
        {
            // 次へ進む処理.
            if (_inputNext)
            {
                InputNext();
            }
            // スキップする処理.
            else
            {
                InputSkip();
            }

            // 一文字ずつ更新して描く.
            IntervalDraw();
        }
    }
#endregion
#region XML

    private bool CreateXMLDocumnet()
    {
        if (resourceName == string.Empty)
        {
            return false;
        }

        try
        {
            TextAsset textAsset = Resources.Load<TextAsset>(resourceName);
            Custom.Debug.Log(textAsset.ToString());
            // A missing asset fails on ToString, which is logged here and stops time.
            _document.LoadXml(textAsset.ToString());
        }
        catch (NullReferenceException e)
        {
            Custom.Debug.LogError(e);
            Time.timeScale = 0;
        }
        catch (MissingReferenceException e)
        {
            Custom.Debug.LogError(e);
            Time.timeScale = 0;
        }

        return true;
    }

    private bool CreateParent()
    {
        if (_document == null)
        {
            return false;
        }

        try
        {
            _parent = _document.GetElementsByTagName(PARENT_TAG);
        }
        catch (NullReferenceException e)
        {
            Custom.Debug.LogError(e);
            return false;
        }

        return true;
    }

    private bool CreatePersonBlock()
    {
        if (_parent == null)
        {
            return false;
        }

        if (_parent.Count <= 0)
        {
            Custom.Debug.Log("Parent count <= 0");
            return false;
        }

        try
        {
            // GetElementsByTagName searches all descendants, so Person elements are found at any
            // depth under the first TextData.
            _personBlocks = (_parent[0] as XmlElement).GetElementsByTagName("Person");
        }
        catch (NullReferenceException e)
        {
            Custom.Debug.LogError(e);
            return false;
        }

        return true;
    }

    private bool CreateMessage(XmlElement element)
    {
        if (element == null)
        {
            return false;
        }

        XmlNodeList list = null;

        try
        {
            list = element.GetElementsByTagName("Message");
        }
        catch (NullReferenceException e)
        {
            Custom.Debug.LogError(e);
            return false;
        }
        
        // Messages keep document order, which is the order they are shown.
        _messageData = new string[list.Count];

        for (int i = 0; i < list.Count; i++)
        {
            _messageData[i] = list[i].InnerText;
        }

        return true;
    }

    private bool CreateScenePhotoData(XmlElement element)
    {
        if (element == null)
        {
            return false;
        }

        XmlNodeList list = null;

        try
        {
            list = element.GetElementsByTagName("ScenePhoto");
        }
        catch(NullReferenceException e)
        {
            Custom.Debug.LogError(e);
            return false;
        }
        
        _scenePhotoData = new XML_DATA.ScenePhoto[list.Count];

        for (int i = 0; i < list.Count; i++)
        {
            XmlElement item = list[i] as XmlElement;
            _scenePhotoData[i] = default(XML_DATA.ScenePhoto);
            _scenePhotoData[i].name = item.GetAttribute("name");
            // messageNum counts from 1; ChangeScenePhoto compares it with _messageNumber + 1.
            _scenePhotoData[i].messageNum = int.Parse(item.GetAttribute("messageNum"));
        }

        return true;
    }

    private bool CreateIntervalData(XmlElement element)
    {
        if (element == null)
        {
            return false;
        }

        XmlNodeList list = null;

        try
        {
            list = element.GetElementsByTagName("Interval");
        }
        catch (NullReferenceException e)
        {
            Custom.Debug.LogError(e);
            return false;
        }
        
        _intervalData = new XML_DATA.Interval[list.Count];

        for (int i = 0; i < list.Count; i++)
        {
            XmlElement item = list[i] as XmlElement;
            _intervalData[i] = default(XML_DATA.Interval);
            // Invariant culture makes "0.05" parse the same whatever the system locale.
            _intervalData[i].speed = float.Parse(item.GetAttribute("speed"), System.Globalization.CultureInfo.InvariantCulture);
            _intervalData[i].messageNum = int.Parse(item.GetAttribute("messageNum"));
            _intervalData[i].timing = int.Parse(item.GetAttribute("timing"));
        }

        return true;
    }
#endregion
#region Create

    private bool CreateOnePersonData(int personBlockNum)
    {
        if (_personBlocks == null)
        {
            Custom.Debug.Log("Person block is null");
            return false;
        }

        if (personBlockNum < 0)
        {
            Custom.Debug.Log("Person num < 0");
            return false;
        }

        XmlElement element = null;
        try
        {
            // An index past the end yields null here, which CreateMessage then rejects.
            element = _personBlocks[personBlockNum] as XmlElement;
        }
        catch (NullReferenceException e)
        {
            Custom.Debug.LogError(e);
            return false;
        }

        // 文章作成.
        if (!CreateMessage(element))
        {
            return false;
        }
        // 画像切り替え作成.
        if (!CreateScenePhotoData(element))
        {
            return false;
        }
        // スピード変更作成.
        if (!CreateIntervalData(element))
        {
            return false;
        }

        return true;
        
    }

    private void CreateOneMessage()
    {
        // The array allocated here is replaced by ToCharArray on the next line.
        _oneMessage = new char[_messageData[_messageNumber].Length];
        _oneMessage = _messageData[_messageNumber].ToCharArray();
    }
#endregion
#region Change

    private void ChangeScenePhoto()
    {
        if (ScenePhotoController.Instance == null)
        {
            return;
        }

        int number = -1;
        for (int i = 0; i < _scenePhotoData.Length; i++)
        {
            // Message index 0 matches messageNum 1; the first matching entry wins, and with none
            // the current photo stays.
            if (_scenePhotoData[i].messageNum == _messageNumber + 1)
            {
                number = i;
                break;
            }
        }

        if (number == -1)
        {
            return;
        }

        ScenePhotoController.Instance.ChangeScenePhoto(_scenePhotoData[number].name);
    }
    private void ChangeInterval()
    {
        int number = -1;
        for (int i = 0; i < _intervalData.Length; i++)
        {
            XML_DATA.Interval entry = _intervalData[i];
            // Called after drawing the character at _oneMessageIndex, so messageNum 2, timing 5
            // changes speed after the fifth character of the second message. The call in
            // InputNext, with the index reset to 0, applies timing 1 entries from the first
            // character.
            if (entry.messageNum == _messageNumber + 1 &&
                entry.timing == _oneMessageIndex + 1)
            {
                number = i;
                break;
            }
        }

        if (number == -1)
        {
            return;
        }

        interval = _intervalData[number].speed;
    }
#endregion
#region Draw

    private void IntervalDraw()
    {
        if (!_hasNextMessage)
        {
            Custom.Debug.Log("No draw ...");
            return;
        }

        if (_inputNext)
        {
            return;
        }
        if (_text == null)
        {
            Custom.Debug.LogError("Not text object.");
            return;
        }
        if (_personBlocks == null)
        {
            Custom.Debug.LogError("Not person block.");
            return;
        }
        if(_personNumber >= _personBlocks.Count)
        {
            Custom.Debug.LogError("Person number is over.");
            return;
        }

        _timer += Time.deltaTime;
        // At most one character is drawn per frame; subtracting the interval keeps leftover time
        // toward the next one.
        if (_timer < interval)
        {
            return;
        }

        _text.text += _oneMessage[_oneMessageIndex];
        _timer -= interval;

        ChangeInterval();

        _oneMessageIndex++;
        if(_oneMessageIndex < _oneMessage.Length)
        {
            return;
        }
        
        // The line is complete; drawing stops and input now advances instead of skipping.
        _inputNext = true;
    }
#endregion
#region Input

    private void InputNext()
    {
        if (!_inputNext)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.X) || Gamepad.GetButtonDown("Punch"))
        {
            // 次のメッセージへ進む.
            CheckNextMessage();

            // 文章が残っているならテキストを初期化.
            if (_hasNextMessage)
            {
                _inputNext = false;
                _text.text = string.Empty;
                ChangeScenePhoto();
                ChangeInterval();
                // Starting the timer at the interval makes the first character of the new line
                // appear on the next drawing frame.
                _timer = interval;
            }
            // 文章の最後に行ったらシーン遷移.
            else
            {
                _sceneLoad = true;
                // Update loads the chosen scene once this fade-out is complete.
                FadeController.Instance.FadeOut();
            }

            SoundManager.Instance.PlaySE("14_Score");
        }
    }

    private void InputSkip()
    {
        if (_inputNext)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.X) || Gamepad.GetButtonDown("Punch"))
        {
            // Skipping shows the full text without advancing _oneMessageIndex; CheckNextMessage
            // resets it when the player moves on.
            _text.text = _messageData[_messageNumber];
            _inputNext = true;
        }
    }
    
    /// <summary>
    /// Moves to the next message; past a person's last message it loads the next Person block's
    /// data, and past the last person it ends drawing.
    /// </summary>
    private void CheckNextMessage()
    {
        _oneMessageIndex = 0;

        // 1人ぶんの文章に次行く.
        _messageNumber++;
        if (_messageNumber < _messageData.Length)
        {
            CreateOneMessage();
        }
        // 次の人へ行く.
        else
        {
            _messageNumber = 0;
            _personNumber++;

            if (_personNumber < _personBlocks.Count)
            {
                CreateOnePersonData(_personNumber);
                CreateOneMessage();
            }
            // 目的の人ではなくなった.
            else
            {
                _hasNextMessage = false;
            }
        }
    }
#endregion
}
