using UnityEngine;

// Classes.

/// <summary>
/// ゲームパッドに関するクラス
/// </summary>
public class Gamepad : MonoBehaviour {

	// Internal variables.

	private static StringList _inputCodes = null;
	/// <summary>
	/// Both static fields are set in Start, so the static queries below only work after one Gamepad
	/// has started.
	/// </summary>
	private static GamepadManager _manager = null;

	// Public functions.

	public static Gamepad Instance { get { return _instance; } }

	private void Awake() {
		if (_instance == null) {
			_instance = this;
		} else {
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Without a GamepadManager the object removes itself and reads nothing.
	/// </summary>
	private void Start() {
		if (GamepadManager.Instance == null) {
			Destroy(gameObject);
			return;
		}

		_manager = GamepadManager.Instance;
		_inputCodes = _manager.inputCodeList;
	}

	/// <summary>
	/// ボタンを押しているときに発動
	/// </summary>
	public static bool GetButton(string code) {
		// The code must map to a button, and its assigned name must still be in the manager's
		// button list. Anything else reads as false instead of throwing.
		if (!IsButton(code)) {
			return false;
		}
		// not exist.
		if (System.Array.IndexOf(_manager.Button.name, _manager.Pair[code].name) < 0) {
			return false;
		}
		
		bool ret = false;
		try {
			// Input.GetButton throws ArgumentException for a name missing from the input settings;
			// that is logged and returns false.
			ret = Input.GetButton(_manager.Pair[code].name);
		} catch(System.ArgumentException e) {
			Custom.Debug.LogError(e.ToString() + " : " + code.ToString());
		}
		return ret;
	}

	/// <summary>
	/// ボタンを押したときに1回のみ発動
	/// </summary>
	public static bool GetButtonDown(string code) {
		if (!IsButton(code)) {
			return false;
		}
		// not exist.
		if (System.Array.IndexOf(_manager.Button.name, _manager.Pair[code].name) < 0) {
			return false;
		}
		
		bool ret = false;
		try {
			ret = Input.GetButtonDown(_manager.Pair[code].name);
		} catch(System.ArgumentException e) {
			Custom.Debug.LogError(e.ToString() + " : " + code.ToString());
		}
		return ret;
	}

	/// <summary>
	/// ボタンを離したときに1回のみ発動
	/// </summary>
	/// <param name="code">コード.</param>
	public static bool GetButtonUp(string code) {
		if (!IsButton(code)) {
			return false;
		}
		// not exist.
		if (System.Array.IndexOf(_manager.Button.name, _manager.Pair[code].name) < 0) {
			return false;
		}
		
		bool ret = false;
		try {
			ret = Input.GetButtonUp(_manager.Pair[code].name);
		} catch(System.ArgumentException e) {
			Custom.Debug.LogError(e.ToString() + " : " + code.ToString());
		}
		return ret;
	}

	/// <summary>
	/// スティックの入力による値を返す
	/// </summary>
	/// <param name="code">Code.</param>
	public static float GetAxis(string code) {
		// Returns only -1, 0 or 1. With AxisThreshold 0.5, a raw 0.7 gives 1, -0.6 gives -1 and
		// 0.3 gives 0. With threshold 0, any tilt counts and a raw 0 gives 0.
		if (!_manager.useAxis || !IsAxis(code)) {
			return 0f;
		}
		// not exist.
		if (System.Array.IndexOf(_manager.Axis.name, _manager.Pair[code].name) < 0) {
			return 0f;
		}
		
		float ret = 0;
		try {
			float f = Input.GetAxisRaw(_manager.Pair[code].name);
			ret = (f > 0 && f >= _manager.AxisThreshold) ? 1 : 
			(f < 0 && f <= -_manager.AxisThreshold) ? -1 : 0;
		} catch(System.ArgumentException e) {
			Custom.Debug.LogError(e.ToString() + " : " + code.ToString());
		}
		return ret;
	}

	/// <summary>
	/// True only when the code is mapped, its stored type is KeyOrMouseButton and the manager has a
	/// button list.
	/// </summary>
	private static bool IsButton(string code) {
		if (!_manager.Pair.ContainsKey(code)) {
			return false;
		}
		// ボタンでない.
		if (_manager.Pair[code].type != AxisType.KeyOrMouseButton || _manager.Button == null) {
			return false;
		}
		return true;
	}
	/// <summary>
	/// True only when the code is mapped and its stored type is JoystickAxis.
	/// </summary>
	private static bool IsAxis(string code) {
		if (!_manager.Pair.ContainsKey(code)) {
			return false;
		}
		// 方向キー、アナログスティックでない.
		if (_manager.Pair[code].type != AxisType.JoystickAxis) {
			return false;
		}
		return true;
	}
	
	/// Internal variables.

	private static Gamepad _instance = null;
}
