/*
 * Runs a three-stage boss fight as a state machine that Update and coroutines drive. The boss
 * follows spline paths, turns toward RALSAVO_Memory when it arrives, plants itself and drains
 * memory life while it is encased in ice. Hitting the ice armor down to zero makes it uproot and
 * move on to the next spline. Life only changes while it is moving or in its final ice state, and
 * life thresholds advance the phase from BASE through RANDOMIZE and FREEZER. In FREEZER, reaching
 * zero life starts a false death and a resurrected drain with fresh life, and reaching zero again
 * calls Kill.
 */
using UnityEngine;
using System.Collections;
using C5;
using UnitySteer.Helpers;

[AddComponentMenu("Scripts/Shadows/RALSAVO_Boss_03")]
public class RALSAVO_Boss_03 : RALSAVO_BasicBoss
{
	/// <summary>
	/// MOVING means the steering component is driving it, TARGETING turns it toward the memory, ICE
	/// drains the memory, and IDLE waits while a coroutine plays an animation.
	/// </summary>
	enum State
	{
		IDLE,
		MOVING,
		TARGETING,
		ICE
	}

	/// <summary>
	/// Life thresholds move the phase forward one step at a time, and the phase never goes back.
	/// </summary>
	enum Phase
	{
		BASE,
		RANDOMIZE,		
		FREEZER,
		RESURECTED
	}

	/// <summary>
	/// GetRandomPhase only ever returns FLYING, TRANSLUCENT or TORNADO, and NEUTRAL is only left in
	/// place during BASE.
	/// </summary>
	enum Form
	{
		NEUTRAL,
		FLYING,
		TRANSLUCENT,
		TORNADO,
		NB_TOTAL
	}

	[System.Serializable]
	public class StageBase
	{
		/// <summary>
		/// Compared against the raw life value rather than the bar ratio, so BASE ends once life is
		/// at or below 1200.
		/// </summary>
		public int untilLife = 1200;
	}

	[System.Serializable]
	public class StageRandomize
	{
		public int untilLife = 600;

		public float impactRadius;
		public int impactDamages;
		
		public Material translucentMaterial;
		public float translucentSpeed = 1.0f;
	}

	[System.Serializable]
	public class StageFreezer
	{
		public float freezeRadius;
		public float freezeDuration;
		public int freezeNbClics;
	}

	[System.Serializable]
	public class StageResurected
	{
		/// <summary>
		/// The life and the initial life are both set to this value when the resurrected drain
		/// begins, so the life bar restarts at full.
		/// </summary>
		public int fromLife = 200;
	}

    [SerializeField] private AntaresBezierCurve[] _splines;

	[SerializeField] private GameObject _icePrefab;
	[SerializeField] private Transform[] _handInpacts;
	[SerializeField] private float _handImpactRadius;
	
	[SerializeField] private StageBase _stageBase;
	[SerializeField] private StageRandomize _stageRandomize;
	[SerializeField] private StageFreezer _stageFreezer;
	[SerializeField] private StageResurected _stageResurected;
	
	[SerializeField] private GameObject _boss03LaserFXPrefab;
	[SerializeField] private GameObject _boss03DeflectFXPrefab;
	[SerializeField] private GameObject _boss03IceFXPrefab;
	
	[SerializeField] private RALSAVO_Vortex _vortexPrefab;
	
	[SerializeField] private Projector _blobProjector;
	
	[SerializeField] private AudioClip _iceBreakClip;
	[SerializeField] private AudioClip _plantClip;
	[SerializeField] private AudioClip _displantClip;
	[SerializeField] private AudioClip _aspireClip;
	[SerializeField] private AudioClip _fakeDeathClip;
	[SerializeField] private AudioClip _flyLoopClip;
	[SerializeField] private AudioClip _tornadoInClip;
	[SerializeField] private AudioClip _tornadoLoopClip;
	
	private RALSAVO_Vortex _vortex;
	private SkinnedMeshRenderer _skin;
	
	private GameObject _boss03LaserFX;
	private GameObject _boss03DeflectFX;
	/// <summary>
	/// Pool of five dust effects that BreakIce reuses in rotation.
	/// </summary>
	private GameObject[] _boss03IceFX;
	private int _boss03IceFXIndex;	

	/// <summary>
	/// Bag of the forms still left to draw in the current cycle, refilled by GetRandomPhase when it
	/// runs empty.
	/// </summary>
	private ArrayList<int> _randomList;
	/// <summary>
	/// One pathway per bezier spline, built in Awake and handed to the steering component in order
	/// by ChangeSpline.
	/// </summary>
	private UnitySteer.Vector3Pathway[] _vectorPaths;
	private SteerForPathSimplified _steerPath;
	protected GameObject _iceObject;
	
