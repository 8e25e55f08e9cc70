/*
 * Waits until the screen has fully faded in, then on X or Punch fades out. Once fully faded out,
 * it loads Title and starts a fade-in.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ManualManager : MonoBehaviour {

	private System.Action _update;

	void Awake() {
		_update = InputWait;
	}

	void Update() {
		_update();
	}

	private void InputWait() {
		// Timer end.
		if (FadeController.Instance.IsFullIn()) {
			// Keyboard.
			if (Input.GetKeyDown(KeyCode.X) || Gamepad.GetButtonDown("Punch")) {
				FadeController.Instance.FadeOut();
				_update = LoadToTitle;
			}
		}
	}

	private void LoadToTitle() {
		if (FadeController.Instance.IsFullOut()) {
			SceneManager.LoadScene("Title");
			FadeController.Instance.FadeIn();
			// Final.
			_update = () => {};
		}
	}
}
