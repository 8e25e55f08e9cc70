/*
 * Keeps the first UICanvas object as the shared Parent, and any later one destroys its own object.
 */
using UnityEngine;

public class UICanvas : MonoBehaviour {
	private static GameObject instance = null;

	public static GameObject Parent { get { return instance; } }

	private void Awake() {
		if (instance == null) {
			instance = this.gameObject;

		} else {
			Destroy(gameObject);
		}
	}
}
