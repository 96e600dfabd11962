/*
 * Binds the options screen to CYREVIO_Mgr.Options. Awake fills tables of localization keys for the
 * language, subtitle and quality labels. Start copies the stored options into those labels and
 * into four sliders, applies music volume to the AudioSources found on the music manager, and
 * hooks a delegate to each slider. Slider drags snap to tenths on release or tap, and the
 * left/right button handlers step a slider by 0.1 through IncStepValue and DecStepValue; each
 * change is written back to Options at once. Language changes also relabel the menu underneath
 * through UpdateGUILanguage, and settings are saved on Escape or on back.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Menus/RALSAVO_MenuOptions")]
/**
 * Menu des Options, permet de gérer graphiquement le moteur physique, la langue,
 * le son/musique, et l'aspect tutoriel de jeu. 
 */
public class RALSAVO_MenuOptions : MonoBehaviour
{
    #region Fields

#region Serializable fields

	[SerializeField]
	private UISlider	_gammaSlider;

	[SerializeField]
	private UISlider	_soundSlider;

	[SerializeField]
	private UISlider	_musicSlider;
    
	[SerializeField]
	private UISlider	_cameraSlider;

    [SerializeField]
    private SpriteText _languageText;
    [SerializeField]
    private SpriteText _subtitleText;
    [SerializeField]
    private SpriteText _qualityText;

    [SerializeField]
    private UIBtnChangePanel _backButton;

#endregion Serializable fields

    /// <summary>
    /// Every AudioSource on the music manager's components; each one receives the music slider's
    /// value as its volume.
    /// </summary>
    private AudioSource[] _sources;

    /// <summary>
    /// Index into _languages, kept in 0.._languageMax-1 by the two language handlers and stored as
    /// Options.Language.
    /// </summary>
    private int         _languageCounter;
    private string[]    _subtitles;
    private string[]    _languages;

    private string[]    _qualities;

    /// <summary>
    /// Bounds language cycling to indices 0 and 1, the entries Awake assigns.
    /// </summary>
    private int         _languageMax = 2;

#endregion Fields

    //-----------------------------------------------------

    /**
     * Permet de peupler les tableaux contenant les valeurs à afficher pour les différentes options.
     */
    private void Awake()
    {
        // Entries are localization keys assigned to SpriteText.textId, not display text.
        _languages = new string[3];
        _subtitles = new string[3];
        
        _languages[0] = "MENU_ID038";
        _languages[1] = "MENU_ID037";

        _subtitles[0] = "MENU_ID081";
        _subtitles[1] = "MENU_ID080";

        // Indexed directly by QualitySettings.GetQualityLevel(), so it needs one key per quality
        // level defined in the project; these five cover levels 0 to 4.
        _qualities = new string[] { "MENU_ID105", "MENU_ID104", "MENU_ID103", "MENU_ID102", "MENU_ID101" };
    }

	//-----------------------------------------------------

    private void Start()
    {
        _sources = CYREVIO_Mgr.Music.Components.GetComponents<AudioSource>();

        // First launch only: subtitles default to 1, or to 0 when the current language is English;
        // the language index is 1 for French and 0 otherwise. FirstTime is then cleared, so this
        // runs once.
        if (CYREVIO_Mgr.Options.FirstTime)
        {
            CYREVIO_Mgr.Options.Subtitle = 1;
            
            if (CYREVIO_LocalizationManager.Language == "French")
            {
                _languageCounter = 1;
            }
            else
            {
                if (CYREVIO_LocalizationManager.Language == "English")
                {
                    CYREVIO_Mgr.Options.Subtitle = 0;
                }

                _languageCounter = 0;
            }
            _languageText.textId = _languages[_languageCounter];
            CYREVIO_Mgr.Options.FirstTime = false;
        }
        else
        {
            // A stored Language value is used as an array index, so it must be 0 or 1.
            _languageCounter = CYREVIO_Mgr.Options.Language;
            _languageText.textId = _languages[_languageCounter];
        }

        _subtitleText.textId = _subtitles[CYREVIO_Mgr.Options.Subtitle];
        _qualityText.textId = _qualities[QualitySettings.GetQualityLevel()];

        // Gamma is stored as an integer in tenths, so a stored 7 shows as 0.7 on the slider.
        _gammaSlider.Value = CYREVIO_Mgr.Options.Gamma * 0.1f;
        _soundSlider.Value = CYREVIO_Mgr.Options.EffectsVolume;
        _musicSlider.Value = CYREVIO_Mgr.Options.MusicVolume;
        _cameraSlider.Value = CYREVIO_Mgr.Options.NormalizedCameraVelocity;

        // Applies the stored music volume now, before any slider event happens.
        foreach (AudioSource aSource in _sources)
            aSource.volume = _musicSlider.Value;


        _gammaSlider.AddInputDelegate(OnGammaChanged);
        _musicSlider.AddInputDelegate(OnMusicChanged);
        _soundSlider.AddInputDelegate(OnSoundChanged);
        _cameraSlider.AddInputDelegate(OnCameraChanged);

        // Back goes to MainMenu once the tutorial has been played, or when the options are opened
        // inside a level or the map; otherwise it goes to MainMenu_New.
        if (CYREVIO_Mgr.Profile.FirstTutoPlayed || RALSAVO_LevelManager.Instance || RALSAVO_MapManager.Instance)
            _backButton.panel = "MainMenu";
        else
            _backButton.panel = "MainMenu_New";
    }

