/*
 * Gives every shadow enemy its shared lifecycle. It grows in from a tenth of its scale, registers
 * with the level manager, and follows steering whose top speed is rebuilt each physics step from a
 * base speed and timed multipliers. It dies through Kill once Life reaches zero. Damage comes from
 * physical hits on armour, from direct light hits, and from continuous light, which takes Life on
 * a timer and keeps a looping effect only while calls keep arriving. Fog, invisibility and
 * detection are counters whose transitions hide the life bar or the skinned renderers, and most
 * feedback goes to sibling components through SendMessage.
 */
using System.Collections;
using CYREVIO;
using UnityEngine;

[AddComponentMenu("Scripts/Shadows/RALSAVO_BasicShadow")]
public class RALSAVO_BasicShadow : AutonomousVehicle
{
    [SerializeField] protected string _nameTextId;
    [SerializeField] protected string _descriptionTextId;

    [SerializeField] protected GameObject _deathFXPrefab;
    [SerializeField] protected GameObject _bonusPrefab;
    [SerializeField] protected GameObject _impactInLightAreaFXPrefab;
    [SerializeField] protected GameObject _impactWithLightProjectileFXPrefab;
    [SerializeField] protected GameObject _impactWithPhysicalProjectileFXPrefab;
    [SerializeField] protected Transform _head;
    [SerializeField] protected float _headOffsetY;

    [SerializeField] private float _animSpeedCoeff = 1.0f;

    [SerializeField] protected float _appearanceDelay = 1.0f;

    [SerializeField] protected AudioClip _deathAudioClip;
    [SerializeField] protected AudioSource _deathAudioSourcePrefab;

    [SerializeField] private AudioClip _burnAudioClip;
    [SerializeField] protected AudioClip[] _popAudioClip = new AudioClip[1];

    [SerializeField] protected float _selectTipDuration = 3.0f;

    [SerializeField] protected Vector3 _selectFXOffset;
    [SerializeField] protected Vector3 _targetMarkerOffset = new Vector3(0, 1f, 0);
    /// <summary>
    /// Indexes into _splineFollowingSteers; a subclass sizes that array for the entries it uses,
    /// e.g. the bowler fills only PATH_FOLLOWING (0) and SEPARATION (1).
    /// </summary>
    protected enum SteersEnum { PATH_FOLLOWING=0, SEPARATION, OBSTACLE_AVOIDANCE, ARRIVAL, PURSUIT_OFFSET,WALL_AVOIDANCE }; //Sytčme d'index pour les comportements de déplacement
    protected float _baseSpeed;
    /// <summary>
    /// Seconds accumulated by Update since continuous light damage was last dealt;
    /// AddContinuousLightDamage compares it with the level's tick and resets it to 0 when it deals
    /// damage.
    /// </summary>
    protected float _nextDamageTick;
    protected Steering[] _splineFollowingSteers;//comportements de déplacements paramétrés dans le MakeSplineManager
    /// <summary>
    /// Offset in the shadow's local space at which ejected bonuses appear.
    /// </summary>
    protected Vector3 _effectsOffset = new Vector3(0.0f, 0.7f, 0.0f);

    /// <summary>
    /// Bonus launch velocity before a random turn about the vertical axis: 2.5 upward plus 2.5
    /// horizontally in a random direction.
    /// </summary>
    protected Vector3 _bonusEjectVelocity = new Vector3( 2.5f, 2.5f, 0 );
    protected RALSAVO_EnemyParameters _parameters; //paramčtres définissant le type d'ennemi (type, vitesse de déplacement...)
    protected RALSAVO_EnemyLevelProperties _levelProperties;//paramčtres définissant le niveau d'une ombre

