/*
 * Plays sound effects, background music and voice through three AudioSources, each routed to its
 * own mixer group. Start seeds the volume fields from the mixer and builds name-to-clip tables
 * from the three SoundData assets. The play methods look clips up by name and return quietly when
 * the source, table or key is missing. The volume setters clamp their input and write exposed
 * mixer parameters unless muted; Mute switches the master level and re-applies the stored volumes
 * on unmute. The first instance survives scene loads, and later ones destroy themselves.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Audio;

/// <summary>
/// 三種類のSEのループ
/// SEのマスター音量、SEの音量、BGMと声それぞれの音量
/// </summary>
public class SoundManager : MonoBehaviour {

	/// <summary>
	/// Exposed parameter names that the mixer asset must provide for GetFloat and SetFloat to act.
	/// </summary>
	public const string SE_VOLUME_NAME = "SEVolume";
	public const string BGM_VOLUME_NAME = "BGMVolume";
	public const string VOICE_VOLUME_NAME = "VoiceVolume";
	public const string MASTER_VOLUME_NAME = "MasterVolume";

	[SerializeField]
	private AudioMixer _mixer;

	[SerializeField]
	private bool _masterMute;
	[SerializeField]
	private float _seVolume;
	[SerializeField]
	private float _bgmVolume;
	[SerializeField]
	private float _voiceVolume;

	[SerializeField]
	private SoundData _seData;
	[SerializeField]
	private SoundData _bgmData;
	[SerializeField]
	private SoundData _voiceData;

	private AudioSource _seAudio;
	private AudioSource _bgmAudio;
	private AudioSource _voiceAudio;

	private Dictionary<string, AudioClip> _voiceClip;
	private Dictionary<string, AudioClip> _seClip;
	private Dictionary<string, AudioClip> _bgmClip;

	public AudioMixerGroup seGroup;
	public AudioMixerGroup bgmGroup;
	public AudioMixerGroup voiceGroup;

	static SoundManager instance = null;
	public static SoundManager Instance {
		get {
			return instance;
		}
	}

	public float SEVolume {
		get {
			return _seVolume;
		}
		set {
			// Above 20 becomes 0 and below -40 becomes -80: 25 gives 0, -50 gives -80, and -10
			// stays as it is.
			_seVolume = value > 20 ? 0 : value < -40 ? -80 : value;
			// While muted only the stored value changes; unmuting writes it to the mixer.
			if(_masterMute)
				return;
			_mixer.SetFloat (SE_VOLUME_NAME, _seVolume);
		}
	}

	public float BGMVolume {
		get {
			return _bgmVolume;
		}
		set {
			// Kept within -80..0: 5 gives 0 and -90 gives -80.
			_bgmVolume = value > 0 ? 0 : value < -80 ? -80 : value;
			if(_masterMute)
				return;
			_mixer.SetFloat (BGM_VOLUME_NAME, _bgmVolume);
		}
	}

	public float VoiceVolume {
		get {
			return _voiceVolume;
		}
		set {
			_voiceVolume = value > 0 ? 0 : value < -80 ? -80 : value;
			if(_masterMute)
				return;
			_mixer.SetFloat (VOICE_VOLUME_NAME, _voiceVolume);
		}
	}

	public bool Mute {
		get {
			return _masterMute;
		}
		set {
			_masterMute = value;
			if (_masterMute) {
				// Group levels keep their stored values while the master sits at -80.
				_mixer.SetFloat (MASTER_VOLUME_NAME, -80);
			} else {
				// Volumes changed while muted were only stored; they reach the mixer now.
				_mixer.SetFloat (MASTER_VOLUME_NAME, 0);
				_mixer.SetFloat (SE_VOLUME_NAME, _seVolume);
				_mixer.SetFloat (BGM_VOLUME_NAME, _bgmVolume);
				_mixer.SetFloat (VOICE_VOLUME_NAME, _voiceVolume);
			}
		}
	}

	private void Awake() {

		// Singleton
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		}else{
			Destroy (gameObject);
		}

	}

	private void Start() {

		// ミキサーのチェック
		if (_mixer == null) {
			// Without a mixer nothing below runs: no tables and no AudioSources are created, and
			// the object is destroyed.
			Destroy (gameObject);
			return;
		}

		// Awake時に前のシーンから持ってくるデクリメントを無くす。
		_mixer.GetFloat (SE_VOLUME_NAME, out _seVolume);
		_mixer.GetFloat (BGM_VOLUME_NAME, out _bgmVolume);
		_mixer.GetFloat (VOICE_VOLUME_NAME, out _voiceVolume);

		// キャッシュ用
		_seClip = new Dictionary<string, AudioClip> ();
		_voiceClip = new Dictionary<string, AudioClip> ();
		_bgmClip = new Dictionary<string, AudioClip> ();

		// 音データ読み込み
		LoadAudioClip ();
	}

	/// <summary>
	/// 音データの読み込み
	/// </summary>
	private void LoadAudioClip() {

		// SE読み込み
		if (_seData != null && _seData.audioClip.Length > 0) {
			
			for (int i = 0; i < _seData.audioClip.Length; i++) {
				string key = _seData.audioClip [i].name;
				// Clip names must be unique within each SoundData; a repeated name makes Add throw
				// and stops loading.
				_seClip.Add (key, _seData.audioClip [i]);
			}

			// AudioSourceの生成
			_seAudio = gameObject.AddComponent<AudioSource> ();
			// A spatialBlend of 0 plays the sound fully 2D, unaffected by listener position.
			_seAudio.spatialBlend = 0.0f;
			_seAudio.loop = false;
			_seAudio.playOnAwake = false;
			_seAudio.outputAudioMixerGroup = seGroup;
		}

		// BGM読み込み
		if (_bgmData != null && _bgmData.audioClip.Length > 0) {

			// AudioSourceの生成
			_bgmAudio = gameObject.AddComponent<AudioSource> ();
			_bgmAudio.loop = true;
			_bgmAudio.playOnAwake = false;
			_bgmAudio.outputAudioMixerGroup = bgmGroup;
			_bgmAudio.spatialBlend = 0.0f;

			// キャッシュ
			for (int i = 0; i < _bgmData.audioClip.Length; i++) {
				_bgmClip.Add (_bgmData.audioClip[i].name, _bgmData.audioClip[i]);
			}
		}

		// Voice読み込み
		if (_voiceData != null && _voiceData.audioClip.Length > 0) {
			
			if (_voiceData != null && _voiceData.audioClip.Length > 0) {
				for (int i = 0; i < _voiceData.audioClip.Length; i++) {
					string key = _voiceData.audioClip [i].name;
					_voiceClip.Add (key, _voiceData.audioClip [i]);
				}
			}

			// AudioSourceの生成
			_voiceAudio = gameObject.AddComponent<AudioSource> ();
			_voiceAudio.spatialBlend = 0.0f;
			_voiceAudio.loop = false;
			_voiceAudio.playOnAwake = false;
			_voiceAudio.outputAudioMixerGroup = voiceGroup;
		}
	}

	/// <summary>
	/// BGM再生
	/// </summary>
	/// <param name="key">BGMのKey</param>
	public void PlayBGM(string key) {

		if (_bgmClip == null || _bgmClip.Count <= 0) {
			return;
		}

		if (!_bgmClip.ContainsKey (key)) {
			return;
		}

		// Only one BGM clip plays at a time; the current one is stopped and replaced.
		if (_bgmAudio.isPlaying) {
			_bgmAudio.Stop ();
		}
		_bgmAudio.clip = _bgmClip [key];
		_bgmAudio.Play ();
	}

	/// <summary>
	/// SE再生
	/// </summary>
	/// <param name="key">Key.</param>
	public void PlaySE(string key) {

		if (_seAudio == null) {
			Custom.Debug.Log ("Not Audio Source");
			return;
		}

		if (_seClip.Count <= 0) {
			Custom.Debug.Log ("Not Audio Clips");
			return;
		}

		if (_seClip.ContainsKey (key) == false) {
			Custom.Debug.Log ("Not have " + key);
			return;
		}

		// PlayOneShot lets several effects overlap on the single SE source.
		_seAudio.PlayOneShot (_seClip [key]);
	}

	/// <summary>
	/// Voice再生
	/// </summary>
	/// <param name="key">Key.</param>
	public void PlayVoice(string key) {

		if (_voiceAudio == null)
			return;
		
		if (_voiceClip.Count <= 0) 
			return;

		if (!_voiceClip.ContainsKey (key)) {
			return;
		}

		_voiceAudio.PlayOneShot(_voiceClip[key]);
	}

	/// <summary>
	/// SEAudioSouceの停止
	/// </summary>
	public void StopSE() {

		if (_seAudio == null) {
			return;
		}

		_seAudio.Stop ();
	}

	/// <summary>
	/// BGMの停止
	/// </summary>
	public void StopBGM() {

		if (_bgmAudio == null) {
			return;
		}
		_bgmAudio.Stop ();
	}

	/// <summary>
	/// VoiceAudioSourceの停止
	/// </summary>
	public void StopVoice() {

		if (_voiceAudio != null) {
			_voiceAudio.Stop ();
		}
	}

	/// <summary>
	/// BGM再生中かどうか
	/// </summary>
	/// <returns><c>true</c> if this instance is play bgm; otherwise, <c>false</c>.</returns>
	public bool IsPlayBGM() {
		if (_bgmAudio == null) {
			return false;
		}
		return _bgmAudio.isPlaying;
	}

	/// <summary>
	/// SE再生中かどうか
	/// </summary>
	/// <returns><c>true</c> if is play se; otherwise, <c>false</c>.</returns>
	public bool IsPlaySE() {
		if (_seAudio == null) {
			return false;
		}
		// LoadNextStageScene polls this to wait for the clear sound to end.
		return _seAudio.isPlaying;
	}

	/// <summary>
	/// SEAudioSourceをポーズ
	/// </summary>
	public void PauseSE() {

		if (_seAudio == null) {
			return;
		}

		_seAudio.Pause ();
	}

	/// <summary>
	/// BGMAudioSourceをポーズ
	/// </summary>
	public void PauseBGM() {

		if (_bgmAudio == null) {
			return;
		}

		_bgmAudio.Pause ();
	}

	/// <summary>
	/// SEAudioSourceのアンポーズ
	/// </summary>
	public void UnPauseSE() {

		if (_seAudio == null) {
			return;
		}

		_seAudio.UnPause ();
	}

	/// <summary>
	/// BGMAudioSoruceのアンポーズ
	/// </summary>
	public void UnPauseBGM() {

		if (_bgmAudio == null) {
			return;
		}

		_bgmAudio.UnPause ();
	}

	/// <summary>
	/// 名前から使われている音の条件を探して、時間を返す。
	/// </summary>
	/// <returns>The length.</returns>
	public float AudioLength (string name) {

		// SE names are searched before BGM names, so a name in both returns the SE length. Voice
		// clips are not searched and give 0.
		if(_seClip == null || _bgmClip == null){
			return 0;
		}

		if (_seClip.ContainsKey (name)) {
			return _seClip[name].length;
		} else if (_bgmClip.ContainsKey (name)) {
			return _bgmClip [name].length;
		}else{
			return 0;
		}
	}
}
