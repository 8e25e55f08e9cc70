/*
 * Shows a stage time in a UI Text as a single instance. While IsConnection is true, Update copies
 * Manager.Instance.StageTime; when it is false, callers push values through SetTimeText. The text
 * is rewritten only when the value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageTime : MonoBehaviour {
	private Text _text;

	/// <summary>
	/// Starting at -1 makes the first value of 0 or more differ, so it gets drawn.
	/// </summary>
	private int _time = -1;

	public static StageTime Instance {
		get;
		private set;
	}

	public int ShowStageTime { get { return _time; } }
	public bool IsConnection { get; set; }

	private void Awake() {
		if (Instance == null) {
			Instance = this;
		} else {
			Destroy(gameObject);
			return;
		}

		IsConnection = true;
	}

	private void Update() {
		// Initializing.
		if (_text == null) {
			// The first Update only looks up the Text, so display starts on the next frame.
			Initialize();
			return;
		}
		// Stop update.
		if (Manager.Instance == null) {
			return;
		}
		if (!IsConnection) {
			return;
		}
		if (_time == Manager.Instance.StageTime) {
			return;
		}
		// Update time.
		_time = Manager.Instance.StageTime;
		_text.text = _time.ToString();
	}

	public void SetTimeText(int time) {
		if (IsConnection) {
			return;
		}
		// Initializing.
		if (time < 0) {
			// Negative times show as 0.
			time = 0;
		}
		if (_time == time) {
			return;
		}
		// Update time.
		_time = time;
		_text.text = time.ToString();
	}

	private void Initialize() {
		try {
			// Text object.
			if (_text == null) {
				_text = this.gameObject.GetComponent<Text>();
			}
		} catch(MissingComponentException e) {
			Custom.Debug.LogError(e);
		} catch(UnityException e) {
			Custom.Debug.Log(e);
		} catch(System.NullReferenceException e) {
			Custom.Debug.Log(e);
		}
	}
}
