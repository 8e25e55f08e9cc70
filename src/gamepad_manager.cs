/*
 * Maps game input codes to Unity Input Manager button or axis names as one persistent instance.
 * Awake keeps the object only when the code list and at least one name list are set. Start calls
 * Load, which rebuilds _pair from PlayerPrefs, keyed by each code. The Set*Pair methods store
 * whichever listed button was pressed this frame, or axis pushed past 0.8, for a code, and Save
 * writes everything back. _pair stays null until Load runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ゲームパッドを管理するクラス
/// </summary>
public class GamepadManager : MonoBehaviour {

	// Constants.

	private const string AXIS_KEY = "Use Axis";
	/// <summary>
	/// PlayerPrefs key for the threshold. Mapping entries use the input code itself as their key.
	/// </summary>
	private const string _AXIS_THRESHOLD = "Axis threshold";

	// Public variables.

	public StringList inputCodeList = null;
	public bool useAxis = false;
	
	// Internal variables.

	[SerializeField]
	private StringList _button = null;
	[SerializeField]
	private StringList _axis = null;
	
	/// <summary>
	/// Holds one entry per code in inputCodeList. A code with no saved data holds an InputStatus
	/// whose name is null.
	/// </summary>
	private Dictionary<string, InputStatus> _pair = null;

	[SerializeField]
	private float _axisThreshold = 0f;

	private static GamepadManager _instance = null;

	// Internal functions.

	public static GamepadManager Instance { get { return _instance; } }
	public Dictionary<string, InputStatus> Pair { get { return _pair; } }
	public StringList Button { get { return _button; } }
	public StringList Axis { get { return _axis; } }
	public float AxisThreshold { get { return _axisThreshold; } }

	/// <summary>
	/// ゲームパッドが接続されていた場合true
	/// </summary>
	public bool MoreThanOneConnections { get { 
			// An unplugged pad leaves an empty name in Input.GetJoystickNames; only named ones count.
			return Input.GetJoystickNames().Any(n => !string.IsNullOrEmpty(n)); } }

	private void Awake() {
		if (inputCodeList == null) {
			// Without the code list the object removes itself and never becomes the instance.
			Destroy(gameObject);
			return;
		}
		if (_button == null && _axis == null) {
			Destroy(gameObject);
			return;
		}
		if (_instance == null) {
			_instance = this;
			// シーンを変更してもとばさないようにする
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(gameObject);
			return;
		}

		Custom.Debug.Log("Gamepad : " + Input.GetJoystickNames().Length);
	}

	private void Start() {
		Load();
	}

	/// <summary>
	/// 重複チェック
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="status">Status.</param>
	private void OverlapCheck(string key, InputStatus status) {
		// Check status.
		var data = (from p in _pair where p.Value.name == status.name select p).ToList()
			.FirstOrDefault();
		// key is not null.
		if (data.Key != null) {
			// 重複した場合元に戻す
			Custom.Debug.Log("Overlap");
			// If another code already uses this name, it takes over key's current mapping, so the
			// two swap. For example, with Punch=A and Jump=B, assigning A to Jump makes Punch B
			// before Jump is set to A. Reassigning a code its own name changes nothing.
			_pair[data.Key] = _pair[key];
		}
	}

	/// <summary>
	/// 割り当てを行う
	/// </summary>
	/// <returns>The pair.</returns>
	/// <param name="inputCode">Input code.</param>
	public bool SetPair(string inputCode) {
		if (!_pair.ContainsKey(inputCode)) {
			return false;
		}
		
		// Tries a button first and an axis only when useAxis is set. This method does not call
		// OverlapCheck, so two codes may share one name.
		var status = new InputStatus();
		// try button.
		status.name = GetInputButtonName();
		if (status.name.Length > 0) {
			status.type = AxisType.KeyOrMouseButton;
		}
		// try axis.
		if (status.name.Length <= 0 && useAxis) {
			status.name = GetInputAxisName();
			if (status.name.Length > 0) {
				status.type = AxisType.JoystickAxis;
			}
		}
		// No stick and is not button.
		if (status.name.Length <= 0) {
			return false;
		}
	
		_pair[inputCode] = status;
		return true;
	}

	/// <summary>
	/// ボタンの割り当てを行う
	/// </summary>
	/// <returns>The button pair.</returns>
	/// <param name="inputCode">Input code.</param>
	public bool SetButtonPair(string inputCode) {
		if (!_pair.ContainsKey(inputCode)) {
			return false;
		}
		
		var status = new InputStatus();
		// try button.
		status.name = GetInputButtonName();
		if (status.name.Length > 0) {
			status.type = AxisType.KeyOrMouseButton;
		} else {
			return false;
		}
		OverlapCheck(inputCode, status);
		_pair[inputCode] = status;
		return true;
	}

	/// <summary>
	/// 軸の割り当てを行う
	/// </summary>
	/// <returns>The axis pair.</returns>
	/// <param name="inputCode">Input code.</param>
	public bool SetAxisPair(string inputCode) {
		if (!_pair.ContainsKey(inputCode)) {
			return false;
		}
		
		var status = new InputStatus();
		// try axis.
		status.name = GetInputAxisName();
		if (status.name.Length > 0) {
			status.type = AxisType.JoystickAxis;
		} else {
			return false;
		}
		OverlapCheck(inputCode, status);
		_pair[inputCode] = status;
		return true;
	}

	public string GetInputButtonName() {
		// Returns the first listed button pressed down this frame, in list order, or an empty
		// string when there is none or no list.
		for (int i = 0; _button != null && i < _button.name.Length; i++) {
			var buttonName = _button.name[i];
			// Get button.
			if (Input.GetButtonDown(buttonName)) {
				return buttonName;
			}
		}
		return string.Empty;
	}
	
	public string GetInputAxisName() {
		for (int i = 0; _axis != null && i < _axis.name.Length; i++) {
			var axisName = _axis.name[i];
			// Get axis rate.
			if (Mathf.Abs(Input.GetAxis(axisName)) > 0.8f) {
				return axisName;
			}
		}
		return string.Empty;
	}

	public void SetAxisThreshold(float threshold) {
		if (threshold < 0 || threshold > 1f) {
			return;
		}
		_axisThreshold = threshold;
	}
	
	// for Save / Load.

	public void Save() {
		foreach(var key in _pair.Keys) {
			PlayerPrefs.SetString(key, _pair[key].name);
		}
		PlayerPrefs.SetInt(AXIS_KEY, useAxis ? 1 : 0);
		PlayerPrefs.SetFloat(_AXIS_THRESHOLD, _axisThreshold);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Returns MouseMovement for names in neither list, which Gamepad's IsButton and IsAxis both
	/// reject.
	/// </summary>
	public AxisType GetType(string name) {
		if (_button != null && System.Array.IndexOf(_button.name, name) >= 0) {
			return AxisType.KeyOrMouseButton;
		}
		if (_axis != null && System.Array.IndexOf(_axis.name, name) >= 0) {
			return AxisType.JoystickAxis;
		}
		Custom.Debug.LogError("Not input code : " + name);
		return AxisType.MouseMovement;
	}

	/// <summary>
	/// Replaces the whole mapping, so unsaved changes are lost. A saved empty string counts as
	/// unset, and a duplicate code in inputCodeList makes ToDictionary throw ArgumentException.
	/// </summary>
	public void Load() {
		// Initialize.
		_pair = new Dictionary<string, InputStatus>();
		// Code array.
		string[] keys = inputCodeList.name;
		// Value array.
		InputStatus[] values = new InputStatus[keys.Length];
		// Values.
		for (int i = 0; i < keys.Length; i++) {
			values[i] = new InputStatus();
			// Save data.
			if (PlayerPrefs.HasKey(keys[i]) && PlayerPrefs.GetString(keys[i]).Length > 0) {
				values[i].name = PlayerPrefs.GetString(keys[i]);
				values[i].type = GetType(values[i].name);
			}
		}
		// Axis.
		if (PlayerPrefs.HasKey(AXIS_KEY)) {
			useAxis = (PlayerPrefs.GetInt(AXIS_KEY) > 0) ? true : false;
		}
		// Threashold.
		if (PlayerPrefs.HasKey(_AXIS_THRESHOLD)) {
			_axisThreshold = PlayerPrefs.GetFloat(_AXIS_THRESHOLD);
		}
		// Generating dictionary.
		_pair = keys.Select((k, i) => new { k, v = values[i] })
			.ToDictionary(a => a.k, a => a.v);
	}
}

/// <summary>
/// Describes one Input Manager axis entry, and the field defaults suit a key button.
/// </summary>
[System.Serializable]
public class InputAxisData {
	public string axisName;
	public string descriptiveName;
	public string descriptiveNegativeName;
	public string negativeButton;
	public string positiveButton;
	public string altNegativeButton;
	public string altPositiveButton;

	public float gravity = 1000f;
	public float dead = 0.0001f;
	public float sensitivity = 1000f;

	public bool snap = false;
	public bool invert = false;
	
	public AxisType type;
	public Axis axis;
	public JoyNum joyNum;

	/// <summary>
	/// Joystick axes get gravity 0, dead zone 0.2 and sensitivity 1. Mouse movement gets gravity 0,
	/// dead zone 0 and sensitivity 0.1. Other types keep the field defaults.
	/// </summary>
	public static InputAxisData Create(string name, AxisType type) {
		InputAxisData data = new InputAxisData();
		data.axisName = name;
		data.type = type;
		if (type == AxisType.JoystickAxis) {
			data.gravity = 0;
			data.dead = 0.2f;
			data.sensitivity = 1f;
		} else if (type == AxisType.MouseMovement) {
			data.gravity = 0;
			data.dead = 0f;
			data.sensitivity = 0.1f;
		}
		return data;
	}
}

/// <summary>
/// Pairs an input name with its type; Gamepad checks the name against the manager's lists before
/// reading it.
/// </summary>
public class InputStatus {
	/// <summary>
	/// Input names.
	/// </summary>
	public string name;
	public AxisType type;
}
