/*
 * Covers the screen with a one-pixel GUITexture that can be tinted and faded, and exposes it
 * through a static instance. Awake registers that instance, sizes the inset to the screen and
 * makes the overlay transparent. SetColor shows a solid color at once. FadeIn, FadeOut and
 * FadeToColor are coroutines that the caller must start, and they share _color and the timing
 * fields.
 */
using UnityEngine;
using System.Collections;

// Use GUITexture Component
[AddComponentMenu("Scripts/Tools/CYREVIO_ColorFade")]
[RequireComponent(typeof(GUITexture))]
public class CYREVIO_ColorFade : MonoBehaviour
{
    #region singleton design pattern
    private static CYREVIO_ColorFade _instance = null;
    public static CYREVIO_ColorFade Instance { get { return _instance; } }
    #endregion

    private float _currentTime;
    private float _interpolationValue;

    private Color _color;
    private Texture2D _texture; 

    void Awake()
    {
        _instance = this;
               
        // The inset uses the screen size read during Awake, so the overlay fills the screen as it
        // was at that moment.
        guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
        _color = guiTexture.color;
        _color.a = 0;       
        guiTexture.color = _color; 
        _texture = new Texture2D(1, 1);
    }

    public void SetColor(Color color_)
    {
        _texture.SetPixel(0, 0, color_);
        _texture.Apply();
        guiTexture.texture = _texture;
        _color = color_;
        _color.a = 1;
        guiTexture.color = _color;
    }


    public IEnumerator FadeIn(Color color_, float duration_)
    {

        Debug.Log("Timescale value : " + Time.timeScale);
        _currentTime = 0f;
        _interpolationValue = 0f;
        _texture.SetPixel(0, 0, color_);
        _texture.Apply();
        guiTexture.texture = _texture;
        guiTexture.color = _color = color_;        

        while (_currentTime < duration_)
        {
            // Alpha follows SmoothStep of the running fraction. Halfway through a 2 second fade
            // the fraction is 0.5 and alpha is 0.5, with easing at both ends.
            _interpolationValue += Time.deltaTime / duration_;
            _color.a = Mathf.SmoothStep(0, 1, _interpolationValue);
            guiTexture.color = _color ;
            _currentTime += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// FadeOut keeps whatever RGB _color last held and only lowers alpha from 1 to 0.
    /// </summary>
    public IEnumerator FadeOut(float duration_)
    {
        _currentTime = 0f;
        _interpolationValue = 0f;

        while (_currentTime < duration_)
        {
            _interpolationValue += Time.deltaTime / duration_;
            _color.a = Mathf.SmoothStep(1,0,_interpolationValue);
            guiTexture.color = _color;
            _currentTime += Time.deltaTime;
            yield return null;
        }
    }
	
	public IEnumerator FadeToColor(Color destColor_, float duration_)
	{
		Color srcColor = _color;
	    float t = 0.0f;
	    // rate turns seconds into a 0 to 1 step. With a duration of 2, each frame adds deltaTime
	    // times 0.5, so t reaches 1 after about 2 seconds.
	    float rate = 1.0f / duration_;
	    while (t < 1.0f)
		{
	        t += Time.deltaTime * rate;
			_color = Color.Lerp(srcColor, destColor_, t);
			// Each frame sets the pixel and guiTexture.color to the same interpolated color.
			_texture.SetPixel(0, 0, _color);
			_texture.Apply();
			guiTexture.color = _color ;
	        yield return null;
	    }
	}
}
