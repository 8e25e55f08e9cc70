/*
 * Logs an error through Custom.Debug and stops the game by setting Time.timeScale to 0.
 */
using UnityEngine;

public class ExceptionMessage
{
    public const string MESSAGE_OBJECT = "Prefab/Message";

    // エラーメッセージを表示する
    public static void Message<T>(T message)
    {
        Custom.Debug.LogError(message);
        Time.timeScale = 0;
    }

}
