/*
 * Clip list asset; SoundManager looks its clips up by clip name.
 */
using UnityEngine;

public class SoundData : ScriptableObject {

	public AudioClip[] audioClip;

}
