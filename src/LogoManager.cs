using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 製品ロゴを管理するクラス
/// </summary>
public class LogoManager : MonoBehaviour {

	// Constants.
	
	private const float _FADE_TIME = 0.8f;
	/// <summary>
	/// Each logo stays fully visible this many seconds before fading out.
	/// </summary>
	private const float _WAIT_TIME = 3.0f;
	
	// Internal variables.
	
	private float _timer;
	private float _fadeTime;
	
	[SerializeField]
	private int _logoIndex;
	
	[SerializeField]
	private Sprite[] _logo;
	
	private Color _color;

	private System.Action _update;

	private SpriteRenderer _renderer;
	
	// Functions.
	
	private void Awake() {
		// Cannot logo texture.
		if (_logo.Length <= 0) {
			// Load to title.
			SceneManager.LoadScene("Title");
			// No Update until the title loads: there is no step to run.
			enabled = false;
			return;
		}
		// Sprite object.
		_renderer = gameObject.GetComponent<SpriteRenderer>();
		if (_renderer == null) {
			_renderer = gameObject.AddComponent<SpriteRenderer>();
		}
		// Setting.
		_logoIndex = 0;
		_renderer.sprite = _logo[_logoIndex];
		_color = _renderer.color;
		// Each logo starts invisible, and only alpha changes during the fades.
		_color.a = 0f;
		_renderer.color = _color;

		// 0 makes the first fade-in instant, since FadeIn uses alpha 1 when the fade time is 0.
		_fadeTime = 0f;

		// FadeIn.
		_update = FadeIn;
	}
	
	private void Update() {
		// Skip disabled.
		if (Application.isShowingSplashScreen) {
			return;
		}

		InputSkip();

		_update();
	}
	
	private void FadeIn() {
		// Update timer.
		_timer += Time.deltaTime;
		// 0 ~ 1.
		_color.a = (_fadeTime == 0f) ? 1f : Mathf.Lerp(0f, 1f, _timer / _fadeTime);;
		_renderer.color = _color;
		// Fade time < Timer.
		if (_timer >= _fadeTime) {
			// Wait next function.
			_timer = 0f;
			_update = Wait;
		}
	}
	
	private void Wait() {
		// Update timer.
		_timer += Time.deltaTime;
		// Wait time < Timer.
		if (_timer >= _WAIT_TIME) {
			// Fade out next function.
			_timer = 0f;
			_update = FadeOut;
			// Last logo fade time is change.
			_fadeTime = (_logoIndex >= _logo.Length - 1) ? _FADE_TIME : 0f;
		}
	}
	
	private void FadeOut() {
		// Update timer.
		_timer += Time.deltaTime;
		// 1 ~ 0.
		_color.a = 1f - Mathf.Lerp(0f, 1f, _timer / _fadeTime);
		_renderer.color = _color;
		// Fade time < Timer.
		if (_timer >= _fadeTime) {
			// Wait next function.
			_timer = 0f;
			_update = ChangeSprite;
		}
	}
	
	private void ChangeSprite() {
		// Next logo.
		_logoIndex++;
		if (_logoIndex < _logo.Length) {
			// Second logo.
			if (_logoIndex == 1) {
				// From the second logo on, the tint is forced to white whatever the first renderer
				// colour was.
				_color.r = 1f;
				_color.g = 1f;
				_color.b = 1f;
				_renderer.color = _color;
			}
			// Next logo sprite set.
			_renderer.sprite = _logo[_logoIndex];
			// FadeIn next function.
			_update = FadeIn;
			// Nothing fade.
			_fadeTime = 0f;
		} else {
			FadeController.Instance.FadeOut();
			// Load to title scene.
			_update = LoadTitle;
		}
	}

	private void LoadTitle() {
		// The scene loads only once the screen is fully faded out, and the fade-in is queued for
		// the title scene.
		if (FadeController.Instance.IsFullOut()) {
			FadeController.Instance.FadeIn();
			// Load to title scene.
			SceneManager.LoadScene("Title");
		}
	}

	private void InputSkip() {
		// The state is read from the delegate's method name, so renaming Wait, FadeIn or FadeOut
		// silently breaks skipping.
		System.String method = _update.Method.Name;

		// 0		// Fade out.
		if (Gamepad.GetButtonDown("Punch") || Input.GetKeyDown(KeyCode.X)) {
			// Punch skips one step: during Wait or FadeOut it jumps to the next logo, and during
			// FadeIn it shows the logo fully and starts waiting.
			if (method == "Wait" || method == "FadeOut") {
				_timer = 0f;
				_color.a = 1f;
				_renderer.color = _color;
				
				_update = ChangeSprite;
			} else if (method == "FadeIn") {
				_timer = 0f;
				_color.a = 1f;
				if (_logoIndex == 1) {
					_color.r = 1f;
					_color.g = 1f;
					_color.b = 1f;
				}
				_renderer.color = _color;
				
				_update = Wait;
			}
		}
		// 1
		// Skip All.
		else if (Gamepad.GetButtonDown("Pause") || Input.GetKeyDown(KeyCode.Escape)) {
			// Pause or Escape skips every remaining logo and goes to the title.
			FadeController.Instance.FadeOut();
			_update = LoadTitle;
		}
	}
}