	[SerializeField] private float _splineSpeed = 1.0f;
	[SerializeField] private int _memoryDamagesBySec = 5;
	[SerializeField] private int _iceArmor = 500;
	[SerializeField] private int _nbBonusAtDisplant = 5;
	[SerializeField] private float _rotationVelocity = 5.0f;
	[SerializeField] private float _maxShootAngle = 10.0f;
	[SerializeField] private float delayUntilBreakIceTip = 20.0f;
	
	/// <summary>
	/// Index of the path the next ChangeSpline call will assign, not the one currently followed.
	/// </summary>
	private int _nextSpline;
	/// <summary>
	/// Seconds of drain time that one memory point represents, for example 0.2 when
	/// _memoryDamagesBySec is 5.
	/// </summary>
	private float _tick;
	/// <summary>
	/// Carries the fractional drain time between frames in SuckMemory.
	/// </summary>
	private float _timer;
	private string _savedStr;
	/// <summary>
	/// Camera height recorded before the false-death close-up, so HalfoutCoroutine can move the
	/// camera back to it.
	/// </summary>
	private float _savedCameraHeight;
	private Phase _phase;
	private State _state;
	private Form _form;
	
	private Vector3 _halfAspireLaserOffset = new Vector3(0.0f, -1.0f, -0.4f);
	private Vector3 _halfAspireDeflectOffset = new Vector3(0.0f, -1.0f, -0.4f);
	
	public override int Life
	{
		get{ return base.Life; }
		set
		{
			// Any assignment made outside these two states is dropped, so the boss takes no life
			// damage while targeting, planted in ice during the earlier phases, or idle.
			if (
				_state == State.MOVING || 
				(_phase == Phase.RESURECTED && _state == State.ICE)
				)
			{
				_lifePoints = value;
				_lifeBar.Value = (float)_lifePoints/(float)_initialLife;
				if (_lifeBar.Value <= 0)
				{
					_lifeBar.Hide(true);
				}
				else
				{
					_lifeBar.Hide(false);
				
	            	// SpeechCoroutine increments _nbSpeeches before its first yield, so each line
	            	// plays once and in order, even when one big hit crosses several ratios.
	            	if( _nbSpeeches == 0 && _lifeBar.Value <= 0.75f )
	            	{
	            	    StartCoroutine( SpeechCoroutine( "IGC_ID010" ) );
	            	}
	            	else if( _nbSpeeches == 1 && _lifeBar.Value <= 0.50f )
	            	{
	                	StartCoroutine( SpeechCoroutine( "IGC_ID011" ) );
	            	}
	            	else if( _nbSpeeches == 2 && _lifeBar.Value <= 0.25f )
	            	{
					    StartCoroutine( SpeechCoroutine( "IGC_ID012" ) );
					}
				}
				// Only one phase step is checked per assignment, so a single hit from above 1200
				// down to 500 only reaches RANDOMIZE, and the FREEZER check waits for the next
				// change.
				switch(_phase)
				{
				case Phase.BASE:
					if (value <= _stageBase.untilLife )
					{
						_phase = Phase.RANDOMIZE;
					}
					break;
				case Phase.RANDOMIZE:
					if (value <= _stageRandomize.untilLife)
					{
						_phase = Phase.FREEZER;
					}
					break;
				case Phase.FREEZER:
					if (value <= 0)
					{
						// The phase is set to RESURECTED and the state to IDLE before the
						// false-death coroutines start, so later damage is ignored until
						// HalfoutCoroutine sets the ICE state again.
						_phase = Phase.RESURECTED;
						
						_state = State.IDLE;
						Debug.Log("Phase FREEZER : State IDLE");
						
						_baseSpeed = 0;
						StartCoroutine(UpdateInvisibilityCoroutine(false));
						StartCoroutine(FalsedeathCoroutine());
					}					
					break;
				case Phase.RESURECTED:
					if (value <= 0)
					{
						_state = State.IDLE;
						Debug.Log("Phase RESURECTED : State IDLE");
						
						_baseSpeed = 0;
						
                    	if(_boss03LaserFX)
                    	{
                    	    _boss03LaserFX.transform.position = _outOfSpace;
                    	}
                    	if(_boss03DeflectFX)
                    	{
                        	_boss03DeflectFX.transform.position = _outOfSpace;
                    	}
						Kill();
					}
					break;				
				}
			}
		}
	}
	
