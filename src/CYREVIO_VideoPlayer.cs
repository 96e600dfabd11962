/*
 * Plays a MovieTexture from Resources on a GUITexture, with its sound on a separate AudioSource,
 * and starts the subtitle sequence named after the movie. PlayMovie sets up the clip, the layout
 * and the input lock, starts playback, then yields until close clears mTex, so a caller can wait
 * on it. Update closes the player when the movie ends, or starts an iTween fade when a skipable
 * movie gets Escape or Stop was called. The fade drives the sound volume and the black overlay
 * drawn in OnGUI, and calls close when it completes.
 */
using UnityEngine;
using System.Collections;

public class CYREVIO_VideoPlayer : MonoBehaviour 
{
    #region Static
    private static CYREVIO_VideoPlayer _instance = null; 
    public static CYREVIO_VideoPlayer Instance
    {
        get { return _instance; }
    }
    #endregion
    
    [SerializeField] private GameObject _videoComponents;
    [SerializeField] private GUITexture _backgroundTexture;
    [SerializeField] private Texture2D _fadeTexture;
    [SerializeField] private float _fadeOutDuration = 2.0f;
    
    private GUITexture videoGUItex;
    private MovieTexture mTex;
    private MovieTexture mTexPreload = null;
    private AudioSource movieAS;

    private bool _isLaunched;
    private bool _closing;
    private bool _skipable;
    private bool _hideCursor;
    /// <summary>
    /// Set by Stop and read by Update on the next frame, then cleared once the fade starts.
    /// </summary>
    private bool _stop;

    /// <summary>
    /// Fade progress from 0 to 1, set by updatefadeOut and used as the overlay's alpha.
    /// </summary>
    private float _fadeValue;

    private void Awake()
    {
        _instance = this;

        _backgroundTexture.pixelInset = new Rect(Screen.width/2, Screen.height/2, 0.0f, 0.0f);
        _backgroundTexture.enabled = false;

        videoGUItex = _videoComponents.GetComponent<GUITexture>();
        videoGUItex.enabled = false;
        movieAS = _videoComponents.GetComponent<AudioSource>();
    }

    public IEnumerator PlayMovie(string movieName_, bool skipable_, bool loopable_, bool hideCursor_)
    {
        // close clears mTex, so the running PlayMovie's wait ends before the new movie is
        // assigned.
        if (mTex != null && mTex.isPlaying)
        {
            close();
        }

        mTex = (MovieTexture)Resources.Load(movieName_);
        // Uses a separate "<name>_SoundTrack" clip when one exists, else the movie's own audio
        // clip.
        movieAS.clip = (AudioClip)Resources.Load(movieName_ + "_SoundTrack");

        if (movieAS.clip == null)
        {
            movieAS.clip = mTex.audioClip;
        }

        movieAS.volume = CYREVIO_Mgr.Options.EffectsVolume;
        _hideCursor = hideCursor_;
        if (_hideCursor)
        {
            UIManager.instance.blockInput = true;
        }

        _skipable = skipable_;   
        mTex.loop = loopable_;
        _stop = false;

        // Screens wider than 1.7:1 get a zero-size centred inset. Example otherwise: a 1280x1024
        // screen and a 1280x720 movie give newHeight 1024 - 720 = 304 and yOffset (1024 + 304) / 2
        // = 664.
        if (((float)Screen.width / (float)Screen.height) > 1.7f)
        {
            videoGUItex.pixelInset = new Rect(Screen.width / 2, Screen.height / 2, 0.0f, 0.0f);
        }
        else
        {
            float newHeight = Screen.height - (Screen.width * ((float)mTex.height / (float)mTex.width));
            float yOffset = (Screen.height + newHeight) / 2;
            videoGUItex.pixelInset = new Rect(Screen.width / 2, yOffset, 0.0f, -newHeight);
        }

        StartFade();

        // StartFade clears _isLaunched, so it is set here after that call, and Update and OnGUI
        // start tracking the movie from this point.
        _isLaunched = true;

        yield return StartCoroutine(WaitForEndOfMovie());
        Debug.Log("End of video ! ");
    }

    private void StartFade()
    {
        if (_hideCursor)
        {
            try
            {
                CYREVIO_Mgr.Cursor.showCursor = false;
            }
            catch
            {
            }
        }
		
        _backgroundTexture.enabled = true;
		// Subtitle keys are lower-case, so the name is lowered to match an instance named
		// "<movie>_Subtitles".
		CYREVIO_Mgr.Subtitle.PlaySubtitles((mTex.name + "_Subtitles").ToLower(), TypeOfOffset.High);
		Debug.Log(mTex.name+"_Subtitles");
        videoGUItex.texture = mTex;
        videoGUItex.enabled = true;
        mTex.Play();
        movieAS.Play();
        _isLaunched = false;
        _closing = false;
    }

