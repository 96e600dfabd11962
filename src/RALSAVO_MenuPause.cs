/*
 * Runs the in-game pause menu as a state machine driven by Update. Pause freezes time, releases
 * any UI input lock, shows the panels and enters PAUSING. After 0.3 s of real time, EndPause moves
 * to PAUSE. Unpause dismisses the panels and enters UNPAUSING, and EndUnpause then restores the
 * input lock count, the time scale and the cursor before returning to IDLE. Start instantiates a
 * button prefab chosen by map, nightmare, tutorial or ordinary level, and wires those buttons to
 * this component. OnRetry and OnGiveUp open yes/no dialogs whose yes path ends in a coroutine that
 * loads another scene.
 */
using UnityEngine;
using System.Collections;
using System;

/**
 * Menu pause dans le niveau, et gérant toutes les entrées navigables en tant que boutons.
 */
[AddComponentMenu("Scripts/Menus/RALSAVO_MenuPause")]
public class RALSAVO_MenuPause : MonoBehaviour
{
    #region Fields

    #region Constant fields

    /// <summary>
    /// Update checks only IDLE and PAUSE for Escape; PAUSING and UNPAUSING just wait 0.3 s of real
    /// time for their panel transitions.
    /// </summary>
    private enum State
    {
        IDLE,
        UNPAUSING,
        PAUSING,
        PAUSE,
    }

    #endregion Constant fields

    #region Serializable fields

    [SerializeField]
    private RALSAVO_MenuOptions _options;

    [SerializeField]
    private UIPanel _menuPanel;

    [SerializeField]
    private GameObject _mapPausePrefab;

    [SerializeField]
    private GameObject _levelPausePrefab;

    [SerializeField]
    private GameObject _nightmarePausePrefab;

    [SerializeField]
    private GameObject _levelTutoPausePrefab;

    [SerializeField]
    private UIPanelManager _panelManager;
    
    [SerializeField]
    private AudioClip _popInClip;

    [SerializeField]
    private AudioClip _popOutClip;
    #endregion Serializable fields

    /// <summary>
    /// True from Pause until EndUnpause, which covers the whole UNPAUSING delay.
    /// </summary>
    private bool _pause;
    /// <summary>
    /// Uses realtimeSinceStartup because Pause sets timeScale to 0, which would stop scaled timers.
    /// </summary>
    private float _time;

    /// <summary>
    /// Set when the game was already frozen or a dialogue was playing at pause time; EndUnpause
    /// then leaves timeScale at 0 unless a dialogue is playing.
    /// </summary>
    private bool _isPauseOnPause;
    /// <summary>
    /// True when Pause had to release an input lock; EndUnpause then locks input again and restores
    /// _nbLockInput.
    /// </summary>
    private bool _isEZPausedBefore;

    private GameObject _optionPanel;

    private UIPanel _panel;

    private LevelType _levelType;

    /// <summary>
    /// Blocks Escape from unpausing while a retry or give-up confirmation is open.
    /// </summary>
    private bool _messageBoxActive;
    private int _nbLockInput;
    private State _state;

    private static RALSAVO_MenuPause _instance = null;
    public static RALSAVO_MenuPause Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Starts true, so Update does nothing until another component sets DisableState to false; the
    /// retry and give-up coroutines set it back to true.
    /// </summary>
    private bool _disableState = true;

    /// <summary>
    /// Time scale saved when focus or the application is lost, and restored when it returns.
    /// </summary>
    private float _memTimeScale = 1f;
    #endregion Fields

    //-----------------------------------------------------

    public bool Paused
    {
        get { return _pause; }
    }

    //-----------------------------------------------------

    public bool DisableState
    {
        get { return _disableState; }
        set { _disableState = value; }
    }

	//-----------------------------------------------------

    void Awake()
    {
        // The static Instance is the most recently awakened pause menu.
        _instance = this;
        _isEZPausedBefore = false;

        _panel = GetComponent<UIPanel>();
        // The collider is enabled only while paused, by Pause and Unpause.
        if (collider) collider.enabled = false;
    }

	//-----------------------------------------------------