	public override int Armor
	{
		get
		{
			return base.Armor;
		}
		set
		{
			// The armor value is stored first, and the ice reaction only happens while the boss is
			// planted before resurrection.
			base.Armor = value;
			if (_phase != Phase.RESURECTED && _state == State.ICE)
			{
				// PlantEndAnimation sets the armor to exactly _iceArmor, so that reset plays no
				// dust, while every other change plays one burst.
				if (value != _iceArmor)
				{
					BreakIce();
				}
				if (value <= 0)
				{
					CYREVIO_Mgr.Sound.Play(_iceBreakClip, _audio2);

					_state = State.IDLE;
					Debug.Log("Plus d'armure glacÃ©e : State IDLE");
					
                	if(null != _iceObject)
                	{
                		_iceObject.SetActiveRecursively(false);
					}
					StartCoroutine(DisplantCoroutine());

                	if(_boss03LaserFX)
                	{
                	    _boss03LaserFX.transform.position = _outOfSpace;
                	}
                	if(_boss03DeflectFX)
                	{
                    	_boss03DeflectFX.transform.position = _outOfSpace;
                	}
                	// Five more bursts run through the whole five-slot pool for the break-up
                	// effect.
                	for (int i = 0; i < 5; i++)
                	{
	                	BreakIce();
					}
					
		            if( null != _bonusPrefab )
		            {
						EjectBonus();
		            }
						
				}
			}
		}
	}
	
	protected void BreakIce()
	{
		if (_boss03IceFXPrefab)
		{
			// Places the effect 5 units above the ice, offset at random by up to 1.5 units on x
			// and z, and reads _iceObject even if the ice has already been hidden.
			_boss03IceFX[_boss03IceFXIndex].transform.position = _iceObject.transform.position + new Vector3(Random.Range(-1.5f, 1.5f), 5.0f, Random.Range(-1.5f, 1.5f));
			_boss03IceFX[_boss03IceFXIndex].animation.Play();
			_boss03IceFXIndex++;
			// Wraps the ring index, so with five effects the order runs 0,1,2,3,4,0.
			if (_boss03IceFXIndex == _boss03IceFX.Length)
			{
				_boss03IceFXIndex = 0;
			}
		}
	}

	override protected void Awake ()
	{
		base.Awake();

		_invisibilitySpeed = _stageRandomize.translucentSpeed;
		
        // Turns each bezier curve into a steering pathway by copying its sampled points into a C5
        // list.
        _vectorPaths = new UnitySteer.Vector3Pathway[_splines.Length];

        Vector3[] curvePoints;
        IList<Vector3> tmpList;
        for( int curveIdx = 0; curveIdx < _splines.Length; ++curveIdx )
        {
             curvePoints = _splines[ curveIdx ].GetCurvePoints();
             tmpList = new ArrayList<Vector3>();
             tmpList.AddAll( curvePoints );

             _vectorPaths[ curveIdx ] = new UnitySteer.Vector3Pathway( tmpList, 1, false );
        }

		_steerPath = GetComponent<SteerForPathSimplified>();
		// Arrival at the end of a path switches the boss to TARGETING, as handled in
		// ArrivalEventHandler.
		_steerPath.OnArrival = ArrivalEventHandler<Vehicle>;
        _nextSpline = 0;

		if (null == _icePrefab)
		{
			Debug.LogWarning("Ice prefab not assigned");
		}
		else
		{
			_iceObject = (GameObject)Instantiate(
					_icePrefab, 
					transform.position, 
					_icePrefab.transform.rotation);
			// The ice is made a child of the boss so it follows the boss, and it stays hidden
			// until PlantEndAnimation shows it.
			_iceObject.transform.parent = transform;
			_iceObject.SetActiveRecursively(false);
		}
		
		// Float division, so 5 points per second gives 0.2 s per point.
		_tick = 1.0f / _memoryDamagesBySec;
		
		_nbBonus = _nbBonusAtDisplant;
		_effectsOffset = new Vector3(0, 0.7f, 2);
		
		_skin = GetComponentInChildren<SkinnedMeshRenderer>();
		// The body material and layer are cached, presumably for the base class to switch between
		// the neutral and translucent looks.
		_neutralMat = _skin.material;
		_translucentMat = _stageRandomize.translucentMaterial;
		_neutralLayer = _skin.gameObject.layer;
		
		if (_boss03LaserFXPrefab)
		{
			// Effects are created once and parked at _outOfSpace, and they are hidden by moving
			// them there instead of deactivating them.
			_boss03LaserFX = (GameObject)Instantiate(_boss03LaserFXPrefab, _outOfSpace, Quaternion.identity);
		}
		if (_boss03DeflectFXPrefab)
		{
			_boss03DeflectFX = (GameObject)Instantiate(_boss03DeflectFXPrefab, _outOfSpace, Quaternion.identity);
		}
		if (_boss03IceFXPrefab)
		{
			_boss03IceFX = new GameObject[5];
			for (int i = 0, max = _boss03IceFX.Length; i < max; ++i)
			{
				_boss03IceFX[i] = (GameObject)Instantiate(_boss03IceFXPrefab, _outOfSpace, Quaternion.identity);
				// Each dust clip plays once, so BreakIce can start it again with Play.
				_boss03IceFX[i].animation["BOSS_03_ICE_DUST_and_PEBBLES"].wrapMode = WrapMode.Once;
			}
			_boss03IceFXIndex = 0;			
		}
		
		_randomList = new ArrayList<int>();
		_randomList.Add((int)Form.FLYING);
		_randomList.Add((int)Form.TRANSLUCENT);
		_randomList.Add((int)Form.TORNADO);
		
		_blobProjector.enabled = false;
	}

