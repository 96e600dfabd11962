/*
 * Drives pointer interaction on the play field: it registers Select and Unselect with UIManager,
 * raycasts each pointer event, and dispatches by _currentMode to laying, selling, upgrading or
 * plain selection of companions and shadows. Laying starts with SetLay creating an inactive dummy;
 * CompanionLayUpdate then moves it and the projector helpers over the grid and colours them by
 * tile state, and a click turns the dummy into a real companion. OnPostRender hides the helpers
 * and dummy skins after each render, so they show only while Select keeps re-enabling them. Update
 * broadcasts the active helpers to ProjectorActivated listeners, and bonus pickups near the
 * pointer are pulled in or collected on every Select call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Interactions/RALSAVO_ModeSelector")]
public class RALSAVO_ModeSelector : MonoBehaviour
{
  /// <summary>
  /// Select handles only COMPANION_LAY, SELL_COMPANION, UPGRADE_COMPANION and NONE; in the other
  /// modes a pointer event does nothing beyond bonus attraction.
  /// </summary>
  private enum InteractionMode
  {
    NONE,
    SELECTION,
    LIGHT_SWITCH,
    COMPANION_LAY,
    SELL_COMPANION,
    UPGRADE_COMPANION,
    MOVE_COMPANION,
  }

  public LayerMask _companionLayer;
  public LayerMask _enemySelectLayer;
  public LayerMask _enemyLayer;
  public LayerMask _terrainLayer;
  public LayerMask _posingZoneLayer;
  public LayerMask _bonusLayerMask;
  public LayerMask _amplifierLayer;

  public int _rayCastLength = 1000;

  public float _attractDistance = 10f;
  public float _attractForce = 5;
  public float _bonusPickDistance = 2f;
  public float _doubleClicTime = 0.2f;
  [SerializeField]
  private float _selectTipDuration = 3f;
  [SerializeField]
  private Vector3 _layCompanionOffset = new Vector3 (0f, 0.2f, 0f);

  [SerializeField]
  private float _lightOffLum = 0.5f;
  [SerializeField]
  private float _invisibilityDesat = 0.6f;
  [SerializeField]
  private float _selectedDesat = 0.3f;
  [SerializeField]
  private Color _selectedDesatColor = Color.blue;
  [SerializeField]
  private float _selectedLightOnFresnelMul = 0.8f;
  [SerializeField]
  private float _selectedLightOffFresnelMul = 0.6f;
  [SerializeField]
  private float _selectedInvincibleLightOnFresnelMul = 0.4f;
  [SerializeField]
  private float _selectedInvincibleLightOffFresnelMul = 0.2f;

  private static RALSAVO_ModeSelector _instance = null;

  public static RALSAVO_ModeSelector Instance {
    get {
      return _instance;
    }
  }

  public float LightOffLum {
    get {
      return _lightOffLum;
    }
  }

  public float InvisibilityDesat {
    get {
      return _invisibilityDesat;
    }
  }

  public float SelectedDesat {
    get {
      return _selectedDesat;
    }
  }

  public Color SelectedDesatColor {
    get {
      return _selectedDesatColor;
    }
  }

  public float SelectedLightOnFresnelMul {
    get {
      return _selectedLightOnFresnelMul;
    }
  }

  public float SelectedLightOffFresnelMul {
    get {
      return _selectedLightOffFresnelMul;
    }
  }

  public float SelectedInvincibleLightOnFresnelMul {
    get {
      return _selectedInvincibleLightOnFresnelMul;
    }
  }

  public float SelectedInvincibleLightOffFresnelMul {
    get {
      return _selectedInvincibleLightOffFresnelMul;
    }
  }

  [SerializeField]
  private GameObject _circleSelection;
  [SerializeField]
  private GameObject _tileHelper;
  [SerializeField]
  private GameObject _sonarHelper;

  [SerializeField]
  private RALSAVO_BasicCompanion [] _companionPrefabs;

  [SerializeField]
  private GameObject _selectShadowFXPrefab;
  [SerializeField]
  private GameObject _selectArmoredShadowFXPrefab;

  private InteractionMode _currentMode;

  private Color _unavailableColor;
  private Color _buildableColor;
  
  /// <summary>
  /// Terrain hit from the latest Select call, shared with BonusAttractorUpdate and
  /// CompanionLayUpdate; _isGroundHit tells whether it is fresh and is cleared in OnPostRender.
  /// </summary>
  private RaycastHit _eachFrameHit;
  private bool _isGroundHit = false;
  /// <summary>
  /// Cached once in Awake, so later edits to _attractDistance change the OverlapSphere radius but
  /// not the force scale in BonusAttractorUpdate.
  /// </summary>
  private float _sqrAttractDist;
  private TypeOfCompanion _companion;
  private int _level;
  
  /// <summary>
  /// When false, a right click in Unselect cannot cancel the current lay; a successful lay sets it
  /// back to true.
  /// </summary>
  private bool _cancellable;
  private bool _aCompanionIsSelected = false;

  private int _nbLaidCompanions = 0;
  
  private RALSAVO_BasicCompanion _lastClickedCompanion = null;
  /// <summary>
  /// Double-click window in seconds, set to _doubleClicTime on a click and reduced by
  /// Time.deltaTime on each Select call.
  /// </summary>
  private float _fire1Timer = 0f;
  /// <summary>
  /// True only on the Select call in which mouse button 0 went down; PointerUpdate may clear it
  /// early to consume the click.
  /// </summary>
  private bool _fire1SingleClic = false;

  private Projector _circleSelectProjector;
  private Projector _tileHelperProjector;
  private Projector _sonarHelperProjector;

  /// <summary>
  /// Pointer-following preview built by SetLay; it becomes the real companion when laid, and is
  /// destroyed by DisableDummies otherwise.
  /// </summary>
  private RALSAVO_BasicCompanion _companionDummy;
  /// <summary>
  /// Base-level skins of the dummy only; OnPostRender hides them and InitializeDummies shows them
  /// again on each lay update.
  /// </summary>
  private List<SkinnedMeshRenderer> _companionSkinnedMeshRendererList = new List<SkinnedMeshRenderer>();

  /// <summary>
  /// Companions built while RALSAVO_WilliamLevel exists wait here inactive until
  /// ActivateQueuedCompanion releases them in FIFO order.
  /// </summary>
  private Queue<RALSAVO_BasicCompanion> _companionsToLay = new Queue<RALSAVO_BasicCompanion> ();

  private LayerMask _fakeTerrainLayerMask;

  public delegate void ProjectorCircleActivated(Vector3 _Position,float _Radius,Color _Color);
  /// <summary>
  /// Both events start with an empty delegate, so they can be raised without any subscriber.
  /// </summary>
  public event ProjectorCircleActivated ProjectorActivated = delegate(Vector3 a, float b, Color c) {};
  
  public delegate void CompanionLayedHandler(TypeOfCompanion type_);
  public event CompanionLayedHandler CompanionLayed = delegate(TypeOfCompanion a) {};

  public bool Fire1SingleClic {
    get {
      return _fire1SingleClic;
    }
  }

  public bool Stopped { get; set; }

  public int NbLaidCompanions {
    get {
      return _nbLaidCompanions;
    }
  }

  public GameObject CircleSelection {
    get {
      return _circleSelection;
    }
  }
  
  public GameObject TileHelper {
    get {
      return _tileHelper;
    }
  }

  public GameObject SonarHelper {
    get {
      return _sonarHelper;
    }
  }

  public RALSAVO_BasicCompanion[] CompanionPrefabs {
    get {
      return _companionPrefabs;
    }
  }
  
  public LayerMask EnemyLayer {
    get { return _enemyLayer; }
  }
  
  void Awake ()
  {
    // Singleton by last Awake: a second instance overwrites the first.
    _instance = this;
    _cancellable = true;
    
    _circleSelectProjector = _circleSelection.GetComponent<Projector>();
    _tileHelperProjector = _tileHelper.GetComponent<Projector>();
    _sonarHelperProjector = _sonarHelper.GetComponent<Projector>();
    
    _unavailableColor = new Color(1f, 0f, 0f, 1f);
    _buildableColor = new Color(0f, 0.7f, 0.2f, 1f);

    // Squared once so BonusAttractorUpdate can compare against sqrMagnitude without a square root.
    _sqrAttractDist = _attractDistance * _attractDistance;
    DisableDummies();
  }

  // Use this for initialization
  void Start ()
  {
    _currentMode = InteractionMode.NONE;
    
    UIManager.instance.AddMouseTouchPtrListener(new UIManager.PointerInfoDelegate(Unselect));
    UIManager.instance.AddNonUIHitDelegate(new UIManager.PointerInfoDelegate(Select));

    // A Unity plane primitive is 10 units wide, so scale 10 gives a 100-unit square centred at
    // (20, 0, 20), spanning -30 to 70 on x and z; CompanionLayUpdate falls back to it when the
    // terrain raycast misses.
    GameObject fakeTerrain = GameObject.CreatePrimitive(PrimitiveType.Plane);
    fakeTerrain.transform.position = new Vector3(20f, 0f, 20f);
    fakeTerrain.transform.localScale = new Vector3(10f, 1f, 10f);

    fakeTerrain.layer = LayerMask.NameToLayer("FakeTerrain");
    _fakeTerrainLayerMask = 1 << fakeTerrain.layer;
    // double-sided material is heavy, and useless but I don't know how to avoid it
    fakeTerrain.GetComponent<MeshRenderer>().enabled = false;

    EZCameraSettings fakeTerrainCam = UIManager.instance.uiCameras[1];
    // Adds the fake terrain layer to UI camera 1's mask, and ReplaceCamera re-registers that
    // camera so the new mask is used.
    fakeTerrainCam.mask |= _fakeTerrainLayerMask;
    UIManager.instance.ReplaceCamera(1, UIManager.instance.uiCameras[1].camera);
  }
  
  // Update is called once per frame
  void Update ()
  {
    if (null == ProjectorActivated) {
      return;
    }
    
    // Each active helper is reported every frame with its centre, projector size and colour.
    if (_circleSelection.active)
    {
      if (_lastClickedCompanion && _aCompanionIsSelected)
      {
        // While a companion is selected, the circle follows its current light range, kept at 0.1
        // or more so the projector never collapses to zero.
        _circleSelectProjector.orthographicSize = Mathf.Max(0.1f, _lastClickedCompanion.UpdatedLightRange);
      }
      ProjectorActivated(_circleSelectProjector.transform.position, _circleSelectProjector.orthographicSize, _circleSelectProjector.material.color);
    }  
    if (_tileHelper.active)
    {
      ProjectorActivated(_tileHelperProjector.transform.position, _tileHelperProjector.orthographicSize, _tileHelperProjector.material.color);
    }
    if (_sonarHelper.active)
    {
      ProjectorActivated(_sonarHelperProjector.transform.position, _sonarHelperProjector.orthographicSize, _sonarHelperProjector.material.color);
    }
  }

  public void Stop() {
    // Unhooks the handlers registered in Start and raises Stopped for other code to read.
    UIManager.instance.RemoveMouseTouchPtrListener(new UIManager.PointerInfoDelegate(Unselect));
    UIManager.instance.RemoveNonUIHitDelegate(new UIManager.PointerInfoDelegate(Select));
    Stopped = true;
  }

  public void SetLay (TypeOfCompanion type_, int level_, bool cancellable_ )
  {
    // DisableDummies destroys any earlier dummy, clears the renderer list and resets the mode to
    // NONE, so it must run before the mode is set to COMPANION_LAY.
    DisableDummies ();
    // Kind of cheat : hide the controls tip upon building.. because othterwise it would stay on the screen forever as we can't hide it when pausing, only when unselecting a companion
    if (RALSAVO_CompanionPanel.Instance._stateType == RALSAVO_CompanionPanel.StateType.TARGETING 
        || RALSAVO_CompanionPanel.Instance._stateType == RALSAVO_CompanionPanel.StateType.DIGGING) {
      CYREVIO_Mgr.Tips.Hide ();
    }
    
    // a companion is selected
    _currentMode = InteractionMode.COMPANION_LAY;
    _companion = type_;
    _level = level_;
    _cancellable = cancellable_;
    _aCompanionIsSelected = false;
    
    // Hide the control panel
    RALSAVO_CompanionPanel.Instance.UnselectAnyCompanion();
    
    Quaternion rotation = Quaternion.AngleAxis(180f, Vector3.up);
    // Prefabs are indexed by the TypeOfCompanion value, so _companionPrefabs must follow the enum
    // order; Prizes, CompanionsTipsPlayed and COMPANION_TIPS are indexed the same way.
    _companionDummy = Instantiate(_companionPrefabs[(int)_companion], RALSAVO_GlobalEnums.OUT_OF_SPACE_POS, rotation)
        as RALSAVO_BasicCompanion;
    
    _companionSkinnedMeshRendererList.AddRange(_companionDummy.GetComponentsInChildren<SkinnedMeshRenderer>());
    // Drops renderers tagged Level2 or Level3, so the preview shows only the base-level look.
    _companionSkinnedMeshRendererList.RemoveAll(smr=>smr.CompareTag("Level2") || smr.CompareTag("Level3"));
    // Deactivates the whole hierarchy, then reactivates just the root, so children stay hidden
    // until ActivateSkinnedMeshRendererList turns the listed skins on.
    _companionDummy.gameObject.SetActiveRecursively(false);
    _companionDummy.gameObject.active = true;
    
    _companionDummy.IsDummy = true;
    _companionDummy.InitialLevel = _level;
    
    // Every script on the dummy root is disabled so the preview runs no companion behaviour while
    // it follows the pointer; ActivateCompanion enables them again.
    MonoBehaviour[] components = _companionDummy.GetComponents<MonoBehaviour> ();
    foreach(MonoBehaviour component in components) {
      component.enabled = false;
    }
    
    ActivateSkinnedMeshRendererList(true);
    
    // The type's tip is shown only the first time that type is picked, as recorded in the profile.
    if (!CYREVIO_Mgr.Profile.CompanionsTipsPlayed[(int)type_]) {
      CYREVIO_Mgr.Profile.CompanionsTipsPlayed[(int)type_] = true;
      CYREVIO_Mgr.Tips.Show (RALSAVO_GlobalEnums.COMPANION_TIPS[(int)type_], 7f);
    }
  }

  /// <summary>
  /// Same Level2/Level3 tag test that SetLay uses to filter the renderer list.
  /// </summary>
  private bool UpgradedSkin( SkinnedMeshRenderer smr )
  {
    return smr.CompareTag("Level2") || smr.CompareTag("Level3");
  }
  
  private void ActivateSkinnedMeshRendererList(bool active_) 
  {
    foreach(SkinnedMeshRenderer smr in _companionSkinnedMeshRendererList) {
      smr.gameObject.active = active_;
    }
  }

  public void SetLayCollector ()
  {
    SetLay (TypeOfCompanion.Collecteur, 1, true);
  }
  
  public void SetLayShooter ()
  {
    SetLay (TypeOfCompanion.Shooter, 1, true);
  }
  
  public void SetLayPuncher ()
  {
    SetLay (TypeOfCompanion.Frappeur, 1, true);
  }
  
  public void SetLayMole ()
  {
    SetLay (TypeOfCompanion.Taupe, 1, true);
  }
  
  public void SetLayDoc ()
  {
    SetLay (TypeOfCompanion.Doc, 1, true);
  }
  
  public void SetLayGobbler ()
  {
    SetLay (TypeOfCompanion.Bouffe_Tout, 1, true);
  }

  public void SetLayRainbow ()
  {
    SetLay (TypeOfCompanion.Arc_En_Ciel, 1, true);
  }
  
  public void SetLayPulsor ()
  {
    SetLay (TypeOfCompanion.Pulsor, 1, true);
  }
  
  public void SetLayProjector ()
  {
    SetLay (TypeOfCompanion.Projecteur, 1, true);
  }

  public void SetLaySonar ()
  {
    SetLay (TypeOfCompanion.Sonar, 1, true);
  }
   
  public void SetSwitchLightMode ()
  {
    Debug.Log ("Switch to Light Mode");
    // set mode
    _currentMode = InteractionMode.LIGHT_SWITCH;
    _aCompanionIsSelected = false;
    // Hide the control panel
    RALSAVO_CompanionPanel.Instance.UnselectAnyCompanion ();
  }
  
  public void SetSellCompanionLightMode ()
  {
    Debug.Log ("Switch to Sell Mode");
    // set mode
    _currentMode = InteractionMode.SELL_COMPANION;
    _aCompanionIsSelected = false;
    // Hide the control panel
    RALSAVO_CompanionPanel.Instance.UnselectAnyCompanion ();
  }

  public void UpgradeCompanionMode()
  {
    Debug.Log ("Upgrade Mode");
    // set mode
    _currentMode = InteractionMode.UPGRADE_COMPANION;
    _aCompanionIsSelected = false;
    // Hide the control panel
    RALSAVO_CompanionPanel.Instance.UnselectAnyCompanion ();
  }
  
  /// <summary>
  /// Right mouse release cancels a lay or mode only when cancellable and not paused; it resets the
  /// cursor, destroys the dummy and clears the panel and creation buttons.
  /// </summary>
  public void Unselect (POINTER_INFO ptr_)
  {
    // cancel companion lay
    if (Input.GetKeyUp (KeyCode.Mouse1) && _cancellable && !CYREVIO_Mgr.Game.IsPausing) {
      CYREVIO_Mgr.Cursor.SetActionCursor (TypeOfCursor.Normal, false);
      _currentMode = InteractionMode.NONE;
      _aCompanionIsSelected = false;
      
      DisableDummies ();
      
      RALSAVO_CompanionPanel.Instance.UnselectAnyCompanion();
      InactivateCreationButtons();
      
      return;
    }
  }
  
  public void Select (POINTER_INFO ptr_)
  {
    // Input is ignored while UIManager blocks it or the game is paused; the double-click timer is
    // not decremented on those calls.
    if (UIManager.instance.blockInput) {
      return;
    }

    if (CYREVIO_Mgr.Game.IsPausing) {
      return;
    }

    // Terrain hit kept in _eachFrameHit for the bonus attractor and the lay code called below.
    _isGroundHit = Physics.Raycast (ptr_.ray, out _eachFrameHit, _rayCastLength, _terrainLayer);

    if (_fire1Timer > 0f) {
      _fire1Timer -= Time.deltaTime;
    }
    _fire1SingleClic = Input.GetMouseButtonDown (0);

    // if we are in bonus position
    BonusAttractorUpdate ();
    
    // Selection and Lay companion Mode
    switch (_currentMode) {
    // lay mode
    case InteractionMode.COMPANION_LAY:
      CompanionLayUpdate (ptr_);
      break;
      
    case InteractionMode.SELL_COMPANION:
      SellCompanionUpdate (ptr_);
      break;
      
    case InteractionMode.UPGRADE_COMPANION:
      UpgradeCompanionUpdate (ptr_);
      break;
    // default mode, where projectors are deactivated
    case InteractionMode.NONE:
      PointerUpdate (ptr_);
      break;
    }
  }


  // Called after rendering process
  void OnPostRender ()
  {
    // Runs after rendering to turn the helpers and dummy skins off; they reappear only if the next
    // Select call reaches InitializeDummies again.
    _circleSelection.active = false;
    _tileHelper.active = false;
    _sonarHelper.active = false;
    
    ActivateSkinnedMeshRendererList(false);
    _isGroundHit = false;
  }
  
  //called by Cancel and Sell Button
  public void InactivateCreationButtons ()
  {
    UIRadioBtn[] buttonsArray = RALSAVO_CompanionCreationBar.Instance.ButtonsList;
    // The radio group is read from the first button, so ButtonsList must not be empty; clearing
    // the selected button leaves none chosen.
    UIRadioBtn activeButton = RadioBtnGroup.GetSelected (buttonsArray [0].radioGroup) as UIRadioBtn;
    if (null != activeButton) {
      activeButton.Value = false;
     } 
  }
  
  private void CompanionLayUpdate (POINTER_INFO ptr_)
  {
    // Only terrain above y = -0.5 counts as a usable hit; otherwise the fake terrain fallback
    // below is tried.
    if (_isGroundHit && _eachFrameHit.point.y > -0.5f) {
      // Is the hit position clean ?
      int realTilePosX, realTilePosY;

      Vector3 hitBasedPos;

      // The collector places on collector tiles near the hit point. Every other type snaps to the x4
      // grid.
      if (_companion == TypeOfCompanion.Collecteur) {
        hitBasedPos = RALSAVO_GridController.Instance.GetFreeCollectPositionAround(_eachFrameHit.point, out realTilePosX, out realTilePosY);
      } else {
        hitBasedPos = RALSAVO_GridController.Instance.GetGridPositionX4(_eachFrameHit.point, out realTilePosX, out realTilePosY);
      }

      // Both branches give X4 tile indices, so the state lookup and the later SetTileStateX4 act
      // on the same tile.
      TileState hitState = RALSAVO_GridController.Instance.GetTileStateX4(realTilePosX, realTilePosY);
      
      // change dummy sizes and positions
      InitializeDummies (hitBasedPos, realTilePosX, realTilePosY);
      
      // Helpers start red each update and turn green only when every check below passes.
      _tileHelperProjector.material.color = _unavailableColor;
      _circleSelectProjector.material.color = _unavailableColor;
      _sonarHelperProjector.material.color = _unavailableColor;

      // if site is suitable
      if (hitState != TileState.Unavailable && hitState != TileState.Busy) {     
        // With fog on, the site must also be inside a light zone.
        if (!RALSAVO_LevelManager.Instance.FogEnable || RALSAVO_LevelManager.Instance.InLightZone(hitBasedPos))
        {
          // The collector needs a Collector tile. Every other type needs a Free or Amplifier tile.
          if ((_companion != TypeOfCompanion.Collecteur && (hitState == TileState.Free || hitState == TileState.Amplifier))
              || (_companion == TypeOfCompanion.Collecteur && hitState == TileState.Collector)) {
            // projectors are activated
            
            // set projectors on by default
            _tileHelperProjector.material.color = _buildableColor;
            _circleSelectProjector.material.color = _buildableColor;
            _sonarHelperProjector.material.color = _buildableColor;
            
            if (_fire1SingleClic)
            {
              // Laying happens on the click frame: the dummy is moved to the snapped spot without
              // _layCompanionOffset, given a random yaw and stops being a dummy.
              ++_nbLaidCompanions;
              
              Quaternion rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0.0f, 360.0f), Vector3.up);
              _companionDummy.transform.rotation = rotation;
              
              
              
              _companionDummy.transform.position = hitBasedPos;
              _companionDummy.IsDummy = false;
              
              // With RALSAVO_WilliamLevel, the companion is hidden and queued and the bars stay
              // blocked until it is Available again. Otherwise it goes live at once.
              if (RALSAVO_WilliamLevel.Instance) {
                // In this branch the companion is hidden and queued until ActivateQueuedCompanion
                // releases it, while the coroutine keeps both bars blocked until Available.
                RALSAVO_WilliamLevel.Instance.Build(hitBasedPos);
                
                RALSAVO_CompanionCreationBar.Instance.buttonsAreDisable = true;
                RALSAVO_SpellCastingBar.Instance.buttonsAreDisable = true;
                
                StartCoroutine(WaitForWilliamCoroutine());
                
                _companionDummy.gameObject.SetActiveRecursively(false);
                _companionsToLay.Enqueue(_companionDummy);
              }
              else
                this.ActivateCompanion(_companionDummy);
              
              // Marks the tile Busy, so a second lay there fails the hitState check above.
              RALSAVO_GridController.Instance.SetTileStateX4 (realTilePosX, realTilePosY, TileState.Busy);
              
              // afterCreation
              CompanionLayed(_companionDummy.Type);
              // Clearing the field before DisableDummies runs keeps the new companion from being
              // destroyed there; DisableDummies still clears the renderer list, so OnPostRender no
              // longer hides its skins. _companion keeps the type for the price and cooldown
              // below.
              _companionDummy = null;
              
              // resources
              RALSAVO_LevelManager.Instance.LightResources -= RALSAVO_LevelManager.Instance.Prizes[(int)_companion];

              // end of laying process
              _currentMode = InteractionMode.NONE;
              _cancellable = true;
              
              InactivateCreationButtons();

              // The cooldown starts only if the creation bar is active.
              if (RALSAVO_CompanionCreationBar.Instance.gameObject.active) {
                RALSAVO_CompanionCreationBar.Instance.Cooldown ((int)_companion);
              }

              if (RALSAVO_LevelBonus.Instance && RALSAVO_LevelBonus.Instance.Type == LevelBonusType.Surprise) {
                ((RALSAVO_LevelBonusSurprise)RALSAVO_LevelBonus.Instance).Locked = false;
              }
              
              // cleaning up
              DisableDummies ();
              _isGroundHit = false;
              return;
            }
          }
        }
      }
    }
    // Has ground been hit without fog
    else if (Physics.Raycast (ptr_.ray, out _eachFrameHit, _rayCastLength, _fakeTerrainLayerMask)) {
      // Fallback over the fake plane: the hit is rounded to the nearest tile multiple. With
      // TileSize 2 and x = 5.3, 5.3 / 2 = 2.65 rounds to 3, giving x = 6. The helpers stay red,
      // since no lay is possible here.
      float floorSize = RALSAVO_GridController.Instance.TileSize;
      
      int tilePosX = Mathf.RoundToInt (_eachFrameHit.point.x / floorSize);
      int tilePosY = Mathf.RoundToInt (_eachFrameHit.point.z / floorSize);
      
      Vector3 floorAlignedHitPosition = new Vector3 (tilePosX * floorSize, _eachFrameHit.point.y, tilePosY * floorSize);
      
      InitializeDummies (floorAlignedHitPosition, tilePosX, tilePosY);
      
      _tileHelperProjector.material.color = _unavailableColor;
      _circleSelectProjector.material.color = _unavailableColor;
      _sonarHelperProjector.material.color = _unavailableColor;
    }
    
  }
  
  private void PointerUpdate (POINTER_INFO ptr_)
  {
    RaycastHit hit;

    // Has a Companion been hit ?
    if (Physics.Raycast (ptr_.ray, out hit, _rayCastLength, _companionLayer | _enemySelectLayer)) {
      RALSAVO_BasicShadow shadow;
      RALSAVO_BasicCompanion companion;

      if ((shadow = RALSAVO_BasicShadow.GetShadow(hit.collider.gameObject))) {
        // Shadow selection needs the normal cursor and no level bonus; armoured shadows (Armor
        // above 0) get their own FX prefab.
        if (_fire1SingleClic && CYREVIO_Mgr.Cursor.CurrentType == TypeOfCursor.Normal && RALSAVO_LevelBonus.Instance == null) {
          if (shadow.Armor <= 0f) {
            shadow.Select (_selectShadowFXPrefab, _selectTipDuration);
          } else {
            shadow.Select (_selectArmoredShadowFXPrefab, _selectTipDuration);
          }
          
          // Hide the control panel
          RALSAVO_CompanionPanel.Instance.UnselectAnyCompanion ();
        }

      } else if ((companion = hit.collider.transform.parent.GetComponent<RALSAVO_BasicCompanion>())) {
        // A click on a frozen or unfreezing companion tries to unfreeze it and consumes the click,
        // so the selection block below is skipped.
        if (companion.Frozen || companion.Unfreezing) {
          // Unfreeze
          if (_fire1SingleClic) {
            companion.TryToUnfreeze ();
            _fire1SingleClic = false;
          }
        }

        if (_fire1SingleClic) {
          bool wasDoubleClick = false;

          // Double click: a second click on the same companion while _fire1Timer is above 0 hides
          // the panel instead of selecting. With _doubleClicTime 0.2, clicks at 0 s and 0.1 s give
          // a double click; a click on another companion resets the timer.
          if (_lastClickedCompanion != companion) {
            _fire1Timer = 0;
          } else if (_fire1Timer > 0) {
            wasDoubleClick = true;
            _fire1Timer = 0f;
          }

          if (!wasDoubleClick) {
            _fire1Timer = _doubleClicTime;
            _lastClickedCompanion = companion;

            // A companion got selected
            if (RALSAVO_LevelBonus.Instance == null) {
              _aCompanionIsSelected = true;
              RALSAVO_CompanionPanel.Instance.Select (companion);
            } else if (companion.Activable && RALSAVO_LevelBonus.Instance.Type == LevelBonusType.Economy) {
              ((RALSAVO_LevelBonusEconomy)RALSAVO_LevelBonus.Instance).Lightoff(companion);
            }
          } else {
            // Hide the control panel
            RALSAVO_CompanionPanel.Instance.UnselectAnyCompanion ();
          }
        }
      } else if (_fire1SingleClic) {
        // cleaning up
        _aCompanionIsSelected = false;
        // A hit on the companion or enemy-select layers with neither a shadow nor a companion
        // clears the selection and any pending double click.
        _fire1Timer = 0f;
        // Hide the control panel
        RALSAVO_CompanionPanel.Instance.UnselectAnyCompanion ();
      }
    } else if (_fire1SingleClic) {
      // A click that misses companions and enemies shows the amplifier tip if it lands on an
      // amplifier; otherwise the panel is hidden only with the normal cursor.
      if (Physics.Raycast (ptr_.ray, out hit, _rayCastLength, _amplifierLayer)) {
        CYREVIO_Mgr.Tips.Show("TUTO_ID007", 7);
        CYREVIO_Mgr.Profile.AmplifierTipsPlayed = true;
        // Hide the control panel
        RALSAVO_CompanionPanel.Instance.UnselectAnyCompanion ();
      } else {
        if (CYREVIO_Mgr.Cursor.CurrentType == TypeOfCursor.Normal)
        {
          // Hide the control panel
          RALSAVO_CompanionPanel.Instance.UnselectAnyCompanion();
        }
      }
    }
  }
  
  private void SellCompanionUpdate (POINTER_INFO ptr_)
  {
    RaycastHit hit;
    
    // Raycast companion layer and retrieve companion type to calculate price
    if (_fire1SingleClic && Physics.Raycast (ptr_.ray, out hit, _rayCastLength, _companionLayer)) {
      // set companion component
      RALSAVO_BasicCompanion companion = hit.collider.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
      
      // check if companion exists
      if (companion != null) {

        // get the integer position on grid
        int tilePosX, tilePosY;
        RALSAVO_GridController.Instance.GetGridPositionX4(companion.transform.position, out tilePosX, out tilePosY);

        // sell companion
        RALSAVO_LevelManager.Instance.LightResources += RALSAVO_LevelManager.Instance.Prizes[(int)companion.Type];

        UnityEngine.Object.Destroy(companion.gameObject);
        
        // Leave the interaction mode
        _currentMode = InteractionMode.NONE;
      }
    }
    
  }
  
  private void UpgradeCompanionUpdate (POINTER_INFO ptr_)
  {
    RaycastHit hit;
    
    // Raycast companion layer and retrieve companion type to calculate price
    if (_fire1SingleClic && Physics.Raycast (ptr_.ray, out hit, _rayCastLength, _companionLayer)) {
      // set companion component
      RALSAVO_BasicCompanion companion = hit.collider.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
      
      // check if companion exists
      if (companion != null && RALSAVO_LevelManager.Instance.SpendResources(0, companion.Level)) {
          companion.IncreaseLevel();
        
        // Leave the interaction mode
        _currentMode = InteractionMode.NONE;
      }
    }
    
  }

  private void BonusAttractorUpdate ()
  {
    // Centred on the last terrain hit, so pickups are drawn toward the pointer.
    Collider[] hitColliders = Physics.OverlapSphere(_eachFrameHit.point, _attractDistance, _bonusLayerMask);
    
    if (hitColliders.Length > 0)
    {
      foreach (Collider coll in hitColliders)
      {
        Vector3 distance = _eachFrameHit.point - coll.transform.position;
        float sqrDist = distance.sqrMagnitude;
        // A pickup is collected once its squared distance is at most _bonusPickDistance: with the
        // default 2, a squared distance of 1.5 collects it and adds 1 Energy. Its layer is set to
        // 0 before Destroy so the overlap query stops matching it.
        if (sqrDist <= _bonusPickDistance)
        {
          CYREVIO_Mgr.Sound.Play(audio);
          RALSAVO_LevelManager.Instance.Energy += 1;
          coll.gameObject.layer = 0;
          UnityEngine.Object.Destroy(coll.gameObject);
        }
        else
        {
          // The pull points toward the pointer and grows as it gets closer, capped at twice
          // _attractForce. With _attractDistance 10, sqrDist 100 gives ratio 1 and acceleration 5;
          // sqrDist 25 gives ratio 4, clamped to 2, so 10.
          Vector3 attractForce = distance.normalized * Mathf.Clamp(_sqrAttractDist / sqrDist, 0f, 2f) * _attractForce;
          coll.rigidbody.AddForce(attractForce, ForceMode.Acceleration);
        }
      }
    }
  }

  // Lay and select helpers
  private void InitializeDummies(Vector3 pos_, int posX_, int posY_ ) {
    
    _tileHelper.active = true;
    
    Vector3 helperPosition = pos_;
    // The tile helper keeps its own height and follows only x and z.
    helperPosition.y = _tileHelper.transform.position.y;
    _tileHelper.transform.position = helperPosition;

    int amplifierLightZone = 0;

    // An amplifier on the tile enlarges the preview by its LightZoneSizeModifier.
    RALSAVO_Amplifier amp = RALSAVO_LevelManager.Instance.GetAmplifierFromDict(posX_, posY_);
    if (null != amp)
    {
      amplifierLightZone = amp.LightZoneSizeModifier;
    }
    
    // Sonar Case
    if (_companion == TypeOfCompanion.Sonar){
      _sonarHelper.active = true;
      _sonarHelper.transform.position = helperPosition;
      // Sonar previews use the sonar helper sized by the prefab's SonarDistance plus the modifier;
      // every other type uses the circle helper.
      _sonarHelperProjector.orthographicSize = _companionPrefabs[(int)_companion].GetComponent<RALSAVO_Sonar>().SonarDistance + amplifierLightZone;
    }else{
      _circleSelection.active = true;
      _circleSelection.transform.position = helperPosition;
    }
    
    // The amplifier modifier shifts the LIGHT_ZONE_SIZE index: a LightZoneSize value of 1 with a
    // modifier of 1 reads entry 2.
    float projectorSize = RALSAVO_GlobalEnums.LIGHT_ZONE_SIZE[(int)_companionPrefabs[(int)_companion].LightZoneSize + amplifierLightZone];
    _circleSelectProjector.orthographicSize = projectorSize;
    
    ActivateSkinnedMeshRendererList(true);
    
    // The dummy floats _layCompanionOffset above the snapped spot while previewing.
    _companionDummy.transform.position = pos_ + _layCompanionOffset;
  }
  
  public void DisableDummies ()
  {
    // Helpers
    _circleSelection.active = false;
    _tileHelper.active = false;
    _sonarHelper.active = false;
    
    if (null != _companionDummy) {
      UnityEngine.Object.Destroy(_companionDummy.gameObject);
    }
    
    _companionSkinnedMeshRendererList.Clear();
    
    _currentMode = InteractionMode.NONE;
  }
  

  
  /// <summary>
  /// Undoes the dummy setup from SetLay by activating the whole hierarchy and enabling every script
  /// on the root.
  /// </summary>
  private void ActivateCompanion(RALSAVO_BasicCompanion companion_)
  {
    companion_.gameObject.SetActiveRecursively(true);
    
    MonoBehaviour[] components = companion_.GetComponents<MonoBehaviour> ();
    foreach(MonoBehaviour component in components) {
      component.enabled = true;
    }
  }

  public void ActivateQueuedCompanion ()
  {
    // Does nothing when no companion is queued; otherwise releases the oldest one.
    if (_companionsToLay.Count > 0) {
      ActivateCompanion (_companionsToLay.Dequeue());
    }
  }

  /// <summary>
  /// Keeps the creation and spell bars blocked until RALSAVO_WilliamLevel reports it is Available.
  /// </summary>
  private IEnumerator WaitForWilliamCoroutine()
  {
    // Polls once per frame until Available becomes true, then unblocks both bars.
    while (RALSAVO_WilliamLevel.Instance.Available == false) {
      yield return null;
    }

    RALSAVO_CompanionCreationBar.Instance.buttonsAreDisable = false;
    RALSAVO_SpellCastingBar.Instance.buttonsAreDisable = false;
  }
}
