/*
 * Blinks the attached Image and child Text while MessageDraw waits for input, and hides them
 * otherwise. Start hides the image and reports missing components through ExceptionMessage. Update
 * toggles both every interval seconds during waiting and resets the timer when waiting ends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NextMarker : MonoBehaviour
{
    public float interval = 0.2f;
    private float _intervalTimer;
    private Image _image;
    private Text _text;

#region MonoBehaviour

    private void Start()
    {
        _image = gameObject.GetComponent<Image>();
        _text = gameObject.GetComponentInChildren<Text>();
        try
        {
            _image.enabled = false;
        }
        catch (UnityEngine.MissingReferenceException e)
        {
            ExceptionMessage.Message<UnityEngine.MissingReferenceException>(e);
        }
        catch (UnityEngine.MissingComponentException e)
        {
            ExceptionMessage.Message<UnityEngine.MissingComponentException>(e);
        }
        catch (NullReferenceException e)
        {
            ExceptionMessage.Message<NullReferenceException>(e);
        }
        
    }

    private void Update()
    {
        // 入力を受け付ける.
        if (MessageDraw.Instance.Next)
        {
            _intervalTimer += Time.deltaTime;
            if (_intervalTimer < interval)
            {
                return;
            }
            _intervalTimer = 0;
            // The waiting branch toggles both together; the other branch keeps text hidden and
            // hides the image, so both start hidden when waiting begins and blink in step.
            _image.enabled = !_image.enabled;
            _text.enabled = !_text.enabled;
        }
        // 入力を受け付けない.
        else
        {
            if (_text.enabled)
            {
                _text.enabled = false;
            }
            if (!_image.enabled)
            {
                return;
            }
            _image.enabled = false;
            // Resetting here makes the next blink cycle wait a full interval before showing the
            // marker.
            _intervalTimer = 0;
        }
    }
#endregion
}