	protected override void Start()
	{
		base.Start();
		
		// Movement waits in LaunchCoroutine until the base class reports the boss as launched.
		StartCoroutine(LaunchCoroutine());
		
        SendMessage("SetAnimation", "custom_out");
        SendMessage("SetQueueAnimation", "idle");
        // The exit animation stays frozen on its first frame until SpawnCoroutine unpauses it
        // after the vortex has been open for 6 seconds.
        SendMessage("PauseAnimation", true);
	}

	override public IEnumerator SpawnCoroutine(float delay_)
	{
		yield return StartCoroutine(base.SpawnCoroutine(delay_));
		
		// The vortex is kept so FalsedeathCoroutine can later destroy it and open a new one.
		_vortex = (RALSAVO_Vortex)Instantiate(_vortexPrefab, transform.position, transform.rotation);
		CurrentActiveVortex = _vortex;
		
		_vortex.Open();
		
		yield return new WaitForSeconds(6);
		
		CYREVIO_Mgr.Sound.Play(_outClip, _audio1);

		SendMessage("PauseAnimation", false);
		
		StartCoroutine(OutEndCoroutine());
		
		// Keeps this coroutine running 16 more seconds, so a caller that yields on it waits past
		// the exit sequence.
		yield return new WaitForSeconds(16);
	}

	protected IEnumerator LaunchCoroutine()
	{
		while (!_isLaunched)
		{
			yield return null;
		}
		_blobProjector.enabled = true;
		// Starts the first walk, but OutEndCoroutine assigns the first path only after the exit
		// clip has finished.
		StartMoving();		
	}
	
    public override void Update()
	{
		base.Update();

		if (!_isLaunched)
		{
			return;
		}
		
		switch (_state)
		{
		case State.MOVING:
			// Nothing to do while moving, because the steering component advances the boss along
			// the path.
			break;
		case State.TARGETING:
			UpdateTargeting();
			break;
		case State.ICE:
			SuckMemory();
			break;
		}
	}
	
	public void UpdateTargeting()
	{
		Vector3 targetPoint = RALSAVO_Memory.Instance.transform.position;
		Vector3 vDir = targetPoint - transform.position;
		Quaternion targetRotation = Quaternion.LookRotation(vDir, Vector3.up);
		// Lerping by deltaTime times _rotationVelocity closes a share of the remaining angle each
		// frame, for example about 8% per frame at 60 fps with a velocity of 5.
		transform.rotation = Quaternion.Lerp(transform.rotation, 
			targetRotation, 
			Time.deltaTime * _rotationVelocity);
		// Once the facing is within _maxShootAngle of the memory (10 degrees by default), the boss
		// stops turning and plants using the exit clip that matches its current form.
		if (Vector3.Angle(transform.forward, vDir) < _maxShootAngle)
		{
			_state = State.IDLE;
			Debug.Log("Fin Targetting : State IDLE");
			switch (_form)
			{
			case Form.FLYING:
				_flying = false;
				StartCoroutine(PlantCoroutine("flyout"));
				break;
			case Form.TORNADO:
				StartCoroutine(PlantCoroutine("tornadoout"));
				break;
			case Form.NEUTRAL:
			case Form.TRANSLUCENT:
				StartCoroutine(PlantCoroutine("walkout"));
				break;
			}
		}
	}
	
	protected void ChangeSpline()
	{
        // Cycles through the paths, so with three splines the order is 0,1,2,0.
        _steerPath.Path = _vectorPaths[ _nextSpline ];

		_nextSpline++;
		if (_nextSpline >= _vectorPaths.Length)
		{
			_nextSpline = 0;
		}
	}
	
