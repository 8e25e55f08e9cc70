using UnityEngine;

/// <summary>
/// 敵の情報
/// </summary>
[System.Serializable]
public class EnemyParameter {

    /// <summary>
    /// 怒りのポイント
    /// </summary>
    [SerializeField]
    private int _angerPoint;

    /// <summary>
    /// ヒットポイント
    /// </summary>
    [SerializeField]
    private int _hitPoint = 1;

    /// <summary>
    /// スコア
    /// </summary>
    [SerializeField]
    private int _score = 100;

    /// <summary>
    /// 地面の基準
    /// </summary>
    [SerializeField]
    private float _onGroundY = -1.53f;

    /// <summary>
    /// Read-only values set in the Inspector; the defaults are 1 hit point, 100 score and a ground
    /// height of -1.53.
    /// </summary>
    public int HP {
        get { return _hitPoint; }
    }

    public int Score {
        get { return _score; }
    }

    public int AngerPoint {
        get { return _angerPoint; }
    }

    public float onGroundY {
        get { return _onGroundY; }
    }
}
