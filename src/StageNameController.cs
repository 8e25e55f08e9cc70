using UnityEngine;

/// <summary>
/// ステージ開始時に現れるステージ名のコントローラー
/// </summary>
public class StageNameController : MonoBehaviour {

    /// <summary>
    /// ボーナスステージ１のスプライト
    /// </summary>
    public Sprite bonusStage_1;

    /// <summary>
    /// ボーナスステージ２のスプライト
    /// </summary>
    public Sprite bonusStage_2;    

    /// <summary>
    /// スプライト描画用
    /// </summary>
    private SpriteRenderer _renderer;

    /// <summary>
    /// スプライト描画用
    /// </summary>
    void Awake() {
        _renderer = gameObject.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// ステージ名を描画
    /// </summary>
    void Start() {

        if ( Manager.Instance != null ) {
            // Any stage other than the first bonus stage shows the second bonus sprite.
            if ( Manager.Instance.StageNumber == (int)StageNumber.Bonus_1 ) {
                _renderer.sprite = bonusStage_1;
            } else {
                _renderer.sprite = bonusStage_2;
            }
        }
    }
}