    protected void Impact()
    {
        // Only colliders on the Select layer are hit, and the companion is looked up on the
        // collider's parent.
        Collider[] cols = Physics.OverlapSphere(this.transform.position, _stageRandomize.impactRadius, 1 << LayerMask.NameToLayer( "Select" ));

        foreach(Collider c in cols)
        {
            if(c.transform.parent)
            {
                RALSAVO_BasicCompanion comp = c.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
                // Companions that are still being built are spared.
                if(comp && !comp.Building)
                {
					comp.Life -= _stageRandomize.impactDamages;
                }
            }
        }
    }
    protected void Freeze()
    {
        Collider[] cols = Physics.OverlapSphere(this.transform.position, _stageFreezer.freezeRadius, 1 << LayerMask.NameToLayer( "Select" ));

        foreach(Collider c in cols)
        {
            if(c.transform.parent)
            {
                RALSAVO_BasicCompanion comp = c.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
                // Unlike Impact, building companions are frozen too.
                if(comp)
                {
                    comp.Freeze( _stageFreezer.freezeDuration, _stageFreezer.freezeNbClics);
                }
            }
        }    
    }
    
    protected void SuckMemory()
    {
		_timer += Time.deltaTime;
		// Accumulates time and removes whole points only. For example, at 5 per second a 0.25 s
		// frame removes 1 point and leaves 0.05 s for the next frame.
		int pointsToRemove = Mathf.FloorToInt(_timer * _memoryDamagesBySec);
		if (pointsToRemove > 0)
		{
			RALSAVO_Memory.Instance.Life -= pointsToRemove;
			// Subtracts only the time those points used, so the remainder carries over and the
			// drain rate does not drift.
			_timer -= pointsToRemove * _tick;
		}
    }
    
	protected void StartMoving()
	{
		_state = State.MOVING;
		Debug.Log("Boss State : MOVING !");
        
		// Restores the path speed that ArrivalEventHandler and the life handlers set to zero.
		_baseSpeed = _splineSpeed;
		// In RESURECTED no movement animation is chosen.
		switch(_phase)
		{
		case Phase.BASE:
			Debug.Log("Base Phase : Walkin");
	    	SendMessage("SetAnimation", "walkin");
	        SendMessage("SetQueueAnimation", "walkloop");
			break;
			
		case Phase.RANDOMIZE:
		case Phase.FREEZER:
			_form = GetRandomPhase();
			Debug.Log("Random Phase : " + _form);
			switch (_form)
			{
			case Form.FLYING:
				_flying = true;
	    		SendMessage("SetAnimation", "flyin");
	        	SendMessage("SetQueueAnimation", "flyloop");
				// Started by name so that PlantCoroutine and FalsedeathCoroutine can stop it by
				// name.
				StartCoroutine("PlayFlyLoopSoundCoroutine", _flyLoopClip);
				break;
			case Form.TRANSLUCENT:
				// The translucent form also starts the blizzard sequence.
				StartCoroutine(RALSAVO_BlizzardSequencer.Instance.LaunchBlizzard());
	    		SendMessage("SetAnimation", "walkin");
	        	SendMessage("SetQueueAnimation", "walkloop");
				break;
			case Form.TORNADO:
	    		SendMessage("SetAnimation", "custom_tornadoin");
	        	SendMessage("SetQueueAnimation", "custom_tornado");
				break;
			}
			break;
		}
	}
	
	public IEnumerator OutEndCoroutine()
	{
		yield return new WaitForSeconds(animation.GetClip("custom_out").length);
		
		_vortex.Close();
		CurrentActiveVortex = null;
		
		// The first call assigns path 0 and moves _nextSpline on to 1.
		ChangeSpline();
	}

	public void OutEndAnimationEvent()
	{
	}

	public IEnumerator HalfoutCoroutine()
	{		
        SendMessage("SetAnimation", "custom_halfout");
        SendMessage("SetQueueAnimation", "aspiratehalf");
        
        CYREVIO_Mgr.Subtitle.PlaySimple("IGC_ID013", 3.0f, true, TypeOfOffset.High);

		// Moves the camera back from the false-death close-up to the height saved in
		// FalsedeathCoroutine.
		StartCoroutine(CYREVIO_CameraTD.Instance.GoToTarget(transform.position + new Vector3(0, 0, 2), 5, _savedCameraHeight, true));
		
		yield return new WaitForSeconds(animation.GetClip("custom_halfout").length);
		
		CYREVIO_CameraTD.Instance.PauseActive = false;
		CYREVIO_Mgr.Music.Play(13, true);
		CYREVIO_Mgr.Sound.Play(_aspireClip, _audio2, true);
				
		RALSAVO_LevelManager.Instance.HUDFadeOut(false);
		if (_targetMarker)
		{
			_targetMarker.GetComponent<CYREVIO_SimpleBillboard>().Show();
		}

		// The state must be ICE before Life is assigned, or the Life setter drops the assignment
		// and the resurrected life is never set.
		_state = State.ICE;
		// Setting the initial life first makes the bar ratio exactly 1.
		Life = _initialLife = _stageResurected.fromLife;

		if(_boss03LaserFX)
		{
            // Uses offsets because the half-out pose places the beam lower than the planted pose
            // does.
            _boss03LaserFX.transform.position = transform.position + _halfAspireLaserOffset;
		    _boss03LaserFX.transform.LookAt(RALSAVO_Memory.Instance.transform.position, Vector3.up);
		}
		if(_boss03DeflectFX)
		{
		    _boss03DeflectFX.transform.position = RALSAVO_Memory.Instance.transform.position + _halfAspireDeflectOffset;
		    _boss03DeflectFX.transform.LookAt(transform.position, Vector3.up);
		}		
	}
	