	//-----------------------------------------------------

	void Update() 
	{
		// Make the back button // escape button work
		if( Input.GetKeyUp(KeyCode.Escape) )
		{
			// Saves before leaving, matching what OnOptionBack does for the back button.
			CYREVIO_Mgr.SettingsSaver.Save();
            UIPanelManager.instance.BringIn(_backButton.panel);
		}
	}

	//-----------------------------------------------------

	private void OnGammaChanged(ref POINTER_INFO ptr)
	{
		// Only release, tap and release-off commit a value; intermediate drag events are ignored.
		if( ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE
			|| ptr.evt == POINTER_INFO.INPUT_EVENT.TAP
			|| ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF )
		{
            // Snaps to the nearest tenth; for example 0.46 becomes 4.6, rounds to 5, and gives
            // 0.5.
            _gammaSlider.Value = Mathf.Round(_gammaSlider.Value * 10f) / 10f;

            // RoundToInt turns float results such as 6.9999 back into 7 before storing.
            CYREVIO_Mgr.Options.Gamma = Mathf.RoundToInt(_gammaSlider.Value * 10f);
		}
	}

	//-----------------------------------------------------

	private void OnMusicChanged(ref POINTER_INFO ptr)
	{
		if( ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE
			|| ptr.evt == POINTER_INFO.INPUT_EVENT.TAP
			|| ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF )
		{
            _musicSlider.Value = Mathf.Round(_musicSlider.Value * 10f) / 10f;
			
            CYREVIO_Mgr.Options.MusicVolume = _musicSlider.Value;

            foreach (AudioSource aSource in _sources)
                aSource.volume = _musicSlider.Value;
		}
	}

    //-----------------------------------------------------

    private void OnSoundChanged(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE
            || ptr.evt == POINTER_INFO.INPUT_EVENT.TAP
            || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
        {
            _soundSlider.Value = Mathf.Round(_soundSlider.Value * 10f) / 10f;
            CYREVIO_Mgr.Options.EffectsVolume = _soundSlider.Value;
        }
    }

    //-----------------------------------------------------

    private void OnCameraChanged(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE
            || ptr.evt == POINTER_INFO.INPUT_EVENT.TAP
            || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
        {
            _cameraSlider.Value = Mathf.Round(_cameraSlider.Value * 10f) / 10f;
            CYREVIO_Mgr.Options.CameraVelocity = _cameraSlider.Value;
        }
    }

    //-----------------------------------------------------

    /**
     * Permet de tourner les différentes langues proposées, et sauvegarder le changement.
     */
    public void OnOptionLanguageRight()
    {
        // Wraps forward: with _languageMax 2, index 0 goes to 1 and index 1 goes back to 0.
        if (_languageCounter < _languageMax - 1)
            _languageCounter++;
        else
            _languageCounter = 0;

        CYREVIO_Mgr.Options.Language = _languageCounter;
        _languageText.textId = _languages[_languageCounter];

        // Relabels whichever menu is behind the options screen to match the new language.
        UpdateGUILanguage();
    }

	//-----------------------------------------------------

    public void OnOptionLanguageLeft()
    {
        if (_languageCounter > 0)
            _languageCounter--;
        else
            _languageCounter = _languageMax - 1;

        CYREVIO_Mgr.Options.Language = _languageCounter;
        _languageText.textId = _languages[_languageCounter];

        UpdateGUILanguage();
	}

	//-----------------------------------------------------

	public void OnOptionSubtitleRight()
	{
        // Flips 0 and 1; for those two values the Right and Left handlers give the same result.
        int index = CYREVIO_Mgr.Options.Subtitle;
        if (index == 0)
            index = 1;
        else
            index = 0;

        CYREVIO_Mgr.Options.Subtitle = index;
        _subtitleText.textId = _subtitles[index];
        // Sets both the key and the translated text, so the label changes immediately instead of
        // waiting for a refresh.
        _subtitleText.Text = CYREVIO_LocalizationManager.Translate(_subtitles[index]);
	}

	//-----------------------------------------------------

	public void OnOptionSubtitleLeft()
	{
        int index = CYREVIO_Mgr.Options.Subtitle;
        if (index == 1)
            index = 0;
        else
            index = 1;

        CYREVIO_Mgr.Options.Subtitle = index;
        _subtitleText.textId = _subtitles[index];
        _subtitleText.Text = CYREVIO_LocalizationManager.Translate(_subtitles[index]);
	}

	//-----------------------------------------------------