    /// <summary>
    /// Serialized, but the LevelProperties setter overwrites it with the level's life after the
    /// bonus-pack adjustment.
    /// </summary>
    [SerializeField] protected int _lifePoints; //Nombre de points de vie
    protected int _initialLife;
    protected int _armorPoints;
    protected int _nbBonus;
    protected bool _isSlowingDown; //indique si l'ennemi est en train de ralentir
    protected float _slowingDownCoeff; //coefficient de ralentissement
    protected bool _isAccelerating; //indique si l'ennemi est en train d'acceler
    protected float _acceleratingCoeff; //coefficient d'acceleration
    protected bool _active; //indique si l'ennemi est en train de progresser();
    protected bool _still;  //l'ombre est arręté
    protected uint _waveId; //id de la vague a laquelle l'ombre appartient
    protected Vector3 _outOfSpace = new Vector3(1000.0f, 1000.0f, 1000.0f); //position de l'espace où l'ombre est avant de rentrer dans le niveau
	protected float _deathYLimit = -5.0f;//valeur en y réprésentant une mort assurée si l'ombre devient négative
    protected int _level;
    protected float _scaleCoeff = 1.0f;
    protected bool _flying;
    protected bool _tagged;
    protected bool _definitivelyTagged;
    protected SkinnedMeshRenderer[] _skins;
    protected Material _neutralMat;
    protected Material _translucentMat;
    protected int _neutralLayer;
    private GameObject _impactWithLightProjectileFX;
    private ParticleEmitter[] _impactParticleEmitters;

    /// <summary>
    /// _takeContinuousDamage marks the looping burn effect as running; _continuousDamageTimeOut
    /// counts Update passes since the last continuous hit and stops the effect when it reaches 1.
    /// </summary>
    private bool _takeContinuousDamage;
    private int _continuousDamageTimeOut;

    protected RALSAVO_LevelBonusEconomy _levelBonusEconomy;
    /// <summary>
    /// Counters that sources raise and lower; the property setters react only when a count moves
    /// into or out of zero.
    /// </summary>
    protected int _outsideFogCount;
    protected int _invisibilityCount;
    protected int _detectionCount;
    protected float _invisibilitySpeed;
    [SerializeField] protected bool _targetableInTheFog = true;

    protected GameObject _selectFX;
    protected GameObject _targetMarker;

    public virtual RALSAVO_EnemyLevelProperties LevelProperties
    {
        get
        {
            return _levelProperties;
        }
        set
        {
            _levelProperties = value;

            // MaxSpeed is read as it stands at this moment; VelocityUpdate then rebuilds MaxSpeed
            // from _baseSpeed every physics step, so this product becomes the reference speed,
            // e.g. MaxSpeed 4 and coefficient 0.5 give a base of 2.
            _baseSpeed = MaxSpeed * value._velocityCoeff;
            // Current and initial life both start from the bonus-pack adjusted level life, so the
            // life bar's total matches the starting value.
            _initialLife = _lifePoints = RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.ShadowLife, value._life);
            _armorPoints = value._armor;
            _nbBonus = RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.EnergyDrop, value._nbBonus);
            _scaleCoeff = value._scaleCoeff;
            // Scale is multiplied rather than assigned, so assigning level properties twice
            // compounds it, e.g. 1.5 then 1.5 gives 2.25 times the prefab scale.
            transform.localScale *= value._scaleCoeff;