	public void HalfoutEndAnimationEvent()
	{
	}
	
	IEnumerator PlantCoroutine(string animName_)
	{
		// Stops the loop-sound coroutines, which only works because they were started by name.
		StopCoroutine("PlayTornadoLoopSoundCoroutine");
		StopCoroutine("PlayFlyLoopSoundCoroutine");
        SendMessage("SetAnimation", animName_);
        SendMessage("SetQueueAnimation", "custom_plant");
		SendMessage("SetQueueAnimation", "aspirate");
		Debug.Log("Duree : " + animation.GetClip(animName_).length);
		// The plant sound starts 0.3 s before the exit clip ends, so it lines up with the plant
		// motion.
		yield return new WaitForSeconds(animation.GetClip(animName_).length - 0.3f);
		
		CYREVIO_Mgr.Sound.Play(_plantClip, _audio1);
		
		yield return new WaitForSeconds(animation.GetClip("custom_plant").length);
		
		PlantEndAnimation();
	}
	
	public void PlantEndAnimation()
	{
		Debug.Log("<==== Event - End Plant ====>");
		// The state is set to ICE before the armor, so the Armor setter sees ICE, finds the value
		// equal to _iceArmor, and plays no dust.
		_state = State.ICE;
		Armor = _iceArmor;

		CYREVIO_Mgr.Sound.Play(_aspireClip, _audio2, true);

		// Started by name, so Stop or Kill can end it with StopAllCoroutines.
		StartCoroutine("CheckForBreakIceTips");

		if(null != _iceObject)
		{
    		_iceObject.SetActiveRecursively(true);
			StartCoroutine(ShowIceCoroutine());
		}

        if(_boss03LaserFX)
        {
            _boss03LaserFX.transform.position = transform.position;
            _boss03LaserFX.transform.LookAt(RALSAVO_Memory.Instance.transform.position, Vector3.up);
        }
        if(_boss03DeflectFX)
        {
            _boss03DeflectFX.transform.position = RALSAVO_Memory.Instance.transform.position;
            _boss03DeflectFX.transform.LookAt(transform.position, Vector3.up);
        }
	}
	
	IEnumerator ShowIceCoroutine()
	{
		MeshRenderer[] list = _iceObject.GetComponentsInChildren<MeshRenderer>();
		float opacity = 0;
		// Raises opacity by the fixed timestep at each physics step, so the fade takes about one
		// second, and the last loop value stays below 1.
		while (opacity < 1.0f)
		{
			foreach (MeshRenderer renderer in list)
			{
				renderer.material.SetFloat("_Opacity_global", opacity);
			}
			yield return new WaitForFixedUpdate();
			opacity += Time.fixedDeltaTime;
		}
		// Sets opacity to exactly 1, because the loop ends before it writes a value of 1 or more.
		foreach (MeshRenderer renderer in list)
		{
			renderer.material.SetFloat("_Opacity_global", 1.0f);
		}
	}
	
	IEnumerator CheckForBreakIceTips()
	{
		float elapsedTime = 0f;
		// Loops until the armor reaches zero, and a tip is shown after delayUntilBreakIceTip
		// seconds pass with no armor loss.
		int currentArmor = Armor;
		while (Armor > 0)
		{
			// Any drop in armor restarts the idle timer, so steady hits never show the tip.
			if (Armor < currentArmor)
			{
				elapsedTime = 0f;
				currentArmor = Armor;
			}
			else
			{
				elapsedTime += Time.deltaTime;

               	if(elapsedTime >= delayUntilBreakIceTip)
               	{
				    // Showing the tip also resets the timer, so it repeats every delay interval,
				    // 20 s by default, while the ice goes untouched.
				    CYREVIO_Mgr.Tips.Show("TUTO_ID053", 7.0f);
					elapsedTime = 0f;
					currentArmor = Armor;
				}
			}
			yield return null;
		}
	}
	
