//####################################################################
// ゲームログクラス
// ボスのHPを視覚化するクラス
// 自身はマネージャーオブジェクトに登録されているのでシーンを
// 切り替えても削除されない
//####################################################################
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// A single-instance bar that draws the registered boss's HP as a share of its width. Awake keeps
/// the first instance and destroys later copies. SetBoss records the boss and takes its HP at that
/// moment as full. Update scales x by HP over that value. DeleteBoss stops tracking, and the bar
/// then holds its last width.
/// </summary>
public class BossHPBar : MonoBehaviour
{
    //====================================================================
    // プロパティ
    //====================================================================
    static BossHPBar _instance;
    public static BossHPBar Instance
    {
        get { return _instance; }
    }

    Enemy _boss;    // バーを管理するボス
    RectTransform _transform;   // 相対位置管理Transform
    float _maxWidth = 1;    // バーの最大値
    float _maxHP = 1;    // ボスの最大HP
    /// <summary>
    /// This is the share of the full bar that is drawn, computed as HP / _maxHP while a boss is
    /// registered. It starts at 1, so the bar begins at full length.
    /// </summary>
    float _width = 1;   // 現在のバーの値

    public float Width
    {
        get { return _width; }
        // Values outside 0.._maxHP are ignored and the old width is kept: with _maxHP at 100,
        // setting 150 leaves _width as it was.
        set { _width = (value >= 0 && value <= _maxHP) ? value : _width; }
    }

    //====================================================================
    // アクティブ直後に一度だけ呼ばれる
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

        _transform = gameObject.GetComponent<RectTransform>();
        // The authored x scale is the length drawn at full HP.
        _maxWidth = _transform.localScale.x;
    }

    //====================================================================
    // 更新処理
    //====================================================================
    void Update()
    {
        if(_boss != null)
        {
            // Dividing by the float _maxHP gives a fractional share: HP 30 out of a recorded 120
            // gives 0.25, which is a quarter of _maxWidth.
            _width = _boss.HP / _maxHP;
        }
        // This runs even with no boss registered, so the bar keeps showing the last computed
        // share.
        _transform.localScale = new Vector2(_maxWidth * _width, _transform.localScale.y);
    }

    //==================================================================
    // ボスを削除する
    // ステージ移動時にボスを削除する
    //==================================================================
    public void DeleteBoss()
    {
        _boss = null;
    }

    //==================================================================
    // ボスを登録する
    // ボスが出た次のフレームで登録し最大HPを設定する
    //==================================================================
    public void SetBoss<T>(T boss) where T : Enemy
    {
        _boss = boss;
        // Full HP is whatever the boss has at registration, so registering a boss that has already
        // taken damage makes that reduced HP the full bar.
        _maxHP = _boss.HP;
    }
}
