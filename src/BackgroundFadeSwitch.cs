/*
 * Starts a fade by setting the "start" trigger on the Animator assigned in the Inspector.
 */
using UnityEngine;

public class BackgroundFadeSwitch : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;
	
    public void FafeOut()
    {
        _animator.SetTrigger("start");
    }
}