	IEnumerator DisplantCoroutine()
	{
		CYREVIO_Mgr.Sound.Play(_displantClip, _audio1);
		
	    SendMessage("SetAnimation", "custom_displant");
	    
		yield return new WaitForSeconds(animation.GetClip("custom_displant").length);
		
		// StartMoving draws a new form in the random phases, so each uproot can change how the
		// boss travels.
		StartMoving();
	}
	
	public void PlantEndAnimationEvent()
	{
	}
	
	public void DisplantEndAnimationEvent()
	{
	}

	IEnumerator FalsedeathCoroutine()
	{
		// This local variable hides the _timer field, so the SuckMemory accumulator is left
		// unchanged.
		float _timer = 0;

		_savedCameraHeight = CYREVIO_CameraTD.Instance.Height;

		StopCoroutine("PlayFlyLoopSoundCoroutine");
		StopCoroutine("PlayTornadoLoopSoundCoroutine");
		
		// The spawn vortex was only closed, so it is destroyed here before a new one opens at the
		// current position.
		Destroy(_vortex.gameObject);
		_vortex = (RALSAVO_Vortex)Instantiate(_vortexPrefab, transform.position, transform.rotation);
		_vortex.Open();
		CurrentActiveVortex = _vortex;

		StartCoroutine(CYREVIO_Mgr.Music.FadeOut( 0, 1.0f, true ));
		RALSAVO_LevelManager.Instance.HUDFadeIn(false);

		_timer = Time.realtimeSinceStartup;
		yield return StartCoroutine(CYREVIO_CameraTD.Instance.GoToTarget(transform.position + new Vector3(0, 0, 2), 7, 13.0f, true));
		CYREVIO_CameraTD.Instance.PauseActive = true;
		// Measures in real time how long the camera move took and pads the total to at least 1.5
		// s, for example a 0.9 s move waits 0.6 s more.
		_timer = Time.realtimeSinceStartup - _timer;
		if (_timer < 1.5f)
		{
			yield return new WaitForSeconds(1.5f - _timer);
		}

		RALSAVO_SpellCastingBar.Instance.HideCooldowns();
		
		if (_targetMarker)
		{
			_targetMarker.GetComponent<CYREVIO_SimpleBillboard>().Hide();
		}

		CYREVIO_Mgr.Sound.Play(_fakeDeathClip, _audio1);

		SendMessage("SetAnimation", "custom_falsedeath");
		
		_blobProjector.enabled = false;
		
		yield return new WaitForSeconds(animation.GetClip("custom_falsedeath").length);
		
		yield return new WaitForSeconds(2);	
		
		Vector3 targetPoint = RALSAVO_Memory.Instance.transform.position;
		Vector3 vDir = targetPoint - transform.position;
		// Faces the memory right away, since HalfoutCoroutine points the beam without a TARGETING
		// turn.
		transform.rotation = Quaternion.LookRotation(vDir, Vector3.up);
		
		StartCoroutine(HalfoutCoroutine());
	}
	
	public void FalsedeathEndAnimationEvent()
	{
	}
	
	protected void FalsedeathImpactEvent()
	{
		foreach (Transform tr in _handInpacts)
		{
			Vector3 hPos = tr.position;
			// Projects each hand onto the ground plane before it tests for hits and marks grid
			// tiles.
			hPos.y = 0;
	        Collider[] cols = Physics.OverlapSphere(hPos, _handImpactRadius, 1 << LayerMask.NameToLayer( "Select" ));
	
	        foreach(Collider c in cols)
	        {
	            if(c.transform.parent)
	            {
	                RALSAVO_BasicCompanion comp = c.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
	                if(comp)
	                {
	                    // A flat 1000 damage to every companion in range, with no check for
	                    // building.
	                    comp.Life -= 1000;
	                }
	            }
	        }
	        AddGridOccupation(hPos, _handImpactRadius);
	    }
        // Every tile collected in _tilesList, including the ones added just above, becomes
        // unavailable on the grid.
        foreach(RALSAVO_BasicBoss.IntCoords it in _tilesList)
        {
            RALSAVO_GridController.Instance.SetTileState(it.x, it.y, TileState.Unavailable);
        }
	}
	
#region Spline Event

    public void ArrivalEventHandler<Vehicle>(SteeringEvent<Vehicle> e)
    {
		Debug.Log("Boss State : TARGETING !");
		// Stops whatever movement loop is playing on _audio1 (fly or tornado) when the path ends.
		_audio1.Stop();
		_state = State.TARGETING;
		_baseSpeed = 0;
		// The next path is assigned now, so movement after the next uproot follows it.
		ChangeSpline();
    }

#endregion

