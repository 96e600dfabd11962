/*
 * Shows localized subtitle lines on an EZGUI panel, optionally plays a voice clip loaded from
 * Resources under the same text id, and muffles the music while a line plays. Awake caches the
 * panel, label, placement and audio source from one root object, then indexes every
 * CYREVIO_SubtitleInstance in the scene by its lower-cased name, and the index is rebuilt after
 * each level load. PlaySimple shows one line, while PlaySubtitles steps through an instance's
 * entries either on a pausable timer or by following the movie's current frame. Stop ends every
 * coroutine on this component, and Pause freezes both the timer waits and _elapsedTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Global/CYREVIO_SubtitleManager")]
public class CYREVIO_SubtitleManager : MonoBehaviour
{
    #region Static
    /// <summary>
    /// Set in Awake, so it stays null until an Awake has run, and a later instance's Awake replaces
    /// it.
    /// </summary>
    private static CYREVIO_SubtitleManager _instance = null; 
    public static CYREVIO_SubtitleManager Instance
    {
        get { return _instance; }
    }
    #endregion

    /// <summary>
    /// Root object holding the UIPanel, EZScreenPlacement and AudioSource; the SpriteText is looked
    /// up in its children and its first child is the transform moved for the high or low offset.
    /// </summary>
    [SerializeField] private GameObject _subtitleComponents;
    [SerializeField] private float _defaultDuration = 5.0f;
    [SerializeField] private Vector3 _lowVerticalOffset = new Vector3(0.0f, 100.0f, 0.0f);
    [SerializeField] private Vector3 _highVerticalOffset = new Vector3(0.0f, 200.0f, 0.0f);

    private SpriteText _label;
    private AudioClip _audioClip;
    private UIPanel _panel;
    private EZScreenPlacement _screenPlacement;
    private AudioSource _audioSource;
    /// <summary>
    /// Advanced by Update while not paused and reset at the start of each timed sequence, so entry
    /// times are measured from the sequence start.
    /// </summary>
    private float _elapsedTime = 0.0f;

    // Current Playing subtitle
    private CYREVIO_SubtitleEntry _currentEntry = null;
    /// <summary>
    /// Entry count and index of the entry the running sequence is on; both are set by PlaySubtitles
    /// before a sequence coroutine starts.
    /// </summary>
    private int _currentNbEntries;
    private int _currentSubtitleNb;
    private CYREVIO_SubtitleInstance _currentSubtitle = null;

    /// <summary>
    /// Keys are lower-cased instance names, so a lookup only matches a lower-case name.
    /// </summary>
    private Hashtable _subtitles;

    private bool _pause;
    private float _singleDuration;
    
    private int _nextSubtitleFrame;

    Transform _offseter;
    
    /// <summary>
    /// The component lookups must come before InitSubtitles, because it calls Hide and
    /// SetEZGuiDependencies, which use the panel, label and placement.
    /// </summary>
    private void Awake()
    {
        _instance = this;

        _label = _subtitleComponents.GetComponentInChildren <SpriteText>();
        _audioSource = _subtitleComponents.GetComponent<AudioSource>();
        _screenPlacement = _subtitleComponents.GetComponent<EZScreenPlacement>();
        _panel = _subtitleComponents.GetComponent<UIPanel>();

        _pause = false;
        _subtitles = new Hashtable();

        InitSubtitles();

        _offseter = _subtitleComponents.transform.GetChild(0);

    }

    private void Start()
    {
        SetEZGuiDependencies();

        _label.maxWidth = 1200.0f;
    }

    private void OnLevelWasLoaded(int level)
    {
        InitSubtitles();
    }

    /// <summary>
    /// Hides the panel first, then rebuilds the name index from the subtitle instances found in the
    /// scene.
    /// </summary>
    public void InitSubtitles()
    {
        Hide();

        CYREVIO_SubtitleInstance[] subtitles = FindObjectsOfType(typeof(CYREVIO_SubtitleInstance)) as CYREVIO_SubtitleInstance[];

        _subtitles.Clear();

        foreach (CYREVIO_SubtitleInstance subtitle in subtitles)
        {
            Debug.Log("Add : " + subtitle.name);
            // Hashtable.Add throws when a key is already present, so two instances whose names
            // match once lower-cased make this fail.
            _subtitles.Add(subtitle.name.ToLower(), subtitle);
        }

        SetEZGuiDependencies();
    }

    public void PlaySimple(string textId_, float duration_, bool voiced_, TypeOfOffset offset_)
    {
        StartCoroutine(PlaySimpleCoroutine(textId_, duration_, voiced_, offset_));
    }

    /// <summary>
    /// Stops what plays before the coroutine starts, so that Stop does not end the coroutine
    /// itself, nor its muffle, when it runs on this manager.
    /// </summary>
    public IEnumerator PlaySimpleCoroutine(string textId_, float duration_, bool voiced_, TypeOfOffset offset_)
    {
        if (CYREVIO_Mgr.Options.Subtitle > 0)
            Stop();
        return SimpleSubtitleCoroutine(textId_, duration_, voiced_, offset_);
    }

    /// <summary>
    /// Does nothing when the subtitle option is 0 or less; otherwise it waits for the chosen Show
    /// coroutine to finish before lifting the muffle.
    /// </summary>
    private IEnumerator SimpleSubtitleCoroutine(string textId_, float duration_, bool voiced_, TypeOfOffset offset_)
    {
        if (CYREVIO_Mgr.Options.Subtitle > 0)
        {
            StartCoroutine(CYREVIO_Mgr.Music.Muffle(true));

            _offseter.localPosition = (offset_ == TypeOfOffset.High) ? _highVerticalOffset : _lowVerticalOffset;

            _audioClip = null;

            // A duration of 0 or less falls back to _defaultDuration for text-only lines;
            // _singleDuration is read only by ShowSingle.
            if (duration_ <= 0)
            {
                if(voiced_)
                    _singleDuration = 0;
                else _singleDuration = _defaultDuration; 
            }
            else _singleDuration = duration_;

            // Started by name so the text id can be passed; yielding on it keeps the muffle on
            // until the line is hidden.
            if (voiced_)
                yield return StartCoroutine("ShowVoicedSingle", textId_);
            else
                yield return StartCoroutine("ShowSingle", textId_);

            StartCoroutine(CYREVIO_Mgr.Music.Muffle(false));

        }
    }

    IEnumerator ShowSingle(string textId_)
    {
        _label.textId = textId_;
        _label.Text = CYREVIO_LocalizationManager.Translate(textId_);

        Show();

        yield return new WaitForSeconds(_singleDuration);

        Hide();
    }

    /// <summary>
    /// Waits for the clip length when a clip with the text id loads, and for _defaultDuration when
    /// none does.
    /// </summary>
    IEnumerator ShowVoicedSingle(string textId_)
    {
        float duration = _defaultDuration;
        _audioClip = Resources.Load(textId_, typeof(AudioClip)) as AudioClip;

        _label.textId = textId_;        
        _label.Text = CYREVIO_LocalizationManager.Translate(textId_);

        Show();

        if (_audioClip)
        {
            duration = _audioClip.length + 1.0f;

            // Turns the listener down while the voice source ignores listener volume, so the voice
            // stays loud and other audio drops.
            AudioListener.volume = 0.1f;
            StartCoroutine(CYREVIO_Mgr.Music.Muffle(true));

            _audioSource.mute = false;
            _audioSource.ignoreListenerVolume = true;

            CYREVIO_Mgr.Sound.Play(_audioClip, _audioSource);
            duration = _audioClip.length;
        }

        yield return new WaitForSeconds(duration);

        if (_audioClip)
        {
            AudioListener.volume = 1.0f;
            StartCoroutine(CYREVIO_Mgr.Music.Muffle(false));
        }

        Hide();

    }

    // MAIN
    public void PlaySubtitles(string subtitleName_, TypeOfOffset offset_)
    {
        // Stops any running sequence first, so only one sequence drives the shared label and entry
        // index at a time.
        if (CYREVIO_Mgr.Options.Subtitle > 0)
        {
            Stop();

            // Change position if needed
            _offseter.localPosition = (offset_ == TypeOfOffset.High) ? _highVerticalOffset : _lowVerticalOffset;
            
            // The Hashtable indexer gives null for an unknown name, which makes the check below
            // return without showing anything.
            _currentSubtitle = _subtitles[subtitleName_] as CYREVIO_SubtitleInstance;

            if (!_currentSubtitle) return;

            _currentNbEntries = _currentSubtitle.Entries.Length;
            _currentSubtitleNb = 0;

            // Frame mode follows the movie's CurrentFrame; timed mode uses each entry's _time as
            // seconds from the sequence start.
            if (_currentSubtitle.UseFrameInsteadOfTime)
                StartCoroutine("ShowFramedSubtitleCoroutine", subtitleName_);
            else
                StartCoroutine("ShowTimedSubtitleCoroutine", subtitleName_);
        }
    }

    IEnumerator ShowTimedSubtitleCoroutine(string subtitleName_)
    {
        _elapsedTime = 0.0f;

        while (_currentSubtitleNb < _currentNbEntries)
        {
            _currentEntry = _currentSubtitle.Entries[_currentSubtitleNb];

            // Example: entry one has _time 3, so the wait is 3 s; it shows for a _duration of 2,
            // bringing _elapsedTime to about 5; entry two with _time 8 then waits 3 s. A time
            // already passed gives a wait that ends at once.
            yield return StartCoroutine(CustomWaitForSeconds(_currentEntry._time - _elapsedTime));


            _label.textId = _currentEntry._textId;
            _label.Text = CYREVIO_LocalizationManager.Translate(_currentEntry._textId);

            Show();
            


            if (_currentSubtitle.IsVoiced)
            {
                AudioListener.volume = 0.2f;
                StartCoroutine(CYREVIO_Mgr.Music.Muffle(true));

                _audioSource.mute = false;
                _audioSource.ignoreListenerVolume = true;


                _audioClip = Resources.Load(_currentEntry._textId, typeof(AudioClip)) as AudioClip;

                if (_audioClip != null)
                {
                    CYREVIO_Mgr.Sound.Play(_audioClip, _audioSource);
                }
            }
  
            // _audioClip can still hold a clip from an earlier call even when this subtitle is not
            // voiced, so the clip length is used only for voiced subtitles.
            if (_currentSubtitle.IsVoiced && _audioClip)
                yield return StartCoroutine(CustomWaitForSeconds(_audioClip.length));
            else
                yield return StartCoroutine(CustomWaitForSeconds(_currentEntry._duration));
        
            // Undoes the listener drop and the muffle applied for this entry before the next one
            // starts.
            if (_currentSubtitle.IsVoiced)
            {
                StartCoroutine(CYREVIO_Mgr.Music.Muffle(false));
                AudioListener.volume = 1.0f;
            }

            Hide();

            _currentSubtitleNb++;
        }
    }

    /// <summary>
    /// Counts only unpaused frame time, so Pause(true) holds the wait; a delay of 0 or less ends on
    /// the first check.
    /// </summary>
    IEnumerator CustomWaitForSeconds(float delay_)
    {
        float done = 0.0f;

        while (done < delay_)
        {
            if (!_pause) done += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Waits for the movie to reach each entry's _frame. A voiced entry whose clip fails to load is
    /// hidden again with no wait.
    /// </summary>
    IEnumerator ShowFramedSubtitleCoroutine(string subtitleName_)
    {
        while (_currentSubtitleNb < _currentNbEntries)
        {
            _currentEntry = _currentSubtitle.Entries[_currentSubtitleNb];

            _nextSubtitleFrame = _currentEntry._frame;
            while (CYREVIO_Mgr.Movie.CurrentFrame < _nextSubtitleFrame)
            {
                if (CYREVIO_Mgr.Movie.CurrentFrame >= _nextSubtitleFrame && _currentSubtitleNb < _currentSubtitle.Entries.Length - 1 && _currentSubtitle.Entries[_currentSubtitleNb + 1]._frame <= CYREVIO_Mgr.Movie.CurrentFrame)
                {
                    _currentSubtitleNb++;
                    _currentEntry = _currentSubtitle.Entries[_currentSubtitleNb];
                    _nextSubtitleFrame = _currentEntry._frame;
                }

                yield return null;
            }

            _label.textId = _currentEntry._textId;
            _label.Text = CYREVIO_LocalizationManager.Translate(_currentEntry._textId);

            Show();

            if (_currentSubtitle.IsVoiced)
            {
                _audioClip = Resources.Load(_currentEntry._textId, typeof(AudioClip)) as AudioClip;
                if (_audioClip)
                {
                    CYREVIO_Mgr.Sound.Play(_audioClip, _audioSource);
                    yield return StartCoroutine(CustomWaitForSeconds(_audioClip.length));  
                }
            }
            else
            {
                yield return StartCoroutine(CustomWaitForSeconds(_currentEntry._duration));
            }

            Hide();
            _currentSubtitleNb++;
        }
    }

    #region Panel
    public void Show()
    {
        _panel.BringIn();
    }

    public void Hide()
    {
        _panel.Dismiss();
    }
    #endregion


    /// <summary>
    /// StopAllCoroutines also stops the sequence and muffle coroutines started on this component,
    /// and clearing _currentSubtitle makes Pause do nothing until the next sequence starts.
    /// </summary>
    public void Stop()
    {
        StopAllCoroutines();
        AudioListener.volume = 1.0f;
        _pause = false;
        _currentSubtitle = null;
    }

    /// <summary>
    /// Pauses the audio source only for voiced subtitles; the _pause flag freezes the timer waits
    /// and _elapsedTime.
    /// </summary>
    public void Pause(bool state_)
    {
        if (!_currentSubtitle) return;

        if (_currentSubtitle.IsVoiced)
            CYREVIO_Mgr.Sound.Pause(_audioSource, state_);

        _pause = state_;
    }

    private void Update()
    {
        if(!_pause)
            _elapsedTime += Time.deltaTime;
    }

    /// <summary>
    /// Uses the first EZGUI UI camera when the UIManager has one, and Camera.mainCamera otherwise.
    /// </summary>
    private void SetEZGuiDependencies()
    {
        if (UIManager.Exists() && UIManager.instance.uiCameras.Length > 0)
        {
            _screenPlacement.RenderCamera = UIManager.instance.uiCameras[0].camera;
            _label.RenderCamera = UIManager.instance.uiCameras[0].camera;
        }
        else
        {
            _screenPlacement.RenderCamera = (Camera.mainCamera != null) ? Camera.mainCamera : null;
            _label.RenderCamera = (Camera.mainCamera != null) ? Camera.mainCamera : null;
        }
    }

}