    private void Update()
    {
        if (!_isLaunched)
            return;

        if (!mTex.isPlaying)
        {
            Debug.Log("End of Video !");
            // Stops any running fade so its oncomplete cannot call close again after mTex has been
            // cleared.
            iTween.Stop(this.gameObject);
            close();
        }
        else if (_skipable && Input.GetKeyUp(KeyCode.Escape) || _stop)
        {
            Debug.Log("Video Skip");
            _closing = true;
            _stop = false;
            iTween.ValueTo(this.gameObject, iTween.Hash(
                "from", 0, "to", 1,
                "time", _fadeOutDuration,
                "onupdate", "updatefadeOut", "oncomplete", "close",
                "ignoretimescale", true,
                "easetype", iTween.EaseType.linear));
        }
    }

    IEnumerator CheckIfMovieIsLaunched()
    {
        while (!mTex.isPlaying)
        {
            yield return null;
        }

        _isLaunched = true;
    }

    IEnumerator WaitUntilMovieIsLoaded()
    {
        while (!mTex.isReadyToPlay)
        {
            yield return null;
        }
    }

    IEnumerator WaitForEndOfMovie()
    {
        while (mTex != null)
        {
            yield return null;
        }
    }

    private void updatefadeOut(float value_)
    {
        _fadeValue = value_;
        // Example: an effects volume of 0.8 and a fade of 0.25 give 0.6, reaching 0 when the fade
        // completes.
        movieAS.volume = CYREVIO_Mgr.Options.EffectsVolume * (1.0f - _fadeValue);
    }

    void OnGUI()
    {
        if (!_isLaunched)
            return;

        if (_closing)
        {
            GUI.depth = -1000;
            GUI.color = new Color(0.0f, 0.0f, 0.0f, _fadeValue);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), _fadeTexture, ScaleMode.StretchToFill);
        }
    }

    /// <summary>
    /// Clearing mTex ends WaitForEndOfMovie, which lets the PlayMovie coroutine finish. The cursor
    /// calls sit in an empty catch, so any error they throw is ignored.
    /// </summary>
    void close()
    {
        mTex.Pause();
		CYREVIO_Mgr.Subtitle.Hide();
		CYREVIO_Mgr.Subtitle.Stop();
        _isLaunched = false;
        if (_hideCursor)
        {
            UIManager.instance.blockInput = false;
            try
            {
                CYREVIO_Mgr.Cursor.showCursor = true;
            }
            catch
            {
            }
        }
        mTex = null;
        videoGUItex.enabled = false;
        _backgroundTexture.enabled = false;
        _fadeValue = 0.0f;
    }

    public void Stop()
    {
        _stop = true;
    }

    public void PreloadVideo(string movieName_)
    {
        mTexPreload = (MovieTexture)Resources.Load(movieName_);
    }

    /// <summary>
    /// Same steps as PlayMovie, but uses the clip stored by PreloadVideo and takes its sound only
    /// from the movie's own audio clip.
    /// </summary>
    public IEnumerator PlayPreloadedMovie(string movieName_, bool skipable_, bool loopable_, bool hideCursor_)
    {
        if (mTex != null && mTex.isPlaying)
        {
            close();
        }

        mTex = mTexPreload;
        movieAS.clip = mTex.audioClip;

        movieAS.volume = CYREVIO_Mgr.Options.EffectsVolume;
        _hideCursor = hideCursor_;
        if (_hideCursor)
        {
            UIManager.instance.blockInput = true;
        }

        _skipable = skipable_;
        mTex.loop = loopable_;
        _stop = false;

        if (((float)Screen.width / (float)Screen.height) > 1.7f)
        {
            videoGUItex.pixelInset = new Rect(Screen.width / 2, Screen.height / 2, 0.0f, 0.0f);
        }
        else
        {
            float newHeight = Screen.height - (Screen.width * ((float)mTex.height / (float)mTex.width));
            float yOffset = (Screen.height + newHeight) / 2;
            videoGUItex.pixelInset = new Rect(Screen.width / 2, yOffset, 0.0f, -newHeight);
        }

        StartFade();

        _isLaunched = true;

        yield return StartCoroutine(WaitForEndOfMovie());
        Debug.Log("End of video ! ");
    }
}