	public override void Kill()
	{
		// _audio2 carries the looping aspire sound.
		_audio2.Stop();
		RALSAVO_LevelManager.Instance.Next();
		// Ends every coroutine on this component, including the drain tip watcher and any speech.
		StopAllCoroutines();
	}
	
	public override void Stop()
	{
		State previousState = _state;
		_state = State.IDLE;
		_audio2.Stop();
		// Only a planted boss before resurrection plays the uproot animation, while any other
		// state just goes to idle.
		if (previousState == State.ICE)
		{
			if (_phase != Phase.RESURECTED)
			{
				CYREVIO_Mgr.Sound.Play(_displantClip, _audio1);
				SendMessage("SetAnimation", "custom_displant");
	    		SendMessage("SetQueueAnimation", "idle");
			}
		}
		else
		{
	    	SendMessage("SetAnimation", "idle");
		}
		if(null != _iceObject)
		{
    		_iceObject.SetActiveRecursively(false);
		}

		_baseSpeed = 0;
		if(_boss03LaserFX)
		{
            _boss03LaserFX.transform.position = _outOfSpace;
		}
		if(_boss03DeflectFX)
		{
            _boss03DeflectFX.transform.position = _outOfSpace;
		}
		StopAllCoroutines();
	}

	public override Vector3 GetNearestSplinePositionFrom(Vector3 refPos_)
	{
		IList<Vector3> tmpList = new ArrayList<Vector3>();

		// Finds the nearest curve point on each path, then keeps the candidate with the smallest
		// squared distance to refPos_.
		for(int i = 0;i<_vectorPaths.Length;i++)
		{
			tmpList.Add(_vectorPaths[i].GetNearestCurvePoint(refPos_));
		}
		
		int listCount = tmpList.Count;
		float nearestDist = 100000f;
		int nearestID = -1;
			
		for(int i=0; i<listCount; i++)
        {
            Vector3 distanceV3 = refPos_ - tmpList[i];
            float tmpDist = distanceV3.sqrMagnitude;
            
            if(tmpDist < nearestDist)
            {
                nearestDist = tmpDist;
                nearestID = i;
            }
		}
		return tmpList[nearestID];//return pos for valid pathway
	}

	public override void StartDeath()
	{
		base.StartDeath();
		SendMessage("SetAnimation", "realdeath");
	}
	
	private Form GetRandomPhase()
	{
		// Draws from the bag without putting the pick back, so each form appears once in every
		// three draws, though the first draw after a refill can repeat the last one.
		int randomIndex = Random.Range(0, _randomList.Count);
		int randomValue = _randomList[randomIndex];
		_randomList.RemoveAt(randomIndex);
		if (_randomList.Count == 0)
		{
			// For example, the bag [FLYING, TRANSLUCENT, TORNADO] gives TRANSLUCENT, then FLYING,
			// then TORNADO, and refills once it is empty.
			_randomList.AddAll(new int[] {(int)Form.FLYING, (int)Form.TRANSLUCENT, (int)Form.TORNADO});
		}
		return (Form)randomValue;
	}

    IEnumerator SpeechCoroutine( string speechId_ )
    {
        // Time-scale toggling is disabled while the subtitle plays and enabled again afterwards.
        RALSAVO_ToggleTimeScale.Instance.Enable = false;
        _nbSpeeches++;
	    yield return StartCoroutine( CYREVIO_Mgr.Subtitle.PlaySimpleCoroutine( speechId_, 3.0f, true, TypeOfOffset.High ) );
        RALSAVO_ToggleTimeScale.Instance.Enable = true;
    }
    
    IEnumerator PlayFlyLoopSoundCoroutine()
    {
    	while (!animation.IsPlaying("flyloop")) // wait for animation to start to play the right loop
    	{
    		yield return null;
    	}
	    // Loops on _audio1, which ArrivalEventHandler stops.
	    CYREVIO_Mgr.Sound.Play(_flyLoopClip, _audio1, true);
    }
    
    /// <summary>
    /// Receiver for the tornado-in animation event, which plays the clip looped on _audio1.
    /// </summary>
    void PlayTornadoInEvent()
    {
    	CYREVIO_Mgr.Sound.Play(_tornadoInClip, _audio1, true);
    }
    
    /// <summary>
    /// Receiver for the tornado loop animation event, which also plays on _audio1 and is stopped by
    /// ArrivalEventHandler.
    /// </summary>
    void PlayTornadoLoopEvent()
    {
    	CYREVIO_Mgr.Sound.Play(_tornadoLoopClip, _audio1, true);
    }
}
