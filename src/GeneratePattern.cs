/*
 * Spawn data: repeat delay, enemy names, spawn order as name indices, and per-spawn delays.
 */
using UnityEngine;

public class GeneratePattern : ScriptableObject {

	/// <summary>
	/// 再生成の時間。
	/// </summary>
	public float time;
	public string[] enemys;
	public int[] pattern;
	public float[] interval;

}
