/*
 * Each destroyed object shrinks the boss HP bar by about a third, stopping at zero.
 */
using UnityEngine;

public class Follower : MonoBehaviour {

	void OnDestroy()
    {
        if (BossHPBar.Instance == null)
        {
            return;
        }
        float value = BossHPBar.Instance.Width - 0.33333334F;
        BossHPBar.Instance.Width = (value < 0F) ?  0F : value;
	}
	
}
