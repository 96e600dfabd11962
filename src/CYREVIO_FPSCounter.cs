using UnityEngine;

// Attach this to a GUIText to make a frames/second indicator.
//
// It calculates frames/second over each updateInterval,
// so the display does not keep changing wildly.
//
// It is also fairly accurate at very low FPS counts (<10).
// We do this not by simply counting frames per interval, but
// by accumulating FPS for each frame. This way we end up with
// correct overall FPS even if the interval renders something like
// 5.5 frames.

[AddComponentMenu("Scripts/Tools/CYREVIO_FPSCounter")]
[RequireComponent(typeof(GUIText))]
public class CYREVIO_FPSCounter : MonoBehaviour
{
    [SerializeField]
    private float _updateInterval = 0.5f;
    [SerializeField]
    private bool _unlockFramerate = true;

    private float _accum; // FPS accumulated over the interval
    private int _frames; // Frames drawn over the interval
    private float _timeleft; // Left time for current interval

    /// <summary>
    /// Set from outside; shown only as text.
    /// </summary>
    public int Quality { get; set; }


    void Start()
    {
        _timeleft = _updateInterval;
        // -1 lifts the frame rate cap so the count is not held at the target.
        if (_unlockFramerate)
            Application.targetFrameRate = -1;
    }

    void Update()
    {
        _timeleft -= Time.deltaTime;
        // Dividing by deltaTime gives this frame's rate; timeScale makes it 0 while paused.
        _accum += Time.timeScale / Time.deltaTime;
        ++_frames;

        // Interval ended - update GUI text and start new interval
        if (_timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)

            float fps = _accum / _frames;
            string format = System.String.Format("{0:F2} FPS", fps);
            format += "\n Quality " + Quality.ToString();
            guiText.text = format;

            // Colour bands: 60 and up green, 30 to 60 blue, 10 to 30 yellow, under 10 red.
            if (fps >= 60)
            {
                guiText.material.color = Color.green;
            }
            else if (fps >= 30)
            {
                guiText.material.color = Color.blue;
            }
            else if (fps >= 10)
            {
                guiText.material.color = Color.yellow;
            }
            else
            {
                guiText.material.color = Color.red;
            }
            _timeleft = _updateInterval;
            _accum = 0.0F;
            _frames = 0;
        }
    }
}