	public void OnOptionQualityRight()
	{
        // At the highest level IncreaseLevel changes nothing, so the level is read back rather
        // than computed, which keeps the stored index inside _qualities.
        QualitySettings.IncreaseLevel();
        CYREVIO_Mgr.Options.Quality = QualitySettings.GetQualityLevel();
        _qualityText.textId = _qualities[CYREVIO_Mgr.Options.Quality];
        _qualityText.Text = CYREVIO_LocalizationManager.Translate(_qualities[CYREVIO_Mgr.Options.Quality]);

        // The fog effect exists only in some scenes, hence the check before asking it to adapt to
        // the new level.
        if (VolumeFogEffect.Instance)
            VolumeFogEffect.Instance.UpdateQuality();
	}

	//-----------------------------------------------------

	public void OnOptionQualityLeft()
	{
        QualitySettings.DecreaseLevel();
        CYREVIO_Mgr.Options.Quality = QualitySettings.GetQualityLevel();
        _qualityText.textId = _qualities[CYREVIO_Mgr.Options.Quality];
        _qualityText.Text = CYREVIO_LocalizationManager.Translate(_qualities[CYREVIO_Mgr.Options.Quality]);

        if (VolumeFogEffect.Instance)
            VolumeFogEffect.Instance.UpdateQuality();
	}

	//-----------------------------------------------------

	public void OnOptionGammaRight()
	{
        // Gamma is stored as tenths of the stepped slider value, the same conversion
        // OnGammaChanged uses.
        IncStepValue(_gammaSlider);
        CYREVIO_Mgr.Options.Gamma = Mathf.RoundToInt(_gammaSlider.Value * 10f);
	}

	//-----------------------------------------------------

	public void OnOptionGammaLeft()
	{
        DecStepValue(_gammaSlider);
        CYREVIO_Mgr.Options.Gamma = Mathf.RoundToInt(_gammaSlider.Value * 10f);
	}

	//-----------------------------------------------------

	public void OnOptionMusicRight()
	{
        IncStepValue(_musicSlider);
        CYREVIO_Mgr.Options.MusicVolume = _musicSlider.Value;
        foreach (AudioSource aSource in _sources)
            aSource.volume = _musicSlider.Value;
	}

	//-----------------------------------------------------

	public void OnOptionMusicLeft()
	{
        DecStepValue(_musicSlider);
        CYREVIO_Mgr.Options.MusicVolume = _musicSlider.Value;
        foreach (AudioSource aSource in _sources)
            aSource.volume = _musicSlider.Value;
	}

	//-----------------------------------------------------
	
	public void OnOptionSoundEffectsRight()
	{
        IncStepValue(_soundSlider);
        CYREVIO_Mgr.Options.EffectsVolume = _soundSlider.Value;
	}

	//-----------------------------------------------------
	
	public void OnOptionSoundEffectsLeft()
	{
        DecStepValue(_soundSlider);
        CYREVIO_Mgr.Options.EffectsVolume = _soundSlider.Value;
    }

    //-----------------------------------------------------

    public void OnOptionCameraRight()
    {
        IncStepValue(_cameraSlider);
        CYREVIO_Mgr.Options.CameraVelocity = _cameraSlider.Value;
    }

    //-----------------------------------------------------

    public void OnOptionCameraLeft()
    {
        DecStepValue(_cameraSlider);
        CYREVIO_Mgr.Options.CameraVelocity = _cameraSlider.Value;
    }

	// Called when back button is pressed
	public void OnOptionBack()
	{
		CYREVIO_Mgr.SettingsSaver.Save();
	}

	//-----------------------------------------------------

	private void IncStepValue(UISlider slider_)
	{
		// Steps up to the next tenth, capped at 1. For example, 0.45 becomes 4.5, which is not
		// whole, so it ceils to 5 and gives 0.5; 0.5 becomes 5, which is whole, so it goes to 6
		// and gives 0.6. Approximately treats 4.9999 as whole.
		float temp = slider_.Value * 10f;
		if( temp >= 10f )
			return;

		if( Mathf.Approximately(temp, Mathf.Ceil(temp)) )
			slider_.Value = Mathf.Ceil(temp + 1f) / 10f;
		else
			slider_.Value = Mathf.Ceil(temp) / 10f;
	}

	//-----------------------------------------------------

	private void DecStepValue(UISlider slider_)
	{
		// Mirror of IncStepValue, floored at 0. For example, 0.45 becomes 4.5 and floors to 4,
		// giving 0.4; 0.4 becomes 4, which is whole, so it steps to 3 and gives 0.3.
		float temp = slider_.Value * 10f;
		if( temp <= 0f )
			return;

		if( Mathf.Approximately(temp, Mathf.Floor(temp)) )
			slider_.Value = Mathf.Floor(temp - 1f) / 10f;
		else
			slider_.Value = Mathf.Floor(temp) / 10f;
	}

    //-----------------------------------------------------

    /**
     * Permet d'accomoder les menus Game Over dans le niveau, ou de TitleScreen en 
     * mettant leur GUI à la langue voulu après un changement de langue.
     */
    private void UpdateGUILanguage()
    {
        // Only one menu is refreshed: the menu manager when present, otherwise the pause menu.
        if (CYREVIO_MenuManager.Instance)
            CYREVIO_MenuManager.Instance.RefreshGUI(_languageCounter);
        else if (RALSAVO_MenuPause.Instance)
            RALSAVO_MenuPause.Instance.RefreshGUI(_languageCounter);
    }
}
