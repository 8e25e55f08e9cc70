/*
 * Shows credit entries one at a time in a Text, each as position then name, and drives the fade
 * animation with "in" and "out" triggers. In writes the entry at _index and plays in. Out plays
 * out and advances _index, but stops at the last entry so it stays on screen. IsFullIn and
 * IsFullOut check animator state names so a caller can sequence the calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditPerson : MonoBehaviour
{
    [System.Serializable]
    struct Person
    {
        [Multiline] public string name;
        [Multiline] public string position;
    }
    [SerializeField] Person[] _persons;
    int _index;
    Text _text;
    Animator _animator;
    public int Index { get { return _index; } }
    public int MaxPerson { get { return _persons.Length; } }
    // Method

    public void Awake()
    {
        _index = 0;
        _text = gameObject.GetComponent<Text>();
        _animator = gameObject.GetComponent<Animator>();
    }

    // 表示する人の情報を表示する
    void SetPersonData()
    {
        // 表示する人の名前と役職を空文字で区切って
        string setSpace = (_index == _persons.Length - 1 ? "" : "     ");
        // With three entries, index 2 gets no five-space gap, so the last entry's position and
        // name are joined directly.
        _text.text = _persons[_index].position + setSpace + _persons[_index].name;
    }

    // inアニメーション開始
    public void In()
    {
        // 全ての人を表示したら処理の書き込みを終了する
        if (_index >= _persons.Length)
        {
            return;
        }
        // 人のデータの準備
        SetPersonData();
        // inアニメーション開始
        _animator.SetTrigger("in");
    }

    // outアニメーション開始
    public void Out()
    {
        // 最後の人になったら終了する
        if (_index >= _persons.Length - 1)
        {
            // Leaves _index on the last entry, so a later In shows it again instead of going past
            // the array.
            return;
        }
        // out開始
        _animator.SetTrigger("out");
        // 次の人
        _index++;
    }

    // inアニメーションが完了したら、trueを返却
    public bool IsFullIn()
    {
        return _animator.GetCurrentAnimatorStateInfo(0).IsName("FullIn");
    }

    // outアニメーションが完了したら、trueを返却
    public bool IsFullOut()
    {
        return _animator.GetCurrentAnimatorStateInfo(0).IsName("FullOut");
    }
}