            SendMessage("SetTotalLife", _initialLife, SendMessageOptions.DontRequireReceiver);
        }
    }

    public virtual RALSAVO_EnemyParameters Parameters
    {
        get
        {
            return _parameters;
        }
        set
        {
            _parameters = value;
        }
    }

    public virtual int Armor
    {
        get
        {
            return _armorPoints;
        }
        set
        {
            _armorPoints = value;
            // Changing armour runs the death check, which looks at Life, not at armour.
            CheckDeath();
        }
    }

    public virtual int Life
    {
        get
        {
            return _lifePoints;
        }
        set
        {
            // Once Life is 0 or below, further assignments are ignored, so this setter cannot
            // revive a dead shadow or send it through Kill a second time.
            if (_lifePoints > 0)
            {
                _lifePoints = value;

                SendMessage("UpdateLife", _lifePoints, SendMessageOptions.DontRequireReceiver);
                CheckDeath();
            }
        }
    }

    public virtual bool Active
    {
        get
        {
            return _active;
        }
        set
        {
            _active = value;
        }
    }

    public virtual int Level
    {
        get
        {
            return _level;
        }
        set
        {
            _level = value;

            // Levels below 5 are sent unchanged and higher ones one lower, e.g. 3 sends "3" and 6
            // sends "5".
            SendMessage("SetLevel", (_level<5?_level:(_level-1)).ToString(), SendMessageOptions.DontRequireReceiver);
            SendMessage("SetOffsetCoeff", _scaleCoeff, SendMessageOptions.DontRequireReceiver);
        }
    }

    public virtual bool Still
    {
        get
        {
            return _still;
        }
        set
        {
            _still = value;
            // Freezing disables movement, makes the rigidbody kinematic and turns off every steer
            // in _splineFollowingSteers, which a subclass must fill before Still is set.
            CanMove = !value;

            rigidbody.isKinematic = value;
            foreach (Steering steer in _splineFollowingSteers)
            {
                steer.enabled = !value;
            }
            // Unlike the other messages here, this one is sent without DontRequireReceiver, so
            // Unity reports an error if no component handles PauseAnimation.
            SendMessage("PauseAnimation", value);
        }
    }

    public Vector3 HeadPosition
    {
        get
        {
            Vector3 headPosition;

            if (null == _head)
            {
                Debug.LogWarning("_head unspecified");
                headPosition = transform.position;
            }
            else
            {
                headPosition = _head.position;
            }

            // The head offset scales with the level's size, e.g. an offset of 0.5 at scale 2 lifts
            // the point by 1.
            headPosition.y += _headOffsetY * _scaleCoeff;

            return headPosition;
        }
    }

    protected Transform HeadTransform
    {
        get
        {
            return (null == _head ? transform : _head);
        }
    }

    public uint WaveId
    {
        get
        {
            return _waveId;
        }
        set
        {
            _waveId = value;
        }
    }

    public float SplineCustomValue { get; set; }

    public bool Flying
    {
        get
        {
            return _flying;
        }
    }

    public virtual int OutsideFogCount
    {
        get
        {
            return _outsideFogCount;
        }
        set
        {
            _outsideFogCount = value;

            UpdateLifeBarHiding();
        }
    }

    public bool InVortex { get; set; }

    public virtual bool InTheFog
    {
        get
        {
            // With no fog exits registered (count 0 or less), the shadow counts as inside the fog.
            return OutsideFogCount <= 0;
        }
    }

    public bool TargetableInTheFog
    {
        get
        {
            return _targetableInTheFog;
        }
    }

    public virtual int InvisibilityCount
    {
        get
        {
            return _invisibilityCount;
        }
        set
        {
            // Renderers change only when the old count is exactly 0 and rises, or exactly 1 and
            // drops to 0 or below, and only while undetected; the stored count is clamped at 0.
            if (0 == _invisibilityCount && 0 < value && false == Detected)
            {
                UpdateInvisibility(true);
            }
            else if (1 == _invisibilityCount && 0 >= value && false == Detected)
            {
                UpdateInvisibility(false);
            }

            _invisibilityCount = Mathf.Max(0, value);
        }
    }

    public bool Invisible
    {
        get
        {
            return (0 < _invisibilityCount && false == Detected);
        }
    }

    public bool Visible
    {
        get
        {
            return false == Invisible;
        }
    }
    

    public virtual int DetectionCount
    {
        get
        {
            return _detectionCount;
        }
        set
        {
            // The first detection source reveals an invisible shadow, and dropping from exactly 1
            // to none hides it again if invisibility is still counted. Invisible is read before
            // the new count is stored, so it still reflects the undetected state.
            if (0 == _detectionCount && 0 < value)
            {
                if (Invisible)
                {
                    UpdateInvisibility(false);
                }
            }
            else if (1 == _detectionCount && 0 >= value && 0 < _invisibilityCount)
            {
                UpdateInvisibility(true);
            }

            _detectionCount = Mathf.Max(0, value);
        }
    }

    public bool Detected
    {
        get
        {
            return (0 < _detectionCount);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        _nextDamageTick = 0;

        _outsideFogCount = 0;
        _invisibilityCount = 0;
        _detectionCount = 0;

        // Shadows start active but with a kinematic rigidbody; the Still setter is what makes the
        // rigidbody non-kinematic again.
        _active = true;
        _isSlowingDown = false;
        _isAccelerating = false;
        _still = false;

        _takeContinuousDamage = false;
        _continuousDamageTimeOut = 0;

        _invisibilitySpeed = 1.0f;

        // InVortex starts true, which keeps the life bar visible in fog unless a boss is present
        // (see UpdateLifeBarHiding).
        InVortex = true;

        if (rigidbody)
        {
            rigidbody.isKinematic = true;
        }
    }

    protected override void Start()
    {
        base.Start();

        if (_impactWithLightProjectileFXPrefab)
        {
            // The light-impact effect is created once, parented to the head and reused for every
            // light hit; its emitters are cached so they can be toggled.
            _impactWithLightProjectileFX = Instantiate(_impactWithLightProjectileFXPrefab, HeadPosition, transform.rotation) as GameObject;
            _impactWithLightProjectileFX.transform.parent = HeadTransform;
            _impactParticleEmitters = _impactWithLightProjectileFX.GetComponentsInChildren<ParticleEmitter>();
        }

        _skins = GetComponentsInChildren<SkinnedMeshRenderer>();
        
        // Called before any hit; without the light impact prefab there is no effect to switch off.
        EnableContinuousDamagesFXAndSound(false);

        // Grows the shadow from a tenth of its scale over _appearanceDelay seconds, then calls
        // OnStartScaleComplete, which subclasses can override.
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", new Vector3(0.1f, 0.1f, 0.1f), "time", _appearanceDelay, "oncomplete", "OnStartScaleComplete", "easetype", iTween.EaseType.linear));

        // This registration is undone in OnDestroy.
        RALSAVO_LevelManager.Instance.AddShadowToList( this );

        if( RALSAVO_LevelBonus.Instance && RALSAVO_LevelBonus.Instance.Type == LevelBonusType.Economy )
        {
            // Left null unless the level bonus is of the Economy type.
            _levelBonusEconomy = RALSAVO_LevelBonus.Instance as RALSAVO_LevelBonusEconomy;
        }

        UpdateLifeBarHiding();      
    }

    public void PlayPopSound()
    {
        // Only entry 0 is checked for a clip; Random.Range on ints excludes its upper bound, so
        // the index covers every entry of the array.
        if (_popAudioClip[0] && Life > 0)
        {
            int nAudioNb = UnityEngine.Random.Range(0, _popAudioClip.Length);
            CYREVIO_Mgr.Sound.Play(_popAudioClip[nAudioNb], audio);
        }
    }
	protected virtual void OnStartScaleComplete()
	{}

    public virtual void Kill()
    {
        if (_deathAudioClip)
        {
            CYREVIO_Mgr.Sound.Play(_deathAudioClip, transform, _deathAudioSourcePrefab);
        }


        if (null != _deathFXPrefab)
        {
            GameObject death = Instantiate(_deathFXPrefab, transform.position, Quaternion.identity) as GameObject;

            // Every clip of the death effect is forced to play once, and the effect object is
            // removed after 4 seconds either way.
            foreach (AnimationState state in death.animation)
            {
                state.wrapMode = WrapMode.Once;
            }

            death.animation.Play();

            Destroy(death, 4.0f);
        }

        if (null != _bonusPrefab)
        {
            EjectBonus();
        }

        // Unity defers the destruction to the end of the frame; OnDestroy then unregisters the
        // shadow.
        Destroy(gameObject);
    }

    protected void EjectBonus()
    {
        if (null != _bonusPrefab)
        {
            // Bonuses drop unless the player came from the map with no spell enabled, and only
            // when there is no level bonus or it has spells enabled.
            if (!CYREVIO_Mgr.Profile.ComingFromMap || CYREVIO_Mgr.Profile.IsASpellEnabled())
            {
                if (null == RALSAVO_LevelBonus.Instance || RALSAVO_LevelBonus.Instance.SpellEnabled)
                {
                    Vector3 eject;
                    GameObject bonus;
                    Rigidbody rgbd;


                    Vector3 bonusPosition = transform.position + this._effectsOffset;
                    Vector3 lookingTarget = new Vector3(Camera.mainCamera.transform.position.x, bonusPosition.y, Camera.mainCamera.transform.position.z);


                    // A _nbBonus of 0 or less ejects nothing.
                    for (int i = 0; i < _nbBonus; ++i)
                    {
                        // Parenting, setting localPosition and unparenting places each bonus at
                        // _effectsOffset in the shadow's rotated and scaled space.
                        bonus = Instantiate(_bonusPrefab, transform.position, Quaternion.identity) as GameObject;
                        bonus.transform.parent = transform;
                        bonus.transform.localPosition = _effectsOffset;
                        bonus.transform.parent = null;
                        // The look target shares the bonus height, so each bonus turns only about
                        // the vertical axis to face the camera.
                        bonus.transform.LookAt(lookingTarget);
                        rgbd = bonus.GetComponent<Rigidbody>();
                        eject = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up) * _bonusEjectVelocity;
                        // VelocityChange adds the velocity directly, ignoring the bonus mass.
                        rgbd.AddForce(eject, ForceMode.VelocityChange);
                    }
                }
            }
        }
    }

    public virtual void AddPhysicalDamage( int damage_ )
    {
        if (!this._active)
        {
            return;
        }

        // Physical hits wear down armour only while armour remains; Life is not touched here.
        if (Armor > 0)
        {
            Armor -= damage_;

            if (_impactWithPhysicalProjectileFXPrefab)
            {
                GameObject hit = Instantiate(_impactWithPhysicalProjectileFXPrefab, HeadPosition, transform.rotation) as GameObject;
                hit.transform.parent = transform;

                hit.animation[ "IMPACT_PROJ_LIGHT_VFXs" ].wrapMode = WrapMode.Once;
                hit.animation.Play();
            }
        }
    }

    public virtual void AddContinuousLightDamage( int damage_ )
    {
        if (!this._active)
        {
            return;
        }

        // The first call starts the looping effect; later calls only reset the timeout that Update
        // uses to stop it.
        if( !_takeContinuousDamage )
        {
            EnableContinuousDamagesFXAndSound( true );
            _takeContinuousDamage = true;
        }

        _continuousDamageTimeOut = 0;

        // Damage lands at most once per tick, e.g. with a 0.5 s tick, calls made every frame deal
        // damage about twice per second; calls in between only keep the effect alive.
        if (_nextDamageTick >= RALSAVO_LevelManager.Instance.LightDamageTick)
        {
            if (damage_ > 0)
            {
                Life -= damage_;
            }
            _nextDamageTick = 0;
        }
    }

    public void EnableContinuousDamagesFXAndSound( bool enable_ )
    {
        // Without the light impact effect there are no emitters, so nothing is toggled and no burn
        // sound plays.
        if (!_impactWithLightProjectileFX)
        {
            return;
        }
        foreach (ParticleEmitter em in _impactParticleEmitters)
        {
            em.emit = enable_;
        }
        if (enable_)
        {
            _impactWithLightProjectileFX.animation[ "IMPACT_PROJ_LIGHT_VFXs" ].wrapMode = WrapMode.Loop;
            _impactWithLightProjectileFX.animation.Play();
            if (_burnAudioClip)
            {
                CYREVIO_Mgr.Sound.Play(_burnAudioClip, this.audio, true);
            }
        }
        else
        {
            _impactWithLightProjectileFX.animation[ "IMPACT_PROJ_LIGHT_VFXs" ].wrapMode = WrapMode.Once;
            _impactWithLightProjectileFX.animation.Stop();
            if( audio )
            {
                // Stops the shadow's whole audio source, which also cuts any other clip playing on
                // it.
                audio.Stop();
            }
        }
    }

    public virtual void AddDirectLightDamage( int damage_ )
    {
        if (!this._active)
        {
            return;
        }

        // Direct light hits apply at once, without the damage tick or armour.
        if (damage_ > 0)
        {
            Life -= damage_;
        }

        if (_impactWithLightProjectileFXPrefab)
        {
            // While the continuous effect loops it is left alone; otherwise a one-shot burst
            // plays, restarting from the beginning if it is already running.
            if( !_takeContinuousDamage )
            {
                foreach (ParticleEmitter em in _impactParticleEmitters)
                {
                    em.emit = true;
                }
                _impactWithLightProjectileFX.animation[ "IMPACT_PROJ_LIGHT_VFXs" ].wrapMode = WrapMode.Once;
                if( _impactWithLightProjectileFX.animation.IsPlaying( "IMPACT_PROJ_LIGHT_VFXs" ) )
                {
                    _impactWithLightProjectileFX.animation.Rewind();
                }
                else
                {
                    _impactWithLightProjectileFX.animation.Play();
                }
            }
        }
    }

    //Si l'ombre ne posséde plus de point de vie, on la détruit
    protected virtual void CheckDeath()
    {
        if (Life <= 0)
        {
            Kill();
        }
    }

    public void ReachMemory()
    {
        // Reaching the memory is counted for the level, and the shadow is removed without Kill, so
        // no death effect, sound or bonus.
        RALSAVO_LevelData.Instance.NbShadowsReachingMemory++;

        Destroy( gameObject );
    }

    public virtual void Update()
    {
        // Feeds the timer that gates continuous light damage.
        _nextDamageTick += Time.deltaTime;

        if( _takeContinuousDamage )
        {
            // Trace: a hit sets the timeout to 0; the next Update sees 0 and raises it to 1; if no
            // hit resets it before the following Update, that pass sees 1 and stops the effect.
            if( _continuousDamageTimeOut == 1 )
            {
                EnableContinuousDamagesFXAndSound( false );
                _takeContinuousDamage = false;
            }
            ++_continuousDamageTimeOut;
        }
    }

    //Mises è jour de la vitesse ...
    public override void FixedUpdate()
    {
        // Speed is rebuilt before the base vehicle update, so this step's movement uses the
        // current multipliers.
        VelocityUpdate();
        base.FixedUpdate();

		// Falling below _deathYLimit (-5 by default) goes through Kill, so the death effect and
		// bonuses still occur.
		if( transform.position.y < this._deathYLimit )
		{
			Debug.LogWarning( "Une ombre vient de traverser le sol et a du etre detruite !" );
			Kill();
		}
    }

    //Applications des comportements de déplacements si l'ombre est en marche
    public virtual void VelocityUpdate()
    {
        // Example: a base of 2 and an anim coefficient of 1 with a slow of 0.5 give 1; an
        // acceleration of 1.5 on top gives 1.5.
        MaxSpeed = _baseSpeed * _animSpeedCoeff;

        if (_isSlowingDown)
        {
            MaxSpeed *= _slowingDownCoeff;
        }
        if (_isAccelerating)
        {
            MaxSpeed *= _acceleratingCoeff;
        }
    }
    //Applique le malus de vitesse (currently used in ombre shadow)
    public virtual void SlowDown( float coeff_, float duration_ )
    {
        // A weaker slow does not replace a stronger or equal one; the running timer is kept.
        if (_slowingDownCoeff <= coeff_)
        {
            // Stopping by name works because the coroutine is started by name; the interrupted run
            // never reaches its reset, and the new one runs the full duration again.
            StopCoroutine("SlowDownCoroutine");
            _slowingDownCoeff = coeff_;
            SendMessage("ChangeAnimationsSpeed", coeff_, SendMessageOptions.DontRequireReceiver);

            StartCoroutine("SlowDownCoroutine", duration_);
        }
    }

    //maintien du malus de vitesse (currently used in ombre shadow)
    protected IEnumerator SlowDownCoroutine(float duration_)
    {
        _isSlowingDown = true;
        yield return new WaitForSeconds( duration_ );
        _isSlowingDown = false;
        // Resetting the coefficient to 0 lets the next SlowDown of any strength be accepted.
        _slowingDownCoeff = 0.0f;
        SendMessage("RestoreAnimationsSpeed", SendMessageOptions.DontRequireReceiver);
    }

    public virtual void Accelerate( float coeff_, float duration_ )
    {
        if( _acceleratingCoeff <= coeff_ )
        {
            // Same rule as SlowDown: a lower coefficient is ignored, while an equal or higher one
            // restarts the timer.
            StopCoroutine("AccelerateCoroutine");
            _acceleratingCoeff = coeff_;
            SendMessage("ChangeAnimationsSpeed", coeff_, SendMessageOptions.DontRequireReceiver);
        	
            StartCoroutine( "AccelerateCoroutine", duration_ );
        }
    }

    protected IEnumerator AccelerateCoroutine( float duration_ )
    {
        _isAccelerating = true;
        yield return new WaitForSeconds( duration_ );
        _isAccelerating = false;
        _acceleratingCoeff = 0.0f;
        SendMessage("RestoreAnimationsSpeed", SendMessageOptions.DontRequireReceiver);
    }

    //Arręte l'ennemi (currently used in cap_Magnet)
    public void Stillness( float duration_ )
    {
        // Calling again restarts the full duration; the interrupted coroutine never resets Still,
        // and the new one does.
        StopCoroutine( "StillnessCoroutine" );
        StartCoroutine( "StillnessCoroutine", duration_ );
    }

    //Relance l'ennemi aprés un délai (currently used in cap_Magnet)
    private IEnumerator StillnessCoroutine( float duration_ )
    {
        Still = true;
        yield return new WaitForSeconds( duration_ );
        Still = false;
    }

    private void UpdateInvisibility(bool state_)
    {
        UpdateLifeBarHiding();

        StopCoroutine("UpdateInvisibilityCoroutine");
        // The coroutine ends with yield break and no other yield, so it finishes inside
        // StartCoroutine and the renderers switch during this call.
        StartCoroutine("UpdateInvisibilityCoroutine", state_);
    }

    protected IEnumerator UpdateInvisibilityCoroutine(bool invisible_)
    {
        if (invisible_)
        {
            foreach (SkinnedMeshRenderer skin in _skins)
            {
                skin.enabled = false;
            }
        }
        else
        {
            foreach (SkinnedMeshRenderer skin in _skins)
            {
                skin.enabled = true;
            }
        }

        yield break;
    }

    public void UpdateLifeBarHiding()
    {
        // Trace: inside fog with fog enabled and no boss, the bar hides only when InVortex is
        // false; with a boss instance present, fog alone hides it.
        bool hideLifeBar = InTheFog && RALSAVO_LevelManager.Instance.FogEnable;
        hideLifeBar = hideLifeBar && (RALSAVO_BasicBoss.Instance ? true : !InVortex);
        SendMessage("ForceHide", hideLifeBar, SendMessageOptions.DontRequireReceiver);
    }

    public virtual void HideLifeBar()
    {
        SendMessage("ForceHide", true, SendMessageOptions.DontRequireReceiver);
    }

    public virtual void KillSonarTarget()
    {
        if (_targetMarker)
        {
            Destroy(_targetMarker);
        }
    }

    public virtual void Select( GameObject fxPrefab_, float tipDuration_ )
    {
        // Each call creates a new effect parented to the shadow; _selectFX keeps only the latest
        // one.
        _selectFX = Instantiate( fxPrefab_, transform.position + _selectFXOffset, transform.rotation ) as GameObject;
        _selectFX.transform.parent = transform;
        CYREVIO_Mgr.Tips.Show( _nameTextId, _descriptionTextId, tipDuration_ );
    }

    protected virtual void OnDestroy()
    {
        // Runs whether the shadow died, reached memory or was destroyed some other way, so the
        // level list and any marker are always cleaned up.
        RALSAVO_LevelManager.Instance.RemoveShadowFromList( this );
        if (_targetMarker)
        {
            Destroy(_targetMarker);
        }
        if (animation)
        {
            animation.Stop();
        }
    }

	/// <summary>
	/// Searches the object, then its parent, then its great-grandparent (the grandparent is
	/// skipped), and returns null when none of them holds the component.
	/// </summary>
	public static RALSAVO_BasicShadow GetShadow( GameObject gao )
	{
		//first:look at the GameObject
		RALSAVO_BasicShadow shadow = gao.GetComponent<RALSAVO_BasicShadow>();

		
		//Found?...
		if( null == shadow && gao.transform.parent )
		{
			//not found, look for at parent
			shadow = gao.transform.parent.GetComponent<RALSAVO_BasicShadow>();
			
			//Found?...
			if( null == shadow && gao.transform.parent.parent && gao.transform.parent.parent.parent )
			{
				//not found, look for at great-grand-parent
				shadow = gao.transform.parent.parent.parent.GetComponent<RALSAVO_BasicShadow>();
			}
		}

		return shadow;
	}

    public virtual void SetTargetMarker( bool state_ )
    {
        if( state_ )
        {
            // Turning the marker on twice keeps the existing one.
            if( _targetMarker )
            {
                return;
            }
            _targetMarker = (GameObject)Instantiate( RALSAVO_HUDController.Instance.TargetMarkerPrefab );
            // The marker follows the shadow at an offset scaled with its size, e.g. (0, 1, 0) at
            // scale 2 sits 2 units up.
            _targetMarker .GetComponent<CYREVIO_SimpleBillboard>().SetRefTransform( transform, _targetMarkerOffset * _scaleCoeff, false );
            _targetMarker.GetComponent<UIPanel>().BringIn();
        }
        else
        {
            if( !_targetMarker )
            {
                return;
            }
            Destroy( _targetMarker );
            _targetMarker = null;
        }
    }
}
