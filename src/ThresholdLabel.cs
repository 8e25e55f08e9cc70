/*
 * Shows the gamepad axis threshold as "Sensitivity [n]", rewriting the text only when
 * GamepadManager.Instance.AxisThreshold differs from the last value shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThresholdLabel : MonoBehaviour
{


    Text _text;
    /// <summary>
    /// Starts at 0, so the first Update writes the label unless the threshold is 0.
    /// </summary>
    float _nowValue;

    // Use this for initialization
    void Awake()
    {
        _text = gameObject.GetComponent<Text>();
        if (_text == null)
        {
            Destroy(this.gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_nowValue != GamepadManager.Instance.AxisThreshold)
        {
            _nowValue = GamepadManager.Instance.AxisThreshold;

            // 0.4 gives 4, 0.6 gives 3, 0.8 gives 2 and 1.0 gives 1; any other value, 0.2
            // included, stays 5. The values are compared exactly with the same literals KeyConfig
            // passes.
            int now = 5;
            if (_nowValue == 0.4f)
            {
                now = 4;
            }
            if (_nowValue == 0.6f)
            {
                now = 3;
            }
            if (_nowValue == 0.8f)
            {
                now = 2;
            }
            if (_nowValue == 1.0f)
            {
                now = 1;
            }

            _text.text = "Sensitivity [" + now.ToString() + "]";
        }


    }
}
