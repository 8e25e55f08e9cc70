/*
 * Controls screen fades through an Animator whose layer-0 states are checked by name. FadeOut
 * fires the out trigger only from Idle, and FadeIn fires the in trigger only from FadeOut, so
 * repeated calls do not queue extra triggers. Scene scripts poll IsFullOut to load the next scene
 * once the fade-out has finished, and IsFullIn to learn that the screen is clear.
 */
using UnityEngine;

/// <summary>
/// フェードを制御
/// </summary>
public class FadeController : MonoBehaviour {

    /// <summary>
    /// アニメーター
    /// </summary>
    private Animator _animator;

    /// <summary>
    /// 自分自身参照
    /// </summary>
    public static FadeController Instance { get; private set; }

    /// <summary>
    /// シングルトン
    /// </summary>
    void Awake() {
        if ( Instance == null ) {
            Instance = this;
            // Keeps the parent object across scene loads, so a parent is required. A second copy
            // destroys its whole parent.
            DontDestroyOnLoad( transform.parent.gameObject ); // この親オブジェクトのトップがシーンにあること
        } else {
            Destroy( transform.parent.gameObject );
        }
    }

    /// <summary>
    /// アニメーター取得
    /// </summary>
    void Start() {
        // _animator is set only here, so fade calls made before this Start runs would meet a null
        // animator.
        _animator = gameObject.GetComponent<Animator>();
    }

    /// <summary>
    /// フェードアウト
    /// </summary>
    public void FadeOut() {
        if ( _animator.GetCurrentAnimatorStateInfo( 0 ).IsName( "Idle" ) ) {
            _animator.SetTrigger( "out" );
        }
    }

    /// <summary>
    /// フェードイン
    /// </summary>
    public void FadeIn() {
        if ( _animator.GetCurrentAnimatorStateInfo( 0 ).IsName( "FadeOut" ) ) {
            _animator.SetTrigger( "in" );
        }
    }

    /// <summary>
    /// フェードアウト完了を判定
    /// </summary>
    /// <returns>判定結果</returns>
    public bool IsFullOut() {
        var state = _animator.GetCurrentAnimatorStateInfo( 0 );
        if ( !state.IsName( "FadeOut" ) )
            return false;
        // normalizedTime reaches 1 once the clip has played through. At 0.5 the fade is only
        // halfway done.
        if ( state.normalizedTime < 1.0f )
            return false;
        return true;
    }

    /// <summary>
    /// フェードイン完了を判定
    /// </summary>
    /// <returns>判定結果</returns>
    public bool IsFullIn() {
        // Idle counts as fully faded in, because FadeIn leaves FadeOut through the in trigger.
        if ( _animator.GetCurrentAnimatorStateInfo( 0 ).IsName( "Idle" ) )
            return true;

        return false;
    }
}
