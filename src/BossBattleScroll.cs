/*
 * Runs the approach to a boss fight as a state machine whose current step is held in _stateAction
 * and run each FixedUpdate once the player is ready. Wait stays until the player's ScrollX passes
 * a trigger point. Scroll then moves the view until a stop point, Stop waits waitTime, Generate
 * spawns the boss, and Idle does nothing. Start reads the stage's start side, places the
 * placeholder bossObject on the far side and picks the boss prefab from a shuffled order saved in
 * PlayerPrefs for each round.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// ボス戦でのスクロール
/// </summary>
public class BossBattleScroll : MonoBehaviour {

	// Constants.
	
	private const float _SPLITE_RATE = 14f;
	
	// Public variables.
	
	public GameObject[] bossPrefab;
	public GameObject bossObject;

	public float waitTime = 0.5f;
	public float bossObjectX = 12f;

	// Internal variables.

	private Rigidbody2D _bossObjectRigid;
	
	private Direction _startDirection;
	private Player _player;
	
	/// <summary>
	/// ScrollX at which Wait hands over to Scroll. For a right start this is width / 14; for a left
	/// start it is width minus width / 14.
	/// </summary>
	private float _canScrollWidth;
	/// <summary>
	/// ScrollX at which Scroll ends: 0 for a right start, the full background width for a left
	/// start.
	/// </summary>
	private float _stopScrollWidth;
	private float _scrollDirection;
	private bool _battleStart;
	
	private float _timer;
	
	private int _index;
	
	/// <summary>
	/// Update compares the method name of this step with "Scroll", so renaming Scroll breaks that
	/// check.
	/// </summary>
	private System.Action _stateAction;

	// Functions.

	private void Awake() {
		_stateAction = Wait;
	}
	
	private void Start() {
		_player = GameObject.Find("Player").GetComponent<Player>();
		// Null object get.
		if (bossObject == null) {
			bossObject = GameObject.Find("BossObject");
		}
		// Setting.
		SetStartDirection(StageProperties.Instance.startPosition);
		// Boss data setting.
		SettingBossObject();
		// Get component.
		_bossObjectRigid = bossObject.GetComponent<Rigidbody2D>();
	}
	
	private void FixedUpdate() {
		// Start stage.
		if (!_player.ready) {
			return;
		}
		_stateAction();
	}

	private void Update() {
		if (_stateAction.Method.Name == "Scroll") {
			// While scrolling, the player's horizontal speed is zeroed beyond x 9.5 on a right
			// start or x -9.5 on a left start, and vertical speed is kept.
			if (_startDirection == Direction.Right && _player.Position.x >= 9.5f || 
			    _startDirection == Direction.Left && _player.Position.x <= -9.5f) {
				_player.Rigid.velocity = new Vector2(0f, _player.Rigid.velocity.y);
			}
		}
	}

	private void Wait() {
		// Cannot scroll.
		if (!CanScroll()) {
			return;
		}
		// Update function.
		_stateAction = Scroll;
		// Now battle.
		Manager.Instance.BossBattle = true;
		Manager.Instance.Stop = true;
		// X velocity.
		Vector2 vec = _player.Rigid.velocity;
		// The player is pushed at 5.25 units per second against _scrollDirection.
		vec.x = _scrollDirection * -3.5f * 1.5f;

		_player.Rigid.velocity = vec;

		// Y velocity.
		vec.y = 0f;
		// BossObject.
		_bossObjectRigid.velocity = vec;
		
		// Caught objects are released and every object tagged ThrowObject is destroyed before the
		// fight.
		CatchManager.Instance.Release();
		// Objects with tag are destroy.
		GameObject[] destroys = GameObject.FindGameObjectsWithTag("ThrowObject");
		for (int i = 0; i < destroys.Length; i++) {
			Destroy(destroys[i]);
		}
	}
	
	private void Scroll() {
		// Scrolling end position.
		if (CanScrollStop()) {
			// Update function.
			_stateAction = Stop;
			// X velocity.
			Vector2 vec = _player.Rigid.velocity;
			vec.x = 0f;
			_player.Rigid.velocity = vec;
			_bossObjectRigid.velocity = vec;
			return;
		}
		
		// Flip player.
		if (_player.onGround && _startDirection == Direction.Right && _player.direction == Direction.Right) {
			_player.direction = Direction.Left;
		}
		// Scroll Background and Player.
		_player.ScrollX += _scrollDirection * 1.3f;
	}
	
	private void Stop() {
		// Wait function.
		if (!_battleStart) {
			// Battle start time.
			_timer += Time.deltaTime;
			// Boss battle.
			if (_timer >= waitTime) {
				// Generate boss.
				Generate();
				Manager.Instance.Stop = false;
				// Update function.
				_stateAction = Idle;
				// Setting the flag and switching to Idle ensure Generate runs only once.
				_battleStart = true;
			}
		}
	}
	
	private void Idle() {
	}
	
	private bool CanScroll() {
		bool ret = false;
		// Direction.
		switch (_startDirection) {
		case Direction.Right:
			// This is true whenever ScrollX is already at or below the threshold, so a player
			// starting past it triggers the scroll at once.
			if (_player.ScrollX <= _canScrollWidth) {
				ret = true;
			}
			break;
		case Direction.Left:
			if (_player.ScrollX >= _canScrollWidth) {
				ret = true;
			}
			break;
		}
		
		return ret;
	}
	
	private bool CanScrollStop() {
		bool ret = false;
		// Direction.
		switch (_startDirection) {
		case Direction.Right:
			if (_player.ScrollX <= _stopScrollWidth) {
				ret = true;
			}
			break;
		case Direction.Left:
			if (_player.ScrollX >= _stopScrollWidth) {
				ret = true;
			}
			break;
		}
		
		return ret;
	}

	private void SetStartDirection(string dir) {
		// Could not direction.
		if (dir != "right" && dir != "left") { 
			Custom.Debug.LogError("Not direction");
			Time.timeScale = 0f;
			return; 
		}
		Vector3 vec = bossObject.transform.position;
		// Change direction.
		switch (dir) {
		// On start direction.
		case "right":
			// Boss object position.
			vec.x = bossObjectX * -1f;
			bossObject.transform.position = vec;
			// Scroll direction.
			_canScrollWidth = Background.Instance.width / _SPLITE_RATE;
			_stopScrollWidth = 0f;
			_startDirection = Direction.Right;
			break;
		// On start direction.
		case "left":
			// Inversion.
			Vector3 scale = bossObject.transform.localScale;
			scale.x *= -1f;
			// Boss object position.
			vec.x = bossObjectX;
			bossObject.transform.position = vec;
			// Scroll direction.
			bossObject.transform.localScale = scale;
			_canScrollWidth = Background.Instance.width - Background.Instance.width / _SPLITE_RATE;
			_stopScrollWidth = Background.Instance.width;
			_startDirection = Direction.Left;
			break;
		}
		
		// Scroll direction.
		_scrollDirection = (int)_startDirection * -1;
	}
	
	private void Generate() {
		// With an empty prefab array, no boss spawns and the placeholder stays active.
		if (bossPrefab.Length <= 0) {
			return;
		}
		// Create instance.
		GameObject clone = Instantiate(bossPrefab[_index]);
		// Position on bossObject.
		clone.transform.position = bossObject.transform.position;
		// Player direction.
		if (clone.CompareTag("Enemy")) {
			// The boss is set to face the side opposite the start side.
			clone.GetComponent<Enemy>().SetDirection(_startDirection == Direction.Right ? "left" : "right");
			BossHPBar.Instance.SetBoss<Enemy>(clone.GetComponent<Enemy>());
		}
		// Deactivate boss.
		bossObject.SetActive(false);
	}

	private void SettingBossObject() {
		// Only boss select.
		if (bossPrefab.Length > 1) {
			// save key.
			string key = "BPattern" + Manager.Instance.Round;
			string temp;
			if (!PlayerPrefs.HasKey(key) || PlayerPrefs.GetString(key).Length <= 0) {
				// Create pattern.
				var numbers = Enumerable.Range(0, bossPrefab.Length).Select(number => number.ToString()).ToArray();
				numbers = numbers.OrderBy(number => System.Guid.NewGuid()).ToArray();
				// Join numbers.
				temp = string.Join(",", numbers).Replace(",", string.Empty);
				
				Custom.Debug.Log("Create pattern : " + temp);
			} else {
				// Load save data.
				temp = PlayerPrefs.GetString(key);
			}
			// Get index.
			_index = int.Parse(temp[0].ToString());
			temp = temp.Substring(1);
			// Boss object image.
			SpriteRenderer sprite = bossObject.GetComponent<SpriteRenderer>();
			Sprite change = bossPrefab[_index].GetComponent<SpriteRenderer>().sprite;
			sprite.sprite = change;
			// Ground.
			Vector3 pos = bossObject.transform.position;
			pos.y = bossPrefab[_index].transform.position.y;
			bossObject.transform.position = pos;
			// Save.
			PlayerPrefs.SetString(key, temp);
			PlayerPrefs.Save();
		} else {
			// List first element.
			_index = 0;
		}
	}
	
}//class
