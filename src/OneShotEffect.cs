/*
 * Destroys its object once the current state on the first Animator layer reaches normalized time
 * 1, which is after one full play; HitSE plays a knock-down sound effect.
 */
using UnityEngine;

/// <summary>
/// アニメーションを一度再生したら消えるエフェクト
/// </summary>
public class OneShotEffect : MonoBehaviour {

	private Animator _animator;

	private void Awake() {
		try {
			_animator = gameObject.GetComponent<Animator>();
		}
		catch (System.NullReferenceException e) {
			ExceptionMessage.Message<System.NullReferenceException> (e);
		}
	}

	private void Update() {
		if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) {
			Destroy( gameObject );
		}
	}

	/// <summary>
	/// 打撃効果音
	/// </summary>
	public void HitSE()
	{
		SoundManager.Instance.PlaySE ("07_KnockDown");
	}
}
