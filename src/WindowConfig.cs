/*
 * Fills a Dropdown with the sizes in Constants.WINDOW_SIZE and selects the one matching the
 * current screen. Selecting the value before adding the listener keeps that first selection from
 * resizing the window. ChangeWindowSize applies the picked size in windowed mode, using the last
 * list entry that fits when the size is larger than the last Screen.resolutions entry, and clears
 * the fullscreen toggle. ChangeFullScreen, when on, selects the last list entry that fits the
 * desktop, sets that size, then switches Screen.fullScreen. CheckAspect looks up a width and
 * height pair in the same list.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Custom;

public class WindowConfig : MonoBehaviour
{
    //コンポーネント格納用
    [SerializeField] Toggle _fullScreen;
    Dropdown _dropDown;
    Dropdown.OptionData[] _option;
    Resolution[] _windowSize;
    GameObject _item;
    /// <summary>
    /// -1 means not yet computed; ChangeFullScreen fills it in on its first fullscreen request and
    /// reuses it after that.
    /// </summary>
    int _maxSize = -1;

    //アスペクト比（1366 / 768）
    public static readonly float ASPECT_1366_768 = 1366.0f / 768.0f;
    //アスペクト比（16:9）
    public static readonly float ASPECT_16_9 = 16 / (float)9;


    //インスタンスを取得
    void Awake()
    {
        _dropDown = this.gameObject.GetComponent<Dropdown>();
    }

    // Use this for initialization
    void Start()
    {
        //Inspecterで指定していなければ検索して取得
        if (_fullScreen == null)
        {
            //fullScreenというゲームオブジェクトを検索して、コンポーネントを取得
            _fullScreen = GameObject.Find("FullScreen").GetComponent<Toggle>();
        }

        //コンポーネントを追加
        if (_dropDown == null)
        {
            // Falls back to adding a Dropdown when none was found in Awake.
            _dropDown = this.gameObject.AddComponent<Dropdown>();
        }
        //オプション追加
        AddOptions();
        //ウィンドウサイズが同じになる配列の要素番号を取得して、dropDownを更新
        _dropDown.value = SameWindowSizeIndex();
        //dropDownの値が変更された場合のメソッドを追加
        _dropDown.onValueChanged.AddListener(ChangeWindowSize);
        //フルスクリーンかどうか
        _fullScreen.isOn = Screen.fullScreen;

    }


    //ウィンドウサイズが同じになる配列の要素番号を取得するメソッド
    int SameWindowSizeIndex()
    {
        //ループして、同じ配列があれば、変数を返す
        for (int i = 0; i < _windowSize.Length; i++)
        {
            // If no size matches, 0 is returned, so the first entry is shown even though the
            // window keeps its size.
            if (Screen.width == _windowSize[i].width && Screen.height == _windowSize[i].height)
            {
                return i;
            }
        }
        //配列がなければ0を返す
        return 0;
    }

    //アスペクト判定
    static public int CheckAspect(int w, int h)
    {
        //-1 => w, hが windowsize配列の中に存在しない
        return Constants.WINDOW_SIZE.FindIndex(size => size.width == w && size.height == h);
    }

    /// <summary>
    /// Options are added to the existing list without clearing it, so dropdown indices match
    /// _windowSize only if the dropdown starts empty.
    /// </summary>
    void AddOptions()
    {
        //ウィンドウサイズ配列を作る
        _windowSize = Constants.WINDOW_SIZE.ToArray();
        //オプション配列を作り、ウィンドウサイズ配列の数だけ確保する
        _option = new Dropdown.OptionData[_windowSize.Length];
        //オプション配列の数だけループ
        for (int i = 0; i < _option.Length; i++)
        {
            //オプション配列(i番目)の要素を作る(1枠を作る)
            _option[i] = new Dropdown.OptionData();
            //オプション配列(i番目)の文字に、ウィンドウサイズ配列(i番目)のwidthとheightの値をくっつけて、textに入れる
            _option[i].text = _windowSize[i].width.ToString() + " × " + _windowSize[i].height.ToString();
            //ドロップダウンリストに、オプション配列(i番目)を追加する
            _dropDown.options.Add(_option[i]);
        }
        //ドロップダウンのリスト表示を更新する
        _dropDown.RefreshShownValue();
    }


    //受け取った要素番号の解像度に変更するメソッド
    public void ChangeWindowSize(int index)
    {
        //一番大きい解像度を取得
        Resolution resolution = Screen.resolutions[Screen.resolutions.Length - 1];
        //ウィンドウサイズ配列(i番目)の値を取得して、ウィンドウのサイズに設定
        if (resolution.width >= _windowSize[index].width &&
            resolution.height >= _windowSize[index].height)
            Screen.SetResolution(

                _windowSize[index].width,
                _windowSize[index].height, false);
        else
        {
            //最大解像度以下のwindow sizeになる要素を検索し、最後の要素番号を代入
            int last = Constants.WINDOW_SIZE.FindLastIndex(size => size.width <= resolution.width && size.height <= resolution.height);
            //検索した要素番号の内容を画面サイズに代入
            Screen.SetResolution(_windowSize[last].width, _windowSize[last].height, false);
        }



        //フルスクリーンをオフにする
        _fullScreen.isOn = false;


    }

    //画面のフルスクリーンの表示をするか切り替えるメソッド
    public void ChangeFullScreen(bool fullScreen)
    {

        //フルスクリーンがオンなら
        if (fullScreen)
        {
            //最大サイズが計算されていないとき
            if (_maxSize == -1)
            {
                //今のデスクトップの解像度を代入
                Resolution desktop = Screen.currentResolution;
                //今のディスプレイで表示できるウィンドウサイズ配列のうち、小さい解像度から順にチェックして、最後の要素番号を代入
                _maxSize = Constants.WINDOW_SIZE.FindLastIndex(size => size.width <= desktop.width && size.height <= desktop.height);
            }
            //ドロップダウンを更新
            _dropDown.value = _maxSize;
            //画面のサイズを設定
            Screen.SetResolution(_windowSize[_maxSize].width, _windowSize[_maxSize].height, false);
        }

        //フルスクリーンを切り替え
        Screen.fullScreen = fullScreen;

        //トグルの表示を合わせる
        _fullScreen.isOn = fullScreen;
    }

    void Test()
    {
    }
}
