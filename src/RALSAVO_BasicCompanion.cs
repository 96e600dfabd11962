/*
 * Drives one companion unit on the grid: it builds it with a scale animation, tracks its level and
 * life, and handles its status effects (frozen, stunned, protected, light off, light penalties).
 * It keeps the light zone radius, materials, eyes and panel display in step with those states.
 * Awake gathers the per-level model parts, materials, audio sources and FX pools. Start applies
 * bonuses and amplifier data, then InitCoroutine turns the unit toward the nearest spline point
 * and runs BuildCoroutine, which ends in BuildScaling and BuildEnded. Status setters call
 * UpdateActive to derive Activable and Active, and light changes go through UpdateRanges, which
 * restarts the coroutine that scales the light cookie toward the corrected range.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * Script de compagnon par défaut
 */
[AddComponentMenu("Scripts/Companions/RALSAVO_BasicCompanion")]
public class RALSAVO_BasicCompanion : MonoBehaviour, RALSAVO_IFogInteractor
{
	/// <summary>
	/// Light zone object carrying the RALSAVO_LightZone and RALSAVO_TargetDetector components used
	/// here; ScaleLightZoneCoroutine scales it, and UpdateFromLevel briefly unparents it so the
	/// companion's rescale leaves its world size alone.
	/// </summary>
	[SerializeField]
	protected GameObject _lightCookie;
	/// <summary>
	/// Its integer value, plus the amplifier's size modifier, is passed to the bonus manager in
	/// UpdateRanges to get the uncorrected range.
	/// </summary>
	[SerializeField]
	protected CircularZoneSize _lightZoneSize;
	[SerializeField]
	protected GameObject _buildFXPrefab;
	/// <summary>
	/// Not instantiated here; BuildCoroutine hands it to the build FX component.
	/// </summary>
	[SerializeField]
	protected GameObject _buildLightFXPrefab;
	[SerializeField]
	protected GameObject _deathFXPrefab;
	[SerializeField]
	protected GameObject _sellFXPrefab;
	[SerializeField]
	protected GameObject _upgradeFXPrefab;
	/// <summary>
	/// Instantiated once in Awake as a disabled child that is shown while frozen; when it is null,
	/// Awake only logs a warning.
	/// </summary>
	[SerializeField]
	protected GameObject _icePrefab;
	[SerializeField]
	protected GameObject _impactFXPrefab;
	/// <summary>
	/// Instantiated five times in Awake into a pool of impact effects parked out of the scene and
	/// replayed by BreakIce.
	/// </summary>
	[SerializeField]
	protected GameObject _iceFXPrefab;
	[SerializeField]
	protected TypeOfCompanion _type;
	/// <summary>
	/// Applied in Start; SwitchLight clears it on the first light-off, so that first switch plays
	/// no sound.
	/// </summary>
	[SerializeField]
	protected bool _initialLightoff;
	[SerializeField]
	protected bool _canTouchFlying;
	[SerializeField]
	private AudioClip _selectionAudioClip;
	[SerializeField]
	protected AudioClip _sleepAudioClip;
	[SerializeField]
	protected AudioClip _upgradeAudioClip;
	[SerializeField]
	protected AudioClip _buildAudioClip;
	[SerializeField]
	protected AudioClip _lightOnAudioClip;
	[SerializeField]
	protected AudioClip _lightOffAudioClip;
	[SerializeField]
	protected AudioClip _healClip;
	[SerializeField]
	protected AudioClip _iceHitAudioClip;
	[SerializeField]
	protected AudioClip _iceBreakAudioClip;
	[SerializeField]
	protected GameObject _stunFXPrefab;
	[SerializeField]
	protected GameObject _stunHazeFXPrefab;
	[SerializeField]
	protected GameObject _poisonFXPrefab;
	[SerializeField]
	private GameObject _healFXPrefab;
	[SerializeField]
	protected GameObject _sonarFXPrefab;
	[SerializeField]
	private GameObject _lightningFXPrefab;
	/// <summary>
	/// Eye renderers whose main texture offset ChangeEyes moves to pick an eye frame.
	/// </summary>
	[SerializeField]
	protected List<SkinnedMeshRenderer> _eyesList = new List<SkinnedMeshRenderer>();
	/// <summary>
	/// Bounds in seconds of the random wait between blinks in WinkCoroutine.
	/// </summary>
	[SerializeField]
	protected float _winkMinTime = 5f;
	[SerializeField]
	protected float _winkMaxTime = 15f;
	[SerializeField]
	protected float _winkDuration = 0.2f;
	/// <summary>
	/// Max life per level, indexed by _level from 0 to 2; Start passes each entry through the life
	/// bonus once.
	/// </summary>
	[SerializeField]
	protected int[] _maxLifePoints = new int[3];
	[SerializeField]
	protected float _scaleBuildTime = 3f;
	[SerializeField]
	protected Vector3 _panelPositionOffset = new Vector3(0, 0, 0);
	/// <summary>
	/// One-based: the InitialLevel setter stores value - 1 into _level.
	/// </summary>
	[SerializeField]
	protected int _initialLevel = 1;
	[SerializeField]
	protected float _lightOffIntensity = 0.1f;
	/// <summary>
	/// Uniform scale is _initialScale + _level * _upgradeScaleStep, e.g. 1 + 2 * 0.2 = 1.4 at the
	/// third level.
	/// </summary>
	[SerializeField]
	protected float _initialScale = 1f;
	[SerializeField]
	protected float _upgradeScaleStep = 0.2f;
	[SerializeField]
	protected float _delayBeforeDeathByFog = 1f;
	/// <summary>
	/// Height above the ice object, and half-width of the random horizontal spread, where BreakIce
	/// places each impact effect.
	/// </summary>
	[SerializeField]
	protected float _iceImpactHeight = 1.1f;
	[SerializeField]
	protected float _iceImpactRange = 0.4f;
	/// <summary>
	/// Default targeting priorities; Awake copies them into _prioritiesDict with Dictionary.Add, so
	/// a type listed twice would throw there.
	/// </summary>
	[SerializeField]
	private Priority[] _prioritiesList = new Priority[]
	{
		new Priority(PriorityType.Physical, 1),
		new Priority(PriorityType.Lighting, 1),
		new Priority(PriorityType.Flying, 1),
		new Priority(PriorityType.Boss, 0)
	};
	
	/// <summary>
	/// Three lists of child objects tagged Level1, Level2 and Level3, filled in Awake and toggled
	/// by ActiveParts so that a level's parts can be shown or hidden together.
	/// </summary>
	protected List<GameObject>[] _customs = new List<GameObject>[3];
	// List of companion's materials
	protected List<Material> _mats = new List<Material>();
	// Modifies monster damages
	protected float _damagesModifier = 1f;
	// Number of sonar boost add on this companion;
	protected int[] _sonarBoost = new int[3];
	/// <summary>
	/// Set by UpdateSonarBoost from the highest boost level whose count is above zero; 1 when no
	/// boost is present.
	/// </summary>
	protected float _sonarBoostCoeff = 1f;
	// Position offset for certain companion's FX
	protected Vector3 _fxOffset = new Vector3(0f, 0.3f, 0f);

	// Dictionnary converting priority type enum to priority int
	private Dictionary<PriorityType, int> _prioritiesDict = new Dictionary<PriorityType, int>();

	// Out of scene constant for non-used FX
	protected Vector3 _outOfSpace = new Vector3(-10000, 10000, 0);

	#region Attributes

	/**
	 * State machine flags
	 */
	protected int _lifePoints;
	protected int _caringInProgress;
	protected bool _lightoff;
	/// <summary>
	/// Frozen, stunned, unfreezing, building and disabled each block activation; see UpdateActive.
	/// </summary>
	private bool _frozen;
	private bool _stuned;
	private bool _unfreezing;
	private bool _building;
	private bool _updating;
	private bool _winking;
	private bool _protected;
	// Specific flag enabling disabling the companion (specific to Waves Mode and Mine Duration power)
	private bool _disable;
	// Activable is lignhtoff independent ; _active is not
	protected bool _activable;
	protected bool _active;
	/// <summary>
	/// Height of the selection collider's bounds, set by ComputeHeight; stun and poison FX are
	/// placed 0.3 above it.
	/// </summary>
	protected float _height;

