/*
 * Fits a design area of _width by _height into any screen by shrinking the camera viewport and
 * centring it with bars on two sides. Awake switches to a 1280x720 window unless the screen
 * already matches one of the listed sizes. Start then fetches the Camera, and Setting sets its
 * rect and orthographic size. Without a Camera, Setting changes nothing.
 */
using UnityEngine;

public class AspectController : MonoBehaviour {

	private Camera _camera = null;

	/// <summary>
	/// Each row is a width, height pair, and row 0 is the fallback resolution.
	/// </summary>
	private int[,] _windowSize = new int[,] { { 1280, 720 }, { 1366, 768 }, { 1920, 1080 } };

	[SerializeField]
	private float _width = 1f;
	[SerializeField]
	private float _height = 1f;
	[SerializeField]
	private float _pixelsPerUnit = 100f;

	public float Width { get { return _width; } }
	public float Height { get { return _height; } }
	public float PixelPerUnit { get { return _pixelsPerUnit; } }

	private void Awake() {
		for (int i = 0; i < _windowSize.GetLength(0); i++) {
			if (Screen.width == _windowSize[i, 0] && Screen.height == _windowSize[i, 1]) {
				return;
			}
		}
		Screen.SetResolution(_windowSize[0, 0], _windowSize[0, 1], false);
	}
	
	private void Start() {
		try {
			_camera = gameObject.GetComponent<Camera>();
		} catch(MissingComponentException e) {
			Custom.Debug.Log(e);
			// Time off.
			Time.timeScale = 0f;
		}
		Setting();
	}

	private void Setting() {
		if (_camera == null) {
			return;
		}

		Rect rect = new Rect();

		// Screen rate.
		float screenRate    = Screen.height / (float)Screen.width;
		// Constant rate.
		float constantRate  = _height / _width;
	
		// x = 0.0, y = 0.0, width = 1.0, height = 1.0.
		if (constantRate > screenRate) {
			// Screen.height / _height.
			float ratio = _height / Screen.height;
			// _width.
			float w = _width / (Screen.width * ratio);
			// The design is taller than the screen, so bars go left and right. For example, a 1:1
			// design on 1920x1080 gives w = 1 / (1920 / 1080) = 0.5625 and x = 0.21875.
			rect.Set((1f - w) / 2f, 0f, w, 1f);
		} else {
			// Screen.width / _width.
			float ratio = _width / Screen.width;
			// _height.
			float h = _height / (Screen.height * ratio);
			rect.Set(0f, (1f - h) / 2f, 1f, h);
		}

		_camera.rect = rect;
		// Half the design height in world units, so _height pixels fill the viewport at
		// _pixelsPerUnit.
		_camera.orthographicSize = (_height / 2f) / _pixelsPerUnit;
	}

}//class
