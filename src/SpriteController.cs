/*
 * A SpriteRenderer shows an on or off state either by swapping between onSprite and offSprite or
 * by switching between two tint colours, depending on spriteChangeMode. Awake starts it in the off
 * state. Other classes group these objects by tag and order them by number.
 */
using UnityEngine;

/// <summary>
/// スプライトの色を変更できる、または、スプライト画像を変更できるクラス
/// </summary>
public class SpriteController : MonoBehaviour
{
    private SpriteRenderer _renderer;

    public int number;
    public bool spriteChangeMode;
    public Sprite onSprite;
    public Sprite offSprite;
    public string tag;
    /// <summary>
    /// Both colours default to opaque white, so colour mode shows no change until they are set in
    /// the inspector.
    /// </summary>
    [SerializeField] private Color _onColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    [SerializeField] private Color _offColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    void Awake()
    {
        _renderer = gameObject.GetComponent<SpriteRenderer>();
        // Adds a SpriteRenderer when none exists, so On and Off always have one to change.
        if (_renderer == null) _renderer = gameObject.AddComponent<SpriteRenderer>();

        if (spriteChangeMode)
        {
            // With a sprite missing, the renderer keeps whatever sprite it already had.
            if (onSprite == null || offSprite == null)
            {
                Custom.Debug.LogError("Not have sprites.");
                return;
            }

            _renderer.sprite = offSprite;
        }
        else
        {
            _renderer.color = _offColor;
        }
    }

    public void On()
    {
        if (spriteChangeMode)
        {
            _renderer.sprite = onSprite;
        }
        else
        {
            _renderer.color = _onColor;
        }
    }

    public void Off()
    {
        if (spriteChangeMode)
        {
            _renderer.sprite = offSprite;
        }
        else
        {
            _renderer.color = _offColor;
        }
    }
}
