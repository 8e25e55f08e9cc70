/*
 * Removes the game object this component is attached to from the scene whenever DestroyObject is
 * invoked.
 */
using UnityEngine;

public class AnimationObjectController : MonoBehaviour
{
    private void DestroyObject()
    {
        Destroy(gameObject);
    }

}
