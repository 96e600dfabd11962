/*
 * Turns a needle in proportion to the ratio of a current value to a total. The first time the
 * value drops below ten, it starts a countdown that shows the digits 9 down to 0 on a panel, about
 * one per second, and then dismisses the panel.
 */
using UnityEngine;
using System.Collections;

public class CYREVIO_CircularTimer : MonoBehaviour
{
    [SerializeField]
    private UIPanel _textCounterPanel;

    [SerializeField]
    private SimpleSprite _needle;

    private SpriteText _textNumber;

    private int _counter;

    private bool _lastSeconds;

    private void Awake()
    {
        _counter = 9;
        _lastSeconds = false;
    }

    public void SetValue(float value_, float totalValue_)
    {
        // A value of 15 out of 60 gives a factor of 0.25, which turns the needle 90 degrees around
        // the forward axis.
        float factor = value_ / totalValue_;

        // _lastSeconds lets this block run only once. _counter is set to 9 in Awake and is not
        // reset here, so there is a single countdown per component.
        if (!_lastSeconds && value_ < 10.0f)
        {
            _textNumber = _textCounterPanel.GetComponent<SpriteText>();
            StartCoroutine(LastSecondsCoroutine());
            _lastSeconds = true;
        }
        _needle.transform.rotation = Quaternion.AngleAxis(factor * 360.0f, Vector3.forward);
    }

    private IEnumerator LastSecondsCoroutine()
    {
        while (_counter >= 0)
        {
            _textNumber.Text = _counter.ToString();
            _textCounterPanel.BringIn();
            // The last digit waits 0.9 seconds instead of 1, so the countdown from 9 lasts 9.9
            // seconds before Dismiss.
            if (_counter == 0)
            {
                yield return new WaitForSeconds(0.9f);
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }
            _counter--;
        }
        _textCounterPanel.Dismiss();
        yield return new WaitForSeconds(0.5f);
    }
}
