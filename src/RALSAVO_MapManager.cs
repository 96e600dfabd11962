/*
 * Runs the level-selection map. It registers level spots by type and number, moves William toward
 * requested points, frames the camera on the current spot when the scene opens, and launches
 * levels, the shop and boss sequences. Awake resolves the overlay's named children and builds the
 * spot table. Start picks camera bounds from boss progress, and Settings waits for the end of the
 * frame before reading the profile's current level to place William, the camera and the music. A
 * counter behind WilliamTargetLocked blocks movement during transitions, and a separate flag keeps
 * camera transitions from overlapping. Sounds go through AudioSources on the same GameObject,
 * chosen by their component order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Map/RALSAVO_MapManager")]
public class RALSAVO_MapManager : MonoBehaviour
{
    /// <summary>
    /// Heights used by CameraTransitionTo: Low is the smaller preset zoom bound, High the larger
    /// one, and Mid is half the absolute value of their sum.
    /// </summary>
    public enum MapCamState
    {
        Low = 0,
        Mid,
        High
    }

    /// <summary>
    /// Placed next to the current spot and turned toward it by Settings.
    /// </summary>
    [SerializeField] Transform _william = null;
    /// <summary>
    /// Point William's arrival steering walks to; MoveWilliamTarget, Settings and LaunchLevel move
    /// it.
    /// </summary>
    [SerializeField] Transform _williamTarget = null;

    /// <summary>
    /// Default map music; LaunchMusic plays it when no boss spot is Accessible or JustWon.
    /// </summary>
    [SerializeField] int _musicId = 0;
    /// <summary>
    /// Music played when a boss spot is Accessible, and again after a boss intro.
    /// </summary>
    [SerializeField] int _musicIdBoss = 0;
    /// <summary>
    /// Added to both William and his target near a spot so he stands beside it rather than on it;
    /// by default one unit along X.
    /// </summary>
    [SerializeField] Vector3 _williamOffsetPos = new Vector3(1.0f, 0.0f, 0.0f);

    // Platform height for level spots
    [SerializeField] float _platformHeight = 3.0f;

    [SerializeField] GameObject _gameManagersPrefab = null;
    [SerializeField] UIPanel _mapLevelOverlayPanel = null;
    /// <summary>
    /// Camera collision volumes picked in Start by boss progress: index 2 once boss 2 is won, index
    /// 1 once boss 1 is won, otherwise index 0.
    /// </summary>
    [SerializeField] GameObject[] _cameraBoundObjects = null;
    /// <summary>
    /// Dismissed in Awake and brought back only after the Map2 tutorial is played or a boss intro
    /// ends.
    /// </summary>
    [SerializeField] UIPanel _shopButtonPanel = null;

    // Audio
    [SerializeField] AudioClip _platformClip = null;
    /// <summary>
    /// Clip lengths are returned by the Play methods so callers can wait for the sound.
    /// </summary>
    [SerializeField] AudioClip _platformBossClip = null;
    [SerializeField] AudioClip _doorOpeningClip = null;
    [SerializeField] AudioClip _levelSpotWonClip = null;
    [SerializeField] AudioClip _levelSpotHugeWonClip = null;

    /// Public Methods
    /// ////////////////

    static RALSAVO_MapManager _instance = null;
    public static RALSAVO_MapManager Instance { get { return _instance; } }

    public UIPanel MapLevelOverlayPanel { get { return _mapLevelOverlayPanel; } }

    /// <summary>
    /// Overlay text properties read and write the SpriteText children that Awake finds by name; any
    /// child that was not found stays null.
    /// </summary>
    public string LevelTitle { get { return _levelTitle.Text; } set { _levelTitle.Text = value; } }
    public string NightmareTitle { get { return _nightmareTitle.Text; } set { _nightmareTitle.Text = value; } }
    public string NightmareSucceededTitle { get { return _nightmareSucceededTitle.Text; } set { _nightmareSucceededTitle.Text = value; } }
    public string NightmareUnlockedTitle { get { return _nightmareUnlockedTitle.Text; } set { _nightmareUnlockedTitle.Text = value; } }
    public string NightmareUnlockedDesc { get { return _nightmareUnlockedDesc.Text; } set { _nightmareUnlockedDesc.Text = value; } }

    public string BonusTitle { get { return _bonusTitle.Text; } set { _bonusTitle.Text = value; } }
    public string BonusRewardTitle { get { return _bonusRewardTitle.Text; } set { _bonusRewardTitle.Text = value; } }
    public string BonusRewardDesc { get { return _bonusRewardDesc.Text; } set { _bonusRewardDesc.Text = value; } }
    /// <summary>
    /// Exposes the SpriteText itself rather than its text.
    /// </summary>
    public SpriteText BonusRewardDescSpriteText { get { return _bonusRewardDesc; } set { _bonusRewardDesc = value; } }

    public SimpleSprite RewardSprite { get { return _rewardSprite; } set { _rewardSprite = value; } }
    public UIStateToggleBtn VignettesToggle { get { return _vignettesToggle; } set { _vignettesToggle = value; } }

    /// <summary>
    /// A counter rather than a flag: true adds one, false subtracts one, and the target is locked
    /// while the count is above zero. For example, two true sets and one false set leave it at 1,
    /// still locked, so each lock needs a matching unlock.
    /// </summary>
    public bool WilliamTargetLocked { get { return _williamTargetLocked > 0; } set { _williamTargetLocked += value ? 1 : -1; } }
    public CYREVIO_CameraTD MapCamera { get { return _camComponent; } }
    public float PlatformHeight { get { return _platformHeight; } }
    public RALSAVO_BaseTuto Tutorial { get { return _tutorial; } }
    /// <summary>
    /// True while CameraTransitionTo runs; new transition requests are dropped during that time.
    /// </summary>
    public bool CameraIsTransitioning { get { return _cameraIsTransitioning; } }

    /// <summary>
    /// Returns the shop button panel itself.
    /// </summary>
    public UIPanel ShowShopButton { get { return _shopButtonPanel; } }


    /// Graph methods
    /// /////////////

    void Awake()
    {
        // Spawns the managers only when none exist, so the map scene also works when no earlier
        // scene created them.
        if (FindObjectOfType(typeof(CYREVIO_Mgr)) == null)
        {
            Instantiate(_gameManagersPrefab, new Vector3(0.0f, 0.0f, 1.0f), Quaternion.identity);
        }

        _instance = this;

        // William's arrival steering walks him to the target that the spots move.
        _william.GetComponent<CYREVIO_SteerForVehicleArrival>().Target = _williamTarget;

        // One inner dictionary per level type, so AddMapLevel and GetMapLevel can index without
        // checks; any other LevelType value throws.
        _mapDict = new Dictionary<LevelType, Dictionary<int, RALSAVO_MapLevel>>();
        _mapDict.Add(LevelType.Level, new Dictionary<int, RALSAVO_MapLevel>());
        _mapDict.Add(LevelType.Bonus, new Dictionary<int, RALSAVO_MapLevel>());
        _mapDict.Add(LevelType.Boss, new Dictionary<int, RALSAVO_MapLevel>());

        // Children are matched by exact GameObject name; a name that matches no case leaves its
        // field null.
        SpriteText[] lsprite = _mapLevelOverlayPanel.GetComponentsInChildren<SpriteText>();
        foreach (SpriteText sp in lsprite)
        {
            switch (sp.name)
            {
                case "LevelTitle":
                    _levelTitle = sp;
                    break;
                case "NightmareTitle":
                    _nightmareTitle = sp;
                    break;
                case "NightmareSucceededTitle":
                    _nightmareSucceededTitle = sp;
                    break;
                case "NightmareUnlockedTitle":
                    _nightmareUnlockedTitle = sp;
                    break;
                case "NightmareUnlockedDesc":
                    _nightmareUnlockedDesc = sp;
                    break;
                case "BonusTitle":
                    _bonusTitle = sp;
                    break;
                case "BonusRewardTitle":
                    _bonusRewardTitle = sp;
                    break;
                case "BonusRewardDesc":
                    _bonusRewardDesc = sp;
                    break;
            }
        }

        // Only a child named Medal becomes the reward sprite.
        SimpleSprite[] lsprite2 = _mapLevelOverlayPanel.GetComponentsInChildren<SimpleSprite>();
        foreach (SimpleSprite sp in lsprite2)
        {
            switch (sp.name)
            {
                case "Medal":
                    _rewardSprite = sp;
                    break;
            }
        }

        // Takes the first UIStateToggleBtn found under the overlay.
        _vignettesToggle = _mapLevelOverlayPanel.GetComponentInChildren<UIStateToggleBtn>();

        // Component order sets the roles: index 0 is fog ambience, 1 is platform sounds, 2 is door
        // and spot-won sounds, so at least three sources are required.
        _audioSrc = GetComponents<AudioSource>();

        // The overlay and the shop button both start hidden.
        _mapLevelOverlayPanel.Dismiss();
        _shopButtonPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
    }

    void Start()
    {
        _camComponent = Camera.mainCamera.GetComponent<CYREVIO_CameraTD>();
        // Cleared here; LaunchLevel and JustWonBoss set PauseActive back to true.
        _camComponent.PauseActive = false;

        // The furthest boss is tested first; a boss counts once its state is JustWon or any value
        // after it in LevelState order.
        if (CYREVIO_Mgr.Profile.GetLevelState(LevelType.Boss, 2) >= LevelState.JustWon)
        {
            CYREVIO_CameraTD.Instance.SetCollisionVolume(_cameraBoundObjects[2]);
        }
        else if (CYREVIO_Mgr.Profile.GetLevelState(LevelType.Boss, 1) >= LevelState.JustWon)
        {
            CYREVIO_CameraTD.Instance.SetCollisionVolume(_cameraBoundObjects[1]);
        }
        else
        {
            CYREVIO_CameraTD.Instance.SetCollisionVolume(_cameraBoundObjects[0]);
        }

        // Settings runs as a coroutine so it can wait for the end of the frame first.
        StartCoroutine(Settings());

        CYREVIO_Mgr.Profile.ComingFromMap = true;
    }

    public void LaunchMusic()
    {
        // Walks the boss spots in dictionary order: the first Accessible one starts boss music,
        // and the first JustWon one returns with no music started. For example, boss 1 Won and
        // boss 2 Accessible gives boss music, and if no boss spot is Accessible or JustWon the
        // default track plays.
        foreach(int it in _mapDict[LevelType.Boss].Keys)
        {
            LevelState state = CYREVIO_Mgr.Profile.GetLevelState(LevelType.Boss, it);
            if(state == LevelState.Accessible)
            {
                CYREVIO_Mgr.Music.Play(_musicIdBoss, true);
                return;
            }
            else if(state == LevelState.JustWon)
            {
                return;
            }
        }
        
        CYREVIO_Mgr.Music.Play(_musicId, true);
    }

    /// Move william methods
    public void MoveWilliamTarget(Vector3 pos_, GameObject hitGAO_)
    {
        // Requests are ignored while locked, and repeat requests for the same hit object are
        // ignored too.
        if (!WilliamTargetLocked)
        {
            if (_lastWilliamTarget == null || _lastWilliamTarget != hitGAO_)
            {
                Vector3 _williamShortPos = (pos_ - _william.position);
                // Stops one unit short of the point: William at (0,0,0) and pos_ at (5,0,0) gives
                // magnitude 5 and a target of 0 + 4·(1,0,0) = (4,0,0). When the point is closer
                // than one unit the factor is negative and the target lands on the opposite side.
                _williamShortPos = _william.position + ((_williamShortPos.magnitude - 1.0f) * Vector3.Normalize(_williamShortPos));

                _williamTarget.position = _williamShortPos;
                _lastWilliamTarget = hitGAO_;
            }
        }
    }

    /// Camera methods
    IEnumerator Settings()
    {
        // Waiting for the end of the frame lets the frame's Start calls run before the spot table
        // is read below.
        yield return new WaitForEndOfFrame();

        LevelState levelState = CYREVIO_Mgr.Profile.GetLevelState(CYREVIO_Mgr.Profile.CurrentLevelType, CYREVIO_Mgr.Profile.CurrentLevelNum);
        // True for a normal level that is JustHugeWon, or JustWon unless it is level 1. For
        // example, level 3 JustWon skips music and fog here, while level 1 JustWon starts them.
        bool soundCond = CYREVIO_Mgr.Profile.CurrentLevelType == LevelType.Level &&
                ((levelState == LevelState.JustHugeWon) ||
                (levelState == LevelState.JustWon && !(CYREVIO_Mgr.Profile.CurrentLevelNum == 1)));

        if(!soundCond)
        {
            LaunchMusic();
            // Launch ambiant sound
            PlayFogAmbiantSound(true);
        }
        

        GameObject targetHelper = CYREVIO_CameraTD.Instance.TargetHelper.gameObject;
        // Looks up the current spot; the profile's level must have been registered through
        // AddMapLevel, or the lookup throws.
        Vector3 posWT = _mapDict[CYREVIO_Mgr.Profile.CurrentLevelType][CYREVIO_Mgr.Profile.CurrentLevelNum].transform.position;
        posWT.y = _platformHeight;
        // The camera helper and William's target share the spot position raised to platform
        // height.
        targetHelper.transform.position = _williamTarget.position = posWT;

        Vector3 posW = _william.position;
        // posWT keeps the spot's X and Z but takes William's own height, so he is placed beside
        // the spot without changing his height.
        posWT.y = posW.y;

        // Won or locked spots get the low camera and every other state the high camera, and both
        // cut there instantly.
        if (CYREVIO_Mgr.Profile.GetCurrentLevelState() == LevelState.JustWon ||
            CYREVIO_Mgr.Profile.GetCurrentLevelState() == LevelState.JustHugeWon ||
            CYREVIO_Mgr.Profile.GetCurrentLevelState() == LevelState.Locked)
        {
            // Low
            StartCoroutine(CameraTransitionTo(targetHelper.transform.position, RALSAVO_MapManager.MapCamState.Low, 0, true));
        }
        else
        {
            // High
            StartCoroutine(CameraTransitionTo(targetHelper.transform.position, RALSAVO_MapManager.MapCamState.High, 0, true));
        }

        _william.position = posWT + _williamOffsetPos;
        // The target gets the same offset as William, so he does not walk off right after being
        // placed.
        _williamTarget.position += _williamOffsetPos;
        _william.LookAt(posWT);

        // Locks movement; SettingsCoroutine releases this lock one second later.
        WilliamTargetLocked = true;
        
        StartCoroutine(SettingsCoroutine());
        yield break;
    }
    IEnumerator SettingsCoroutine()
    {
        yield return new WaitForSeconds(1.0f);

        // The shop button appears only once the Map2 tutorial has been played.
        if(CYREVIO_Mgr.Profile.Map2TutoPlayed)
        {
            _shopButtonPanel.BringIn();
        }

        CYREVIO_Mgr.Cursor.showCursor = true;
        WilliamTargetLocked = false;

        // Grey zone around map menu
        RALSAVO_MenuPause.Instance.DisableState = false;
    }

    public void LaunchLevel(LevelType type_, int num_)
    {
        // William heads to the chosen spot, offset beside it, before movement and the camera are
        // locked.
        _williamTarget.position = _mapDict[type_][num_].transform.position + _williamOffsetPos;

        WilliamTargetLocked = true;
        _camComponent.PauseActive = true;

        // Stores the chosen level in the profile, so Settings can place William at this spot when
        // the map reopens.
        CYREVIO_Mgr.Profile.CurrentLevelType = type_;
        CYREVIO_Mgr.Profile.CurrentLevelNum = num_;

        string level = CYREVIO_Mgr.Profile.GetLevelName(type_, num_);

        LaunchLevel(level);
    }

    /// <summary>
    /// Locks input and hides the cursor, fades the fog, saves the profile with the level just
    /// chosen, closes the map, then starts the async load.
    /// </summary>
    public void LaunchLevel(string level_)
    {
        // Lock Input
        UIManager.instance.LockInput();
        Debug.Log("Lock Input");
        CYREVIO_Mgr.Cursor.showCursor = false;

        // ambiante sound fade out
        PlayFogAmbiantSound(false);

        // Save game
        CYREVIO_Mgr.ProfileSaver.Save();

        // Start Level
        CloseMap();
        CYREVIO_Mgr.Game.LoadLevelAsync(level_, true);
    }

    /// Map methods
    /// ///////////
    public void AddMapLevel(LevelType type_, int num_, RALSAVO_MapLevel mapLevel_)
    {
        // Dictionary.Add throws if the same type and number is registered twice.
        _mapDict[type_].Add(num_, mapLevel_);
    }

    public RALSAVO_MapLevel GetMapLevel(LevelType type_, int num_)
    {
        // Throws if no spot was registered for that type and number.
        return _mapDict[type_][num_];
    }


    // Shop
    /// ////
    public void LaunchShop()
    {
        RALSAVO_ShopManager.Instance.Launch();
    }


    // Just Won boss animation
    /// ///////////////////////
    protected bool _endOfJustWonBoss = false;

    /// <summary>
    /// Plays the story dialogue for the won boss and waits for _endOfJustWonBoss. In the code here
    /// only Hide sets that flag, after the companions dialog box is closed. Input is then locked
    /// for 1.5 seconds before gameplay camera control resumes.
    /// </summary>
    public IEnumerator JustWonBoss()
    {
        _endOfJustWonBoss = false;

        // Camera pause
        CYREVIO_CameraTD.Instance.PauseActive = true;

        // Bosses below 3 play the next map's dialogue: level 1 plays "Dial_MAP2_01".
        if (CYREVIO_Mgr.Profile.CurrentLevelNum < 3)
        {
            // Unlock story
            yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial("Dial_MAP" + (CYREVIO_Mgr.Profile.CurrentLevelNum + 1) + "_01", false));
        }
        

        // The companions dialog box is shown only for bosses 1 and 2 while their state is JustWon.
        if (CYREVIO_Mgr.Profile.CurrentLevelNum == 1 || CYREVIO_Mgr.Profile.CurrentLevelNum == 2)
        {
            if (CYREVIO_Mgr.Profile.GetCurrentLevelState() == LevelState.JustWon)
            {
                StartCoroutine(DisplayCompanionsCoroutine());
            }


        }

        // Polls once per frame until Hide runs.
        while (!_endOfJustWonBoss)
            yield return null;

        //Locks the inputs
        UIManager.instance.LockInput();
        Debug.Log("Lock Input");

        yield return new WaitForSeconds(1.5f);

        //UnLocks the inputs
        UIManager.instance.UnlockInput();
        Debug.Log("Unlock Input");

        //Camera restart gameplay
        CYREVIO_CameraTD.Instance.StartGameplay();
    }


    protected IEnumerator DisplayCompanionsCoroutine()
    {
        Debug.Log("Lock Input");

        // Waits one second, then unlocks input so the dialog box can be clicked.
        yield return new WaitForSeconds(1.0f);

        //UnLocks the inputs
        UIManager.instance.UnlockInput();
        Debug.Log("Unlock Input");

        CYREVIO_CameraTD.Instance.PauseActive = true;

        // An OK box whose Hide callback ends the wait in JustWonBoss.
        CYREVIO_Mgr.DialogBox.ShowDialogBox(CYREVIO_DialogBoxManager.DBType.OK,
                                        CYREVIO_DialogBoxManager.DBSize.Big,
                                        "MENU_ID065",
                                        Hide);
    }
    void Hide(IUIObject obj_)
    {
        CYREVIO_Mgr.DialogBox.HideDialogBox();

        // Releases the polling loop in JustWonBoss.
        _endOfJustWonBoss = true;
    }

    // Camera
    bool _cameraIsTransitioning = false;
    public IEnumerator CameraTransitionTo(Vector3 pos_, MapCamState state_, float velocity_, bool instant_ = false)
    {
        // A request made during another transition is dropped rather than queued.
        if (_cameraIsTransitioning)
            yield break;

        float height;
        switch (state_)
        {
            case MapCamState.Low:
                // With zoom bounds 10 and 30: Low is 10, Mid is |10+30|·0.5 = 20, High is 30.
                height = Mathf.Min(CYREVIO_CameraTD.Instance.CurrentPreset.HeightZoomMax, CYREVIO_CameraTD.Instance.CurrentPreset.HeightZoomMin);
                break;
            case MapCamState.Mid:
                height = Mathf.Abs(CYREVIO_CameraTD.Instance.CurrentPreset.HeightZoomMax + CYREVIO_CameraTD.Instance.CurrentPreset.HeightZoomMin) * 0.5f;
                break;
            default: // MapCamState.High
                height = Mathf.Max(CYREVIO_CameraTD.Instance.CurrentPreset.HeightZoomMax, CYREVIO_CameraTD.Instance.CurrentPreset.HeightZoomMin);
                break;
        }

        _cameraIsTransitioning = true;
        // Instant mode places the camera at once; otherwise the coroutine waits for GoToTarget at
        // velocity_.
        if (instant_)
        {
            CYREVIO_CameraTD.Instance.SetToTarget(pos_, height, false);
            Debug.Log("immediate transtion to height : "+height);
        }
        else
        {
           
            Debug.Log("progressive transtion to height : " + height);
            yield return StartCoroutine(CYREVIO_CameraTD.Instance.GoToTarget(pos_, velocity_, height, false));
        }
        // Cleared only after the instant move or the full GoToTarget run.
        _cameraIsTransitioning = false;
    }

    // Boss intro
    public IEnumerator BossIntroCoroutine(int num_)
    {
        // Hides the shop, disables the pause menu and fades the fog before fading the screen to
        // black.
        _shopButtonPanel.Dismiss();
        RALSAVO_MenuPause.Instance.DisableState = true;
        PlayFogAmbiantSound(false);

        yield return StartCoroutine(CYREVIO_ColorFade.Instance.FadeIn(Color.black, 1.5f));

        // The fade from black starts without waiting, while the door movie loads.
        StartCoroutine(CYREVIO_ColorFade.Instance.FadeOut(1.0f));

        // Builds the names from num_: num_ 2 gives "SCENE_PORTE_U02" here and
        // "Shado_Souvenir_Univers02_Blocked" below.
        string videoName = "SCENE_PORTE_U0" + num_;
        yield return StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay(videoName, false, false, true));

        // Snaps the screen back to black before the second movie, then fades it out again.
        CYREVIO_ColorFade.Instance.SetColor(Color.black);
        StartCoroutine(CYREVIO_ColorFade.Instance.FadeOut(1.5f));

        CYREVIO_Mgr.Cursor.showCursor = false;
        videoName = "Shado_Souvenir_Univers0" + num_ + "_Blocked";
        yield return StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay(videoName, false, false, true));

        yield return StartCoroutine(CYREVIO_ColorFade.Instance.FadeOut(1.5f));

        PlayFogAmbiantSound(true);
        // Restores the ambience and boss music, the shop button and the pause menu once both
        // movies end.
        CYREVIO_Mgr.Music.Play(_musicIdBoss, true);

        _shopButtonPanel.BringIn();
        RALSAVO_MenuPause.Instance.DisableState = false;
    }

    // Tutorial
    protected RALSAVO_BaseTuto _tutorial = null;
    /// <summary>
    /// Holds a single tutorial; a later call replaces the earlier one.
    /// </summary>
    public void AddTutorial(RALSAVO_BaseTuto tuto_)
    {
        _tutorial = tuto_;
    }
    public void StopAllTutos()
    {
        // Stops the tutorial's coroutines and disables it; the dialogue is closed even when no
        // tutorial is set.
        if (_tutorial)
        {
            _tutorial.StopAllCoroutines();
            _tutorial.enabled = false;
        }

        // Here dial
        CYREVIO_Mgr.Dialogue.Close();
    }

    // Close
    public void CloseMap()
    {
        // Disables the pause menu, hides the shop and fades the music out over one second, then
        // stops tutorials, dialogues and tips.
        RALSAVO_MenuPause.Instance.DisableState = true;
        _shopButtonPanel.Dismiss();
        StartCoroutine(CYREVIO_Mgr.Music.FadeOut(0, 1.0f, true));

        StopAllTutos();
        // stop all dialogs here
        CYREVIO_Mgr.Dialogue.Close();
        CYREVIO_Mgr.Tips.Hide();
    }

    // Sound methods :

    public void PlayPlatformSound()
    {
        // Platform sounds use source 1, so they can overlap the door and spot sounds on source 2.
        CYREVIO_Mgr.Sound.Play(_platformClip, _audioSrc[1]);
    }

    public float PlayBossPlatformSound()
    {
        CYREVIO_Mgr.Sound.Play(_platformBossClip, _audioSrc[1]);
        // Returns the clip length in seconds so callers can wait for it to finish.
        return _platformBossClip.length;
    }

    public float PlayBossDoorOpeningSound()
    {
        CYREVIO_Mgr.Sound.Play(_doorOpeningClip, _audioSrc[2]);
        return _doorOpeningClip.length;
    }

    public float PlayLevelSpotWonSound()
    {
        CYREVIO_Mgr.Sound.Play(_levelSpotWonClip, _audioSrc[2]);
        return _levelSpotWonClip.length;
    }

    public float PlayLevelSpotHugeWonSound()
    {
        CYREVIO_Mgr.Sound.Play(_levelSpotHugeWonClip, _audioSrc[2]);
        return _levelSpotHugeWonClip.length;
    }

    public void PlayFogAmbiantSound(bool state_)
    {
        if (state_)
        {
            // Starting at volume 0 lets the source fade up to the effects volume over 3 seconds;
            // switching off fades the volume to 0 over 3 seconds.
            _audioSrc[0].volume = 0.0f;
            _audioSrc[0].Play();
            StartCoroutine(CYREVIO_Mgr.Sound.FadeIn(_audioSrc[0], CYREVIO_Mgr.Options.EffectsVolume, 3.0f));
        }
        else
            StartCoroutine(CYREVIO_Mgr.Sound.FadeOut(_audioSrc[0], 0.0f, 3.0f));
    }


    /// Private members
    /// ///////////////

    Dictionary<LevelType, Dictionary<int, RALSAVO_MapLevel>> _mapDict;

    // Transition and control management
    int _williamTargetLocked = 0;

    /// <summary>
    /// Main camera's CYREVIO_CameraTD, cached in Start.
    /// </summary>
    CYREVIO_CameraTD _camComponent;

    // Overlay components
    SpriteText _levelTitle;
    SpriteText _nightmareTitle;
    SpriteText _nightmareSucceededTitle;
    SpriteText _nightmareUnlockedTitle;
    SpriteText _nightmareUnlockedDesc;
    SpriteText _bonusTitle;
    SpriteText _bonusRewardTitle;
    SpriteText _bonusRewardDesc;
    SimpleSprite _rewardSprite;
    UIStateToggleBtn _vignettesToggle;

    /// <summary>
    /// Hit object of the last accepted move, used to ignore repeat requests for the same object.
    /// </summary>
    GameObject _lastWilliamTarget = null;

    // Sounds
    AudioSource[] _audioSrc;

}
