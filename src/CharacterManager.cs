/*
 * Singleton that indexes its direct child objects by name in Start, so other code can fetch a
 * character with GetCharacter, which returns null for unknown names. Lookups made before Start
 * runs find nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterManager : MonoBehaviour
{
    private static CharacterManager _instance = null;
    public static CharacterManager Instance { get { return _instance; } }

    private Dictionary<string, GameObject> _characterDic = new Dictionary<string, GameObject>();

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
        List<GameObject> objs = new List<GameObject>();

        // Only immediate children are collected; grandchildren are not indexed.
        foreach(Transform t in transform)
        {
            objs.Add(t.gameObject);
        }

        AddCharacters(objs.ToArray());
    }

    public GameObject GetCharacter(string name)
    {
        if (!_characterDic.ContainsKey(name))
        {
            return null;
        }

        return _characterDic[name];
    }

    private void AddCharacters(GameObject[] objs)
    {
        if (_characterDic == null)
        {
            return;
        }

        if (objs == null || objs.Length <= 0)
        {
            return;
        }

        for (int i = 0, l = objs.Length; i < l; i++)
        {
            GameObject obj = objs[i];
            // Two children with the same name make Dictionary.Add throw on the second one.
            _characterDic.Add(obj.name, obj);
        }
    }
}
