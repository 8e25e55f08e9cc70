/*
 * Keeps one instance and its GameObject in static fields. Later copies destroy themselves unless a
 * stored field is null, which includes destroyed Unity objects.
 */
using UnityEngine;

public class PunchCollision : MonoBehaviour
{
    private static GameObject _gameObject;

    private static PunchCollision _instance = null;
    public static PunchCollision Instance
    {
        get
        {
            return _instance;
        }
    }

    public static GameObject Object
    {
        get
        {
            return _gameObject;
        }
    }

    void Awake()
    {
        if (_instance == null || _gameObject == null)
        {
            _instance = this;
            _gameObject = gameObject;
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