	// Current level
	protected int _level;

	// Animator
	protected CYREVIO_BasicAnimation _animator;
	// Light
	protected Light _light;
	/// <summary>
	/// Intensity read from the child light in Awake and restored when the light switches back on.
	/// </summary>
	protected float _lightOnIntensity;

	// Material's default values
	protected float _normalLuminosity;
	/// <summary>
	/// Read from the first collected material in Awake and written back to every material on
	/// unselect and on light switches.
	/// </summary>
	protected float _normalDesat;
	protected float _normalFresnelMul;
	protected Color _normalDesatColor;
	protected static Color gray = new Color(0.5f, 0.5f, 0.5f, 0f);

	protected GameObject _iceObject;
	/// <summary>
	/// Clicks remaining before the ice breaks, set by Freeze; TryToUnfreeze decrements it and thaws
	/// only when it reaches exactly zero.
	/// </summary>
	protected int _nbClicsBeforeUnfreeze;

	// Light zone size bonus given by an amplifier
	protected int _lightZoneSizeModifier;

	/// <summary>
	/// Emitters of the stun FX, created on the first stun and reused afterward; null until then,
	/// which is how Stun knows to instantiate.
	/// </summary>
	protected ParticleEmitter [] _stunFXEmitters;
	protected GameObject _stunFx;

	protected ParticleEmitter [] _stunHazeFXEmitters;
	protected GameObject _stunHazeFx;

	protected ParticleEmitter [] _poisonFXEmitters;
	protected GameObject _poisonFx;

	protected GameObject _healFx;

	/// <summary>
	/// Fixed pool of ice impact effects; _iceFXIndex cycles through it, so the sixth impact reuses
	/// the first.
	/// </summary>
	protected GameObject [] _iceFX;
	protected int _iceFXIndex;
	protected GameObject _protectionFX;

	/// <summary>
	/// Lightning effect present while a forced light-off penalty runs; Protect,
	/// ReduceLightZoneBriefly and the Lightoff setter check it to know such a penalty is under way.
	/// </summary>
	protected GameObject _electricityFX;

	// For lightning effect
	protected int _currentTickDamage;
	protected float _currentTickDelay;

	// For sonar FX
	protected GameObject _sonarFX;
	/// <summary>
	/// Set in Start only when the level bonus is of the Economy type.
	/// </summary>
	protected RALSAVO_LevelBonusEconomy _levelBonusEconomy;

	/**
	 * Light zone infos
	 */

	// List of ranges updated when changing penality zones
	private float _uncorrectedLightRange;
	/// <summary>
	/// Uncorrected range times the current penalty coefficient; UpdateRanges sets both to 0 while
	/// the light is off.
	/// </summary>
	private float _correctedLightRange;
	/// <summary>
	/// World x scale of the light cookie, refreshed by BuildUpdate, by BuildEnded and on each frame
	/// of ScaleLightZoneCoroutine.
	/// </summary>
	private float _updatedLightRange;

	// Checks when removing companion
	private bool _killed;

	// Specific flag for selection
	 protected bool _selected;
	/// <summary>
	/// The AudioSources at indices 1 and 2 of this object, assigned in Awake; at least three must
	/// be present.
	/// </summary>
	private AudioSource _alternativeAudioSource;
	private AudioSource _selectionAudioSource;

	/// <summary>
	/// Collider on the Select layer found by ComputeHeight; disabled when the companion is killed
	/// or sold with a death or sell effect.
	/// </summary>
	private Collider _selectCollider;

	// Amplifier if this companion was built on one
	protected RALSAVO_Amplifier _amplifier;

	#endregion Attributes

	#region Accessors & Mutators

	/// <summary>
	/// Fog sees the companion as overcast while its light is off, and its range is the penalized
	/// light radius.
	/// </summary>
	public bool FogOvercast { get { return Lightoff; } }

	public Vector3 Position { get { return transform.position; } }

	public float Range { get { return CorrectedLightRange; } }

	/**
	 * Generates level and life from initial level data.
	 */
	public int InitialLevel {
		get { return _initialLevel; }
		// Resets level and life to full for that level; Start calls InitialLevel = InitialLevel
		// under the Economy bonus to reapply it after the life bonuses.
		set {
			_initialLevel = value;
			_level = value - 1;
			InitializeFromLevel();
		}
	}

	public bool IsDummy { get; set; }

	/**
	 * Accesseur du niveau de caserne.
	 */
	public virtual int Level {
		get { return _level; }
		set { _level = value; }
	}
	
	public virtual Vector3 PanelPositionOffset { get { return _panelPositionOffset; } }
	
	public virtual bool Active {
		get { return _active; }
	}
	
	public virtual bool Activable {
		get { return _activable; }
	}
	
	public virtual bool Building { get { return _building; } }


	// Winking is used for blinking eyes rather than closing eyes
	private bool Winking {
		get { return _winking; }
		set {
			_winking = value;
			ChangeEyes();
		}
	}

	public bool Updating { get { return _updating; } }
	
	public virtual bool Lightoff {
		get { return _lightoff; }
		set {
			// Only a real change runs the side effects, so setting the same value twice replays no
			// sound or material change.
			if (_lightoff != value) {
				// Change state
				_lightoff = value;

				// Activate or désactivate
				UpdateActive();
				
				// Light handling and regen timer
				SwitchLight(!_lightoff);
				
				// Eye handling
				ChangeEyes();

				// Turning off also removes any lightning effect and unselects, unless the panel
				// keeps its state on light-off.
				if (value) {
					if (_electricityFX) {
						Destroy(_electricityFX);
					}
					// Unselect when switching off light
					if (RALSAVO_CompanionPanel.Instance && !RALSAVO_CompanionPanel.Instance.PanelStateOnLightoff) {
						RALSAVO_CompanionPanel.Instance.Unselect(this);
					}
				}
			}
		}
	}

	public virtual bool Disable {
		get { return _disable; }
		set {
			_disable = value;
			// Update activable and active values
			UpdateActive();
		}
	}
	
	/*
	 * Accesseur/Mutateur du status "gelé".
	 */
	public virtual bool Frozen {
		get { return _frozen; }
		set {
			if (_frozen != value) {
				// Change state
				_frozen = value;

				// Active or deactivate
				UpdateActive();

				// Ice activation
				if (null != _iceObject) {
					// Ice is reset to unit scale and then scaled from MIN_SCALE with an elastic
					// ease, both when freezing and when thawing.
					_iceObject.transform.localScale = Vector3.one;
					_iceObject.SetActiveRecursively(value);
					iTween.ScaleFrom(_iceObject, iTween.Hash("scale", RALSAVO_GlobalEnums.MIN_SCALE, "time", 1f, "easetype", iTween.EaseType.easeOutElastic));
				}

				if (value == true) {
					// Unselect when frozen
					if (RALSAVO_CompanionPanel.Instance && !RALSAVO_CompanionPanel.Instance.PanelStateOnFrozen) {
						RALSAVO_CompanionPanel.Instance.Unselect(this);
					}
				} else {
					// Break ice when unfrozen
					for (int clickCounter = 0; clickCounter < 5; clickCounter++) {
						BreakIce();
					}
					// Unfreeze backup coroutine
					CYREVIO_Mgr.Sound.Play(_iceBreakAudioClip, _alternativeAudioSource);
					// Restarting by name resets the unfreeze delay; during it _unfreezing keeps
					// the companion non-activable.
					StopCoroutine("UnfreezeCoroutine");
					StartCoroutine("UnfreezeCoroutine");
				}
			}
		}
	}
	
	public virtual bool Unfreezing { get { return _unfreezing; } }

	public float Height { get { return _height; } }

	/**
	 * Light zone editors & accessors
	 */
	public bool LightPenalized { get { return CurrentLightZonePenality < 1f; } }

