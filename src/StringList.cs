using UnityEngine;

/// <summary>
/// 文字列リソース
/// </summary>
public class StringList : ScriptableObject {

    /// <summary>
    /// 文字列保持用
    /// </summary>
    public string[] name;
}
