/*
 * Singleton that swaps its SpriteRenderer's sprite for one loaded by name from
 * Resources/ScenePhoto; names with no matching sprite leave the current image in place.
 */
using UnityEngine;

public class ScenePhotoController : MonoBehaviour
{
    private static ScenePhotoController _instance;
    public static ScenePhotoController Instance { get { return _instance; } }
    private SpriteRenderer _renderer;

    private void Awake()
    {
        if(_instance == null)
        {
            _instance = this;
            // The renderer is fetched only by the instance that is kept.
            _renderer = gameObject.GetComponent<SpriteRenderer>();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void ChangeScenePhoto(string name)
    {
        Sprite sprite = Resources.Load<Sprite>("ScenePhoto/" + name);
        if (sprite == null)
        {
            return;
        }

        _renderer.sprite = sprite;
    }
}
