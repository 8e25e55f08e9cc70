/*
 * Deletes every PlayerPrefs entry when its object wakes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RegistryCleaner : MonoBehaviour
{
    private void Awake()
    {
        PlayerPrefs.DeleteAll();
    }

}