	/// <summary>
	/// Coefficient applied to the light range, where 1 means no penalty and LightPenalized is true
	/// below 1; each set recomputes the ranges and restarts the cookie scaling, e.g. 0.5 turns a
	/// range of 4 into 2.
	/// </summary>
	private float CurrentLightZonePenality {
		get { return _currentLightZonePenality; }
		set {
			_currentLightZonePenality = value;
			UpdateRanges();
		}
	}
	protected float _currentLightZonePenality;

	/// <summary>
	/// True from ReduceLightZoneBriefly until its coroutine ends or Protect cancels the penalty.
	/// </summary>
	public bool ToBeLightPenalized { get; set; }
	
	/*
	 * Accesseur/Mutateur du status "stun".
	 */
	public virtual bool Stuned {
		get { return _stuned; }
		set {
			// As with Frozen, only a change runs UpdateActive and ChangeEyes; a stun switches the
			// eyes to the same frame used for light-off and blinking.
			if (_stuned != value) {
				// Change state
				_stuned = value;
				
				// Active or deactivate
				UpdateActive();

				// Eye handling
				ChangeEyes();

				// Unselect when stuned
				if (value && RALSAVO_CompanionPanel.Instance && !RALSAVO_CompanionPanel.Instance.PanelStateOnStuned) {
					RALSAVO_CompanionPanel.Instance.Unselect(this);
				}
			}
		}
	}

	public int[] SonarBoost { get { return _sonarBoost; } }
	public float SonarBoostCoeff { get { return _sonarBoostCoeff; } }

	/// <summary>
	/// Blocks Freeze, and ProtectionFxCoroutine keeps its effect alive while it stays true; nothing
	/// in this class sets it back to false.
	/// </summary>
	public bool Protected {
		get { return _protected; }
		set { _protected = value; }
	}