	void Start() 
	{
        GameObject obj_;

        // Prefab choice: map scene first, then nightmare levels, then the tutorial scene, then any
        // other level; _levelType records the case for OnGiveUp.
        if (RALSAVO_MapManager.Instance)
        {
            obj_ = (GameObject)Instantiate(_mapPausePrefab, transform.position, transform.rotation);
            _levelType = LevelType.Map;
        }
        else if (CYREVIO_Mgr.Profile.CurrentLevelType == LevelType.Nightmare)
        {
            obj_ = (GameObject)Instantiate(_nightmarePausePrefab, transform.position, transform.rotation);
            _levelType = LevelType.Nightmare;
        }
        else
        {
            if (Application.loadedLevelName == "Level_Tuto")
                obj_ = (GameObject)Instantiate(_levelTutoPausePrefab, transform.position, transform.rotation);
            else
                obj_ = (GameObject)Instantiate(_levelPausePrefab, transform.position, transform.rotation);

            _levelType = LevelType.Level;
        }

        obj_.transform.parent = _menuPanel.transform;
        obj_.transform.position += new Vector3(0f, -20f, 0f);

        GetComponent<EZScreenPlacement>().SetCamera();

        // Plain buttons get this component as their invoke target, so the methods they name are
        // looked up here; panel-change buttons get the shared panel manager instead.
        UIButton[] buttons = obj_.GetComponentsInChildren<UIButton>();

        foreach (UIButton but in buttons)
        {
            if (!(but is UIBtnChangePanel))
            {
                but.scriptWithMethodToInvoke = this;
            }
            else
            {
                (but as UIBtnChangePanel).panelManager = _panelManager;
            }
        }

        // The menu starts dismissed, and Pause brings it in later.
        _panel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
	}

	//-----------------------------------------------------

	public void Update()
	{
        if (_disableState)
            return;

        switch (_state)
        {
            case State.IDLE:
                if (Input.GetKeyUp(KeyCode.Escape) && !_pause)
                {
                    Pause();
                }
                break;

            case State.UNPAUSING:
                // Realtime check, because timeScale is 0 during both transitions.
                if (Time.realtimeSinceStartup - _time >= 0.3f)
                {
                    EndUnpause();
                }
                break;

            case State.PAUSING:
                if (Time.realtimeSinceStartup - _time >= 0.3f)
                {
                    EndPause();
                }
                break;

            case State.PAUSE:
                // When Escape is pressed with options open, it returns to the pause menu panel
                // instead of unpausing.
                if (Input.GetKeyUp(KeyCode.Escape) && _pause && !_messageBoxActive)
                {
                    if (_options.gameObject.active)
                    {
                        _panelManager.BringIn(_menuPanel, UIPanelManager.MENU_DIRECTION.Forwards);
                    }
                    else
                    {
                        Unpause();
                    }
                }
                break;
        }
	}

    //-----------------------------------------------------

    public void Pause()
    {
        // Pausing is refused while a dialog box is open or the shop is active.
        if (CYREVIO_Mgr.DialogBox.Started)
        {
            return;
        }

        if (RALSAVO_ShopManager.Instance && RALSAVO_ShopManager.Instance.LaunchedActive)
        {
            return;
        }

        _state = State.PAUSING;
        _time = Time.realtimeSinceStartup;
        // Saves the lock count first, because the loop below unlocks one level at a time until
        // blockInput clears.
        _nbLockInput = UIManager.instance.InputLockCount;

        // Remembers that time was already stopped, or a dialogue was running, so EndUnpause does
        // not blindly resume.
        if (Time.timeScale <= 0 || CYREVIO_Mgr.Dialogue.IsPlaying)
            _isPauseOnPause = true;

        while (UIManager.instance.blockInput)
        {
            _isEZPausedBefore = true;
            UIManager.instance.UnlockInput();
        }

        CYREVIO_Mgr.Sound.Play(_popInClip, audio);

        _pause = true;
        Time.timeScale = 0f;

        CYREVIO_Mgr.Cursor.ForceCursor(true, false);

        _panel.BringIn();
        _menuPanel.BringIn();

        if (collider) collider.enabled = true;
    }

    //-----------------------------------------------------

    public void Unpause()
    {
        CYREVIO_Mgr.Sound.Play(_popOutClip, audio);

        _menuPanel.Dismiss();
        _panel.Dismiss();

        if (collider) collider.enabled = false;

        _time = Time.realtimeSinceStartup;
        _state = State.UNPAUSING;
    }

