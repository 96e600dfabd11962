/*
 * Runs a single level scene from setup to the loading of the next scene. Awake builds the
 * registries that other level objects fill through the Add/Remove methods: enemies, companions,
 * fireflies, collect points, amplifiers and tutorials. Start applies bonus-pack prices, sets up
 * the HUD and then drives CustomUpdate, one long coroutine that plays the intro, runs gameplay,
 * stages the win or lose ending and picks the scene to load. Each stage boundary is a handshake:
 * NextCoroutine waits until something calls Next, such as the last shadow dying, the memory being
 * forgotten or a dialog button. Fog changes from companions and fog holes are queued and sent as
 * one FogCompanionListChanged event per frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Managers/RALSAVO_LevelManager")]
public class RALSAVO_LevelManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and never cleared, so Instance returns the manager of whichever level ran
    /// Awake most recently.
    /// </summary>
    private static RALSAVO_LevelManager _instance = null;
    
    /// <summary>
    /// Light resources. The LightResources setter writes it, and so does SpendResources, which
    /// subtracts directly and therefore skips the setter's challenge check and upgrade-button
    /// refresh.
    /// </summary>
    private int _resources = 0;
    private int _energy = 0;
    [SerializeField]
    private int _lightDamage = 3;
    [SerializeField]
    private float _lightDamageTick = 0;
    [SerializeField]
    private int[] _evolutionPrizesLvl1 = null;
    [SerializeField]
    private int[] _evolutionPrizesLvl2 = null;
    [SerializeField]
    private int[] _prizes = null;

    /// <summary>
    /// Instantiated in Awake only when the scene has no CYREVIO_Mgr yet.
    /// </summary>
    [SerializeField]
    private GameObject _GameManagersPrefab = null;
    [SerializeField]
    private UIPanel _youWinPanel = null;
    [SerializeField]
    private UIPanel _youLosePanel = null;
    
    [SerializeField]
    private UIPanel _timerPanel = null;
    [SerializeField]
    private UIPanel _lightGaugePanel = null;
    [SerializeField]
    private UIPanel _cardsPanel = null;
    [SerializeField]
    private UIPanel _progressionGaugePanel = null;
    [SerializeField]
    private UIPanel _lifeBarBossPanel = null;
    [SerializeField]
    private UIPanel _titlePanel = null;
    [SerializeField]
    private UIPanel _hardTitlePanel = null;
    [SerializeField]
    private UIPanel _speedPanel = null;
    
    [SerializeField]
    private AudioClip[] _jingles = null;

    /// <summary>
    /// Set true in Awake and cleared only by ForgottenMemory. CustomUpdate reads it once gameplay
    /// ends to choose between the win and lose endings, and again to choose the scene to load.
    /// </summary>
    private bool _winner = false;
    /// <summary>
    /// Set during the ending, after the win or lose sequence has started; Ended exposes it.
    /// </summary>
    private bool _ended = false;
    /// <summary>
    /// Handshake latch between Next and NextCoroutine. Next sets it, and NextCoroutine waits for it
    /// and then resets it, so a Next call made before anyone is waiting is kept rather than lost.
    /// </summary>
    private bool _next  = false;

    private CYREVIO_CameraTD _camComponent = null;

    /// <summary>
    /// All registries are created in Awake, so level objects must not register before Awake has
    /// run.
    /// </summary>
    private List<RALSAVO_BasicShadow> _enemiesList = null;
    private List<RALSAVO_BasicCompanion> _companionsList = null;
    /// <summary>
    /// _fogChangeList collects this frame's fog additions and removals. CheckFogEventsCoroutine
    /// copies it into _transitChangeFogList, raises the event with the copy and then clears the
    /// queue.
    /// </summary>
    private List<RALSAVO_IFogInteractor> _fogChangeList = null;
    private List<RALSAVO_IFogInteractor> _transitChangeFogList = null;
    private List<RALSAVO_Firefly> _firefliesList = null;
    private List<RALSAVO_Collect> _collectPointsList = null;
    private List<RALSAVO_BaseTuto> _tutorials = null;

    /// <summary>
    /// Keyed by grid cell, with key = PosX * GridSizeZ + PosY, so the Add, Get and Remove methods
    /// all compute the same key.
    /// </summary>
    private Dictionary<int, RALSAVO_Amplifier> _amplifiersDict = null;
    
    /// <summary>
    /// Filled once in DetermineStaticLightedObjects with the firefly, collect point and memory fog
    /// interactors.
    /// </summary>
    private List<RALSAVO_IFogInteractor> _fogStaticLightZones = null;
    /// <summary>
    /// Set true when any queued fog entry is a modification or removal, and reset after each
    /// dispatch. It therefore describes a whole batch, not a single entry.
    /// </summary>
    private bool _fogModifyOrRemove = false;

    private bool _unlockFeatureCheat = false;

    /// <summary>
    /// Single-bit layer masks built in Awake for Physics.OverlapSphere in InLightZone and
    /// InCollectZone.
    /// </summary>
    private int _layerMask = 0;
    private int _collectPointLayerMask = 0;
    /// <summary>
    /// Radius used by InCollectZone. It is taken from the first collect point found in Awake and
    /// stays 0 when there is none.
    /// </summary>
    private float _collectRange = 0;

    /// <summary>
    /// Both times come from Time.realtimeSinceStartup: the start is stored in StartGameplay and the
    /// end once gameplay finishes. LevelTime is the difference.
    /// </summary>
    private float _startLevelTime = 0;
    private float _endLevelTime = 0;

    /// <summary>
    /// Placement counts per companion type, indexed by (int)Type in AddCompanionToLevel, so type
    /// values must fall in 0..9.
    /// </summary>
    private int[] _nbCompanions = new int[10];
    private int[] _nbSpells = new int[10];
    private int _nbLaidCompanions = 0;
    private int _nbKilledCompanions = 0;
    private int _nbSelledCompanions = 0;
    private int _nbKilledShadows = 0;

    /// <summary>
    /// The Memory-tagged object found in DetermineStaticLightedObjects. CustomUpdate needs it for
    /// the life bar and for the camera target on losing.
    /// </summary>
    private GameObject _memory = null;

    private bool _tutoMode = false;
    private bool _fogEnable = true;
    /// <summary>
    /// Fog altitude bounds captured in Awake from VolumeFogEffect. The intro, ending and tutorial
    /// mode move FogAltitudeTop between them.
    /// </summary>
    private float _fogMinDensity = 0;
    private float _fogMaxDensity = 0;

    private bool _introPlayed = false;

    /// <summary>
    /// Markup prefix prepended to the translated hard-mode title text in ShowTitleCouroutine.
    /// </summary>
    string _colorTag = "[#BE0000FF]";
    
    //------------------------------ Events --------------------------------//
    public delegate void FogEventHandler(ref List<RALSAVO_IFogInteractor> companions_, bool _modifyOrRemove);
    
    public delegate void FogEnableEventHandler(bool state_);
    
    public delegate void CompanionBuiltEventHandler(RALSAVO_BasicCompanion bco_);

    /// <summary>
    /// Each event starts with an empty delegate, so raising it with no subscribers never calls
    /// through a null.
    /// </summary>
    public event FogEventHandler FogCompanionListChanged = delegate {};
    
    public event FogEnableEventHandler FogEnabled = delegate {};

    public event CompanionBuiltEventHandler CompanionBuilt = delegate {};


    //---------------------------- Properties ------------------------------//
    public static RALSAVO_LevelManager Instance
    {
        get { return _instance; }
    }
    
    public float MemoryLife
    {
        // Looks up the Memory-tagged object on every read instead of using _memory.
        get { return GameObject.FindGameObjectWithTag("Memory").GetComponent<RALSAVO_Memory>().Life; }
    }

    public int[] Prizes
    {
        get { return _prizes; }
    }

    public int[] EvolutionPrizesLvl1
    {
        get { return _evolutionPrizesLvl1; }
    }

    public int[] EvolutionPrizesLvl2
    {
        get { return _evolutionPrizesLvl2; }
    }

    public int LightDamage
    {
        get { return _lightDamage; }
    }

    public float LightDamageTick
    {
        get { return _lightDamageTick; }
    }

    public bool Winner
    {
        get { return _winner; }
    }
    
    public float LevelTime
    {
    	// Meaningful only after CustomUpdate stores the end time. Before that, _endLevelTime is
    	// still 0 and the result is negative.
    	get { return _endLevelTime - _startLevelTime; }
    }
    
    public int NbLaidCompanions
    {
    	get { return _nbLaidCompanions; }
    }
    
    public int NbKilledCompanions
    {
    	get { return _nbKilledCompanions; }
    }
    
    public int NbSelledCompanions
    {
    	get { return _nbSelledCompanions; }
    }
    
    public int NbKilledShadows
    {
    	get { return _nbKilledShadows; }
    }
    
    public int[] NumberOfCompanions
    {
        // Returns the counting array itself, not a copy, so callers see later increments.
        get { return _nbCompanions; }
    }
    
    public int[] NumberOfSpells
    {
        get { return _nbSpells; }
    }

    public bool IntroPlayed
    {
        get { return _introPlayed; }
    }

    public bool Ended
    {
        get { return _ended; }
    }

    public List<RALSAVO_BasicShadow> EnemiesList
    {
        get { return _enemiesList; }
    }

    public List<RALSAVO_BasicCompanion> CompanionsList
    {
        get { return _companionsList; }
    }

    public List<RALSAVO_Firefly> FirefliesList
    {
        get { return _firefliesList; }
    }

    public List<RALSAVO_Collect> CollectPointsList
    {
        get { return _collectPointsList; }
    }
 
    public Dictionary<int, RALSAVO_Amplifier> AmplifiersDict
    {
        get { return _amplifiersDict; }
    }

    public List<RALSAVO_IFogInteractor> StaticFogLightZones
    {
        get { return _fogStaticLightZones; }
    }
    
    public UIPanel TimerPanel
    {
    	get { return _timerPanel; }
    }
    
    public UIPanel LightGaugePanel
    {
    	get { return _lightGaugePanel; }
    }
    
    public UIPanel CardsPanel
    {
    	get { return _cardsPanel; }
    }
    
    public UIPanel ProgressionGaugePanel
    {
    	get { return _progressionGaugePanel; }
    }
    
    public UIPanel LifeBarBossPanel
    {
    	get { return _lifeBarBossPanel; }
    }
    
    public int LightResources
    {
        get { return _resources; }
        // Only an increase triggers the challenge check. For example, 10 to 15 calls Check, while
        // 15 to 10 only stores the value. The companion panel's upgrade button is refreshed on
        // every write when the panel exists.
        set
        {
            if (value > _resources)
            {
                RALSAVO_ChallengeManager.Instance.Challenges[9/*kFirstLuciolawineChallengeIndex*/].Check();
            }
            _resources = value;
            if (RALSAVO_CompanionPanel.Instance)
            {
                RALSAVO_CompanionPanel.Instance.UpdateUpgradeButton();
            }
        }
    }

    public int Energy
    {
        get { return _energy; }
        set
        {
            // Same rule as LightResources: only a rise in energy calls the challenge check.
            if (value > _energy)
            {
                RALSAVO_ChallengeManager.Instance.Challenges[10/*kFirstEnergizerChallengeIndex*/].Check();
            }
            _energy = value;
        }
    }

    public bool UnlockFeatureCheat
    {
        get { return _unlockFeatureCheat; }
        // Changing the flag makes both the creation bar and the spell bar lay out their buttons
        // again.
        set
        {
            _unlockFeatureCheat = value;
            RALSAVO_CompanionCreationBar.Instance.PositionButtons();
            RALSAVO_SpellCastingBar.Instance.PositionButtons();
        }
    } 
    
    public bool TutoMode
    {
    	get { return _tutoMode; }
    	set { _tutoMode = value; }
    }
    
    public bool FogEnable
    {
    	get 
    	{ 
            return _fogEnable; 
        }
    	// Raises FogEnabled with the new state before each registered enemy updates its life bar
    	// hiding.
    	set 
    	{
    		_fogEnable = value; 
            FogEnabled(value);
            foreach (RALSAVO_BasicShadow bsh in _enemiesList) 
            {
                bsh.UpdateLifeBarHiding();
            }
    	}
    }

    //------------------------------------------------------------------//
    void Awake()
    {
        // The manager prefab is created only when no CYREVIO_Mgr exists yet. A level scene loaded
        // on its own still gets its managers, and loading it from the map does not duplicate them.
        if (FindObjectOfType(typeof(CYREVIO_Mgr)) == null)
        {
            Instantiate(_GameManagersPrefab, new Vector3(0, 0, 0), Quaternion.identity);
        }
        // The level counts as won until ForgottenMemory says otherwise.
        _instance = this;
        _winner = true;
        _ended = false;
        // Requires a main camera carrying CYREVIO_CameraTD; later intro, ending and pause calls
        // all go through this component.
        _camComponent = Camera.mainCamera.GetComponent<CYREVIO_CameraTD>();
        _enemiesList = new List<RALSAVO_BasicShadow>();
        _companionsList = new List<RALSAVO_BasicCompanion>();
        _firefliesList = new List<RALSAVO_Firefly>();
        _collectPointsList = new List<RALSAVO_Collect>();
        _tutorials = new List<RALSAVO_BaseTuto>();
        _amplifiersDict = new Dictionary<int, RALSAVO_Amplifier>();
        _fogChangeList = new List<RALSAVO_IFogInteractor>();
        _fogStaticLightZones = new List<RALSAVO_IFogInteractor>();
        _fogModifyOrRemove = false;

        // The fog's top and bottom altitudes at load become the max and min values that the intro
        // and endings interpolate between.
        _fogMaxDensity = VolumeFogEffect.Instance.FogAltitudeTop;
        _fogMinDensity = VolumeFogEffect.Instance.FogAltitudeBottom;
        
        _introPlayed = false;
        
        // Shifting 1 by the layer index makes a one-bit mask. For example, layer 9 gives 512.
        _layerMask = 1 << LayerMask.NameToLayer("Companion");
        _collectPointLayerMask = 1 << LayerMask.NameToLayer("Collect");
        
        // Must run after the lists above exist, because it appends to _fogStaticLightZones and
        // sets _memory.
        DetermineStaticLightedObjects();
    }

    //------------------------------------------------------------------//
    IEnumerator Start()
    {
        Debug.Log("Start");

        // Goes through the property setters, so any positive starting amount (up from 0) calls the
        // corresponding challenge check.
        LightResources = RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.LightAtBegin, RALSAVO_LevelData.Instance.InitialLight);
        Energy = RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.EnergyAtBegin, RALSAVO_LevelData.Instance.InitialEnergy);
        
        // Each price is replaced once by its bonus-adjusted value. Start runs once per component,
        // so the adjustment is not repeated within a level.
        for (int i = 0; i < _prizes.Length; i++)
        {
            _prizes[i] = RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.BuyingPrice, _prizes[i]);
        }
        for (int i = 0; i < _evolutionPrizesLvl1.Length; i++)
        {
            _evolutionPrizesLvl1[i] = RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.UpdatingPrice, _evolutionPrizesLvl1[i]);
        }
        for (int i = 0; i < _evolutionPrizesLvl2.Length; i++)
        {
            _evolutionPrizesLvl2[i] = RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.UpdatingPrice, _evolutionPrizesLvl2[i]);
        }
        
        // Both bars and the light gauge start hidden. The branches below switch back on only what
        // this kind of level uses.
        RALSAVO_CompanionCreationBar.Instance.gameObject.SetActiveRecursively(false);
        RALSAVO_SpellCastingBar.Instance.gameObject.SetActiveRecursively(false);
        _lightGaugePanel.gameObject.SetActiveRecursively(false);
        
        // The overlay panels and the progression gauge are dismissed before the HUD fades in
        // later.
        RALSAVO_SpellCastingBar.Instance.OverlayPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
        RALSAVO_CompanionCreationBar.Instance.OverlayPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
        _progressionGaugePanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);

        // Normal level, with no RALSAVO_LevelBonus in the scene. Timer, light gauge and cards panels
        // belong only to bonus levels and are hidden here.
        if (null == RALSAVO_LevelBonus.Instance)
        {
            _timerPanel.gameObject.SetActiveRecursively(false);
            _lightGaugePanel.gameObject.SetActiveRecursively(false);
            _cardsPanel.gameObject.SetActiveRecursively(false);
            
            // Plain active, not recursive, so only the bar's root object is switched on again.
            RALSAVO_CompanionCreationBar.Instance.gameObject.active = true;

            // A normal level without a boss hides the boss life bar; the tutorial scene also hides
            // the speed panel. A boss level hides the progression gauge instead.
            if (RALSAVO_BasicBoss.Instance == null)
            {
            	if (Application.loadedLevelName == "Level_Tuto")
	    		{
	    			_speedPanel.gameObject.SetActiveRecursively(false);
	    		}
            	_lifeBarBossPanel.gameObject.SetActiveRecursively(false);
            }
            else
            {
            	_progressionGaugePanel.gameObject.SetActiveRecursively(false);
            }
        }
        else
        {
            // Bonus level: the progression gauge, boss life bar and speed panel are always hidden,
            // and the creation bar comes back only if the bonus allows building.
            _progressionGaugePanel.gameObject.SetActiveRecursively(false);
            _lifeBarBossPanel.gameObject.SetActiveRecursively(false);
            _speedPanel.gameObject.SetActiveRecursively(false);
            
        	if (RALSAVO_LevelBonus.Instance.BuildEnabled)
        	{
            	RALSAVO_CompanionCreationBar.Instance.gameObject.active = true;
        	}
            // Only the Economy type changes the HUD here, by hiding the cards panel; the other
            // types keep the defaults.
            switch(RALSAVO_LevelBonus.Instance.Type)
            {
            	case LevelBonusType.Surprise:
                	break;
            	case LevelBonusType.Gauging:
                	break;
            	case LevelBonusType.Economy:
            		_cardsPanel.gameObject.SetActiveRecursively(false);
                	break;
                case LevelBonusType.Test:
                	break;
            }
        }
        
        //Pour l'animation de départ
        if (RALSAVO_LevelData.Instance.PuzzlePanel)
        {
        	// The puzzle picture is dismissed at start; it is shown again after a win in
        	// DisplayPuzzlePictureCoroutine.
        	RALSAVO_LevelData.Instance.PuzzlePanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
        }

        
        // && binds tighter than ||. Spells are allowed in a normal level or a bonus level with
        // SpellEnabled, provided that either the player came from the map with a spell enabled in
        // the profile, or the level was launched directly with a debug spell enabled in the level
        // data.
        if ((null == RALSAVO_LevelBonus.Instance || RALSAVO_LevelBonus.Instance.SpellEnabled) &&
            (CYREVIO_Mgr.Profile.ComingFromMap && CYREVIO_Mgr.Profile.IsASpellEnabled() ||  
        	!CYREVIO_Mgr.Profile.ComingFromMap && RALSAVO_LevelData.Instance.IsADebugSpellEnabled()))
        {
            RALSAVO_SpellCastingBar.Instance.gameObject.active = true;
        }
        
        CYREVIO_Mgr.Cursor.showCursor = false;

        // Immediate dismissal of the HUD panels, so nothing shows during the intro.
        HUDFadeIn(true);

        // CustomUpdate ends with StopAllCoroutines, which also stops this loop, so in practice the
        // level sequence runs once per scene load.
        while (Application.isPlaying)
        {
            yield return StartCoroutine(CustomUpdate());
        }
    }

    //------------------------------------------------------------------//
    IEnumerator CustomUpdate()
    {
        //************* Events checking **************//
        StartCoroutine(CheckFogEventsCoroutine());

        // Tutorial mode skips the fog drop: the fog sits at its top altitude and is shown at once.
        if (_tutoMode)
        {
            VolumeFogEffect.Instance.FogAltitudeTop = _fogMaxDensity;
            VolumeFogEffect.Instance.ShowFogImmediately();
        }
        CYREVIO_Mgr.Music.Stop();

        //*********************** INTRO **************************//
        if (RALSAVO_LevelData.Instance.PlayIntro)
        {
            // During an intro the fog is first dropped to the bottom altitude. It is then raised
            // over 3 s after a delay: 2 s for RALSAVO_Boss_03, 4 s otherwise.
            _memory.GetComponent<RALSAVO_LifeBar>().Hide();
            // Boss path: the camera intro and the title run in parallel with the jingle and the
            // fog rise, and the sequence waits only for the boss spawn coroutine.
            if (RALSAVO_BasicBoss.Instance)
            {
            	VolumeFogEffect.Instance.FogAltitudeTop = _fogMinDensity;
				StartCoroutine(_camComponent.StartIntro());
				StartCoroutine(ShowTitleCouroutine());
            	
                // RALSAVO_Boss_03 also opens the scene's fog holes 10 s in, through OpenFogHoles.
                if (RALSAVO_BasicBoss.Instance is RALSAVO_Boss_03)
                {
                    CYREVIO_Mgr.Music.Play(_jingles[4], 0, true, false);
                    StartCoroutine(OpenFogHoles(10.0f));
                    StartCoroutine(InterpolateFogDensityCoroutine(0, _fogMaxDensity, 3, 2));
                }
                else
                {
                    CYREVIO_Mgr.Music.Play(_jingles[3], 0, true, false);
                    StartCoroutine(InterpolateFogDensityCoroutine(0, _fogMaxDensity, 3, 4));
                }
                
                yield return StartCoroutine(RALSAVO_BasicBoss.Instance.SpawnCoroutine(0));
            }
            else 
            {
				// No title and no fog drop in the tutorial scene, but the tutorial still plays the
				// camera intro and the first jingle.
				if (Application.loadedLevelName != "Level_Tuto")
            	{
            		VolumeFogEffect.Instance.FogAltitudeTop = _fogMinDensity;
					StartCoroutine(InterpolateFogDensityCoroutine(0, _fogMaxDensity, 3, 4));
            		StartCoroutine(ShowTitleCouroutine());
            	}
            	
				CYREVIO_Mgr.Music.Play(_jingles[0], 0, true, false);

				if (Application.loadedLevelName != "Level_Tuto")
            	{
                	// Outside the tutorial, the first vortex is launched 2 s in and the first
                	// paths are shown 8 s in, both running alongside the camera intro that this
                	// branch waits for.
                	StartCoroutine(RALSAVO_WavesSequencer.Instance.LaunchFirstVortex(2.0f));
                	StartCoroutine(RALSAVO_WavesSequencer.Instance.ShowFirstPathes(8.0f));
                }
				yield return StartCoroutine(_camComponent.StartIntro());
            }
        }

        // The pause menu becomes available only after the intro has finished.
        RALSAVO_MenuPause.Instance.DisableState = false;

        //*********************** UI INTRO/PREPARATION **************************//
        yield return StartCoroutine(IntroCoroutine());
        // IntroCoroutine either leaves _next set, so this returns at once, or clears it and starts
        // a boss intro or bonus explanation that calls Next when done.
        yield return StartCoroutine(NextCoroutine());
        
        _introPlayed = true;
        RALSAVO_WilliamLevel.Instance.Init();
        // Buttons are laid out only on bars that Start left active.
        if (RALSAVO_CompanionCreationBar.Instance.gameObject.active)
        {
            RALSAVO_CompanionCreationBar.Instance.PositionButtons();
        }
        if (RALSAVO_SpellCastingBar.Instance.gameObject.active)
        {
            RALSAVO_SpellCastingBar.Instance.PositionButtons();
        }

        // Affichage des barres de vie
        _memory.GetComponent<RALSAVO_LifeBar>().Show();

        //Démarrage des waves
        HUDFadeOut(false);
        // Gives the HUD bring-in half a second before gameplay starts.
        yield return new WaitForSeconds(0.5f);

        //*********************** GAMEPLAY START-UP/WAIT**************************//
        StartGameplay();
        // Keyboard shortcuts depend on the level: Surprise bonus levels get card keys, other bonus
        // types get none, and normal levels get companion and spell keys.
        if (RALSAVO_LevelBonus.Instance)
        {
            if (RALSAVO_LevelBonus.Instance.Type == LevelBonusType.Surprise)
            {
                StartCoroutine("CardsKeyInputCoroutine");
            }
        }
        else
        {
            StartCoroutine("KeyInputCoroutine");
        }
        
        // Gameplay lasts until Next: the last enemy removed after the waves end, ForgottenMemory,
        // or another Next caller.
        yield return StartCoroutine(NextCoroutine());
        // These coroutines were started by name, which is what lets them be stopped by name here;
        // stopping one that was never started is harmless.
        StopCoroutine("KeyInputCoroutine");
        StopCoroutine("CardsKeyInputCoroutine");
        _endLevelTime = Time.realtimeSinceStartup;
        // The level info is saved before the end sequence, once _endLevelTime is known.
        RALSAVO_LevelData.Instance.SaveLevelInfos();

        //*********************** ENDING/CLEANING**************************//
        RALSAVO_SpellCastingBar.Instance.OverlayPanel.deactivateAllOnDismiss = true;
        RALSAVO_CompanionCreationBar.Instance.OverlayPanel.deactivateAllOnDismiss = true;
        	
        // With this flag set, the dismiss started by HUDFadeIn below also deactivates the bars and
        // their overlays.
        RALSAVO_CompanionCreationBar.Instance.GetComponent<UIPanel>().deactivateAllOnDismiss = true;
        RALSAVO_SpellCastingBar.Instance.GetComponent<UIPanel>().deactivateAllOnDismiss = true;
        
        RALSAVO_SpellCastingBar.Instance.HideCooldowns();
        
        // Non-immediate dismissal of the HUD. It also resets any sped-up time scale to 1.
        HUDFadeIn(false);
        RALSAVO_Memory.Instance.HideLifeBar();
        CYREVIO_Mgr.Cursor.showCursor = false;
        RALSAVO_MenuPause.Instance.DisableState = true;
        RALSAVO_ModeSelector.Instance.Stop();

        // Parks the camera's micro transform out of the scene after 2 s while the ending
        // continues.
        StartCoroutine(StopMicroCoroutine());
        // Tutorial ending: it always plays as a win and never reads _winner.
        if (_tutoMode)
        {
	        CYREVIO_Mgr.Tips.Hide();
	        RALSAVO_ModeSelector.Instance.DisableDummies();
	        // Only the first killable vortex gets the camera move and the kill; when there is
	        // none, the ending goes straight to the jingle.
	        RALSAVO_Vortex[] lastVortex = GetActiveVortex();
	        if (lastVortex.Length > 0)
	        {
		        yield return StartCoroutine(_camComponent.GoToTarget(lastVortex[0].transform.position, 10f, 15f, false));
		        lastVortex[0].Kill();
	        }

	        CYREVIO_Mgr.Music.Play(_jingles[2], 0, true, false);
			yield return new WaitForSeconds(2f);
	        yield return StartCoroutine(_camComponent.StartOutro(5f));
	        _camComponent.Pause(true);
	        Win();
	        yield return new WaitForSeconds(4f);
			HideWinLoseMessage();
			yield return new WaitForSeconds(2f);
			

	        _ended = true;
	        // Win does not call Next, and the earlier NextCoroutine already used up the latch, so
	        // this waits for a fresh Next call.
	        yield return StartCoroutine(NextCoroutine());
	        // The puzzle picture ends in a Next, either directly or through the unlock-challenge
	        // dialog, which the following NextCoroutine consumes.
	        yield return StartCoroutine(DisplayPuzzlePictureCoroutine());
			yield return StartCoroutine(NextCoroutine());
	        yield return new WaitForSeconds(1f);
        }
        else {{
        
	        // Waits one frame after marking the level ended before the tutorials, dialogue and
	        // tips are stopped.
	        _ended = true;
	        yield return null;
	        StopAllTutos();
			CYREVIO_Mgr.Dialogue.Close();
	        CYREVIO_Mgr.Tips.Hide();
	        RALSAVO_ModeSelector.Instance.DisableDummies();
	        if (RALSAVO_LevelData.Instance.AudioSourceToMute)
	        {
	            RALSAVO_LevelData.Instance.AudioSourceToMute.mute = true;
	        }
	        RALSAVO_SpellManager.Instance.Stop();
	        // Win ending: freeze the memory, camera input and waves, then kill every shadow in
	        // sequence while the camera focuses on the boss or the last vortex.
	        if (_winner)
	        {
	            RALSAVO_Memory.Instance.Stop();
	            _camComponent.PauseActive = true;
	            HideLifebarOnCompanions();
	            RALSAVO_WavesSequencer.Instance.StopWaves();
	
	            // Not awaited: shadows die one after another over about 2 s while the camera
	            // moves.
	            StartCoroutine(KillAllShadows(0, 2, false)); //attention
	
	            if (RALSAVO_BasicBoss.Instance)
	            {
	                yield return StartCoroutine(_camComponent.GoToTarget(
	                    RALSAVO_BasicBoss.Instance.transform.position, 10f, 20f, true));
					
	                StartCoroutine(CYREVIO_Mgr.Music.FadeOut(0, 2, true));
	                // After the camera reaches the boss, music fades and the boss death starts;
	                // the fixed 5 s wait is the only pause before the remaining vortices are
	                // killed.
	                RALSAVO_BasicBoss.Instance.StartDeath();
	
	                yield return new WaitForSeconds(5.0f); //attention
					
	                // Every killable vortex is killed here, not only the first.
	                RALSAVO_Vortex[] lastVortex = GetActiveVortex();
	                for (int i = 0; i < lastVortex.Length; ++i)
	                {
	                    lastVortex[i].Kill();
	                }
	            }
	            else
	            {
	                //Ouverture du vortex
					RALSAVO_Vortex[] lastVortex = GetActiveVortex();
					
					// The camera moves to the first killable vortex before all of them are killed.
					// With none, only the 2 s wait below remains.
					if (lastVortex.Length > 0)
					{
						yield return StartCoroutine(_camComponent.GoToTarget(lastVortex[0].transform.position, 10f, 15f, false));
						
						for (int i = 0; i < lastVortex.Length; ++i)
						{
		                    lastVortex[i].Kill();
		                }
		            }
	                yield return new WaitForSeconds(2f);
	            }
	
				CYREVIO_Mgr.Music.Play(_jingles[2], 0, true, false);

				if (Application.loadedLevelName != "Level_Tuto")
				{
					// Outside the tutorial, the fog drops from its current altitude to the minimum
					// over 4 s, after a 4 s delay.
					StartCoroutine(InterpolateFogDensityCoroutine(VolumeFogEffect.Instance.FogAltitudeTop, _fogMinDensity, 4, 4));
				}

	            yield return StartCoroutine(_camComponent.StartOutro(10));
	
	            Win();
	            yield return new WaitForSeconds(4);
	
	            HideWinLoseMessage();
	            
	            // Reads the level state before EndOfWin changes it, so the boss end dialogue plays
	            // only on the first win, while the state is still Accessible.
	            if (RALSAVO_BasicBoss.Instance && CYREVIO_Mgr.Profile.GetCurrentLevelState() == LevelState.Accessible)
	            {
	                yield return new WaitForSeconds(1.5f);
	                yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(RALSAVO_BasicBoss.Instance.EndDialogue, true));
	            }
				
				// Calls Next and may then clear it again to start a video or picture that calls
				// Next itself; the NextCoroutine below waits for that.
				EndOfWin();
				
				if (RALSAVO_BasicBoss.Instance)
				{
		            // Boss levels get 4 s more before waiting.
		            yield return new WaitForSeconds(4.0f);
				}
	            
	            yield return StartCoroutine(NextCoroutine());
	        }
	        else
	        {           
	            // Lose ending: stop the memory, the boss, the waves and every shadow, then focus
	            // the camera on the memory while its light goes out.
	            RALSAVO_Memory.Instance.Stop();

	            if (RALSAVO_BasicBoss.Instance)
	            {
	               RALSAVO_BasicBoss.Instance.Stop();
	            }

	            _camComponent.PauseActive = true;
	            RALSAVO_WilliamLevel.Instance.LeaveMap();
	
	            StopAllShadows(0);
	            DisableAllCompanions();
	            // exceptBoss_ is true here, so the boss is frozen by StopAllShadows but not
	            // killed.
	            StartCoroutine(KillAllShadows(0, 2, true));
	            RALSAVO_WavesSequencer.Instance.StopWaves();
	
	            // The fog rises to its top altitude over 4 s, after a 4 s delay, while the camera
	            // moves to the memory.
	            StartCoroutine(InterpolateFogDensityCoroutine(VolumeFogEffect.Instance.FogAltitudeTop, _fogMaxDensity, 4, 4));
	            yield return StartCoroutine(_camComponent.GoToTarget(_memory.transform.position, 10, 15, false));
	            
	            _memory.GetComponent<RALSAVO_Memory>().Life = 0;
	            yield return new WaitForSeconds(2);
	            
	            CYREVIO_Mgr.Music.Play(_jingles[5], 0, true, false);
	            // Each companion is removed as killed, which raises the killed count and queues a
	            // fog removal for it.
	            LightOffAllCompanions();
	            // Static light zones are deleted 2 s in, while collect points and fireflies start
	            // shrinking at the same 2 s mark for 5 s.
	            StartCoroutine(KillAllLuminousElements(2));
	            StartCoroutine(ScaleLuminousElements(2, 5));
	            yield return StartCoroutine(_camComponent.GoToTarget(_memory.transform.position, 1 , 9, false));
	            
	            // Lose calls Next, so the NextCoroutine below returns at once once the message has
	            // shown for 4 s.
	            Lose();
				yield return new WaitForSeconds(4);
	            
	            HideWinLoseMessage();
	            yield return StartCoroutine(NextCoroutine());     
	        }
        }
        }
        
        CYREVIO_Mgr.Cursor.showCursor = false;
        StartCoroutine(CYREVIO_Mgr.Music.FadeOut(0, 2 , true));
        
        // The profile is saved only when the level was entered from the map.
        if (CYREVIO_Mgr.Profile && CYREVIO_Mgr.Profile.ComingFromMap)
        {
            CYREVIO_Mgr.ProfileSaver.Save();
        }

        yield return new WaitForSeconds(2);
        
        CYREVIO_Mgr.Music.Stop();
        StartCoroutine(CYREVIO_ColorFade.Instance.FadeOut(0f));
        // Pour finir le level, possibilitées : 
        // a) retour à la map
        if (CYREVIO_Mgr.Profile && CYREVIO_Mgr.Profile.ComingFromMap)
        {
            // Winning boss level 3 leads to the menus instead of the map.
            if (_winner && CYREVIO_Mgr.Profile.CurrentLevelType == LevelType.Boss && CYREVIO_Mgr.Profile.CurrentLevelNum == 3)
            {
                CYREVIO_Mgr.Game.LoadLevelAsync("Menus", false);
            }
            else
            {
                CYREVIO_Mgr.Game.LoadLevelAsync("Map", true);
            }
        }
        // b) replay du level(si appelé au tout début pour debug ou tuto par exemple)
        else
        {
            // A level launched directly reloads itself instead of returning to the map.
            CYREVIO_Mgr.Game.LoadLevelAsync(Application.loadedLevelName, true);
        }
        
        // Stops this behaviour's coroutines, including the loop in Start, while the asynchronous
        // load proceeds.
        StopAllCoroutines();
    }

    //------------------------------------------------------------------//
    public void Next()
    {
        // Sets the latch only; the next NextCoroutine check consumes it.
        _next = true;
    }

    //------------------------------------------------------------------//
    IEnumerator NextCoroutine()
    {
        // Polls once per frame. Only one waiter consumes each Next, because the flag is reset
        // right after the loop ends.
        while (_next == false)
        {
            yield return null;
        }
        _next = false;
    }

    //------------------------------------------------------------------//
    public void HUDFadeOut(bool immediate_)
    {
        // Shows the HUD: BringIn modes, with Back for immediate and Forward otherwise.
        UIPanelManager.SHOW_MODE sm = (immediate_) ?
            UIPanelManager.SHOW_MODE.BringInBack : UIPanelManager.SHOW_MODE.BringInForward;

        RALSAVO_CompanionCreationBar.Instance.GetComponent<UIPanel>().StartTransition(sm);
        RALSAVO_SpellCastingBar.Instance.GetComponent<UIPanel>().StartTransition(sm);
        _timerPanel.StartTransition(sm);
        _lightGaugePanel.StartTransition(sm);
        _cardsPanel.StartTransition(sm);
        _lifeBarBossPanel.StartTransition(sm);
        // The speed panel is brought in only while its component is enabled, and the progression
        // gauge never in the tutorial scene.
        if(_speedPanel.enabled)
        {
    		_speedPanel.StartTransition(sm);
        }
        if (Application.loadedLevelName != "Level_Tuto")
		{
			_progressionGaugePanel.StartTransition(sm);
		}
    }

    //------------------------------------------------------------------//
    public void HUDFadeIn(bool immediate_)
    {
        // Hides the HUD with Dismiss modes, with Back for immediate and Forward otherwise, and
        // dismisses every panel unconditionally.
        UIPanelManager.SHOW_MODE sm = (immediate_) ?
            UIPanelManager.SHOW_MODE.DismissBack : UIPanelManager.SHOW_MODE.DismissForward;

        RALSAVO_CompanionCreationBar.Instance.GetComponent<UIPanel>().StartTransition(sm);
        RALSAVO_SpellCastingBar.Instance.GetComponent<UIPanel>().StartTransition(sm);
        _timerPanel.StartTransition(sm);
        _lightGaugePanel.StartTransition(sm);
        _cardsPanel.StartTransition(sm);
        _progressionGaugePanel.StartTransition(sm);
        _lifeBarBossPanel.StartTransition(sm);
        _speedPanel.StartTransition(sm);
        // Any time scale above 1 is brought back to 1 whenever the HUD hides. Slowed time is left
        // as it is.
        if (Time.timeScale > 1f)
        {
            Time.timeScale = 1f;
        }
    }

    //------------------------------------------------------------------//
    IEnumerator IntroCoroutine()
    {
        // Defaults to passing straight through. Only boss and bonus levels entered from the map
        // clear the latch and make the next NextCoroutine wait.
        _next = true;
        
        if (CYREVIO_Mgr.Profile && CYREVIO_Mgr.Profile.ComingFromMap)
        {
            switch (CYREVIO_Mgr.Profile.GetLevelState(
                CYREVIO_Mgr.Profile.CurrentLevelType,
                CYREVIO_Mgr.Profile.CurrentLevelNum))
            {
                case LevelState.Accessible:
                    switch (CYREVIO_Mgr.Profile.CurrentLevelType)
                    {
                        case LevelType.Level:
                            //Rien à part, l'intro des waves
                            break;

                        case LevelType.Boss:
                            // The boss intro is awaited and ends with Next, so the following
                            // NextCoroutine returns right away.
                            _next = false;
                            //Le message d'intro
                            yield return StartCoroutine(DisplayBossIntroCoroutine());
                            break;

                        case LevelType.Bonus:
                            // Not awaited: the bonus explanation dialog calls Next from its OK
                            // button, and NextCoroutine waits for that.
                            _next = false;
                            //Message d'intro pour le niveau bonus
                            StartCoroutine(DisplayBonusExplanationsCoroutine());
                            break;
                    }
                    break;

                // Won and HugeWon replay the same intros as Accessible. No other level state gets
                // a case, so _next stays set.
                case LevelState.Won:
                case LevelState.HugeWon:
                    switch (CYREVIO_Mgr.Profile.CurrentLevelType)
                    {
                        case LevelType.Level:
                            break;

                        case LevelType.Boss:
                            _next = false;
                            yield return StartCoroutine(DisplayBossIntroCoroutine());
                            break;

                        case LevelType.Bonus:
                            _next = false;
                            StartCoroutine(DisplayBonusExplanationsCoroutine());
                            break;
                    }
                    break;
            }
        }        
    }

    //------------------------------------------------------------------//
    void Win()
    {
        // Tells the level's William object about the win when one exists, then shows the message
        // and moves challenges to the end-of-level context.
        if (RALSAVO_WilliamLevel.Instance)
        {
            RALSAVO_WilliamLevel.Instance.Win();
        }
        
        ShowWinMessage();
        RALSAVO_ChallengeManager.Instance.UpdateContext(ChallengeContext.EndOfLevel);
    }
    
    //------------------------------------------------------------------//
    void EndOfWin()
    {
        // Sets the latch first. A branch below that starts a video or picture clears it again, and
        // that coroutine calls Next when it finishes.
        Next();
        
        if (CYREVIO_Mgr.Profile && CYREVIO_Mgr.Profile.ComingFromMap)
        {
            switch (CYREVIO_Mgr.Profile.GetLevelState(
                CYREVIO_Mgr.Profile.CurrentLevelType,
                CYREVIO_Mgr.Profile.CurrentLevelNum))
            {
                case LevelState.Accessible:
                    
                    // The first win of an accessible level stores JustWon before the type-specific
                    // reward runs.
                    CYREVIO_Mgr.Profile.SetLevelState(CYREVIO_Mgr.Profile.CurrentLevelType, CYREVIO_Mgr.Profile.CurrentLevelNum, LevelState.JustWon);
                    switch (CYREVIO_Mgr.Profile.CurrentLevelType)
                    {
                        case LevelType.Level:
                            _next = false;
                            StartCoroutine(DisplayPuzzlePictureCoroutine());
                            break;

                        case LevelType.Boss:
                            // Boss levels also check challenge 12 and play the boss memory video
                            // without skipping.
                            CYREVIO_Mgr.Profile.SetLevelState(CYREVIO_Mgr.Profile.CurrentLevelType, CYREVIO_Mgr.Profile.CurrentLevelNum, LevelState.JustWon);
                            RALSAVO_ChallengeManager.Instance.Challenges[12].Check();
                            _next = false;
            	            StartCoroutine(DisplayBossVideoCoroutine(false));
                            break;

                        case LevelType.Bonus:
                            // A first bonus win enables bonus packs when a bonus component exists;
                            // _next stays set.
                            if (RALSAVO_LevelBonus.Instance)
                            {
                                RALSAVO_LevelBonus.Instance.EnableBonusPacks();
                            }
                            break;
                    }
                    break;
                case LevelState.Won:
                    switch (CYREVIO_Mgr.Profile.CurrentLevelType)
                        {
                            case LevelType.Level:
                            	// A second win of a normal level stores JustHugeWon and plays the
                            	// next sharpness video; a repeated boss win plays its video
                            	// skippable.
                            	CYREVIO_Mgr.Profile.SetLevelState(CYREVIO_Mgr.Profile.CurrentLevelType, CYREVIO_Mgr.Profile.CurrentLevelNum, LevelState.JustHugeWon);
                                _next = false;
                                StartCoroutine(DisplaySharpnessVideoCoroutine());
                                break;

                            case LevelType.Boss:
                                _next = false;
                                StartCoroutine(DisplayBossVideoCoroutine(true));
                                break;

                            case LevelType.Bonus:
                                break;
                        }
                    break;
            }
        }
    }

    //------------------------------------------------------------------//
    void Lose()
    {
        // Calls Next itself, so the ending's following NextCoroutine passes at once.
        if (RALSAVO_WilliamLevel.Instance)
        {
            RALSAVO_WilliamLevel.Instance.Lose();
        }

        ShowLoseMessage();
        Next();
    }

    //------------------------------------------------------------------//
    public void Pause()
    {
    	// Mutes audio, freezes scaled time, locks UI input and pauses the camera; UnPause undoes
    	// each step.
    	AudioListener.volume = 0;
		Time.timeScale = 0.0f;
		UIManager.instance.LockInput();
        _camComponent.Pause(true);
    }

    //------------------------------------------------------------------//
    public void UnPause()
    {
    	// Restores a time scale of 1 whatever it was before, so a sped-up game returns to normal
    	// speed.
    	AudioListener.volume = 1;
		Time.timeScale = 1.0f;
		UIManager.instance.UnlockInput();
        _camComponent.Pause(false);
    }
    
    //------------------------------------------------------------------//
    void ShowWinMessage()
    {
        // The message text depends only on whether the scene is a bonus level, and then the panel
        // is brought in.
        if (RALSAVO_LevelBonus.Instance != null)
        {
            _youWinPanel.GetComponentInChildren<SpriteText>().Text = CYREVIO_LocalizationManager.Translate("MENU_ID091");
        }
        else
        {
            _youWinPanel.GetComponentInChildren<SpriteText>().Text = CYREVIO_LocalizationManager.Translate("MENU_ID083");
        }
        _youWinPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
    }

    //------------------------------------------------------------------//
    void ShowLoseMessage()
    {
        if (RALSAVO_LevelBonus.Instance != null)
        {
            _youLosePanel.GetComponentInChildren<SpriteText>().Text = CYREVIO_LocalizationManager.Translate("MENU_ID092");
            
        }
        else
        {
            _youLosePanel.GetComponentInChildren<SpriteText>().Text = CYREVIO_LocalizationManager.Translate("MENU_ID084");
        }

        _youLosePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
    }

    //------------------------------------------------------------------//
    void HideWinLoseMessage()
    {
        // Both panels are dismissed, whichever one was shown.
        _youWinPanel.Dismiss();
        _youLosePanel.Dismiss();
    }
    //------------------------------------------------------------------//
    IEnumerator DisplayPuzzlePictureCoroutine()
    {
        // A 3 s fade to white, then the puzzle panel shows for 5 s. The jingle depends on whether
        // the first tutorial has already been played.
        yield return StartCoroutine(CYREVIO_ColorFade.Instance.FadeIn(Color.white, 3));
        if (CYREVIO_Mgr.Profile.FirstTutoPlayed)
        {
		    CYREVIO_Mgr.Music.Play(_jingles[6], 0, true, false);
        }
        else
        {
            CYREVIO_Mgr.Music.Play(_jingles[8], 0, true, false);
            
        }
        
        if (RALSAVO_LevelData.Instance.PuzzlePanel)
        {
        	RALSAVO_LevelData.Instance.PuzzlePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
        yield return new WaitForSeconds(5);
        if (RALSAVO_LevelData.Instance.PuzzlePanel)
        {
        	RALSAVO_LevelData.Instance.PuzzlePanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
        }
		yield return new WaitForSeconds(1.5f);
        
        // After the first tutorial, the unlock-challenge dialog produces the Next. On the very
        // first run, the tutorial is marked as played and Next is called directly.
        if (CYREVIO_Mgr.Profile.FirstTutoPlayed)
        {
        	StartCoroutine(DisplayUnlockChallengeCoroutine());
        }
        else
        {
			CYREVIO_Mgr.Profile.FirstTutoPlayed = true;
			if (CYREVIO_Mgr.Profile.ShopTutoPlayed)
			{
				// The shop point is granted only once the shop tutorial has been played.
				CYREVIO_Mgr.Profile.ShopPoint = true;
			}
            Next();
        }
    }
    
    //------------------------------------------------------------------//
    IEnumerator DisplayUnlockChallengeCoroutine()
    {
        yield return StartCoroutine(CYREVIO_ColorFade.Instance.FadeToColor(Color.black, 1.5f));
        // The OK button calls DisplayShopPoint, which hides the box and later calls Next; the
        // cursor is shown so the button can be clicked.
        CYREVIO_Mgr.DialogBox.ShowDialogBox(CYREVIO_DialogBoxManager.DBType.OK, CYREVIO_DialogBoxManager.DBSize.Small, "MENU_ID046",
            new EZValueChangedDelegate(DisplayShopPoint));
        CYREVIO_Mgr.Cursor.showCursor = true;
    }
    
    //------------------------------------------------------------------//
    void DisplayShopPoint(IUIObject obj_)
    {
        CYREVIO_Mgr.DialogBox.HideDialogBox();
        StartCoroutine(DisplayShopPointCoroutine());
    }
    
    //------------------------------------------------------------------//
    IEnumerator DisplayShopPointCoroutine()
    {
        // Waits for the dialog box to finish its hide transition before granting the shop point
        // and releasing the latch.
        yield return StartCoroutine(CYREVIO_Mgr.DialogBox.WaitTransitioningCoroutine());
        if (CYREVIO_Mgr.Profile.ShopTutoPlayed)
        {
            CYREVIO_Mgr.Profile.ShopPoint = true;
        }
        Next();   
    }
    
    //------------------------------------------------------------------//
    IEnumerator DisplaySharpnessVideoCoroutine()
    {
        // The counter is raised first, so the video played is the newly unlocked one. For example,
        // a count of 3 after the increment loads Souvenir_Bonus03.
        CYREVIO_Mgr.Profile.UnlockedSharpnessPictures++;
        yield return new WaitForSeconds(1);
        yield return StartCoroutine(CYREVIO_ColorFade.Instance.FadeIn(Color.black, 1.5f));
        yield return StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay(
            "Souvenir_Bonus" + CYREVIO_Mgr.Profile.UnlockedSharpnessPictures.ToString("00"), false, false, true));
        if (CYREVIO_Mgr.Profile.ShopTutoPlayed)
        {
            CYREVIO_Mgr.Profile.ShopPoint = true;
        }
        Next();    
    }
    
    //------------------------------------------------------------------//
    IEnumerator DisplayBossVideoCoroutine(bool skipable_)
    {
        CYREVIO_Mgr.Cursor.showCursor = false;
        yield return StartCoroutine(CYREVIO_ColorFade.Instance.FadeIn(Color.black, 1));
        // Levels 1 and 2 play their memory video and call Next. Level 3 goes on to the end
        // sequence, which calls Next after the credits. Any other number plays nothing here and
        // calls no Next.
        switch (CYREVIO_Mgr.Profile.CurrentLevelNum)
        {
            case 1:
                //souvenir boss univers 1
                yield return StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay("Shado_Souvenir_Univers01", false, skipable_, true));
                Next();
                break;
                
            case 2:
                //souvenir boss univers 2
                yield return StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay("Shado_Souvenir_Univers02", false, skipable_, true));
                Next();
                break;
                
            case 3:
                //souvenir boss univers 3
                yield return StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay("Shado_Souvenir_Univers03", false, skipable_, true));
                // The fade colour is set to white before the end picture sequence takes over.
                CYREVIO_ColorFade.Instance.SetColor(Color.white);
                StartCoroutine(DisplayEndSharpnessPictureCoroutine());
                break;
        }
        
    }

    //------------------------------------------------------------------//
    IEnumerator DisplayEndSharpnessPictureCoroutine()
    {
        CYREVIO_Mgr.Cursor.showCursor = false;
	    CYREVIO_Mgr.Music.Play(_jingles[7], 0, true, false);
		yield return StartCoroutine(CYREVIO_ColorFade.Instance.FadeToColor(Color.white, 1.5f));
		if (RALSAVO_LevelData.Instance.PuzzlePanel)
        {
        	RALSAVO_LevelData.Instance.PuzzlePanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        }
        yield return new WaitForSeconds(2);
        // Thresholds on the unlocked picture count: 6 or fewer, 7 to 14, or 15 and more. For
        // example, a count of 10 picks the middle subtitle and later SCENE_FIN_MIDDLE.
        if (CYREVIO_Mgr.Profile._nbUnlockedSharpnessPictures <= 6)
        {
            CYREVIO_Mgr.Subtitle.PlaySimple("cine_id036", 0, true, TypeOfOffset.Low);
        }
        else if (CYREVIO_Mgr.Profile._nbUnlockedSharpnessPictures < 15)
        {
            CYREVIO_Mgr.Subtitle.PlaySimple("cine_id037", 0, true, TypeOfOffset.Low);
        }
        else
        {
            CYREVIO_Mgr.Subtitle.PlaySimple("cine_id038", 0, true, TypeOfOffset.Low);
        }
    
	    yield return new WaitForSeconds(5);
	    if (RALSAVO_LevelData.Instance.PuzzlePanel)
        {
        	RALSAVO_LevelData.Instance.PuzzlePanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
        }
    	yield return new WaitForSeconds(2);
		yield return StartCoroutine(CYREVIO_ColorFade.Instance.FadeToColor(Color.black, 1.5f));
        if (CYREVIO_Mgr.Profile._nbUnlockedSharpnessPictures <= 6)
        {
            yield return StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay("SCENE_FIN_LOSE", false, false, false));
        }
        else if (CYREVIO_Mgr.Profile._nbUnlockedSharpnessPictures < 15)
        {
            yield return StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay("SCENE_FIN_MIDDLE", false, false, false));
        }
        else
        {
            yield return StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay("SCENE_FIN_WIN", false, false, false));
        }
        yield return new WaitForSeconds(0.5f);
        // Below 15 pictures, a dialog must be confirmed before the credits; at 15 or more, the
        // credits start directly with a null sender.
        if (CYREVIO_Mgr.Profile._nbUnlockedSharpnessPictures < 15)
        {
            CYREVIO_Mgr.Cursor.showCursor = true;
            CYREVIO_Mgr.DialogBox.ShowDialogBox(CYREVIO_DialogBoxManager.DBType.OK,
                                            CYREVIO_DialogBoxManager.DBSize.Big,
                                            "MENU_ID058",
                                            new EZValueChangedDelegate(DisplayCredits));
        }
        else
        {
            DisplayCredits(null);
        }
    }

    //------------------------------------------------------------------//
    void DisplayCredits(IUIObject obj_)
    {
        // Hides the cursor and any dialog box, then starts the credits.
        CYREVIO_Mgr.Cursor.showCursor = false;
        CYREVIO_Mgr.DialogBox.HideDialogBox();
        StartCoroutine(DisplayCreditsCoroutine());
    }
    
    //------------------------------------------------------------------//
    IEnumerator DisplayCreditsCoroutine()
    {
        yield return new WaitForSeconds(1.5f);
        
        yield return StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay("Shado_Credits", false, true, false));
        
        // After the credits have played (they can be skipped), challenge 11 is checked and Next
        // releases the ending.
        RALSAVO_ChallengeManager.Instance.Challenges[11].Check();
        Next();
    }
    
    //------------------------------------------------------------------//
    IEnumerator DisplayBossIntroCoroutine()
    {
        // Waits for the boss's own intro, then releases the latch that IntroCoroutine cleared.
        yield return StartCoroutine(RALSAVO_BasicBoss.Instance.IntroCoroutine());
        Next();
    }
    
    //------------------------------------------------------------------//
    IEnumerator DisplayBonusExplanationsCoroutine()
    {
        CYREVIO_Mgr.Cursor.showCursor = true;
        yield return new WaitForSeconds(0.5f);
        // An even bonus level number shows one pair of text IDs and an odd number shows the other.
        // Both end in Next(IUIObject) when OK is pressed.
        if (CYREVIO_Mgr.Profile.CurrentLevelNum % 2 == 0)
        {
            CYREVIO_Mgr.DialogBox.ShowAlternateDialogBox(CYREVIO_DialogBoxManager.DBType.OK,
                                            CYREVIO_DialogBoxManager.DBSize.Big,
                                            "MENU_ID085",
                                            "MENU_ID087",
                                            new EZValueChangedDelegate(Next));
        }
        else
        {
            CYREVIO_Mgr.DialogBox.ShowAlternateDialogBox(CYREVIO_DialogBoxManager.DBType.OK,
                                            CYREVIO_DialogBoxManager.DBSize.Big,
                                            "MENU_ID089",
                                            "MENU_ID090",
                                            new EZValueChangedDelegate(Next));
        }
    }

    //------------------------------------------------------------------//
    RALSAVO_Vortex[] GetActiveVortex()
    {
        // Searches the whole scene, not a registry, and keeps only the vortices that report
        // CanBeKilled. It returns an empty array when none do.
        List<RALSAVO_Vortex> ret = new List<RALSAVO_Vortex>();
        RALSAVO_Vortex[] allVortex = (RALSAVO_Vortex[])FindObjectsOfType(typeof(RALSAVO_Vortex));
        foreach (RALSAVO_Vortex sov in allVortex)
        {
            if (sov.CanBeKilled)
            {
                ret.Add(sov);
            }
        }
        return ret.ToArray();
    }

    //------------------------------------------------------------------//
    void Next(IUIObject obj_)
    {
        // Dialog-button form of Next: it hides the dialog box before releasing the latch.
        CYREVIO_Mgr.DialogBox.HideDialogBox();
        Next();
    }

    //------------------------------------------------------------------//
    void CameraStartIntro()
    {
        _camComponent.StartIntro();
    }

    //------------------------------------------------------------------//
    void StartGameplay()
    {
        // Gameplay time counts from here, on the real-time clock, so pauses and time-scale changes
        // are included.
        _startLevelTime = Time.realtimeSinceStartup;
        _camComponent.StartGameplay();

        // Tutorials whose objects were destroyed are skipped.
        foreach (RALSAVO_BaseTuto bct in _tutorials)
        {
            if (bct)
            {
                bct.Launch();
            }
        }
        CYREVIO_Mgr.Cursor.showCursor = true;
        CYREVIO_Mgr.Music.Play(RALSAVO_LevelData.Instance.StartMusicId, 0, true, true);
    	// Waves always start; the blizzard, bonus and boss are launched only when their instances
    	// exist.
    	RALSAVO_WavesSequencer.Instance.Launch();
        if (RALSAVO_BlizzardSequencer.Instance)
        {
        	RALSAVO_BlizzardSequencer.Instance.Launch();
        }
        if (RALSAVO_LevelBonus.Instance)
        {
            RALSAVO_LevelBonus.Instance.Launch();
        }
        if (RALSAVO_BasicBoss.Instance)
        {
            RALSAVO_BasicBoss.Instance.Launch();
        }
    }
    
    
    //***** summon handling *****//
    static bool isNull(MonoBehaviour p)
    {
        // Uses Unity's overloaded comparison, so destroyed components also count as null for the
        // RemoveAll calls.
        return null == p;
    }
    
    //------------------------------------------------------------------//
    IEnumerator ShowTitleCouroutine()
    {
        // Only for map runs outside the tutorial; otherwise the coroutine ends at once.
        if (CYREVIO_Mgr.Profile.ComingFromMap && Application.loadedLevelName != "Level_Tuto")
        {
		yield return new WaitForSeconds (1.5f);

		// The title index depends on the level type. For example, boss 2 gives 22, bonus 3 gives
		// 17, and normal level 1 gives 0.
		int titleIdx = 0;
		switch (CYREVIO_Mgr.Profile.CurrentLevelType) 
		{
		case LevelType.Boss:
			titleIdx = CYREVIO_Mgr.Profile.CurrentLevelNum + 20;
			break;
		case LevelType.Bonus:
			titleIdx = CYREVIO_Mgr.Profile.CurrentLevelNum + 14;
			break;
		default:
			titleIdx = CYREVIO_Mgr.Profile.CurrentLevelNum - 1;
			break;
		}

		string levelNameId = RALSAVO_GlobalEnums.LEVEL_NAME[titleIdx];
		SpriteText spt = _titlePanel.GetComponentInChildren<SpriteText> ();
		spt.textId = levelNameId;
		spt.Text = spt.Text;
		// Challenge mode on a normal level shows the hard-mode title 1.5 s after the main title,
		// and both are dismissed together 3.5 s later. Otherwise the title stays 5 s.
		if (CYREVIO_Mgr.Profile.ChallengeModeActivated && RALSAVO_LevelBonus.Instance == null && 
			RALSAVO_BasicBoss.Instance == null)
		{
			spt = _hardTitlePanel.GetComponentInChildren<SpriteText> ();
			spt.Text = _colorTag + CYREVIO_LocalizationManager.Translate("MENU_ID011");
			_titlePanel.BringIn();
			yield return new WaitForSeconds (1.5f);
			_hardTitlePanel.BringIn();
			yield return new WaitForSeconds (3.5f);
			_titlePanel.Dismiss();
			_hardTitlePanel.Dismiss();
        }
        else
        {
			_titlePanel.BringIn();
			yield return new WaitForSeconds(5);
			_titlePanel.Dismiss();
        }
        }
    }

    //------------------------------------------------------------------//
    public void AddTutorial(RALSAVO_BaseTuto tuto_)
    {
        _tutorials.Add(tuto_);
    }

    //------------------------------------------------------------------//
    public void AddShadowToList(RALSAVO_BasicShadow ralsavo_)
    {
        _enemiesList.Add(ralsavo_);
    }

    //------------------------------------------------------------------//
    public void RemoveShadowFromList(RALSAVO_BasicShadow ralsavo_)
    {
        // Every removal counts as a kill, both for the level and for the profile total, before the
        // waves are revalidated.
        _nbKilledShadows++;
        CYREVIO_Mgr.Profile.TotalNbOfKilledShadows++;
        _enemiesList.Remove(ralsavo_);
        RALSAVO_WavesSequencer.Instance.ValidateExistingWaves();
        CYREVIO_Mgr.Challenge.Challenges[22].Progress();
        // Also purges entries whose objects were destroyed without being removed.
        _enemiesList.RemoveAll(isNull);
        
        // The level's gameplay phase ends when no enemies remain and the sequencer reports the end
        // of waves.
        if (_enemiesList.Count <= 0 && RALSAVO_WavesSequencer.Instance.EndOfWaves)
        {
            Next();
        }
    }

    //------------------------------------------------------------------//
    public void AddCompanionToLevel(RALSAVO_BasicCompanion bco_)
    {
        // Called at placement, before the companion is active. It counts the placement per type
        // and queues its fog light as an addition.
        _nbLaidCompanions ++;
        _nbCompanions[(int)bco_.Type] ++;
        AddToFogChangeList(bco_, false);
    }
    
    //------------------------------------------------------------------//
    /// <summary>
    /// Appellée quand le companion a fini de spawner et peut commencer sa "vie solitaire" (^_^)
    /// </summary>
    /// <param name="bco_">Bco.</param>
    public void AddCompanionToActiveList(RALSAVO_BasicCompanion bco_)
    {
        // Called once spawning is done. Only from here is the companion in the active list, and
        // CompanionBuilt is raised with it.
        _companionsList.Add(bco_);
        CompanionBuilt(bco_);
    }

    //------------------------------------------------------------------//
    public void RemoveCompanionFromList(RALSAVO_BasicCompanion bco_, bool killed_)
    {
        // killed_ separates deaths, which are counted and reported to the challenge manager, from
        // sales, which are only counted.
        if (killed_)
        {
            _nbKilledCompanions ++;
            CYREVIO_Mgr.Challenge.RemoveCompanion(bco_.Type);
        }
        else
        {
            _nbSelledCompanions ++;
        }
        _companionsList.Remove(bco_);
        _companionsList.RemoveAll(isNull);
        // The removal is queued with modifyOrRemove_ set, so the next fog dispatch carries the
        // flag.
        AddToFogChangeList(bco_, true);       
    }
    
    //------------------------------------------------------------------//
    private static bool FindSonar(RALSAVO_BasicCompanion comp_)
    {
        if (comp_ is RALSAVO_Sonar)
        {
            return true;
        }
        return false;
    }
    
    //------------------------------------------------------------------//
    public void CheckSonarTarget()
    {
        // When the level has a focus target and no active companion is a RALSAVO_Sonar, the target
        // is killed and cleared.
        if (RALSAVO_LevelData.Instance.TargetToFocus)
        {
            List<RALSAVO_BasicCompanion> list = _companionsList.FindAll(FindSonar);
            if (list.Count == 0)
            {
                RALSAVO_LevelData.Instance.TargetToFocus.KillSonarTarget();
                RALSAVO_LevelData.Instance.TargetToFocus = null;
            }
        }
    }

    //------------------------------------------------------------------//
    public void AddFireflyToList(RALSAVO_Firefly ralsavo_)
    {
        _firefliesList.Add(ralsavo_);
    }

    //------------------------------------------------------------------//
    public void RemoveFireflyFromList(RALSAVO_Firefly ralsavo_)
    {
        _firefliesList.Remove(ralsavo_);
    }

    //------------------------------------------------------------------//
    public void AddCollectPointToList(RALSAVO_Collect ralsavo_)
    {
        _collectPointsList.Add(ralsavo_);
    }

    //------------------------------------------------------------------//
    public void AddAmplifierToDict(RALSAVO_Amplifier ralsavo_)
    {
        // Example: with GridSizeZ 20, cell (3, 5) gives key 65. Keys stay distinct while PosY is
        // within 0..GridSizeZ-1. Dictionary.Add throws if the cell already holds an amplifier.
        _amplifiersDict.Add(ralsavo_.PosX * RALSAVO_GridController.Instance.GridSizeZ + ralsavo_.PosY, ralsavo_);
    }
    
    //------------------------------------------------------------------//
    public RALSAVO_Amplifier GetAmplifierFromDict(int posX, int posY)
    {
        RALSAVO_Amplifier ret;
        // Returns null for an empty cell instead of throwing.
        if (_amplifiersDict.TryGetValue(posX * RALSAVO_GridController.Instance.GridSizeZ + posY, out ret))
        {
            return ret;
        }
        return null;
    }

    //------------------------------------------------------------------//
    public void RemoveAmplifierFromDict(RALSAVO_Amplifier ralsavo_)
    {
        _amplifiersDict.Remove(ralsavo_.PosX * RALSAVO_GridController.Instance.GridSizeZ + ralsavo_.PosY);
    }
    
    //------------------------------------------------------------------//
    public void AddToFogChangeList(RALSAVO_IFogInteractor fogI_, bool modifyOrRemove_)
    {
        // The flag is sticky: once one removal is queued, the whole batch is dispatched with true,
        // even if additions are queued afterwards.
        if (modifyOrRemove_)
        {
            _fogModifyOrRemove = true;
        }
        _fogChangeList.Add(fogI_);
    } 

    //------------------------------------------------------------------//
    public void ForgottenMemory()
    {
        // Marks the level lost and releases the gameplay wait, so CustomUpdate takes the lose
        // branch.
        _winner = false;
        Next();
    }

    //------------------------------------------------------------------//
    public bool SpendResources(int type_, int level_)
    {
        // level_ 0 reads the first-level table, and any other value the second. For example, with
        // 50 resources and a cost of 30, 20 remain and the method returns true; with a cost of 60,
        // nothing changes and it returns false.
        int resourcesNeeded;
        if (level_ == 0)
        {
            resourcesNeeded = _evolutionPrizesLvl1[type_];
        }
        else
        {
            resourcesNeeded = _evolutionPrizesLvl2[type_];
        }
        if (resourcesNeeded <= _resources)
        {
            _resources -= resourcesNeeded;
            return true;
        }
        return false;
    }
    //--------------------- CHECKS -------------------//
    IEnumerator CheckFogEventsCoroutine()
    {
        // Started at the top of CustomUpdate and never stopped until StopAllCoroutines, so it
        // dispatches at most one batch per frame for the whole level.
        while (true)
        {
            if (_fogChangeList.Count > 0)
            {
                // Handlers get a copy of the queue, so clearing the queue afterwards does not
                // empty the list they received.
                _transitChangeFogList = _fogChangeList.GetRange(0, _fogChangeList.Count);
                // Example: one companion placed and one sold in the same frame produce a single
                // event with both entries and the flag set to true.
                FogCompanionListChanged(ref _transitChangeFogList, _fogModifyOrRemove);
                _fogModifyOrRemove = false;
                _fogChangeList.Clear();
            }
            yield return null;
        }
    }
    
    //--------------------------------------------------------------//
    private void DetermineStaticLightedObjects()
    {
        GameObject[] fireflies = GameObject.FindGameObjectsWithTag("Firefly");
        GameObject[] collecPoints = GameObject.FindGameObjectsWithTag("CollectPoint");
        _memory = GameObject.FindGameObjectWithTag("Memory");
        
        RALSAVO_IFogInteractor fogComponent;
        // Firefly entries are appended whether or not the component was found, unlike collect
        // points and the memory, so this list can hold nulls.
        if (fireflies != null)
        {
            foreach (GameObject go in fireflies)
            {
                fogComponent = (RALSAVO_IFogInteractor) go.GetComponent(typeof(RALSAVO_IFogInteractor));

                if (fogComponent == null)
                {
                    Debug.Log("Il n'a pas de script Firefly sur l'objet tagge Firefly");
                }
                
                 _fogStaticLightZones.Add(fogComponent);
            }
        }

        if (collecPoints != null && collecPoints.Length > 0)
        {
            // The collect range comes from the first collect point's light zone world scale on x,
            // and applies to every collect point.
            _collectRange = collecPoints[0].GetComponentInChildren<RALSAVO_LightZone>().transform.lossyScale.x;
            foreach (GameObject go in collecPoints)
            {
                fogComponent = (RALSAVO_IFogInteractor) go.GetComponent(typeof(RALSAVO_IFogInteractor));

                if (fogComponent == null)
                {
                    Debug.Log("Il n'a pas de script Collect sur l'objet tagge CollectPoint");
                }
                else
                {
                    _fogStaticLightZones.Add(fogComponent);
                }
            }
        }
        // A Memory-tagged object must exist; its fog interactor is added only if present.
        fogComponent = (RALSAVO_IFogInteractor) _memory.GetComponent(typeof(RALSAVO_IFogInteractor));
        
        if (fogComponent == null)
        {
            Debug.Log("Il n'a pas de script Memory sur l'objet tagge Memory");
        }
        else
        {
            _fogStaticLightZones.Add(fogComponent);
        }
    }

    //------------------------------------------------------------------//
    public static float GetLightRangeFromTaggedObject(GameObject obj_)
    {
        // Only direct children are checked, and the first one tagged Light supplies its local x
        // scale as the range. With none, it logs a warning and returns 0.
        foreach (Transform childTransform in obj_.transform)
        {
            if (childTransform.CompareTag("Light"))
            {
                Vector3 temp = childTransform.localScale;
                return temp.x;
            }
        }
        Debug.LogWarning("L'objet " + obj_.name + " n'a pas un range de light coherent");
        return 0;
    }

    //------------------------------------------------------------------//
    IEnumerator CheatingCoroutine()
    {
        // Polls keys every frame. Right Control combinations can end the level (as a win or by
        // forgetting the memory, both of which leave the loop), add 100 light or energy, or unlock
        // features. The keypad keys change the time scale and Page Up/Down change quality.
        while (true)
        {
            if (Input.GetKeyUp(KeyCode.Keypad6) && Input.GetKey(KeyCode.RightControl))
            {
                Next();
                break;
            }
            //FORGOT MEMORY
            else if (Input.GetKeyDown(KeyCode.Keypad4) && Input.GetKey(KeyCode.RightControl))
            {
                ForgottenMemory();
                break;            
            }
            else if (Input.GetKeyUp(KeyCode.Keypad2) && Input.GetKey(KeyCode.RightControl))
            {
                LightResources += 100;
            }
            else if (Input.GetKeyUp(KeyCode.Keypad3) && Input.GetKey(KeyCode.RightControl))
            {
                Energy += 100;
            }
            else if (Input.GetKeyUp(KeyCode.Keypad1) && Input.GetKey(KeyCode.RightControl))
            {
                UnlockFeatureCheat = true;
            }
            else if (Input.GetKeyUp(KeyCode.Keypad9))
            {
                // The time scale doubles up to a cap of 16, for example 1, 2, 4, 8, 16, 16; the
                // opposite key halves it down to a floor of 0.1.
                Time.timeScale *= 2;
                if (Time.timeScale > 16)
                {
                    Time.timeScale = 16;
                }
            }
            else if (Input.GetKeyUp(KeyCode.Keypad7))
            {
                Time.timeScale *= 0.5f;
                if (Time.timeScale < 0.1f)
                {
                    Time.timeScale = 0.1f;
                }
            }
            else if (Input.GetKeyUp(KeyCode.KeypadMultiply))
            {
                Time.timeScale = 1.0f;
            }
            else if (Input.GetKeyUp(KeyCode.PageDown))
            {
                // Quality changes apply only when an FPS counter exists in the scene, and the fog
                // then refreshes its quality.
                CYREVIO_FPSCounter fpsCounter = (CYREVIO_FPSCounter) FindObjectOfType(typeof(CYREVIO_FPSCounter));
                if(fpsCounter)
                {
                    QualitySettings.DecreaseLevel();
                    fpsCounter.Quality = QualitySettings.GetQualityLevel();
                    VolumeFogEffect.Instance.UpdateQuality();
                }
            }
            else if (Input.GetKeyUp(KeyCode.PageUp))
            {
                CYREVIO_FPSCounter fpsCounter = (CYREVIO_FPSCounter) FindObjectOfType(typeof(CYREVIO_FPSCounter));
                if(fpsCounter)
                {
                    QualitySettings.IncreaseLevel();
                    VolumeFogEffect.Instance.UpdateQuality();
                    fpsCounter.Quality = QualitySettings.GetQualityLevel();
                }
            }
            
            yield return null;
        }
        
    }
    
    //------------------------------------------------------------------//
    IEnumerator KeyInputCoroutine()
    {
        // One shortcut per frame at most, because the checks form an else-if chain. Each companion
        // key works only when that companion's profile level is above 0, and each spell key only
        // when that spell is enabled; the button index matches the profile index it checks.
        while (true)
        {
            if (Input.GetButtonDown("Collector") && CYREVIO_Mgr.Profile.CompanionsLvl[0] > 0)
            {
                RALSAVO_CompanionCreationBar.Instance.ButtonsList[0].ActivateManually();
            }
            else if (Input.GetButtonDown("Shooter") && CYREVIO_Mgr.Profile.CompanionsLvl[1] > 0)
            {
                RALSAVO_CompanionCreationBar.Instance.ButtonsList[1].ActivateManually();
            }
            else if (Input.GetButtonDown("Puncher") && CYREVIO_Mgr.Profile.CompanionsLvl[3] > 0)
            {
                RALSAVO_CompanionCreationBar.Instance.ButtonsList[3].ActivateManually();
            }
            else if (Input.GetButtonDown("Projector") && CYREVIO_Mgr.Profile.CompanionsLvl[2] > 0)
            {
                RALSAVO_CompanionCreationBar.Instance.ButtonsList[2].ActivateManually();
            }
            else if (Input.GetButtonDown("Sonar") && CYREVIO_Mgr.Profile.CompanionsLvl[8] > 0)
            {
                RALSAVO_CompanionCreationBar.Instance.ButtonsList[8].ActivateManually();
            }
            else if (Input.GetButtonDown("Mole") && CYREVIO_Mgr.Profile.CompanionsLvl[5] > 0)
            {
                RALSAVO_CompanionCreationBar.Instance.ButtonsList[5].ActivateManually();
            }
            else if (Input.GetButtonDown("Doc") && CYREVIO_Mgr.Profile.CompanionsLvl[6] > 0)
            {
                RALSAVO_CompanionCreationBar.Instance.ButtonsList[6].ActivateManually();
            }
            else if (Input.GetButtonDown("Greedy") && CYREVIO_Mgr.Profile.CompanionsLvl[4] > 0)
            {
                RALSAVO_CompanionCreationBar.Instance.ButtonsList[4].ActivateManually();
            }
            else if (Input.GetButtonDown("Rainbow") && CYREVIO_Mgr.Profile.CompanionsLvl[9] > 0)
            {
                RALSAVO_CompanionCreationBar.Instance.ButtonsList[9].ActivateManually();
            }
            else if (Input.GetButtonDown("Pulsor") && CYREVIO_Mgr.Profile.CompanionsLvl[7] > 0)
            {
                RALSAVO_CompanionCreationBar.Instance.ButtonsList[7].ActivateManually();
            }
            else if (Input.GetButtonDown("Stillness") && CYREVIO_Mgr.Profile.SpellsEnabled[2])
            {
                RALSAVO_SpellCastingBar.Instance.ButtonsList[2].ActivateManually();
            }
            else if (Input.GetButtonDown("Boosts the collection") && CYREVIO_Mgr.Profile.SpellsEnabled[4])
            {
                RALSAVO_SpellCastingBar.Instance.ButtonsList[4].ActivateManually();
            }
            else if (Input.GetButtonDown("Lethal memory") && CYREVIO_Mgr.Profile.SpellsEnabled[8])
            {
                RALSAVO_SpellCastingBar.Instance.ButtonsList[8].ActivateManually();
            }
            else if (Input.GetButtonDown("Earthquake") && CYREVIO_Mgr.Profile.SpellsEnabled[6])
            {
                RALSAVO_SpellCastingBar.Instance.ButtonsList[6].ActivateManually();
            }
            else if (Input.GetButtonDown("Go through the fog") && CYREVIO_Mgr.Profile.SpellsEnabled[0])
            {
                RALSAVO_SpellCastingBar.Instance.ButtonsList[0].ActivateManually();
            }
            else if (Input.GetButtonDown("Flash") && CYREVIO_Mgr.Profile.SpellsEnabled[7])
            {
                RALSAVO_SpellCastingBar.Instance.ButtonsList[7].ActivateManually();
            }
            else if (Input.GetButtonDown("Care") && CYREVIO_Mgr.Profile.SpellsEnabled[1])
            {
                RALSAVO_SpellCastingBar.Instance.ButtonsList[1].ActivateManually();
            }
            else if (Input.GetButtonDown("Wealth") && CYREVIO_Mgr.Profile.SpellsEnabled[5])
            {
                RALSAVO_SpellCastingBar.Instance.ButtonsList[5].ActivateManually();
            }
            else if (Input.GetButtonDown("Protection") && CYREVIO_Mgr.Profile.SpellsEnabled[9])
            {
                RALSAVO_SpellCastingBar.Instance.ButtonsList[9].ActivateManually();
            }
            else if (Input.GetButtonDown("Sacrifice") && CYREVIO_Mgr.Profile.SpellsEnabled[3])
            {
                RALSAVO_SpellCastingBar.Instance.ButtonsList[3].ActivateManually();
            }
            
            yield return null;
        }
    }

    //------------------------------------------------------------------//
    IEnumerator CardsKeyInputCoroutine()
    {
        // Started only for Surprise bonus levels. Each key activates the card with the same index,
        // 0 to 2.
        while (true)
        {
            if (Input.GetButtonDown("Companion1"))
            {
                (RALSAVO_LevelBonus.Instance as RALSAVO_LevelBonusSurprise).ActivateCard(0);
            }
            else if (Input.GetButtonDown("Companion2"))
            {
                (RALSAVO_LevelBonus.Instance as RALSAVO_LevelBonusSurprise).ActivateCard(1);
            }
            else if (Input.GetButtonDown("Companion3"))
            {
                (RALSAVO_LevelBonus.Instance as RALSAVO_LevelBonusSurprise).ActivateCard(2);
            }
            yield return null;
        }
    }

    //------------------------------------------------------------------//
    public bool InLightZone(Vector3 pos_)
    {
       // Candidates are the Companion-layer colliders within 5 units. Only sphere and capsule
       // colliders are tested; other shapes are skipped.
       Collider[] colliders = Physics.OverlapSphere(pos_, 5, _layerMask);
       foreach (Collider collid in colliders)
       {
           float radius;
           if (collid is SphereCollider)
           {
               radius = (collid as SphereCollider).radius;
           }
           else if (collid is CapsuleCollider)
           {
               radius = (collid as CapsuleCollider).radius;
           }
           else
           {
               continue;
           }
           // The collider radius is scaled by the world x scale and squared to compare with the
           // squared distance. For example, radius 0.5 at scale 4 gives 2, squared 4, so a point
           // 1.5 units away (2.25) is inside.
           radius *= collid.transform.lossyScale.x;
           radius *= radius;
           Vector3 temp = collid.transform.position - pos_;
           
           if (Vector3.SqrMagnitude(temp) < radius)
           {
               return true;
           }
       }       
       return false;
    }

    //------------------------------------------------------------------//
    public bool InCollectZone(Vector3 pos_)
    {
        // Only the first collider returned is tested. With no collect points, the range is 0 and
        // the strict comparison can never pass, so the result is false.
        Collider[] colliders = Physics.OverlapSphere(pos_, _collectRange, _collectPointLayerMask);
        if (colliders.Length > 0)
        {
            Vector3 temp = colliders[0].transform.position - pos_;
            if (Vector3.SqrMagnitude(temp) < _collectRange * _collectRange)
            {
                return true;
            }
        }
        return false;
    }
    
    //------------------------------------------------------------------//
    public IEnumerator InterpolateFogDensityCoroutine(float startDensity_, float wantedDensity_,
                                                      float duration_, float delay_)
    {
        // Mathf.SmoothStep clamps its parameter, so once the accumulated time reaches the duration
        // it returns exactly wantedDensity_ and the loop ends. For example, a 3 s duration at 60
        // fps finishes after about 180 frames. Equal start and target values skip the loop.
        float fogDensity = startDensity_;
        float fogInterpTime = 0;

        yield return new WaitForSeconds(delay_);
        
        while (fogDensity != wantedDensity_)
        {
            fogInterpTime += Time.deltaTime / duration_;
            fogDensity = Mathf.SmoothStep(startDensity_, wantedDensity_, fogInterpTime);
            VolumeFogEffect.Instance.FogAltitudeTop = fogDensity;
            yield return null;
        }
    }
    
    //------------------------------------------------------------------//
    private IEnumerator KillAllShadows(float delay_, float duration_, bool exceptBoss_)
    {
        //Ordonne la mort de tous les briques sur la scene

        float delayBetweenDeaths = Mathf.Min(duration_ / _enemiesList.Count, 1);
        // The gap between deaths is the duration divided by the enemy count, capped at 1 s. For
        // example, 2 s and 8 shadows give 0.25 s, and a single shadow gives 1 s.
        RALSAVO_BasicShadow[] tabShadows = _enemiesList.ToArray();

        // Works on an array copy so the enemy list can change during the waits; every shadow is
        // frozen before the delay starts.
        foreach (RALSAVO_BasicShadow ralsavo in tabShadows)
        {
            ralsavo.CanMove = false;
        }

        yield return new WaitForSeconds(delay_);

        foreach (RALSAVO_BasicShadow ralsavo in tabShadows)
        {
            // When exceptBoss_ is true, bosses are skipped but the per-shadow wait still applies.
            if (exceptBoss_ == false || (ralsavo is RALSAVO_BasicBoss) == false)
            {
                ralsavo.Kill();
            }
            yield return new WaitForSeconds(delayBetweenDeaths);
        }
        
    }
    
    //------------------------------------------------------------------//
    private void LightOffAllCompanions()
    {
        //Fait eteindre  les companions
        RALSAVO_BasicCompanion[] tabCompanions = _companionsList.ToArray();
        // Iterates a copy because RemoveCompanionFromList removes each companion from
        // _companionsList inside the loop.
        foreach (RALSAVO_BasicCompanion ralsavo in tabCompanions)
        {
            ralsavo.Lightoff = true;
            ralsavo.HideLifeBar();
            RemoveCompanionFromList(ralsavo, true);
        }
    }
    
    //------------------------------------------------------------------//
    private void DisableAllCompanions()
    {
        // Companions stay in the list; they are only disabled and their life bars are hidden.
        RALSAVO_BasicCompanion[] tabCompanions = _companionsList.ToArray();
        foreach (RALSAVO_BasicCompanion ralsavo in tabCompanions)
        {
            ralsavo.Disable = true;
            ralsavo.HideLifeBar();
        }
    }
    
    //------------------------------------------------------------------//
    private IEnumerator KillAllLuminousElements(float delay_)
    {
        // After the delay, every static light zone in the fog effect is deleted.
        yield return new WaitForSeconds(delay_);
        VolumeFogEffect.Instance.DeleteStaticLightZones();
    }

    //------------------------------------------------------------------//
    private IEnumerator ScaleLuminousElements(float delay_, float duration_)
    {
        float scaleDuration = duration_;
        
        yield return new WaitForSeconds(delay_);
        
        
        // Particle emission and animations on collect points stop first, so only the shrink is
        // visible.
        foreach (RALSAVO_Collect cp in _collectPointsList)
        {
            foreach (ParticleEmitter pe in cp.GetComponentsInChildren<ParticleEmitter>())
            {
                pe.emit = false;
            }
            cp.animation.Stop();
        }

        while (scaleDuration > 0)
        {
            scaleDuration -= Time.deltaTime;
	        // Each frame removes deltaTime / duration_ from every axis, so about one unit of scale
	        // is lost over the whole duration. For example, with 5 s at 0.02 s per frame, 0.004 is
	        // removed per frame.
	        Vector3 scaleByFrameVector = Vector3.one * (Time.deltaTime / duration_);
	        
	        foreach (RALSAVO_Collect cp in _collectPointsList)
	        {
	            cp.transform.localScale -= scaleByFrameVector;
	        }
	        foreach (RALSAVO_Firefly ff in _firefliesList)
	        {
	            ff.transform.localScale -= scaleByFrameVector;
	        }
	        // Amplifiers are told to stop again on every frame of the shrink.
	        foreach (KeyValuePair<int, RALSAVO_Amplifier> entry in _amplifiersDict)
	        {
	            entry.Value.Stop();
	        }
	        
	        yield return null;
        }
    }
    
    //------------------------------------------------------------------//
    void StopAllShadows(float delay_)
    {
        // Every shadow loses movement, continuous damage effects, its life bar and its sonar
        // target. Non-boss shadows also lose their animation, are disabled and have their
        // coroutines stopped; bosses keep theirs.
        foreach (RALSAVO_BasicShadow bsh in _enemiesList)
        {
            bsh.CanMove = false;
            bsh.EnableContinuousDamagesFXAndSound(false);
            bsh.HideLifeBar();
            bsh.KillSonarTarget();
            
            //Pour éviter que les anims de skill continuent...
            if (bsh is RALSAVO_BasicBoss)
            {
            }
            else
            {
                if (bsh.animation)
                {
                    bsh.animation.Stop();
                    bsh.animation.enabled = false;
                }
                bsh.enabled = false;
                bsh.StopAllCoroutines();
            }
        }
    }
    
    //------------------------------------------------------------------//
    void HideLifebarOnCompanions()
    {
        foreach (RALSAVO_BasicCompanion bco in _companionsList)
        {
            bco.HideLifeBar();
        }
    }

    //------------------------------------------------------------------//
    void StopAllTutos()
    {
        // Destroyed tutorials are skipped; the others stop their coroutines and are disabled.
        foreach (RALSAVO_BaseTuto tuto in _tutorials)
        {
            if (tuto != null)
            {
                tuto.StopAllCoroutines();
                tuto.enabled = false;
            }
        }
    }
    
    //------------------------------------------------------------------//
    IEnumerator StopMicroCoroutine()
    {
        yield return new WaitForSeconds(2);
        // The micro transform is detached and moved to OUT_OF_SPACE_POS.
        _camComponent.MicroTransform.parent = null;
        _camComponent.MicroTransform.position = RALSAVO_GlobalEnums.OUT_OF_SPACE_POS;
    }

    // Les fonctions suivantes permettent d'arreter le niveau en cours en pleine action
    //------------------------------------------------------------------//
    public void CloseCurrentLevel()
    {
        // Unpauses first, restoring time scale and input, then fades the music and dismisses the
        // HUD at once.
        UnPause();
        StartCoroutine(CYREVIO_Mgr.Music.FadeOut(0, 1.5f, true));
        HUDFadeIn(true);
        // Stops the camera's running sequences and any tutorials, the bonus level, dialogue and
        // tips, and clears the companion selection.
        CYREVIO_CameraTD.Instance.StopAllCoroutines();
        StopAllTutos();
        if (RALSAVO_LevelBonus.Instance)
        {
            RALSAVO_LevelBonus.Instance.Close();
        }
        CYREVIO_Mgr.Dialogue.Close();
        CYREVIO_Mgr.Tips.Hide();
        RALSAVO_ModeSelector.Instance.DisableDummies();
        RALSAVO_CompanionPanel.Instance.UnselectAnyCompanion();
    }

    /***** Interval specifics *****/
    //------------------------------------------------------------------//
    IEnumerator OpenFogHoles(float delay_)
    {
        // The fog holes are found before the delay, so holes created during the wait are not
        // included.
        GameObject[] gos = GameObject.FindGameObjectsWithTag("FogHole");
        
        yield return new WaitForSeconds(delay_);

        VolumeFogEffect.Instance.FogSmoothingSpeed = 0.1f;
        foreach (GameObject go in gos)
        {
            // Each hole is queued as a fog addition and reaches listeners on the next dispatch
            // frame.
            AddToFogChangeList(go.GetComponent<RALSAVO_FogHole>(), false);
        }
        
        // Going through the property raises FogEnabled(false) and refreshes enemy life bars.
        Instance.FogEnable = false;
    }
}
