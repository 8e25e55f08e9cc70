/*
 * Keeps one persistent object that loads a fixed list of prefabs asynchronously at startup and
 * caches them by prefab name in a static dictionary. GetResource returns a cached prefab, or falls
 * back to a synchronous Resources.Load under "Prefab/", so calls made before loading ends still
 * get a result. Later copies destroy themselves before touching the cache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// よく使用するオブジェクトをキャッシュするクラス
/// </summary>
public class CommonObjects : MonoBehaviour {

	[SerializeField]
	private static Dictionary<string, GameObject> _resources;
	// キャッシュするオブジェクトのパス
	private readonly string[] PATHES = new string[] {
		"Prefab/RocketShootEffect",
		"Prefab/RocketCatchEffect",
		"Prefab/ReadyMessage",
		"Prefab/HitEffect",
		"Prefab/StageResult",
		"Prefab/StageClear",
		"Prefab/Police_Catch",
		"Prefab/Police_Club",
		"Prefab/PoliceR_Catch",
		"Prefab/PoliceR_Club",
	};
	
	/// <summary>
	/// オブジェクトのキャッシュ用データ
	/// </summary>
	public static CommonObjects Instance { get; private set; }
	
	private void Awake() {
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(gameObject);
			return;
		}

		_resources = new Dictionary<string, GameObject>();
		// Start coroutine.
		StartCoroutine(Load());
	}

	private void OnApplicationQuit() {
		StopAllCoroutines();
		_resources.Clear();
		_resources = null;
		Resources.UnloadUnusedAssets();
	}

	private IEnumerator Load() {
		for (int i = 0; i < PATHES.Length; i++) {
			ResourceRequest request = Resources.LoadAsync<GameObject>(PATHES[i]);
			
			// This yields one frame at a time until the request finishes, so the prefabs load one
			// after another.
			while (!request.isDone) { 
				yield return 0; 
			}
			
			var obj = request.asset as GameObject;
			// The key is the asset name, not the path, so "Prefab/HitEffect" is stored as
			// "HitEffect", the form GetResource expects.
			if (!_resources.ContainsKey(obj.name)) {
				_resources.Add(obj.name, obj);
			}
		}
	}

	public static GameObject GetResource(string key) {
		if (_resources.ContainsKey(key)) {
			return _resources[key];
		} else {
			return Resources.Load<GameObject>("Prefab/" + key);
		}
	}
}