	// Life accessors and mutators. When Life is set below zero, die
	public int Life {
		get { return _lifePoints; }
		// Once life has reached zero, further writes are ignored, so this setter can neither hurt
		// nor raise a dead companion.
		set {
			// Cannot go under zero
			if (_lifePoints <= 0) return;
			// OnHurt
			if (value < _lifePoints) {			
				if(_impactFXPrefab && transform) {
					// Instanciate hurtFX at lifebar ref position
					GameObject impactFX = (GameObject)Instantiate(_impactFXPrefab, GetComponent<RALSAVO_LifeBar>().BarRefTransform.position, transform.rotation);
					impactFX.transform.parent = transform;
					// Play
					impactFX.animation["IMPACT_PROJ_LIGHT_VFXs"].wrapMode = WrapMode.Once;
					impactFX.animation.Play ();
					// Kill it after 2 secs
					Destroy(impactFX, 2);
				}
			}
			
			_lifePoints = value;
			// _killed makes sure OnKilled runs only once for this companion.
			if (_lifePoints <= 0 && !_killed) {
				_active = false;
				OnKilled();
			}
			
			// Panel and sibling UpdateLife receivers are refreshed on every accepted write,
			// including the lethal one.
			if (RALSAVO_CompanionPanel.Instance) {
				RALSAVO_CompanionPanel.Instance.UpdateLife(this);
			}
			SendMessage("UpdateLife", _lifePoints, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	// Max life accessor, always return int depending on level
	public int MaxLife { get { return _maxLifePoints[_level]; } }

	public int[] MaxLifeTab { get { return _maxLifePoints; } }

	public int CaringInProgress { get { return _caringInProgress; } set { _caringInProgress = value; } }
	// Gathered to use normalized lifebar without further modification
	public TypeOfCompanion Type { get { return _type; } }

	// Possible sizes : small, median, big
	public CircularZoneSize LightZoneSize { get { return _lightZoneSize; } }
	public int LightZoneSizeModifier { get { return _lightZoneSizeModifier; } }

	// Current size of the light zone. Size is 0 when light zone is off
	public float UncorrectedLightRange { get { return _uncorrectedLightRange; } }
	public float CorrectedLightRange { get { return _correctedLightRange; } }
	// This value changes when the light zone is building. Used for targets update
	public float UpdatedLightRange { get { return _updatedLightRange; } }

	// If attack flying
	public bool CanTouchFlying { get { return _canTouchFlying; } }

	// Priorities accessor
	public Dictionary<PriorityType, int> PrioritiesDict { get { return _prioritiesDict; } }
	
	#endregion Accessors & Mutators

	#region Unity_Functions
	/// <summary>
	/// Collects what needs the hierarchy: level parts by tag, the ice object and impact pool, the
	/// sonar FX, the priorities, the light, and the materials that have a _LUM property.
	/// </summary>
	protected virtual void Awake() {
		// Starting in the building state keeps the companion inactive until BuildEnded clears the
		// flag.
		_building = true;
		_frozen = false;
		_lightoff = false;
		_stuned = false;
		_unfreezing = false;
		ToBeLightPenalized = false;
		_updating = false;
		_killed = false;
		
		// Flags activable and active value expliciting update
		UpdateActive();

		// Instantiate customs
		for (int i = 0; i < 3; i++) {
			_customs[i] = new List<GameObject>();
		}

		// GetComponentsInChildren includes this object itself; each transform goes into at most
		// one level list, the first whose tag matches.
		Transform[] _allTransforms = GetComponentsInChildren<Transform>();
		foreach (Transform objTransform in _allTransforms) {
			if (objTransform.CompareTag("Level1")) {
				_customs[0].Add(objTransform.gameObject);
				continue;
			}
			if (objTransform.CompareTag("Level2")) {
				_customs[1].Add(objTransform.gameObject);
				continue;
			}
			if (objTransform.CompareTag("Level3")) {
				_customs[2].Add(objTransform.gameObject);
				continue;
			}
		}

		// All level parts start hidden; UpdateFromLevel later shows the current level's parts.
		ActiveParts(0, false);
		ActiveParts(1, false);
		ActiveParts(2, false);


		// Must run before any stun or poison FX is placed, since it sets _height and finds the
		// selection collider.
		ComputeHeight();

		// Instantiate ice object
		if (null == _icePrefab) {
			Debug.LogWarning("Ice prefab not assigned");
		} else {
			_iceObject = (GameObject)Instantiate(_icePrefab, transform.position, transform.rotation);
			_iceObject.transform.parent = transform;
			_iceObject.SetActiveRecursively(false);
		}

		if (_iceFXPrefab) {
			_iceFX = new GameObject[5];
			for (int i = 0; i < _iceFX.Length; i++) {
				_iceFX[i] = (GameObject)Instantiate(_iceFXPrefab, _outOfSpace, Quaternion.identity);
				// Each impact plays once per trigger, so BreakIce can replay it.
				_iceFX[i].animation["ICE_IMPACT_VFXs"].wrapMode = WrapMode.Once;
			}
			_iceFXIndex = 0;
		}

		// Instantiate Sonar FX
		if (_sonarFXPrefab) {
			_sonarFX = (GameObject)Instantiate(_sonarFXPrefab);
			_sonarFX.transform.position = RALSAVO_GlobalEnums.OUT_OF_SPACE_POS;
			_sonarFX.SetActiveRecursively(false);
		}

		// Priorities dictionnary construction from array
		foreach (Priority prio in _prioritiesList) {
			_prioritiesDict.Add(prio.type, prio.priority);
		}
		
		// Uses the first Light found among the children; its current intensity becomes the lit
		// value.
		_light = GetComponentInChildren<Light>();
		_lightOnIntensity = _light.intensity;

		/**
		 * Shader things.
		 * Are stored here all materials that must be affected by lightoff.
		 */
		Renderer[] allRenderer = GetComponentsInChildren<Renderer>(true);
		Material currentMat;
		foreach (Renderer ren in allRenderer) {
			// Renderer.material gives each renderer its own material instance, so the shader
			// changes made later affect only this companion.
			currentMat = ren.material;
			// Store reference for quicker manipulations
			if (currentMat.HasProperty("_LUM") == false) continue;
			_mats.Add(currentMat);
		}

		// Material's default values
		_normalLuminosity = _mats[0].GetFloat("_LUM");
		_normalFresnelMul = _mats[0].GetFloat("_Frenesl_Mul");
		_normalDesat = _mats[0].GetFloat("_desat");
		_normalDesatColor = _mats[0].GetColor("_desat_color");

		AudioSource[] sources = GetComponents<AudioSource>();
		_alternativeAudioSource = sources[1];
		_selectionAudioSource = sources[2];
	}
	
	/// <summary>
	/// Re-enabling hides every level part, shows the current level's parts, and matches the ice's
	/// visibility to Frozen.
	/// </summary>
	protected virtual void OnEnable() {
		ActiveParts(0, false);
		ActiveParts(1, false);
		ActiveParts(2, false);
		
		UpdateFromLevel();
		
		if (null != _icePrefab) {
			_iceObject.SetActiveRecursively(Frozen);
		}
	}

	protected virtual void Start() {
		// Update maximum life from battle bonuses
		for (int i = 0; i < 3; i++) {
			_maxLifePoints[i] = RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.CompanionLife, _maxLifePoints[i]);
		}

		// Life starts full for the current level.
		_lifePoints = _maxLifePoints[_level];
		SendMessage("SetTotalLife", _maxLifePoints[_level], SendMessageOptions.DontRequireReceiver);

		// Setting the penalty to 1 also computes the first ranges.
		CurrentLightZonePenality = 1f;

		// Amplifier baseline treatment
		int gridPosX, gridPosZ;
		RALSAVO_GridController.Instance.GetGridPositionX4(transform.position, out gridPosX, out gridPosZ);
		_amplifier = RALSAVO_LevelManager.Instance.GetAmplifierFromDict(gridPosX, gridPosZ);

		if (null != _amplifier) {
			_damagesModifier = _amplifier.DamagesModifier;
			_lightCookie.GetComponent<RALSAVO_LightZone>().DamagesModifier = _amplifier.LightZoneDamagesModifier;
			_lightZoneSizeModifier = _amplifier.LightZoneSizeModifier;
			_amplifier.ActiveFX = true;
			// Submit challenge
			CYREVIO_Mgr.Challenge.Challenges[20].Progress();
		}
		
		// United Economy : Added initial lightoff command aware
		if (RALSAVO_LevelBonus.Instance && RALSAVO_LevelBonus.Instance.Type == LevelBonusType.Economy) {
			_levelBonusEconomy = RALSAVO_LevelBonus.Instance as RALSAVO_LevelBonusEconomy;
			_levelBonusEconomy.InitialLightoff(_initialLightoff);
			// Self-assignment re-runs the InitialLevel setter to reset level and full life using
			// the bonused tables.
			InitialLevel = InitialLevel;
		}
		
		// Awake left Lightoff false, so true here runs the full light-off path, while false
		// changes nothing.
		Lightoff = _initialLightoff;

		StartCoroutine(InitCoroutine());
	}
	#endregion Unity_Functions

	#region Coroutines

	/// <summary>
	/// Turns the companion toward the nearest spline point when that point is within 3 units (light
	/// range 0) or within 100 units (otherwise), then waits for the build.
	/// </summary>
	public virtual IEnumerator InitCoroutine() {
		_animator = GetComponent<CYREVIO_BasicAnimation>();
		
		// Finds the nereast spline point
		Vector3 splinePos = RALSAVO_WavesSequencer.Instance.GetNearestSplinePositionFrom(transform.position);
		
		// Aligne orientation with the spline, measure by 2D distance
		Vector3 relativePos = splinePos - transform.position;
		// Zeroing y keeps the rotation level and makes the distance check horizontal.
		relativePos.y = 0f;
		
		// Regards dans la direction du spline
		float alignmentRange = (_correctedLightRange <= 0f) ? 3f : 100f;
		if (relativePos.magnitude < alignmentRange) {
			Quaternion rotation = Quaternion.LookRotation(relativePos);
			transform.rotation = rotation;
		}

		yield return StartCoroutine(BuildCoroutine());
	}
	
	/**
	 * Coroutine d'initialisation par défaut du compagnon
	 */
	protected virtual IEnumerator BuildCoroutine() {
		// Force updating light zones
		UpdateRanges();
		
		// Starts at zero scale; the instant path gets its full scale from UpdateFromLevel inside
		// BuildScaling.
		transform.localScale = Vector3.zero;
		
		// Within the first second since the level loaded, the build finishes instantly with no FX
		// or tween; later builds are handed to the build FX object, which receives this companion
		// and the light FX prefab.
		if (Time.timeSinceLevelLoad < 1f) {
			// We'll believe that when 1 second has passed, the scene loading is done
			BuildScaling();
			BuildEnded();
		} else {
			// Instanciation de l'effet de construction
			if (_buildFXPrefab) {
				CYREVIO_Mgr.Sound.Play(_buildAudioClip, audio);
				GameObject gaoFX = (GameObject)Instantiate(_buildFXPrefab, transform.position, Quaternion.identity);
				foreach (AnimationState state in gaoFX.animation) {
					state.wrapMode = WrapMode.Once;
				}
				gaoFX.animation.Play();
				gaoFX.GetComponent<RALSAVO_CompanionBuildFX>().Companion = this;
				gaoFX.GetComponent<RALSAVO_CompanionBuildFX>().LightFxPrefab = _buildLightFXPrefab;
				yield return null;
			} else {
				Debug.LogError("Le FX de construction n'est pas configure! La construction du compagnon ne pourra pas s'effectuer correctement");
				yield break;
			}
		}
	}
	#endregion Coroutines

	#region Constructor
	
	/// <summary>
	/// Registers the companion, applies the level scale and parts, and after the first second
	/// tweens the scale up from zero over _scaleBuildTime, calling BuildUpdate on each step.
	/// </summary>
	public virtual void BuildScaling() {
		RALSAVO_LevelManager.Instance.AddCompanionToLevel(this);
		
		// Activation du niveau correspondant
		UpdateFromLevel();
		
		if (Time.timeSinceLevelLoad >= 1f) {
			iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", _scaleBuildTime, "onupdate", "BuildUpdate", "easetype", iTween.EaseType.linear));
		}
	}
	
	/// <summary>
	/// Tracks the growing light cookie's world size during the build tween.
	/// </summary>
	private void BuildUpdate() {
		_updatedLightRange = _lightCookie.transform.lossyScale.x;
	}
	
	/// <summary>
	/// Finishes the build: adds the companion to the active list (and under the Economy bonus
	/// registers it with the level again), reparents the cookie, clears the building flag, starts
	/// blinking, and switches the light off at once if the level has already ended without a win.
	/// </summary>
	public virtual void BuildEnded() {
		if (RALSAVO_LevelBonus.Instance && RALSAVO_LevelBonus.Instance.Type == LevelBonusType.Economy) {
			RALSAVO_LevelManager.Instance.AddCompanionToLevel(this);
		}
		RALSAVO_LevelManager.Instance.AddCompanionToActiveList(this);
		
		_updatedLightRange = _lightCookie.transform.lossyScale.x;
		_lightCookie.transform.parent = transform;
		_building = false;
		UpdateActive();

		BuildCallback();
		
		//Start Eyes winking coroutine
		StartCoroutine (WinkCoroutine ());
		
		// If level has ended, light off immediately
		if (RALSAVO_LevelManager.Instance.Ended && RALSAVO_LevelManager.Instance.Winner == false) {
			Lightoff = true;
			HideLifeBar();
		}
	}
	
	/// <summary>
	/// Places the sonar FX at _fxOffset above the companion with half its x and z scale, keeping
	/// its own y scale, and parents it.
	/// </summary>
	protected virtual void BuildCallback() {
		// Activate sonar FX
		if (_sonarFXPrefab) {
			_sonarFX.transform.position = transform.position + _fxOffset;
			ScaleSonarFX(Vector3.one * 0.5f);
			_sonarFX.transform.parent = transform;
		}
	}

	
	/// <summary>
	/// Upgrades no further than the third level (_level 2) and ignores calls while an upgrade is
	/// running; with an upgrade FX, the FX component receives this companion, otherwise
	/// UpgradeEvent runs at once.
	/// </summary>
	public void IncreaseLevel() {
		if (_updating) return;
		if (_level >= 2) return;
		_updating = true;
		
		CYREVIO_Mgr.Sound.Play(_upgradeAudioClip, audio);
		if (_upgradeFXPrefab) {
			GameObject gaoFX = (GameObject)Instantiate(_upgradeFXPrefab, transform.position, Quaternion.identity);
			foreach (AnimationState state in gaoFX.animation) {
				state.wrapMode = WrapMode.Once;
			}
			gaoFX.animation.Play();
			gaoFX.GetComponent<RALSAVO_CompanionUpgradeFX>().Companion = this;
		} else {
			UpgradeEvent();
		}
	}
	
	/// <summary>
	/// Life is rescaled to the same fraction before _level increments, rounded down; e.g. 30 of 50
	/// life with a next max of 80 becomes floor(30 * 80 / 50) = 48.
	/// </summary>
	public void UpgradeEvent() {
		// Hides previous
		ActiveParts(_level, false);
		
		// Update max life before Life fraction calculation
		SendMessage("SetTotalLife", _maxLifePoints[_level + 1], SendMessageOptions.DontRequireReceiver);

		if (RALSAVO_CompanionPanel.Instance) {
			RALSAVO_CompanionPanel.Instance.MaxLife = _maxLifePoints[_level + 1];
		}
		// Rectify life according to new level
		Life = Mathf.FloorToInt((float) Life * _maxLifePoints[_level + 1] / _maxLifePoints[_level]);
		
		// Changing level
		Level++;
		
		// Increment cashpoint data in RALSAVO_LevelData
		if (_level == 1) {
			// Upgrade counters indexed by companion type, one for reaching level 2 and one for
			// level 3.
			RALSAVO_LevelData.Instance.UpgradeLvl2[(int)_type]++;
		} else if (_level == 2) {
			RALSAVO_LevelData.Instance.UpgradeLvl3[(int)_type]++;
		}

		// The upgrade flag clears before the visual update, so IncreaseLevel accepts a new call
		// again.
		_updating = false;
		UpdateFromLevel();
	}
	
	/// <summary>
	/// Detaching the light cookie during the rescale keeps its world size unchanged; with the
	/// defaults, _level 1 gives a scale of 1 + 1 * 0.2 = 1.2.
	/// </summary>
	protected virtual void UpdateFromLevel() {
		_lightCookie.transform.parent = transform.parent;
		transform.localScale = Vector3.one * (_initialScale + _level * _upgradeScaleStep);
		_lightCookie.transform.parent = transform;
		
		// Activates current level's model
		ActiveParts(_level, true);
		// Eye handling
		ChangeEyes();
		
		// Panel display update
		if (RALSAVO_CompanionPanel.Instance) {
			RALSAVO_CompanionPanel.Instance.UpdateLevel(this);
		}
	}
	
	/**
	 * Called by levelBonusEconomy when needing to forcefully initialize companion life and level
	 */
	protected void InitializeFromLevel() {
		// Unlike UpgradeEvent, it sets life straight to full without the Life setter, so no impact
		// effect or UpdateLife message follows.
		SendMessage("SetTotalLife", _maxLifePoints[_level], SendMessageOptions.DontRequireReceiver);
		
		if (RALSAVO_CompanionPanel.Instance) {
			RALSAVO_CompanionPanel.Instance.MaxLife = _maxLifePoints[_level];
		}

		_lifePoints = _maxLifePoints[_level];

		UpdateFromLevel();
	}
	
	/// <summary>
	/// Bounds and null checks turn an invalid level index into a no-op.
	/// </summary>
	private void ActiveParts(int lvl_, bool active_) {
		if (_customs != null && _customs.Length > lvl_ && _customs[lvl_] != null) {
			foreach (GameObject obj in _customs[lvl_]) {
				obj.active = active_;
			}
		}
	}
	
	/// <summary>
	/// Eye texture offset picks a frame: (0.5, -0.6667) when the light is off, while blinking or
	/// while stunned; otherwise column 0 shifted down a third per level, e.g. -0.6666 at _level 2.
	/// </summary>
	private void ChangeEyes() {
		if (Lightoff || Winking || Stuned) {
			foreach (SkinnedMeshRenderer ren in _eyesList) {
				ren.material.mainTextureOffset = new Vector2(0.5f, -0.6667f);
			}
		} else {
			foreach (SkinnedMeshRenderer ren in _eyesList) {
				ren.material.mainTextureOffset = new Vector2(0, -0.3333f * _level);
			}
		}
	}
	/**
	 * Gestion du clignotement de la caserne.
	 */
	protected IEnumerator WinkCoroutine() {
		// Loops for the companion's lifetime; BuildEnded starts it.
		while (true) {
			Winking = false;
			yield return new WaitForSeconds(Random.Range(_winkMinTime, _winkMaxTime));
			Winking = true;
			yield return new WaitForSeconds(_winkDuration);
		}
	}
	
	/// <summary>
	/// Restores the shader defaults on every material before setting luminosity, which drops
	/// selection or invincibility styling; the light's intensity and enabled state follow lightOn_.
	/// </summary>
	protected void SwitchLight(bool lightOn_) {
		// Re-establish material consistancy in case of stun or lighting
		UpdateRanges();
		
		// Material manipulation
		foreach (Material mat in _mats) {
			// Reset shader to initial comportment, in case of power-ups
			mat.SetFloat("_Frenesl_Mul", _normalFresnelMul);
			mat.SetFloat("_desat", _normalDesat);
			mat.SetColor("_desat_color", _normalDesatColor);
			
			if (lightOn_) {
				mat.SetFloat("_LUM", _normalLuminosity);
			} else {
				mat.SetFloat("_LUM", RALSAVO_ModeSelector.Instance.LightOffLum);
			}
		}

		if (lightOn_) {
			CYREVIO_Mgr.Sound.Play(_lightOnAudioClip, audio);
			_light.intensity = _lightOnIntensity;
		} else {
			// Don't play anything on initial lightoff
			if (_initialLightoff == true) {
				_initialLightoff = false;
			} else {
				CYREVIO_Mgr.Sound.Play(_lightOffAudioClip, audio);
			}
			_light.intensity = _lightOffIntensity;
		}

		if (_light) {
			_light.enabled = lightOn_;
		}
	}

	/// <summary>
	/// Each status setter calls this after changing its flag; e.g. a lit companion that is stunned
	/// is neither activable nor active, while one that is only lit off is activable but not active.
	/// </summary>
	protected virtual void UpdateActive() {
		// Active = not building, not frozen and not stuned
		_activable = !_building && !_frozen && !_stuned && !_unfreezing && !_disable;
		// Active = activable and light is on
		_active = _activable && !_lightoff;
	}


	/**
	 * Soin d'un compagnon en fonction de ses points de vie propres
	 */
	public void Care(int life_, bool playSound_) {
		// Ignored while building; adds life and clamps it to the current level's max without the
		// Life setter, so it plays no impact effect and works even from zero life.
		if (_building) return;
		// Protection against too much caring
		_lifePoints += life_;
		if (_lifePoints > _maxLifePoints[_level]) {
			_lifePoints = _maxLifePoints[_level];
		}
		
		if (RALSAVO_CompanionPanel.Instance) {
			RALSAVO_CompanionPanel.Instance.UpdateLife(this);
		}
		SendMessage("UpdateLife", _lifePoints, SendMessageOptions.DontRequireReceiver);
		
		if (_healFXPrefab) {
			// Heal effect is created once above the companion and replayed on later heals.
			if (null == _healFx) {
				_healFx = (GameObject)Instantiate(_healFXPrefab, transform.position + new Vector3(0, 0.5f, 0), Quaternion.identity);
				_healFx.transform.parent = transform;
			}
			_healFx.animation.Play();
		}
		
		// Only plays if not already playing
		if (_healClip && playSound_ && !audio.isPlaying) {
			CYREVIO_Mgr.Sound.Play(_healClip, audio);
		}
	}
	
	/// <summary>
	/// Converts a fraction of max life into points, rounded, e.g. 0.25 of 80 gives 20.
	/// </summary>
	public void Care(float lifePercent_, bool playSound_) {
		if (_building) return;
		Care(Mathf.RoundToInt(lifePercent_ * _maxLifePoints[_level]), playSound_);
	}
	
	/**
	 * Protection against monster's spells and attacks
	 */
	public void Protect(GameObject protectionFxPrefab_) {
		// Does nothing if already protected. Otherwise it cancels a pending light penalty,
		// restores full range and queues a fog update, stops tick damage, ends any forced
		// light-off early, and clears freeze and stun.
		if (Protected == true) return;
		
		Protected = true;
		StartCoroutine("ProtectionFxCoroutine", protectionFxPrefab_);

		if (ToBeLightPenalized) {
			StopCoroutine("ReduceLightZoneBrieflyCoroutine");
			ToBeLightPenalized = false;
			CurrentLightZonePenality = 1f;
			RALSAVO_LevelManager.Instance.AddToFogChangeList(this, true);

			// Interrupt electricity effect coroutine
			StopCoroutine("AddTickDamageBrieflyCoroutine");
			if (_electricityFX) {
				// See what happens when protected during lightoff penality
				StopCoroutine("LightOffBrieflyCoroutine");
				// Zero delay restores luminosity and the light and removes the lightning effect
				// without waiting out the penalty.
				StartCoroutine("LightOffBrieflyCoroutine", 0f);
			}
		}
		
		if (Frozen) {
			Frozen = false;
		}
		
		if (Stuned) {
			StopCoroutine("StunCoroutine");
			Stuned = false;
			RemoveStunFX();
		}
	}
	
	/// <summary>
	/// Keeps the protection effect parented to the companion until Protected goes false, then
	/// destroys it; a null prefab ends the coroutine at once.
	/// </summary>
	public IEnumerator ProtectionFxCoroutine(GameObject protectionFxPrefab_) {
		if (protectionFxPrefab_) {
			_protectionFX = (GameObject)Instantiate(protectionFxPrefab_, transform.position, Quaternion.identity);
			_protectionFX.transform.parent = transform;
			while (Protected) {
				yield return null;
			}
			Destroy( _protectionFX );
		}
	}

	/**
	 * Life sacrificing
	 */
	public void Sacrifice(float percent_, GameObject sacrificeFXPrefab_) {
		// Subtracts a rounded fraction of max life directly, bypassing the Life setter and its
		// impact effect; a lethal sacrifice calls OnKilled and returns before any display update
		// or FX.
		_lifePoints -= Mathf.RoundToInt(_maxLifePoints[_level] * percent_);
		
		if (_lifePoints <= 0 && !_killed) {
			_active = false;
			OnKilled();
			return;
		}
		
		if (RALSAVO_CompanionPanel.Instance) {
			RALSAVO_CompanionPanel.Instance.UpdateLife(this);
		}
		SendMessage("UpdateLife", _lifePoints, SendMessageOptions.DontRequireReceiver);
			
		
		if (sacrificeFXPrefab_) {
			GameObject gaoFX = (GameObject)Instantiate(sacrificeFXPrefab_, transform.position, Quaternion.identity);
			StartCoroutine(SacrificeFXCoroutine(gaoFX));
		}
	}
	
	/// <summary>
	/// Destroys the FX once the first Animation found in it stops playing.
	/// </summary>
	private IEnumerator SacrificeFXCoroutine(GameObject gaoFX_) {
		while(gaoFX_.GetComponentInChildren<Animation>().isPlaying) {
			yield return null;
		}
		Destroy(gaoFX_);
	}
	
	/**
	 * Companion's destruction by lighting malus, or boss action
	 */
	public virtual void OnKilled() {
		// To stop sending it up
		_killed = true;

		// With a death effect, the companion stays in the scene lit off, removed from the level
		// list and unpickable, with the effect parented to it; without one it is destroyed right
		// away. The list removal passes true, where OnSelled passes false.
		if (_deathFXPrefab) {
			GameObject deathFX = (GameObject)Instantiate(_deathFXPrefab, transform.position, Quaternion.identity);
			deathFX.transform.parent = transform;
			Lightoff = true;
			RALSAVO_LevelManager.Instance.RemoveCompanionFromList(this, true);
			// Desactivation du picking du collider
			_selectCollider.enabled = false;
		} else {
			Destroy(this.gameObject);
		}
	}

	/**
	 * Companion's destruction by player action.
	 */
	public virtual void OnSelled() {
		// To stop sending it up
		_killed = true;

		// Same flow as OnKilled but with the sell effect.
		if (_sellFXPrefab) {
			GameObject sellFX = (GameObject)Instantiate(_sellFXPrefab, transform.position, Quaternion.identity);
			sellFX.transform.parent = transform;
			Lightoff = true;
			RALSAVO_LevelManager.Instance.RemoveCompanionFromList(this, false);
			// Desactivation du picking du collider
			_selectCollider.enabled = false;
		} else {
			Destroy(this.gameObject);
		}
	}
	
	/// <summary>
	/// A first stun builds the stun and haze FX once and turns their emitters on; a stun while
	/// already stunned only restarts the timer, so the new duration replaces what remained.
	/// </summary>
	public void Stun(float duration_) {
		if (Stuned == false) {
			// Create invariant FX
			if (_stunFXEmitters == null) {
				_stunFx = (GameObject)Instantiate(_stunFXPrefab);
				_stunFx.transform.parent = transform;
				_stunFXEmitters = _stunFx.GetComponentsInChildren<ParticleEmitter>();
				// Placed 0.3 above the selection collider's height.
				_stunFx.transform.localPosition = new Vector3(0f, _height + 0.3f, 0f);
			}
			foreach (ParticleEmitter emitter in _stunFXEmitters) {
				emitter.emit = true;
			}
			
			// Create invariant FX
			if (_stunHazeFXEmitters == null) {
				_stunHazeFx = (GameObject)Instantiate(_stunHazeFXPrefab);
				_stunHazeFx.transform.parent = transform;
				_stunHazeFXEmitters = _stunHazeFx.GetComponentsInChildren<ParticleEmitter>();
				_stunHazeFx.transform.localPosition = new Vector3(0f, 0f, 0f);
			}
			foreach (ParticleEmitter emitter in _stunHazeFXEmitters) {
				emitter.emit = true;
			}
		} else {
			StopCoroutine("StunCoroutine");
		}
		StartCoroutine("StunCoroutine", duration_);
	}

	/// <summary>
	/// Coroutine runs synchronously up to its first yield, so Stuned becomes true, with its
	/// deactivation and unselect, inside the StartCoroutine call.
	/// </summary>
	private IEnumerator StunCoroutine(float duration_) {
		Stuned = true;
		yield return new WaitForSeconds(duration_);
		Stuned = false;

		RemoveStunFX();
	}

	/// <summary>
	/// Requires Stun to have run once so both emitter arrays exist.
	/// </summary>
	private void RemoveStunFX() {
		foreach (ParticleEmitter emitter in _stunFXEmitters) {
			emitter.emit = false;
		}
		foreach (ParticleEmitter emitter in _stunHazeFXEmitters) {
			emitter.emit = false;
		}
	}

	// Desat material on invincibility
	public void UpdateInvincibility(bool state_) {
		// When on, every material gets the invincibility desaturation, and a selected companion
		// also gets the normal desat colour and the selected invincible fresnel for its light
		// state. When off, selected companions get their selection styling back and others only
		// the normal desaturation.
		if (state_ == true) {
			// Energize companions
			foreach (Material mat in _mats) {
				mat.SetFloat("_desat", RALSAVO_ModeSelector.Instance.InvisibilityDesat);
				if (_selected) {
					mat.SetColor("_desat_color", _normalDesatColor);
					if (Lightoff) {
						mat.SetFloat("_Frenesl_Mul", RALSAVO_ModeSelector.Instance.SelectedInvincibleLightOffFresnelMul);
					} else {
						mat.SetFloat("_Frenesl_Mul", RALSAVO_ModeSelector.Instance.SelectedInvincibleLightOnFresnelMul);
					}
				}
			}
		} else {
			// Desenergize companions
			foreach (Material mat in _mats) {
				if (_selected) {
					mat.SetFloat("_desat", RALSAVO_ModeSelector.Instance.SelectedDesat);
					mat.SetColor("_desat_color", RALSAVO_ModeSelector.Instance.SelectedDesatColor);
					if (Lightoff) {
						mat.SetFloat("_Frenesl_Mul", RALSAVO_ModeSelector.Instance.SelectedLightOffFresnelMul);
					} else {
						mat.SetFloat("_Frenesl_Mul", RALSAVO_ModeSelector.Instance.SelectedLightOnFresnelMul);
					}
				} else {
					mat.SetFloat("_desat", _normalDesat);
				}
			}
		}
	}
	
	/// <summary>
	/// Unless the companion is a dummy, frees its grid tile, restoring the amplifier state if one
	/// was under it; then shrinks the light zone and destroys the ice impact pool, which was
	/// created without a parent.
	/// </summary>
	protected virtual void OnDestroy() {
		// Libère la case pour une nouvelle caserne et optionnellement pour un pilonne
		if (!IsDummy) {
			int gridPosX, gridPosZ;
			RALSAVO_GridController.Instance.GetGridPositionX4(transform.position, out gridPosX, out gridPosZ);
			if (_amplifier) {
				RALSAVO_GridController.Instance.SetTileStateX4(gridPosX, gridPosZ, TileState.Amplifier);
			} else {
				RALSAVO_GridController.Instance.SetTileStateX4(gridPosX, gridPosZ, TileState.Free);
			}
		}

		// Absorb light zone
		if (_lightCookie) {
			_lightCookie.GetComponent<RALSAVO_LightZone>().ScaleDown();
		}
		// Destroy ice
		if (_iceFX != null) {
			for (int i = 0; i < _iceFX.Length; i++) {
				Destroy(_iceFX[i]);
			}
		}
	}
	
	/**
	 * Compagnon's freezing management
	 */
	public void Freeze(float duration_, int nbClics_) {
		// Only an activable, unprotected companion can be frozen; a positive duration thaws it
		// automatically and restarts any previous timer, while zero or less leaves it frozen until
		// clicked free.
		if (Activable && !Protected) {
			Frozen = true;
			if (duration_ > 0) {
				StopCoroutine("FreezeCoroutine");
				StartCoroutine("FreezeCoroutine", duration_);
			}
			_nbClicsBeforeUnfreeze = nbClics_;
		}
	}
	
	private IEnumerator FreezeCoroutine(float duration_) {
		yield return new WaitForSeconds(duration_);
		Frozen = false;
	}
	
	/// <summary>
	/// Keeps the companion non-activable for the blizzard's unfreeze delay after it thaws.
	/// </summary>
	private IEnumerator UnfreezeCoroutine () {
		_unfreezing = true;
		UpdateActive();
		yield return new WaitForSeconds( RALSAVO_BlizzardSequencer.Instance.UnfreezeDelay );
		_unfreezing = false;
		UpdateActive();
	}
	
	/// <summary>
	/// With 3 clicks set, the first two calls each play a hit sound and one impact, and the third
	/// thaws; with 0 set, the first click makes the count -1, so clicks alone never thaw and only
	/// the timer or Protect can.
	/// </summary>
	public void TryToUnfreeze() {
		if (Frozen) {
			_nbClicsBeforeUnfreeze--;
			if (_nbClicsBeforeUnfreeze == 0) {
				Frozen = false;
			} else {
				CYREVIO_Mgr.Sound.Play(_iceHitAudioClip, audio);
				BreakIce();
			}
		}
	}
	
	#endregion Constructor

	#region Utils
	
	/**
	 * Méthode de calcul de la hauteur du compagnon.
	 */
	private void ComputeHeight() {
		// Find selection layer in case of name changing
		int selectionLayer = LayerMask.NameToLayer("Select");
		
		// Takes the first collider on the Select layer; if there is none, _height stays 0 and
		// _selectCollider stays null.
		Collider[] cols = GetComponentsInChildren<Collider>();
		foreach (Collider col in cols) {
			if (col.gameObject.layer == selectionLayer) {
				_selectCollider = col;
				_height = col.bounds.size.y;
				break;
			}
		}
	}
	
	private void PlayLightOffSoundEvent() {
	}

	/// <summary>
	/// Applies the selection desaturation and colour to every material, with a fresnel chosen by
	/// light state, then plays the selection sound on its own audio source.
	/// </summary>
	public virtual void Select() {
		_selected = true;
		// Update material for "selection" style shenanigans
		if (Lightoff) {
			foreach (Material mat in _mats) {
				mat.SetFloat("_desat", RALSAVO_ModeSelector.Instance.SelectedDesat);
				mat.SetColor("_desat_color", RALSAVO_ModeSelector.Instance.SelectedDesatColor);
				mat.SetFloat("_Frenesl_Mul", RALSAVO_ModeSelector.Instance.SelectedLightOffFresnelMul);
			}
		} else {
			foreach (Material mat in _mats) {
				mat.SetFloat("_desat", RALSAVO_ModeSelector.Instance.SelectedDesat);
				mat.SetColor("_desat_color", RALSAVO_ModeSelector.Instance.SelectedDesatColor);
				mat.SetFloat("_Frenesl_Mul", RALSAVO_ModeSelector.Instance.SelectedLightOnFresnelMul);
			}
		}
		
		if(_selectionAudioClip == null) {
			Debug.LogWarning("Le compagnon selectionne n'a pas de son de selection associe !");
			return;
		}
		CYREVIO_Mgr.Sound.Play(_selectionAudioClip, _selectionAudioSource);
	}
	
	/// <summary>
	/// Restores all three shader defaults whatever the invincibility state is.
	/// </summary>
	public virtual void UnSelect() {
		_selected = false;
		// Update material to restore latest inner shader settings
		foreach (Material mat in _mats) {
			mat.SetFloat("_desat", _normalDesat);
			mat.SetColor("_desat_color", _normalDesatColor);
			mat.SetFloat("_Frenesl_Mul", _normalFresnelMul);
		}
	}

	// Penality from lighting
	public void ReduceLightZoneBriefly(float delay_, float penalityCoeff_, bool forceLightOff_) {
		// Applies a range coefficient for delay_ seconds; with forceLightOff_ it also dims the
		// materials, disables the light and spawns a lightning effect for the same delay. Each
		// call cancels the pending timers, so the latest call decides when things return to
		// normal.
		ToBeLightPenalized = true;
		// Stop other possible ReduceLightZone coroutines
		StopCoroutine("LightOffBrieflyCoroutine");
		StopCoroutine("ReduceLightZoneBrieflyCoroutine");
		// Without a new forced light-off, restore the light from the previous one straight away
		if (_electricityFX && !forceLightOff_) {
			StartCoroutine("LightOffBrieflyCoroutine", 0f);
		}

		CurrentLightZonePenality = penalityCoeff_;

		if (forceLightOff_) {
			foreach (Material mat in _mats) {
				mat.SetFloat("_LUM", RALSAVO_ModeSelector.Instance.LightOffLum);
			}
			if (_electricityFX) {
				Destroy(_electricityFX);
			}
			_electricityFX = (GameObject)Instantiate(_lightningFXPrefab, transform.position + new Vector3(0f, 0.3f, 0f), Quaternion.identity);
			_electricityFX.transform.parent = transform;
			if (_light) {
				_light.enabled = false;
			}
			StartCoroutine("LightOffBrieflyCoroutine", delay_);
		}

		StartCoroutine("ReduceLightZoneBrieflyCoroutine", delay_);
	}

	/// <summary>
	/// Queues a fog update at the start and at the end of the penalty, so the fog sees both the
	/// reduced and the restored range.
	/// </summary>
	private IEnumerator ReduceLightZoneBrieflyCoroutine(float delay_) {
		RALSAVO_LevelManager.Instance.AddToFogChangeList(this, true);
		yield return new WaitForSeconds(delay_);
		CurrentLightZonePenality = 1f;
		RALSAVO_LevelManager.Instance.AddToFogChangeList(this, true);
		ToBeLightPenalized = false;
	}

	/// <summary>
	/// After delay_, sets the lit luminosity on every material, destroys the lightning effect and
	/// re-enables the light.
	/// </summary>
	private IEnumerator LightOffBrieflyCoroutine(float delay_) {
		yield return new WaitForSeconds(delay_);
		foreach (Material mat in _mats) {
			mat.SetFloat("_LUM", _normalLuminosity);
		}
		Destroy( _electricityFX );
		if (_light) {
			_light.enabled = true;
		}
	}
	
	// Lostmind
	public void AddTickDamageBriefly(float delay_, int tickDamage_, float tickDelay_) {
		// Replaces any tick damage already running.
		StopCoroutine("AddTickDamageBrieflyCoroutine");
		_currentTickDelay = tickDelay_;
		_currentTickDamage = tickDamage_;
		StartCoroutine("AddTickDamageBrieflyCoroutine", delay_);
	}

	/// <summary>
	/// Damage lands before each wait while elapsed time is below delay_; e.g. delay 3 and tick
	/// delay 1 hit at 0, 1 and 2 seconds, three ticks, each through the Life setter with its impact
	/// and death handling.
	/// </summary>
	private IEnumerator AddTickDamageBrieflyCoroutine(float delay_) {
		float elapsedTime = 0f;
		while (elapsedTime < delay_) {
			Life -= _currentTickDamage;
			yield return new WaitForSeconds(_currentTickDelay);
			elapsedTime += _currentTickDelay;
		}
	}

	/// <summary>
	/// Builds the poison FX once, moves it above the companion's head on each call and calls Emit
	/// on every emitter.
	/// </summary>
	public void Poisoned() {
		if (_poisonFXEmitters == null) {
			_poisonFx = (GameObject)Instantiate(_poisonFXPrefab);
			_poisonFx.transform.parent = transform;
			_poisonFXEmitters = _poisonFx.GetComponentsInChildren<ParticleEmitter>();
		}
		_poisonFx.transform.position = transform.position + new Vector3(0f, _height + 0.3f, 0f);
		foreach (ParticleEmitter emitter in _poisonFXEmitters) {
			emitter.Emit();
		}
	}

	/// <summary>
	/// While the light is off, both ranges drop to 0, and the scaling restarts only if they were
	/// not 0 already. While lit, the bonus manager turns size plus modifier into a range and the
	/// penalty multiplies it, e.g. an uncorrected 4 with penalty 0.5 gives 2.
	/// </summary>
	private void UpdateRanges() {
		if (_lightoff) {
			if (_correctedLightRange <= 0f) return;
			// Lightoff case, put ranges to zero
			_uncorrectedLightRange = 0f;
			_correctedLightRange = 0f;
		} else {
			// Update uncorrected range
			_uncorrectedLightRange = RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.LightZoneSize, RALSAVO_GlobalEnums.LIGHT_ZONE_SIZE, (int)_lightZoneSize + _lightZoneSizeModifier);
			// Basic calculation
			_correctedLightRange = _uncorrectedLightRange * CurrentLightZonePenality;
		}

		StopCoroutine("ScaleLightZoneCoroutine");
		StartCoroutine("ScaleLightZoneCoroutine");
	}

	/// <summary>
	/// Lerps the cookie's local scale from its current value toward the corrected range divided by
	/// the companion's own scale, which gives it that world size. Speed is 0.35 per second (0.7
	/// under Economy) when the local scale is below the corrected range and 0.11 otherwise, e.g.
	/// about 2.9 seconds at 0.35.
	/// </summary>
	private IEnumerator ScaleLightZoneCoroutine() {
		float time = 0f;
		float initialScale = _lightCookie.transform.localScale.x;
		float scaleVelocity;
		// We need to increase zone at fast speed when suddently wokeup
		if (initialScale < _correctedLightRange) {
			// Light cookie needs faster scaling on increasing in economy so enemies don't have the time to leave the red zone
			if (RALSAVO_LevelBonus.Instance && RALSAVO_LevelBonus.Instance.Type == LevelBonusType.Economy) {
				scaleVelocity = 0.7f;
			} else {
				scaleVelocity = 0.35f;
			}
		} else {
			scaleVelocity = 0.11f;
		}
		float destScale;
		// Zero scale during the build maps to a zero target instead of dividing by zero.
		if (transform.localScale.x <= 0) {
			destScale = 0f;
		} else {
			destScale = _correctedLightRange / transform.localScale.x;
		}
		while (time < 1f) {
			time += scaleVelocity * Time.deltaTime;
			_lightCookie.transform.localScale = Vector3.one * Mathf.Lerp(initialScale, destScale, time);
			_updatedLightRange = _lightCookie.transform.lossyScale.x;
			yield return null;
		}
	}

	/// <summary>
	/// Places the next pooled impact at a random point around the ice and plays it, wrapping the
	/// index back to 0 after the last.
	/// </summary>
	protected void BreakIce() {
		if (_iceFXPrefab) {
			_iceFX[_iceFXIndex].transform.position = _iceObject.transform.position + new Vector3(Random.Range(- _iceImpactRange, _iceImpactRange), _iceImpactHeight, Random.Range(- _iceImpactRange, _iceImpactRange));
			_iceFX[_iceFXIndex].animation.Play();
			_iceFXIndex++;
			if (_iceFXIndex == _iceFX.Length) {
				_iceFXIndex = 0;
			}
		}
	}

	// Update targets from companion
	public void TargetToFocusUpdate() {
		// Asks the cookie's target detector to pick its target again.
		_lightCookie.GetComponent<RALSAVO_TargetDetector>().UpdateTarget();
	}

	#endregion Utils

	/// <summary>
	/// _sonarBoost counts boosts per boost level; the highest level with any count picks the
	/// coefficient from the sonar prefab, e.g. counts {2, 0, 1} use BoostCoeffs[2]. The sonar FX is
	/// shown while any count is above zero.
	/// </summary>
	public virtual void UpdateSonarBoost() {
		if (!_sonarFX) return;
		if (_sonarBoost[2] > 0) {
			_sonarBoostCoeff = (RALSAVO_ModeSelector.Instance.CompanionPrefabs[(int)TypeOfCompanion.Sonar] as RALSAVO_Sonar).BoostCoeffs[2];
		} else if (_sonarBoost[1] > 0) {
			_sonarBoostCoeff = (RALSAVO_ModeSelector.Instance.CompanionPrefabs[(int)TypeOfCompanion.Sonar] as RALSAVO_Sonar).BoostCoeffs[1];
		} else if (_sonarBoost[0] > 0) {
			_sonarBoostCoeff = (RALSAVO_ModeSelector.Instance.CompanionPrefabs[(int)TypeOfCompanion.Sonar] as RALSAVO_Sonar).BoostCoeffs[0];
		} else {
			_sonarBoostCoeff = 1f;
		}

		int sum = _sonarBoost[0] + _sonarBoost[1] + _sonarBoost[2];
		if (sum > 0) {
			if (_sonarFX.active == false) {
				_sonarFX.SetActiveRecursively(true);
			}
		} else {
			if (_sonarFX.active == true) {
				_sonarFX.SetActiveRecursively(false);
			}
		}
	}

	/// <summary>
	/// Keeps the FX's current y scale and replaces only x and z.
	/// </summary>
	protected void ScaleSonarFX(Vector3 scaleVect_) {
		scaleVect_.y = _sonarFX.transform.localScale.y;
		_sonarFX.transform.localScale = scaleVect_;
	}
	
	public virtual void HideLifeBar() {
		SendMessage("ForceHide", true, SendMessageOptions.DontRequireReceiver);
	}

	#region Classes

	/// <summary>
	/// Serializable pair so the default priority list can be edited in the inspector.
	/// </summary>
	[System.Serializable]
	public class Priority {
		public PriorityType type;
		public int priority;
		public Priority(PriorityType type_, int priority_) {
			type = type_;
			priority = priority_;
		}
	}
	#endregion Classes
}