    //-----------------------------------------------------

    private void EndUnpause()
    {
        // Also called straight from OnRetryYes and OnGiveUpYes, which skips the 0.3 s UNPAUSING
        // wait.
        StartCoroutine(CYREVIO_Mgr.Game.EnablePause(false));
        _pause = false;

        if (_isEZPausedBefore)
        {
            UIManager.instance.LockInput();
            // LockInput adds one lock, and the saved count then restores the exact depth recorded
            // in Pause.
            UIManager.instance.InputLockCount = _nbLockInput;
            _isEZPausedBefore = false;
        }

        // Resumes at timeScale 1 unless time was already frozen before pausing; a dialogue still
        // playing forces the resume.
        if (!_isPauseOnPause || CYREVIO_Mgr.Dialogue.IsPlaying)
            Time.timeScale = 1f;

        _state = State.IDLE;
        _isPauseOnPause = false;

        CYREVIO_Mgr.Cursor.UnforceCursor();
    }
    
    //-----------------------------------------------------

    private void EndPause()
    {
        StartCoroutine(CYREVIO_Mgr.Game.EnablePause(true));
        _state = State.PAUSE;
    }

    //-----------------------------------------------------

    private void OnRetry()
    {
        _messageBoxActive = true;

        CYREVIO_Mgr.DialogBox.ShowDialogBox(CYREVIO_DialogBoxManager.DBType.YesNo, CYREVIO_DialogBoxManager.DBSize.Big, "MENU_ID029",
                                        new EZValueChangedDelegate(OnRetryYes), new EZValueChangedDelegate(OnRetryNo));
    }

    //-----------------------------------------------------

	public void OnRetryYes(IUIObject obj)
	{
        // EndUnpause returns the state to IDLE, and the coroutine then sets _disableState so
        // Update stops handling Escape during the scene change.
        EndUnpause();
        StartCoroutine(RetryCoroutine());

        _messageBoxActive = false;
	}

	//-----------------------------------------------------

	public void OnRetryNo(IUIObject obj)
	{
		CYREVIO_Mgr.DialogBox.HideDialogBox();
        _messageBoxActive = false;
	}

    //-----------------------------------------------------

    private IEnumerator RetryCoroutine()
    {
        CYREVIO_Mgr.Cursor.showCursor = false;
        CYREVIO_Mgr.DialogBox.HideDialogBox();

        _disableState = true;

        // Two 0.5 s waits surround the panel dismissal, letting the pop-out sound and animation
        // play before the level closes and the scene reloads.
        yield return StartCoroutine(CYREVIO_Mgr.Game.CustomWaitForSeconds(0.5f));
        CYREVIO_Mgr.Sound.Play(_popOutClip, audio);
        _panel.Dismiss();
        yield return StartCoroutine(CYREVIO_Mgr.Game.CustomWaitForSeconds(0.5f));
        RALSAVO_LevelManager.Instance.CloseCurrentLevel();
        CYREVIO_Mgr.Game.LoadLevelAsync(Application.loadedLevelName, true);
    }

    //-----------------------------------------------------
    
    private void OnGiveUp()
    {
        string text = "Menu Pause - Entrée inconnue";

        // Confirmation key by context: map and tutorial share one message, nightmares and ordinary
        // levels each have their own.
        switch (_levelType)
        {
            case LevelType.Map:
                text = "MENU_ID031";
                break;

            case LevelType.Nightmare:
                text = "MENU_ID033";
                break;

            default:
                if (Application.loadedLevelName == "Level_Tuto")
                    text = "MENU_ID031";
                else
                    text = "MENU_ID035";
                break;
        }

        _messageBoxActive = true;

        CYREVIO_Mgr.DialogBox.ShowDialogBox(CYREVIO_DialogBoxManager.DBType.YesNo, CYREVIO_DialogBoxManager.DBSize.Big, text,
                                        new EZValueChangedDelegate(OnGiveUpYes), new EZValueChangedDelegate(OnGiveUpNo));
    }

    //-----------------------------------------------------

