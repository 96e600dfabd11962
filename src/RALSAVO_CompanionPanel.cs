/*
 * Drives a floating HUD panel that follows a selected companion on screen and offers upgrade,
 * sell, light-off, dig and sonar-target actions. Selection requests pass through a two-slot queue:
 * slot 0 holds the companion being shown and its lifecycle state, and slot 1 holds a companion
 * waiting for the current one to finish hiding. Update counts a short timer down. It moves
 * SELECTING to SELECTED, hides SELECTED after inactivity or when the companion leaves the view,
 * and promotes the queued request once HIDING ends. Dig and Target switch to pointer-driven modes
 * whose non-UI hit handlers place the mole or pick a sonar target, then start hiding. The static
 * Instance points at the last panel whose Awake ran.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/HUD/RALSAVO_CompanionPanel")]
public class RALSAVO_CompanionPanel : MonoBehaviour
{
    [SerializeField]
    UIPanel         _panel;

    /// <summary>
    /// Stars toggled by UpdateLevel; the parents of _levelStar1, _levelStar22 and _levelStar33
    /// serve as the star groups shown for each level cap.
    /// </summary>
    [SerializeField]
    SimpleSprite    _levelStar1;

    [SerializeField]
    SimpleSprite    _levelStar21;

    [SerializeField]
    SimpleSprite    _levelStar22;

    [SerializeField]
    SimpleSprite    _levelStar31;

    [SerializeField]
    SimpleSprite    _levelStar33;

    [SerializeField]
    UIProgressBar   _lifeBar;

    [SerializeField]
    UIButton        _upgradeButton;

    /// <summary>
    /// Put on its dismiss transition in Start and exposed through UpgradeOverlay.
    /// </summary>
    [SerializeField]
    UIPanel         _upgradeOverlay;

    [SerializeField]
    UIButton        _digButton;

    [SerializeField]
    UIButton        _sonarTargetButton;

    [SerializeField]
    UIButton        _sellButton;

    [SerializeField]
    UIButton        _lightoffButton;

    /// <summary>
    /// Lifecycle of the shown companion: SELECTING and SELECTED while it is picked, HIDING while
    /// the panel goes away, and DIGGING or TARGETING while a pointer mode started from the panel is
    /// running.
    /// </summary>
    public enum StateType
    {
        HIDDEN,
        SHOWING,
        ON,
        SELECTING,
        SELECTED,
        HIDING,
        DIGGING,
        TARGETING,
    }

    /// <summary>
    /// Reads and writes the state in slot 0. With the queue empty, the getter reports HIDDEN and
    /// the setter does nothing, so the assignments in Dig, Target and the pointer handlers only
    /// take effect while a companion is queued.
    /// </summary>
    public StateType _stateType
    {
        get
        {
            if(_stateList[0] != null)
                return _stateList[0].stateType;
            else
                return StateType.HIDDEN;
        }

        set
        {
            if(_stateList[0] != null)
            {
                _stateList[0].stateType = value;
            }
        }
    }

    /// <summary>
    /// One queue entry pairing a companion with its state; the one-argument constructor leaves
    /// stateType at its default HIDDEN, which Select() then replaces with SELECTING.
    /// </summary>
    class State
    {
        public RALSAVO_BasicCompanion companion;
        public StateType stateType;
        public State(RALSAVO_BasicCompanion companion_)
        {
            companion= companion_;
        }

        public State(RALSAVO_BasicCompanion companion_, StateType stateType_)
        {
            companion = companion_;
            stateType = stateType_;
        }
    }

    /// <summary>
    /// Groups states for visibility checks: SHOWING and ON count as ON, the interactive and mode
    /// states as SELECTED, and HIDDEN and HIDING as HIDDEN. Because HIDING maps to HIDDEN,
    /// selecting a companion that is still hiding selects it again instead of ignoring it.
    /// </summary>
    StateType _simplifiedStateType
    {
        get
        {
            switch(_stateType)
            {
            case StateType.ON:
            case StateType.SHOWING:
                return StateType.ON;

            case StateType.DIGGING:
            case StateType.SELECTING:
            case StateType.SELECTED:
            case StateType.TARGETING:
                return StateType.SELECTED;

            default:
                return StateType.HIDDEN;
            }
        }
    }

    /// <summary>
    /// States in which Update counts _timer down and acts when it expires. SELECTED only counts
    /// while _autoHiding is on, and DIGGING and TARGETING are never ended by the timer.
    /// </summary>
    bool _inAutoState
    {
        get
        {
            switch(_stateType)
            {
            case StateType.SHOWING:
            case StateType.SELECTING:
            case StateType.HIDING:
                return true;

            case StateType.SELECTED:
                return _autoHiding;

            default:
                return false;
            }
        }
    }

    /// <summary>
    /// Counts filled slots on the basis that slot 1 is only filled while slot 0 is; a null slot 0
    /// yields 0 whatever slot 1 holds.
    /// </summary>
    int _stateListCount
    {
        get
        {
            if(_stateList[0] == null)
                return 0;
            else if(_stateList[1] == null)
                return 1;
            else
                return 2;
        }
    }

    /// <summary>
    /// Slot 0 is the companion shown now and slot 1 the next one to show; Update shifts slot 1 into
    /// slot 0 when HIDING runs out.
    /// </summary>
    RALSAVO_CompanionPanel.State[] _stateList = new State[2];

    public bool PanelStateOnLightoff
    { get { return _panelStateOnLightoff; } }
    
    public bool PanelStateOnBuilding
    { get { return _panelStateOnBuilding; } }

    public bool PanelStateOnFrozen
    { get { return _panelStateOnFrozen; } }

    public bool PanelStateOnStuned
    { get { return _panelStateOnStuned; } }

    public bool PanelStateOnDigging
    { get { return _panelStateOnDigging; } }

    /// <summary>
    /// When false, SELECTED leaves the auto states and Update skips the off-screen check, so only
    /// an action or an unselect hides the panel.
    /// </summary>
    [SerializeField]
    bool _autoHiding = true;

    /// <summary>
    /// Seconds without interaction before a SELECTED panel hides; each PingOn restarts this
    /// countdown.
    /// </summary>
    [SerializeField]
    float _timeBeforeAutoHiding = 5f;

    /// <summary>
    /// These five flags let Select(companion) open the panel for a companion that is not Active but
    /// is light-off, building, frozen or stunned, or, for a mole, currently unable to dig.
    /// </summary>
    [SerializeField]
    bool _panelStateOnLightoff = true;
    
    [SerializeField]
    bool _panelStateOnBuilding = false;

    [SerializeField]
    bool _panelStateOnFrozen = false;
    
    [SerializeField]
    bool _panelStateOnStuned = false;

    [SerializeField]
    bool _panelStateOnDigging = false;

    /// <summary>
    /// Ground helpers shared through RALSAVO_ModeSelector and fetched in Start; their Projector
    /// components below set each helper's radius and tint.
    /// </summary>
    GameObject  _circleSelection    = null;
    GameObject  _tileHelper         = null;
    GameObject  _sonarHelper        = null;
    Camera      _guiCamera          = null;
    Camera      _mainCamera         = null;

    RALSAVO_BasicCompanion _companion   = null;
    /// <summary>
    /// Companion Type as an int, used as the index into the price arrays of RALSAVO_LevelManager
    /// and the profile's per-type level caps.
    /// </summary>
    int     _type;
    float   _maxLife                = 0f;
    int     _price                  = 0;
	/// <summary>
	/// Price of the next evolution, written by UpdateLevel and compared with LightResources by
	/// UpdateUpgradeButton; it keeps its last value when the upgrade button is hidden instead.
	/// </summary>
	int     _evolutionPrice         = 0;

    /// <summary>
    /// Cached by UpdateButtons only when the shown companion is a Taupe; MoveCompanionUpdate digs
    /// and reads the light zone size through it.
    /// </summary>
    RALSAVO_Mole    _mole    = null;

    /// <summary>
    /// _groundLayer filters the digging raycast, and _rayCastLength bounds both pointer raycasts.
    /// </summary>
    public LayerMask    _groundLayer;
    public LayerMask    _posingZoneLayer;
    public int          _rayCastLength      = 1000;

    RaycastHit  _groundHit;
    RaycastHit  _enemyHit;

    /// <summary>
    /// Projector tints set in Awake: red for a blocked tile and green for a free one, both at 0.7
    /// alpha.
    /// </summary>
    Color   _unavailableColor;
    Color   _buildableColor;

    Projector   _circleSelectProjector   = null;
    Projector   _tileHelperProjector     = null;
    Projector   _sonarHelperProjector    = null;

    /// <summary>
    /// Denominator of the life bar fill; SetCompanion copies it from the companion, so a value set
    /// here lasts only until the next selection.
    /// </summary>
    public float MaxLife
    {
        get { return _maxLife; }
        set { _maxLife = value; }
    }

    public RALSAVO_BasicCompanion Companion
    { get { return _companion; } }

    public UIPanel UpgradeOverlay
    { get { return _upgradeOverlay; } }

	#region Singleton

    /// <summary>
    /// Assigned in Awake without a check, so a later panel replaces an earlier one.
    /// </summary>
    static RALSAVO_CompanionPanel _instance = null;
	public static RALSAVO_CompanionPanel Instance
	{ get { return _instance; } }

	#endregion

    /// <summary>
    /// Copies the companion from slot 0, or clears _companion and stops when the queue is empty.
    /// _type and _maxLife are set first because UpdateButtons, UpdateLife and UpdateLevel read
    /// them.
    /// </summary>
    void SetCompanion()
    {
        if( _stateList[0] == null )
        {
            _companion  = null;
            return;
        }
        
        _companion  = _stateList[0].companion;
        _maxLife    = _companion.MaxLife;
        _type       = (int)_companion.Type;
        
        UpdateButtons();

        UpdateLife( _companion );
        UpdateLevel( _companion );
    }

    /// <summary>
    /// Only switches buttons off. The light-off button always goes off. The sonar button goes off
    /// unless the companion is a Sonar with a RALSAVO_Sonar whose light is on. The dig button goes
    /// off unless it is a Taupe with a RALSAVO_Mole whose light is on.
    /// </summary>
    void UpdateButtons()
    {
        _lightoffButton.gameObject.SetActiveRecursively( false );

        // Sonar Target Button
        if( _type == (int)TypeOfCompanion.Sonar  )
        {
            var lSonar  = _companion.GetComponent<RALSAVO_Sonar>();
            
            if( null == lSonar || lSonar.Lightoff )
                _sonarTargetButton.gameObject.SetActiveRecursively( false );
        }
        else
            _sonarTargetButton.gameObject.SetActiveRecursively( false );
        
        // Digging Button
        if( _type == (int)TypeOfCompanion.Taupe  )
        {
            // Cached for MoveCompanionUpdate; the else branch clears it for any other type, so an
            // earlier mole is never reused.
            _mole    = _companion.GetComponent<RALSAVO_Mole>();
            
            if( null == _mole || _mole.Lightoff )
                _digButton.gameObject.SetActiveRecursively( false );
        }
        else
        {
            _mole    = null;

            _digButton.gameObject.SetActiveRecursively( false );
        }

        // Selling and upgrading are hidden when the level bonus disables building or the loaded
        // scene is the tutorial level.
        if( ( null != RALSAVO_LevelBonus.Instance && RALSAVO_LevelBonus.Instance.BuildEnabled == false ) || ( Application.loadedLevelName == "Level_Tuto" ) )
        {
            _sellButton.gameObject.SetActiveRecursively    ( false );
            _upgradeButton.gameObject.SetActiveRecursively ( false );
        }
    }

    /// <summary>
    /// Parents the panel under the first UI camera and records its local z after reparenting, which
    /// Update restores every frame; the panel starts inactive.
    /// </summary>
    void Awake()
    {
        _instance       = this;
        
        _mainCamera     = Camera.main;
        _guiCamera      = UIManager.instance.uiCameras[0].camera;
        
        transform.parent= _guiCamera.transform;
        
        _guiZOffset     = transform.localPosition.z;

        _panel.gameObject.SetActiveRecursively( false );
        
        _unavailableColor = new Color(1f, 0f, 0f, 0.7f);
        _buildableColor = new Color(0f, 0.7f, 0.2f, 0.7f);
    }
    
    /// <summary>
    /// Needs RALSAVO_ModeSelector.Instance to be set by now. Hooking PingOn to each action button
    /// makes any press restart the auto-hide countdown, and SonarTargetingUpdate is registered once
    /// here but acts only in TARGETING.
    /// </summary>
    public void Start()
    {
        // Get Objects (enclose them in a dont destroy on load object)
        _circleSelection    = RALSAVO_ModeSelector.Instance.CircleSelection;
        _tileHelper         = RALSAVO_ModeSelector.Instance.TileHelper;
        _sonarHelper        = RALSAVO_ModeSelector.Instance.SonarHelper;
        
        _circleSelectProjector   = _circleSelection.GetComponent<Projector>();
        _tileHelperProjector     = _tileHelper.GetComponent<Projector>();
        _sonarHelperProjector    = _sonarHelper.GetComponent<Projector>();
        
        //Buttons sound
        _digButton.AddInputDelegate(                new EZInputDelegate(PingOn));
        _sonarTargetButton.AddInputDelegate(        new EZInputDelegate(PingOn));

        _sellButton.AddInputDelegate(               new EZInputDelegate(PingOn));
        _upgradeButton.AddInputDelegate(            new EZInputDelegate(PingOn));
        _lightoffButton.AddInputDelegate(           new EZInputDelegate(PingOn));
        
        UpgradeOverlay.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);

        UIManager.instance.AddNonUIHitDelegate( new UIManager.PointerInfoDelegate( SonarTargetingUpdate ) );
    }

    /// <summary>
    /// Countdown shared by the auto states: 0.2 s for SELECTING and HIDING, _timeBeforeAutoHiding
    /// for SELECTED.
    /// </summary>
    float _timer         = 0.0f;
    float _guiZOffset    = 0.0f;
    Vector3 _currentScreenPos;
    /// <summary>
    /// Holds the shown companion's screen position from the last Update, not the pointer's.
    /// </summary>
    public Vector3 CursorScreenPos
    {
        get { return _currentScreenPos; }
    }
    
    void Update()
    {
        // Update AutoHiding
        if( _inAutoState )
        {
            PingOn( CYREVIO_Mgr.Cursor.PointedCompanion ); // Use cursor mouse over instead of raycast as vortexes do not collide the mouse ray

            _timer -= Time.deltaTime;

            // Example with the default 5 s: Select() sets SELECTING with 0.2 s, expiry turns it
            // into SELECTED with 5 s, and if no ping comes in those 5 s, Hide() starts HIDING with
            // 0.2 s, after which the queue shifts.
            if( _timer <= 0f )
            {
                switch( _stateType )
                {
                case StateType.SHOWING:
                    _stateList[0].stateType = StateType.ON;
                    break;

                case StateType.SELECTING:
                    _stateList[0].stateType = StateType.SELECTED;
                    _timer                  = _timeBeforeAutoHiding;
                    break;

                case StateType.SELECTED:
                    Hide();
                    break;

                case StateType.HIDING:
                    // Promotes the pending request. If slot 1 was empty, the queue becomes empty
                    // and _stateType reads HIDDEN, so neither case below matches; a pending
                    // SELECTING request is shown by Select(), which reads the new slot 0.
                    _stateList[0]   = _stateList[1];
                    _stateList[1]   = null;

                    switch( _stateType )
                    {
                    case StateType.SHOWING:     
                        break;
                    case StateType.SELECTING:     
                        Select();   
                        break;
                    }
                    break;
                }
            }
        }

        if( null != _companion )
        {
            Vector3 lCompanionPosition  = _companion.transform.position;
            
            // Projects the companion into screen space with the main camera, then back into the
            // GUI camera's world space, so the panel tracks the companion on screen.
            _currentScreenPos           = _mainCamera.WorldToScreenPoint(lCompanionPosition);
            transform.position          = _guiCamera.ScreenToWorldPoint( _currentScreenPos ) + _companion.PanelPositionOffset;

            // Seems to be used to translate the companion plane ( and not clip the far Z )
            transform.localPosition     = new Vector3(transform.localPosition.x,transform.localPosition.y,_guiZOffset);

            if( _stateType == StateType.SELECTED )
            {
                // Re-enables the range helper every frame while selected, as Dig, Target and Hide
                // turn helpers off; nothing shows while the light range is zero.
                if( _companion.UpdatedLightRange > 0f )
                {
                    if( _type == (int)TypeOfCompanion.Sonar )
                    {
                        _sonarHelper.active = true;
                    }
                    else
                    {
                        _circleSelection.active = true;
                    }
                }

                if( _autoHiding )
                {
                    // Hides the panel once the bounds of the first collider on the companion or
                    // its children lie wholly outside the main camera's frustum; partly visible
                    // counts as visible.
                    Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
                    if(!GeometryUtility.TestPlanesAABB(planes, _companion.GetComponentInChildren<Collider> ().bounds))
                    {
                        Hide();
                    }
                }
            }
        }
        else if( _simplifiedStateType != StateType.HIDDEN ) // Panel not empty but no companion
        {
            // Unity's comparison treats a destroyed companion as null, so this also hides a panel
            // whose companion was destroyed while shown.
            Hide();
        }
    }

    /// <summary>
    /// Ignores calls for any companion but the shown one. Example: Life 30 with _maxLife 40 fills
    /// the bar to 0.75, which UpdateSellingPrice maps to its 50 % band.
    /// </summary>
    public void UpdateLife( RALSAVO_BasicCompanion companion_ )
    {
        if( companion_ == _companion )
        {
            _lifeBar.Value  = Mathf.Clamp01( companion_.Life / _maxLife );
            UpdateSellingPrice();
        }
    }
    
    public void UpdateLevel( RALSAVO_BasicCompanion companion_ )
    {
        if( companion_ == _companion )
        {
            int lCurrentLevel   = companion_.Level;

            int lMaxLevelNumber;

            // Level cap: one above the current level under a Surprise bonus, the profile's
            // unlocked level for this type when coming from the map, otherwise 3.
            if( null != RALSAVO_LevelBonus.Instance && RALSAVO_LevelBonus.Instance.Type == LevelBonusType.Surprise )
            {
                lMaxLevelNumber = lCurrentLevel+1;
            }
			else if( CYREVIO_Mgr.Profile.ComingFromMap )
			{
				lMaxLevelNumber	= CYREVIO_Mgr.Profile.CompanionsLvl[(int)companion_.Type];
			}
			else
			{
				lMaxLevelNumber = 3;
			}

            // The button may be inactive; it is activated while its label is written and its
            // earlier state is restored further down.
            bool lbUpgradeButtonStatus  = _upgradeButton.gameObject.active;

            if( !lbUpgradeButtonStatus )
                _upgradeButton.gameObject.SetActiveRecursively( true );

            // Clears all star groups and the two loose stars, then the switches turn on the stars
            // for the current level and the groups for the cap. Example: level 1 with cap 3 turns
            // on _levelStar31 and _levelStar1, then the groups holding _levelStar1 and
            // _levelStar33.
            _levelStar33.transform.parent.gameObject.SetActiveRecursively( false );
            _levelStar22.transform.parent.gameObject.SetActiveRecursively( false );
            _levelStar1.transform.parent.gameObject.SetActiveRecursively( false );

            _levelStar21.gameObject.active   = false;
            _levelStar31.gameObject.active   = false;

            switch( lCurrentLevel )
            {
            case 0:
                switch( lMaxLevelNumber )
                {
                case 1:
                    _levelStar1.gameObject.active   = true;
                    break;
                case 2:
                    _levelStar21.gameObject.active   = true;
                    break;
                case 3:
                    _levelStar31.gameObject.active   = true;
                    break;
                }
                break;
            case 1:
                switch( lMaxLevelNumber )
                {
                case 2:
                    _levelStar21.gameObject.active                          = true;
                    _levelStar22.gameObject.active                          = true;
                    break;
                case 3:
                    _levelStar31.gameObject.active                          = true;
                    _levelStar1.gameObject.active                           = true;
                    break;
                }
                break;
            case 2:
                _levelStar1.gameObject.active                               = true;
                _levelStar31.gameObject.active                              = true;
                _levelStar33.gameObject.active                              = true;
                break;
            }

            switch( lMaxLevelNumber )
            {
            case 2:
                _levelStar22.transform.parent.gameObject.active                 = true;
                break;
            case 3:
                _levelStar1.transform.parent.gameObject.active                  = true;
                _levelStar33.transform.parent.gameObject.active                 = true;
                break;
            }
            
            if( _upgradeButton.gameObject )
            {
                // Hides upgrading when the profile's cap is reached: with level 1 and a cap of 2,
                // 1+1 >= 2 hides the button. Otherwise levels 0 and 1 show their evolution price
                // and any higher level hides it.
                if( !RALSAVO_LevelManager.Instance.UnlockFeatureCheat && CYREVIO_Mgr.Profile && CYREVIO_Mgr.Profile.ComingFromMap && lCurrentLevel+1 >= CYREVIO_Mgr.Profile.CompanionsLvl[_type] )
                {
                    _upgradeButton.gameObject.SetActiveRecursively( false );
                }
                else
                {
                    switch( lCurrentLevel )
                    {
                    case 0:
                        _evolutionPrice = RALSAVO_LevelManager.Instance.EvolutionPrizesLvl1[_type];
                        _upgradeButton.GetComponentInChildren<SpriteText>().Text   = string.Empty + _evolutionPrice;
                        break;

                    case 1:
                        _evolutionPrice = RALSAVO_LevelManager.Instance.EvolutionPrizesLvl2[_type];
                        _upgradeButton.GetComponentInChildren<SpriteText>().Text  = string.Empty + _evolutionPrice;
                        break;

                    default:
                        _upgradeButton.gameObject.SetActiveRecursively( false );
                        break;
                    }
                }
            }
            
            if( !lbUpgradeButtonStatus )
                _upgradeButton.gameObject.SetActiveRecursively( false );
            
            UpdateUpgradeButton();
            UpdateSellingPrice      ();
        }
    }
    
    /// <summary>
    /// Enables the button only while the companion is not already upgrading and _evolutionPrice
    /// does not exceed LightResources; an equal amount is enough.
    /// </summary>
    public void UpdateUpgradeButton()
    {
        if( _companion )
        {
            _upgradeButton.controlIsEnabled = ( !_companion.Updating && !(_evolutionPrice > RALSAVO_LevelManager.Instance.LightResources ) );
        }
    }

    /// <summary>
    /// Resale value: base price plus the evolution price of the current level, scaled by life band.
    /// Example: base 100 and level-1 evolution 50 give 150, a bar of 0.6 keeps 30 % for 45, and
    /// this is rounded and passed through the selling-price bonus.
    /// </summary>
    void UpdateSellingPrice()
    {
        float   lCompanionPrice =  RALSAVO_LevelManager.Instance.Prizes[_type];
        switch(_companion.Level)
        {
        case 1:
            // Level 1 adds only the first evolution price and level 2 only the second; level 0
            // adds nothing.
            lCompanionPrice += RALSAVO_LevelManager.Instance.EvolutionPrizesLvl1[_type];
            break;

        case 2:
            lCompanionPrice += RALSAVO_LevelManager.Instance.EvolutionPrizesLvl2[_type];
            break;
        }
        if(_lifeBar.Value >= .75f)
        {
            lCompanionPrice     *= .5f;
        }
        else if(_lifeBar.Value >= .5f)
        {
            lCompanionPrice     *= .3f;
        }
        else if(_lifeBar.Value >= .25f)
        {
            lCompanionPrice     *= .2f;
        }
        else
        {
            lCompanionPrice     *= .1f;
        }

        _price              = RALSAVO_BonusPackManager.Instance.UpdateWithBonus( BonusPackType.SellingPrice, Mathf.RoundToInt( lCompanionPrice ) );

        // Same temporary activation as for the upgrade button, so the label can be written while
        // the button is hidden.
        bool    lbSellState = _sellButton.gameObject.active;
        if(!lbSellState)
            _sellButton.gameObject.SetActiveRecursively( true );
        
        _sellButton.GetComponentInChildren<SpriteText>().Text  = string.Empty + _price; 

        if(!lbSellState)
            _sellButton.gameObject.SetActiveRecursively( false );
    }
    
    /// <summary>
    /// Raises the level only when SpendResources succeeds for this type and level; the panel hides
    /// either way.
    /// </summary>
    public void Upgrade() 
    { 
        if( null != _companion && RALSAVO_LevelManager.Instance.SpendResources( _type, _companion.Level )) 
        { 
            _companion.IncreaseLevel(); 
        } 
        
        Hide();
    }
    
    /// <summary>
    /// Credits the price last computed by UpdateSellingPrice, shows it on the HUD counter, notifies
    /// the companion in slot 0, then hides.
    /// </summary>
    public void Sell()
    {
        if( null != _companion )
        {
            RALSAVO_LevelManager.Instance.LightResources += _price;
            RALSAVO_HUDController.Instance.ShowIncrementCounter( _price );//HUD Counter
            _stateList[0].companion.OnSelled();
        }

        Hide();
    }
    
    /// <summary>
    /// Toggles the light of the companion in slot 0, then hides.
    /// </summary>
    public void Lightoff()
    {
        if( null != _companion )
        { 
            _stateList[0].companion.Lightoff = !_stateList[0].companion.Lightoff;
        }
        
        Hide();
    }
    
    /// <summary>
    /// Enters DIGGING. The panel and helpers go away until MoveCompanionUpdate gets a ground hit,
    /// and no timer ends this state. The dig tip shows once per profile, and each call registers
    /// MoveCompanionUpdate with UIManager again.
    /// </summary>
    public void Dig()
    {
        if( null != _companion )
        {
            _stateType          = StateType.DIGGING;

            // Display hint
            if( !CYREVIO_Mgr.Profile.DigTipsPlayed )
            {
                CYREVIO_Mgr.Tips.Show( "TUTO_ID018", 7f );
                CYREVIO_Mgr.Profile.DigTipsPlayed = true;
            }

            CYREVIO_Mgr.Cursor.SetActionCursor( TypeOfCursor.PickAxe, false );

            _panel.StartTransition( UIPanelManager.SHOW_MODE.DismissBack );
            
            if( _tileHelper )
            {
                _tileHelper.active      = false;
            }
            
            if( _circleSelection )
            {
                _circleSelection.active = false;
            }
            
            if( _sonarHelper )
            {
                _sonarHelper.active     = false;
            }
            
            UIManager.instance.AddNonUIHitDelegate( new UIManager.PointerInfoDelegate( MoveCompanionUpdate ) );
        }
    }

    /// <summary>
    /// Called for pointer events outside the UI; it acts only while DIGGING and the ray hits
    /// ground, snapping the hit point to the grid and moving the tile helper there at its own
    /// height.
    /// </summary>
    void MoveCompanionUpdate( POINTER_INFO ptr_ )
    {
        if( null != _companion && (_stateType == StateType.DIGGING) && Physics.Raycast( ptr_.ray, out _groundHit, _rayCastLength, _groundLayer ) )
        {
            int lTileCoordX;
            int lTileCoordZ;
            Vector3 lNewPosition            = RALSAVO_GridController.Instance.GetGridPositionX4( _groundHit.point, out lTileCoordX, out lTileCoordZ );
            TileState lNewPositionTileState = RALSAVO_GridController.Instance.GetTileStateX4( lTileCoordX, lTileCoordZ );

            _tileHelper.active          = true;
            
            Vector3 lFinalPosition      = lNewPosition;
            lFinalPosition.y            = _tileHelper.transform.position.y;
            _tileHelper.transform.position = lFinalPosition;
            
            if( _companion.UpdatedLightRange > 0f )
            {
                _circleSelection.active             = true;
                _circleSelection.transform.position = lFinalPosition;
            }
            
            // An amplifier on the tile widens the previewed light radius by its modifier before
            // the light-zone bonus is applied, and queues the mole for a fog update.
            int     lAmplifierRadius            = 0;
            RALSAVO_Amplifier   lAmplifierAtPosition= RALSAVO_LevelManager.Instance.GetAmplifierFromDict( lTileCoordX, lTileCoordZ );
            if( null != lAmplifierAtPosition )
            {
                lAmplifierRadius                = lAmplifierAtPosition.LightZoneSizeModifier;
                RALSAVO_LevelManager.Instance.AddToFogChangeList( _mole, true );
            }
            float lLightRadius                  = RALSAVO_BonusPackManager.Instance.UpdateWithBonus( BonusPackType.LightZoneSize, RALSAVO_GlobalEnums.LIGHT_ZONE_SIZE, (int)_mole.LightZoneSize + lAmplifierRadius );
            _circleSelectProjector.orthographicSize    = lLightRadius;

            // Only a Free tile can be dug. A left click marks it Busy, starts the dig and sends
            // slot 0 to HIDING; the SELECTED assignment just before is overwritten at once.
            if( TileState.Free == lNewPositionTileState )
            {
                if( ! CYREVIO_Mgr.Cursor.GetCursorOverState() )
                    CYREVIO_Mgr.Cursor.SetActionCursor( TypeOfCursor.PickAxe, true );

                _tileHelperProjector.material.color         = _buildableColor;
                _circleSelectProjector.material.color       = _buildableColor;
                
                if( Input.GetMouseButtonDown( 0 ) )
                {
                    CYREVIO_Mgr.Cursor.SetActionCursor( TypeOfCursor.Normal, false );

                    RALSAVO_GridController.Instance.SetTileStateX4( lTileCoordX, lTileCoordZ, TileState.Busy );
                    
                    _mole.Dig( lNewPosition );
                    _stateType          = StateType.SELECTED;
                    _tileHelper.active  = false;

                    _companion.UnSelect();

                    if( _stateList[0] != null )
                    {
                        _stateList[0].stateType = StateType.HIDING;
                    }
                    
                    if( _circleSelection )
                    {
                        _circleSelection.active = false;
                    }

                    return;
                }
            }
            else
            {
                _tileHelperProjector.material.color         = _unavailableColor;
                _circleSelectProjector.material.color       = _unavailableColor;
            }
        }
        else
        {
            
            // A right click closes the tip; this branch also runs for any pointer event while not
            // digging.
            if( Input.GetMouseButtonDown( 1 ) )
            {
                CYREVIO_Mgr.Tips.Hide();
            }
        }
    }

    /// <summary>
    /// Enters TARGETING; SonarTargetingUpdate, registered in Start, then handles clicks on enemies.
    /// The tip shows once per profile, and helpers stay off until the state changes.
    /// </summary>
    public void Target()
    {
        if( null != _companion )
        {
            _stateType          = StateType.TARGETING;
            // Display hint
            if( !CYREVIO_Mgr.Profile.SonarTargetingTipPlayed )
            {
                CYREVIO_Mgr.Tips.Show( "TUTO_ID064" );
                CYREVIO_Mgr.Profile.SonarTargetingTipPlayed = true;
            }
            
            CYREVIO_Mgr.Cursor.SetActionCursor( TypeOfCursor.Target, false );

            _timer                      = 0.2f;
            _panel.StartTransition( UIPanelManager.SHOW_MODE.DismissBack );
            if( _tileHelper )
            {
                _tileHelper.active      = false;
            }
            
            if( _circleSelection )
            {
                _circleSelection.active = false;
            }
            
            if( _sonarHelper )
            {
                _sonarHelper.active     = false;
            }
        }
    }

    /// <summary>
    /// Acts only while TARGETING, on a raycast against the enemy layer taken from
    /// RALSAVO_ModeSelector.
    /// </summary>
    void SonarTargetingUpdate( POINTER_INFO ptr_ )
    {
        if( null != _companion && (_stateType == StateType.TARGETING) && Physics.Raycast( ptr_.ray, out _enemyHit, _rayCastLength, (int)RALSAVO_ModeSelector.Instance.EnemyLayer ) )
        {
            // Climbs from the collider hit up through its parents until one carries
            // RALSAVO_BasicShadow.
            RALSAVO_BasicShadow     lShadow         = null;
            Transform           lCurrentParent  = _enemyHit.collider.transform;
            // The loop ends only when a shadow is found, so the hit collider needs a
            // RALSAVO_BasicShadow on itself or an ancestor.
            while( lShadow == null )
            {
                lShadow = lCurrentParent.GetComponent<RALSAVO_BasicShadow>();
                lCurrentParent  = lCurrentParent.parent;
            }

            if( ! CYREVIO_Mgr.Cursor.GetCursorOverState() )
                CYREVIO_Mgr.Cursor.SetActionCursor( TypeOfCursor.Target, true );
            
            // A left click makes this shadow the level's focus target, replacing any other one,
            // then hides the panel in the same way a finished dig does.
            if( Input.GetMouseButtonDown( 0 ) )
            {
                if( null != RALSAVO_LevelData.Instance.TargetToFocus && RALSAVO_LevelData.Instance.TargetToFocus != lShadow )
                {
                  RALSAVO_LevelData.Instance.TargetToFocus    = null;
                }
                
                RALSAVO_LevelData.Instance.TargetToFocus        = lShadow;


                _stateType              = StateType.SELECTED;

                CYREVIO_Mgr.Tips.Hide();

                // The cursor goes back to normal only at the end of this frame, through the
                // coroutine below.
                StartCoroutine( EndOfSonarTargettingCoroutine() );

                CYREVIO_Mgr.Sound.Play( audio );

                _companion.UnSelect();

                if( _stateList[0] != null )
                {
                    _stateList[0].stateType = StateType.HIDING;
                }
            }
        }
        else
        {
            if( Input.GetMouseButtonDown( 1 ) )
            {
                CYREVIO_Mgr.Tips.Hide();
            }
        }
    }

    IEnumerator EndOfSonarTargettingCoroutine()
    {
       yield return new WaitForEndOfFrame();

       CYREVIO_Mgr.Cursor.SetActionCursor( TypeOfCursor.Normal, true );
    }

    /// <summary>
    /// Opens the panel only for an Active companion or one in a state whose PanelStateOn flag is
    /// set; a mole also needs DiggingAvailable unless _panelStateOnDigging is set.
    /// </summary>
    public void Select(RALSAVO_BasicCompanion companion_)
    {
        RALSAVO_Mole lMole= companion_ as RALSAVO_Mole;
        if( companion_.Active
        || (companion_.Lightoff      && _panelStateOnLightoff)
        || (companion_.Building      && _panelStateOnBuilding) 
        || (companion_.Frozen        && _panelStateOnFrozen)
        || (companion_.Stuned        && _panelStateOnStuned) )
        {
            if( null == lMole || ( lMole.DiggingAvailable || _panelStateOnDigging ) )
            {
                // Example: with A shown, selecting B queues B in slot 1 and hides A, selecting C
                // before A finishes replaces B, and selecting A again drops the pending request
                // and reselects A.
                switch( _stateListCount )
                {
                case 0:
                    _stateList[0]       = new State( companion_ );
                    Select();
                    break;

                case 1:
                    if( companion_ == _companion )
                    {
                        if( _simplifiedStateType != StateType.SELECTED )
                        {
                            Select();
                        }
                    }
                    else
                    {
                        // A different companion waits in slot 1 as SELECTING while the current one
                        // hides; Update shows it when HIDING runs out.
                        _stateList[1]   = new State( companion_, StateType.SELECTING );
                        Hide();
                    }
                    break;

                case 2:
                    if( companion_ == _companion )
                    {
                        _stateList[1]   = null;
                        Select();
                    }
                    else
                    {
                        // Only the newest pending request is kept.
                        _stateList[1].stateType = StateType.SELECTING;
                        _stateList[1].companion = companion_;
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Hides the shown companion when it is the one named and still visible. When a request is
    /// pending, it only drops that request if it matches, leaving the shown one alone.
    /// </summary>
    public void Unselect( RALSAVO_BasicCompanion companion_ )
    {
        switch( _stateListCount )
        {
        case 1:
            if( companion_ == _companion )
            {
                if( _simplifiedStateType != StateType.HIDDEN )
                {
                    Hide();
                }
            }
            break;
        case 2:
            if( companion_ == _stateList[1].companion )
            {
                _stateList[1] = null;
            }
            
            break;
        }
    }

    /// <summary>
    /// Hides the shown companion when nothing is pending; otherwise it only cancels the pending
    /// request.
    /// </summary>
    public void UnselectAnyCompanion()
    {
        switch( _stateListCount )
        {
        case 1:
            if( _simplifiedStateType != StateType.HIDDEN )
            {
                Hide();
            }
            break;
        case 2:
            _stateList[1] = null;
            break;
        }
    }
    
    /// <summary>
    /// Unregisters both pointer handlers by passing new delegate instances; .NET delegates compare
    /// equal when their target and method match.
    /// </summary>
    void OnDestroy()
    {
        if( UIManager.Exists() )
        {
            Debug.Log("OnDestroy - Destroy Sonar Delegate !");
            UIManager.instance.RemoveNonUIHitDelegate( new UIManager.PointerInfoDelegate( MoveCompanionUpdate ) );
            UIManager.instance.RemoveNonUIHitDelegate( new UIManager.PointerInfoDelegate( SonarTargetingUpdate ) );
        }
    }

    /// <summary>
    /// Restarts the auto-hide countdown only in SELECTED; pings during SELECTING or HIDING have no
    /// effect.
    /// </summary>
    void PingOn()
    {

        if( _stateType == StateType.SELECTED )
        {
            _timer  = _timeBeforeAutoHiding;
        }
    }
   
    /// <summary>
    /// Matches the EZInputDelegate signature, so the action buttons can ping.
    /// </summary>
    public void PingOn( ref POINTER_INFO ptr )
    {
        PingOn();
    }

    /// <summary>
    /// Called from Update with the companion under the cursor; it pings only when that is the shown
    /// companion.
    /// </summary>
    public void PingOn( RALSAVO_BasicCompanion companion_ )
    {
        if( companion_ != null && companion_ == _companion  )
        {
            PingOn();
        }
    }

    /// <summary>
    /// Shows slot 0's companion and needs slot 0 filled, because otherwise SetCompanion leaves
    /// _companion null for the lines below. The 0.2 s timer lets Update move SELECTING to SELECTED.
    /// </summary>
    void Select()
    {   
        _timer              = 0.2f;
        _stateList[0].stateType = StateType.SELECTING;
        _panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
        
        SetCompanion();
        
        int lTileCoordX;
        int lTileCoordZ;
        Vector3    lBuildingPosition   = RALSAVO_GridController.Instance.GetGridPositionX4(_companion.transform.position, out lTileCoordX, out lTileCoordZ);
        
        Vector3    lFinalPosition      = lBuildingPosition;
        // The helper keeps its own height; only x and z come from the grid snap of the companion's
        // position.
        lFinalPosition.y               = _circleSelection.transform.position.y;
        
        // Sonars show their detection range from SonarDistance on the sonar helper; other types
        // show their light range on the selection circle.
        if( _type == (int)TypeOfCompanion.Sonar )
        {
            _sonarHelper.active         = true;
            _sonarHelper.transform.position = lFinalPosition;
            _sonarHelperProjector.orthographicSize  = (_companion as RALSAVO_Sonar).SonarDistance;
            _sonarHelperProjector.material.color    = _buildableColor;
        }
        else
        {
            _circleSelection.active         = true;
            _circleSelection.transform.position = lFinalPosition;
            _circleSelectProjector.orthographicSize = _companion.UpdatedLightRange;
            _circleSelectProjector.material.color   = _buildableColor;
        }

        _companion.Select();
    }
    
    /// <summary>
    /// Unselects the current companion and starts HIDING, which lasts 0.2 s before the queue moves
    /// on. All ground helpers are switched off. The companion is unselected only when it is set.
    /// </summary>
    void Hide()
    {
        if( null != _companion )
        {
            _companion.UnSelect();
        }

        if( _stateList[0] != null )
        {
            _stateList[0].stateType = StateType.HIDING;
        }
        _timer          = 0.2f;
        CYREVIO_Mgr.Cursor.SetActionCursor( TypeOfCursor.Normal, false );
        _panel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);

        if( _tileHelper )
        {
            _tileHelper.active       = false;
        }
        if( _circleSelection )
        {
            _circleSelection.active  = false;
        }
        if( _sonarHelper )
        {
            _sonarHelper.active      = false;
        }
    }
}
