using UnityEngine;

/// <summary>
/// 各シーンのリソース
/// </summary>
[System.Serializable]
public class SceneList : ScriptableObject {

    /// <summary>
    /// ステージ１
    /// </summary>
    [SerializeField]
    private SceneData _stage_1;

    /// <summary>
    /// ステージ２
    /// </summary>
    [SerializeField]
    private SceneData _stage_2;

    /// <summary>
    /// ボーナスステージ
    /// </summary>
    [SerializeField]
    private SceneData _bonus_1;

    /// <summary>
    /// ステージ３
    /// </summary>
    [SerializeField]
    private SceneData _stage_3;

    /// <summary>
    /// ステージ４
    /// </summary>
    [SerializeField]
    private SceneData _stage_4;

    /// <summary>
    /// ボーナスステージ
    /// </summary>
    [SerializeField]
    private SceneData _bonus_2;

    /// <summary>
    /// ステージ５
    /// </summary>
    [SerializeField]
    private SceneData _stage_5;

    /// <summary>
    /// ステージ情報返す（コードの量を減らすため）
    /// </summary>
    /// <param name="index">ステージインデックス</param>
    /// <returns>ステージ情報</returns>
    public SceneData Scenes( int index ) {

        // Indices start at 1 and follow play order, with bonus stages at 3 and 6; any unknown
        // index, including 0, falls back to stage 1.
        switch ( index ) {

            case 1:
                return this._stage_1;

            case 2:
                return this._stage_2;

            case 3:
                return this._bonus_1;

            case 4:
                return this._stage_3;

            case 5:
                return this._stage_4;

            case 6:
                return this._bonus_2;

            case 7:
                return this._stage_5;

            default:
                return this._stage_1;
        }
    }
}