    public void OnGiveUpYes(IUIObject obj)
    {
        EndUnpause();
        StartCoroutine(GiveUpCoroutine());
        _messageBoxActive = false;
    }

    //-----------------------------------------------------

    public void OnGiveUpNo(IUIObject obj)
    {
        CYREVIO_Mgr.DialogBox.HideDialogBox();
        _messageBoxActive = false;
    }

    //-----------------------------------------------------

    private IEnumerator GiveUpCoroutine()
    {
        CYREVIO_Mgr.Music.Pause(true);
        CYREVIO_Mgr.Cursor.showCursor = false;
        CYREVIO_Mgr.DialogBox.HideDialogBox();

        _disableState = true;
        yield return StartCoroutine(CYREVIO_Mgr.Game.CustomWaitForSeconds(0.5f));
        CYREVIO_Mgr.Sound.Play(_popOutClip, audio);
        _panel.Dismiss();
        yield return StartCoroutine(CYREVIO_Mgr.Game.CustomWaitForSeconds(0.5f));

        // Map returns to Menus, the tutorial also returns to Menus, and other levels return to
        // Map; the manager that matches each case is closed first.
        if (_levelType == LevelType.Map)
        {
            RALSAVO_MapManager.Instance.CloseMap();
            CYREVIO_Mgr.Game.LoadLevelAsync("Menus", false);
        }
        else if(Application.loadedLevelName == "Level_Tuto")
        {
            RALSAVO_LevelManager.Instance.CloseCurrentLevel();
            CYREVIO_Mgr.Game.LoadLevelAsync("Menus", false);
        }
        else
        {
            RALSAVO_LevelManager.Instance.CloseCurrentLevel();
            CYREVIO_Mgr.Game.LoadLevelAsync("Map", true);
        }
    }

	//-----------------------------------------------------

    public void RefreshGUI(int langId_)
    {
        Debug.Log("MenuPause - RefreshGUI langID : " + langId_);
        // Index 0 selects English and any other value selects French.
        if (langId_ == 0)
            CYREVIO_LocalizationManager.Language = "English";
        else
            CYREVIO_LocalizationManager.Language = "French";

        // Refreshes every SpriteText under the first UI camera and under the game manager, so each
        // label retranslates with the new language.
        SpriteText[] labels = UIManager.instance.uiCameras[0].camera.GetComponentsInChildren<SpriteText>();
        foreach (SpriteText lbl in labels)
            lbl.Refresh();

        labels = CYREVIO_Mgr.Game.GetComponentsInChildren<SpriteText>();
        foreach (SpriteText lbl in labels)
        {
            lbl.Refresh();
        }
    }

    //-----------------------------------------------------

    private void OnApplicationFocus(bool focus)
    {
        // Skipped while the pause menu is open; this focus handler acts only in windowed mode, and
        // OnApplicationPause only in fullscreen, so only one of them responds.
        if (_pause)
            return;

        if (!CYREVIO_Mgr.Game)
            return;

        if (Screen.fullScreen)
            return;

        if (!focus)
        {
            StartCoroutine(CYREVIO_Mgr.Game.EnablePause(true));
            // Saves the current scale, which may already be below 1, so returning focus restores
            // it exactly.
            _memTimeScale = Time.timeScale;
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = _memTimeScale;
            StartCoroutine(CYREVIO_Mgr.Game.EnablePause(false));
        }
    }

    private void OnApplicationPause(bool paused)
    {
        if (_pause)
            return;

        if (!CYREVIO_Mgr.Game)
            return;

        if (!Screen.fullScreen)
            return;

        if (paused)
        {
            CYREVIO_Mgr.Game.ForceBlackScreen(true);
            StartCoroutine(CYREVIO_Mgr.Game.EnablePause(true));
            _memTimeScale = Time.timeScale;
            Time.timeScale = 0f;
        }
        else
        {
            // Keeps the screen black for one second after resuming, then lifts it.
            StartCoroutine(BlackScreenCoroutine());
            Time.timeScale = _memTimeScale;
            StartCoroutine(CYREVIO_Mgr.Game.EnablePause(false));
        }
    }

    private IEnumerator BlackScreenCoroutine()
    {
        yield return new WaitForSeconds(1);
        CYREVIO_Mgr.Game.ForceBlackScreen(false);
    }
}
