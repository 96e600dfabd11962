/*
 * Flashes a full-screen GUITexture by easing its alpha from 0 up to _maxAlpha/255 and back down
 * over _flashDuration, and lets only one flash run at a time.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Global/CYREVIO_Vignetting")]
public class CYREVIO_Vignetting : MonoBehaviour
{
    #region Static
    private static CYREVIO_Vignetting _instance = null;
    public static CYREVIO_Vignetting Instance
    {
        get { return _instance; }
    }
    #endregion

    [SerializeField] private int _maxAlpha = 255;
    [SerializeField] private float _flashDuration;

    private float _halfDuration;
    private float _alphaThreshold;
    private bool  _isFlashing;
    private float _currentTime;
    private float _interpolationValue;
    private Color _color;

    // Use this for initialization
    private void Awake()
    {
        _instance = this;

        guiTexture.pixelInset = new Rect(Screen.width / 2, Screen.height / 2, 0.0f, 0.0f);

        _halfDuration = _flashDuration * 0.5f;

        // Example: a _maxAlpha of 128 gives a peak alpha of about 0.502; values above 255 clamp to
        // 1.
        _alphaThreshold = Mathf.Clamp01(_maxAlpha / 255.0f);

        _color = guiTexture.color;
        _color.a = 0.0f;
        guiTexture.color = _color;
    }

    public IEnumerator Flash(float delay_)
    {
        // A call made while a flash is running ends at once, so flashes never stack.
        if (!_isFlashing)
        {
            _isFlashing = true;
        }
        else
        {
            yield break;
        }

        yield return new WaitForSeconds(delay_);

        transform.position = Vector3.zero;

        _color = guiTexture.color;

        _currentTime = 0.0f;
        _interpolationValue = 0.0f;

        // Red screen appears
        while (_currentTime < _halfDuration)
        {
            // The step is divided by the half duration, so the SmoothStep input reaches 1 when the
            // first half ends; a _flashDuration of 0 skips both loops.
            _interpolationValue += Time.deltaTime / _halfDuration;
            _color.a = Mathf.SmoothStep(0.0f, _alphaThreshold, _interpolationValue) ;
            guiTexture.color = _color;
            _currentTime += Time.deltaTime;
            yield return null;
        }

        // _currentTime keeps counting from the first half, so this loop runs until the full
        // _flashDuration has passed.
        _interpolationValue = 0.0f;

        // Red screen disapears
        while (_currentTime < _flashDuration)
        {
            _interpolationValue += Time.deltaTime / _halfDuration;
            _color.a = Mathf.SmoothStep(_alphaThreshold, 0.0f, _interpolationValue);
            guiTexture.color = _color;
            _currentTime += Time.deltaTime;
            yield return null;
        }

        _isFlashing = false;

        _color.a = 0;
        guiTexture.color = _color;

    }
}
