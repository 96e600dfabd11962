/*
 * Sequences a level's waves of shadows. After Launch, the Start coroutine takes each wave in turn.
 * It waits until the wave's time and kill conditions hold, schedules its path display, opens its
 * vortex and launches it, which moves its state from Inactive through WaitingForVortex to Active.
 * EndOfWave marks a wave Ended. ValidateExistingWaves turns ended waves with no enemies left into
 * Dead ones and rebroadcasts the paths still in play. The class also spawns shadows from per-type
 * parameters and answers nearest-spline queries from discretized curves.
 */
using UnityEngine;
using System.Collections;
using C5;

[AddComponentMenu("Scripts/Waves/RALSAVO_WavesSequencer")]
public class RALSAVO_WavesSequencer : MonoBehaviour
{
	static private RALSAVO_WavesSequencer _instance = null;
	[SerializeField] private bool _anticipateVortexArrival = true;
	[SerializeField]
	private int _alertWaveNumber;
	/// <summary>
	/// clearFirst_ is false when one wave's splines are announced. It is true when
	/// ValidateExistingWaves sends the merged set of live waves, or when StopWaves sends null.
	/// </summary>
	public delegate void WaveStartedEventHandler(AntaresBezierCurve[] splines_, bool clearFirst_);
	public event WaveStartedEventHandler WaveActivated = delegate {};

	public delegate void WaveAppearedEventHandler();
	public event WaveAppearedEventHandler WaveAppeared = delegate {};

    public Wave[] _waves;
    RALSAVO_EnemyParameters[] _shadowParameters;
	bool _isLaunched = false;
	bool _endOfWaves = false;
	/// <summary>
	/// Scratch flags indexed by wave, refilled by ValidateExistingWaves. True means no enemy in the
	/// level manager's list carries that wave ID.
	/// </summary>
	bool[] _wavesWithoutShadow;
    uint _waveCounter = 0;
	float _sequencerElapsedTime;
	/// <summary>
	/// Derived from the current vortex's open time. It is positive when the vortex still has to
	/// open and negative when it is asked to open or already open.
	/// </summary>
	float _vortexDelay;
	bool _showPathesCondition;
	AntaresBezierCurve[] _curvesTab;
	UnitySteer.Vector3Pathway[] _vectorPaths;
	UIProgressBar _progressBar;
	bool _condTime = true;
	bool _condKill = true;
	bool _stop;
	float _progressValue;
	/// <summary>
	/// The share of the progress bar each wave adds once it spawns its first shadow: 1 / wave
	/// count, so 4 waves give 0.25 each.
	/// </summary>
	float _progressStep;

	static public RALSAVO_WavesSequencer Instance
	{
		get { return _instance; }
	}

	public bool Stop
	{
		get { return _stop; }
		// Passes the flag on to Active waves only. The Start loop and StartWaveCoroutine also poll
		// _stop and wait while it is true.
		set
		{
			_stop = value;
			foreach(Wave wave in _waves)
			{
				if(wave.State == Wave.WaveState.Active)
				{
					wave.wave.Stop = value;
				}
			}
		}

	}
	
	public float ElapsedTime
	{
		get { return _sequencerElapsedTime; }
	}

	public RALSAVO_Vortex CurrentActiveVortex
	{
		get;
		set;
	}

	public bool EndOfWaves
	{
		get { return _endOfWaves; }
	}

	public RALSAVO_ShadowUnitsWave CurrentWave
	{
		get
		{
			// While a boss instance exists, its wave takes precedence over the sequencer's own
			// list.
			if(null != RALSAVO_BasicBoss.Instance)
				return RALSAVO_BasicBoss.Instance.CurrentWave;
			return _waves[_waveCounter].wave;
		}
	}

	public uint WaveCounter
	{
		get
		{
			return _waveCounter;
		}
	}
	
	void Awake()
	{
		_instance = this;
		_wavesWithoutShadow = new bool[_waves.Length];
		_progressStep = 1f / _waves.Length;
	
		//Recuperation du tableau de parametres des ennemis
		RALSAVO_EnemyParamsContainer paramsContainer = (RALSAVO_EnemyParamsContainer) FindObjectOfType(typeof(RALSAVO_EnemyParamsContainer));
		if( paramsContainer == null )
		  Debug.LogWarning("Aucun RALSAVO_EnemyParamsContainer prÃ©sent dans la scÃ¨ne !" );
		    
    	_shadowParameters = paramsContainer.Params;
    	
    	_curvesTab = (AntaresBezierCurve[]) FindObjectsOfType(typeof(AntaresBezierCurve));
    	CurrentActiveVortex = null;
    	
    	// Turns every bezier curve found in the scene into a pathway once, for later nearest-point
    	// queries.
    	DiscretizeSplines();
	}
	
	public IEnumerator Start()
	{
	    _waveCounter = 0;
	    _isLaunched = false;
		_progressBar = RALSAVO_LevelManager.Instance.ProgressionGaugePanel.GetComponentInChildren<UIProgressBar>();
		
	    while( !_isLaunched )
	        yield return null;
		
	    _sequencerElapsedTime = 0;
		StartCoroutine(ProgressBarCoroutine());
	    while( _waveCounter < _waves.Length )
	    {
			_waves[_waveCounter].wave.Id = _waveCounter;
			_vortexDelay = 0;
			
			//calcul du court circuit du temps pour la vague 
			//on prend en compte le temps de deplacement du vortex et celui necessaire Ã  l'ouverture
			
			RALSAVO_Vortex currVortex = _waves[_waveCounter].wave.Vortex;
			while(_stop)
			{
				yield return null;
			}
			
			// For example, an OpenTime of 2 gives a _vortexDelay of 2 for a closed vortex that has
			// not been asked to open, and -2 otherwise.
			if( !currVortex.AskedToOpen && !currVortex.Opened )
			    _vortexDelay = currVortex.OpenTime;
			else
			    _vortexDelay = -currVortex.OpenTime;
			
		    //coroutine d'attente
		    yield return StartCoroutine(WaitForNextWaveCoroutine());

			// Started without waiting, so the path display counts down alongside the vortex
			// opening and wave launch below.
			StartCoroutine( StartShowPathesCoroutine(_waves[_waveCounter], currVortex.ArrivalDuration));

			_waves[_waveCounter].State = Wave.WaveState.WaitingForVortex;

		  //coroutine de lancement de vague
  			yield return StartCoroutine(StartWaveCoroutine(_waves[_waveCounter]));
			Debug.Log("### START WAVE NUM " + _waveCounter + " ###");
		    _waveCounter++;
	    }
	    
	    // Leaves the counter on the last wave index, so CurrentWave and the loops bounded by <=
	    // _waveCounter stay inside the array.
	    _waveCounter --;
	}
	
	IEnumerator WaitForNextWaveCoroutine()
	{
		// Both flags start true so an unused condition never blocks. Each checker sets its flag
		// false, then true again once its condition is met.
		_condTime = true;
		_condKill = true;
		
	    if( _waves[_waveCounter].timeCondition )
	        StartCoroutine( CheckTimeCoroutine() );
	        
	    if( _waves[_waveCounter].killCondition )
	        StartCoroutine( CheckKillCoroutine() );
	
	    while( !_condTime || !_condKill )
	        yield return null;
	}

	IEnumerator CheckTimeCoroutine()
	{
		_condTime = false;
		// With anticipation, the wait shrinks by _vortexDelay and is clamped at zero. With
		// startTime 10, a delay of 3 waits 7 seconds and a delay of -3 waits 13.
		if( _anticipateVortexArrival )
		    yield return new WaitForSeconds( Mathf.Max(_waves[_waveCounter].startTime - _vortexDelay, 0 ) );
		else
		    yield return new WaitForSeconds( _waves[_waveCounter].startTime );
		_condTime = true;
	}

	IEnumerator CheckKillCoroutine()
	{
		_condKill = false;
		if( _waveCounter <= 0 )
			yield break;
		
		while( !CheckNoMoreShadows() )
		    yield return null;
		 
		_condKill = true;
	}
	
	bool CheckNoMoreShadows()
	{
	    // Only waves before the current one are checked. Any of them that is WaitingForVortex,
	    // Active or Ended still counts as having shadows.
	    for( int iWaveIndex = 0 ; iWaveIndex < _waveCounter ; ++iWaveIndex )
	    {
	        if( _waves[iWaveIndex].State != Wave.WaveState.Inactive &&
	            _waves[iWaveIndex].State != Wave.WaveState.Dead )
	            return false;
	    }
	    return true;
	}

	IEnumerator StartShowPathesCoroutine(Wave wave_, float vortexArrival_)
	{
		// Five seconds minus the vortex arrival duration plus _vortexDelay. An arrival of 2 and a
		// delay of 1 give 3 + 1 = 4 seconds. A result at or below zero fires the events without
		// yielding.
		float delay = 5f - vortexArrival_ + _vortexDelay;
	    while( delay > 0f )
		{
			delay -= Time.deltaTime;
			yield return null;
		}
		
		WaveAppeared();
		LaunchEventWaveActivated(wave_.wave.Splines, false);
	}

	public void LaunchEventWaveActivated(AntaresBezierCurve[] splines_, bool clearFirst_)
	{
		WaveActivated(splines_, clearFirst_);
	}

	IEnumerator StartWaveCoroutine(Wave wave_)
	{
		// When Open returns false, the optional alert is shown and, with anticipation on, the
		// launch waits _vortexDelay seconds.
		if( !wave_.wave.Vortex.Open() )
		{
			Debug.Log(Time.realtimeSinceStartup + " | Attente d'ouverture de Vortex pour la vague : " + wave_.wave);
			if( wave_.alertOnNewVortex )
				CYREVIO_Mgr.Alert.Show("TUTO_ID061", 2f, 1);

			if( _anticipateVortexArrival )
		        yield return new WaitForSeconds(_vortexDelay);
		}
		
		CurrentActiveVortex = wave_.wave.Vortex;
        while(_stop)
            yield return null;
		
		StartCoroutine(WaitForfirstSpawnCoroutine(wave_.wave));
		// _alertWaveNumber is compared with the zero-based counter, so a value of 4 triggers the
		// alert on the fifth wave.
		if( _waveCounter == _alertWaveNumber )
			StartCoroutine(AlertLastWaveCoroutine());

		wave_.wave.Launch();
		wave_.State = Wave.WaveState.Active;
	}

	IEnumerator AlertLastWaveCoroutine()
	{
		// Time-scale toggling is disabled for two seconds around the alert. The alert text appears
		// only when no bonus level instance exists.
		yield return new WaitForSeconds(2);
		if( RALSAVO_ToggleTimeScale.Instance )
			RALSAVO_ToggleTimeScale.Instance.Enable = false;

		if( !RALSAVO_LevelBonus.Instance )
			CYREVIO_Mgr.Alert.Show("TUTO_ID059", 2, 0);

		yield return new WaitForSeconds(2);
		if( RALSAVO_ToggleTimeScale.Instance )
			RALSAVO_ToggleTimeScale.Instance.Enable = true;
	}

	IEnumerator WaitForfirstSpawnCoroutine(RALSAVO_ShadowUnitsWave ralsavoWave_)
	{
		while(!ralsavoWave_.HasSpawnedItsFirstShadow)
			yield return null;

		// Raises the bar's target only while the progression gauge is active. ProgressBarCoroutine
		// moves the bar toward that target.
		if( RALSAVO_LevelManager.Instance.ProgressionGaugePanel.gameObject.active )
			_progressValue += _progressStep;
	}

	IEnumerator ProgressBarCoroutine()
	{
		if(!_progressBar)
			yield break;

		while(_progressBar.Value < 1f)
		{
			// Adds half the fixed time step each frame, capped at _progressValue, so a 0.02 step
			// adds 0.01 per frame. The loop ends only once the bar reaches 1.
			_progressBar.Value += Time.fixedDeltaTime * 0.5f;
			if(_progressBar.Value > _progressValue)
				_progressBar.Value = _progressValue;

			yield return null;
		}
	}

	void Update()
	{
		_sequencerElapsedTime += Time.deltaTime;
	}

	public void Launch()
	{
	    _isLaunched = true;
	}
	
	public RALSAVO_EnemyParameters GetProperties(TypeOfShadow type_)
	{
	    // The array is indexed by the enum's integer value, so the container's order must follow
	    // TypeOfShadow.
	    return _shadowParameters[(int)type_];
	}
	
	public void EndOfWave(uint waveIdx_)
	{
		// A report for the last index or beyond sets _endOfWaves instead of marking that wave
		// Ended.
		if( waveIdx_ >= _waves.Length - 1 )
		{
			_endOfWaves = true;
			return ;
		}

		_waves[waveIdx_].State = Wave.WaveState.Ended;
	}

	public RALSAVO_BasicShadow CreateShadow(TypeOfShadow type_, int level_, Vector3 pos_, Quaternion rot_, uint id_, float splineCustomValue_, bool withPop_)
	{
	    RALSAVO_EnemyParameters shadowsProperties = GetProperties(type_);
	    RALSAVO_BasicShadow shadow = (RALSAVO_BasicShadow) Instantiate(shadowsProperties.Prefab, pos_, rot_);
	    shadow.LevelProperties = shadowsProperties.GetLevelProperties(level_);
	    shadow.Parameters = shadowsProperties;
	    shadow.Level = level_;
	    shadow.WaveId = id_;
		shadow.SplineCustomValue = splineCustomValue_;

		if( withPop_ )
		    StartCoroutine(PlayPopFxAndSound(shadow, id_));
	    return shadow;
	}

    public IEnumerator PlayPopFxAndSound(RALSAVO_BasicShadow shadow_, uint waveId_)
    {
        // With a boss present, the effect comes from the boss's current wave vortex rather than
        // the vortex of the wave at waveId_.
        if( RALSAVO_BasicBoss.Instance != null )
            yield return StartCoroutine( CurrentWave.Vortex.PlayApparitionFX() );
        else
            yield return StartCoroutine( _waves[waveId_].wave.Vortex.PlayApparitionFX() );
       
        shadow_.PlayPopSound();
    }

	public void ValidateExistingWaves()
	{
		System.Collections.Generic.List<AntaresBezierCurve> splines = new System.Collections.Generic.List<AntaresBezierCurve>();
		bool forceUpdatePathes = false;

		if(_wavesWithoutShadow == null)
			return;

		if(_wavesWithoutShadow.Length == 0)
			return;

		// Marks every wave as shadowless, then clears the flag for each wave ID carried by a live
		// enemy.
		for(int i = 0; i < _wavesWithoutShadow.Length; i++)
			_wavesWithoutShadow[i] = true;

		foreach(RALSAVO_BasicShadow shadow in RALSAVO_LevelManager.Instance.EnemiesList)
		{
			_wavesWithoutShadow[shadow.WaveId] = false;
		}
		
		// On teste les vagues qui viennent de finir si elles ne sont pas encore enlevÃ©es. 
		for(int i = 0; i <= _waveCounter; i++)
		{
			// A wave that has ended and has no enemies left becomes Dead, optionally closing its
			// vortex and clearing the active vortex.
			if(_waves[i].State == Wave.WaveState.Ended && _wavesWithoutShadow[i])
			{
				forceUpdatePathes = true;
				_waves[i].State = Wave.WaveState.Dead;
				if(_waves[i].desactivateVortexAtEnd && _waves[i].wave.Vortex)
				{
					_waves[i].wave.Vortex.Close();
					CurrentActiveVortex = null;
				}
			}
		}
		
		// Si elles le sont, on force les nouvelles vagues Ã  participer. 
		if(forceUpdatePathes)
		{
			for( int iWaveIndex = 0 ; iWaveIndex <= _waveCounter ; ++iWaveIndex )
			{
				if( _waves[iWaveIndex].State == Wave.WaveState.Active 
				    || _waves[iWaveIndex].State == Wave.WaveState.WaitingForVortex
				    || ( _waves[iWaveIndex].State == Wave.WaveState.Ended && !_wavesWithoutShadow[iWaveIndex] ) )
				{
					foreach(AntaresBezierCurve spline in _waves[iWaveIndex].wave.Splines)
					{
						Debug.Log(spline);
						
						if(!splines.Contains(spline))
							splines.Add(spline);
					}
				}
			}
			WaveActivated(splines.ToArray(), true);
		}
		
	}

	private void DiscretizeSplines()
	{
		_vectorPaths = new UnitySteer.Vector3Pathway[_curvesTab.Length];
		for(int i = 0; i < _curvesTab.Length; i++)
		{
            Vector3[] pointsArray = _curvesTab[i].GetCurvePoints();
            
			IList<Vector3> vecList = new ArrayList<Vector3>();
			vecList.AddAll(pointsArray);

            // Each pathway sits at the same index as its source curve in _curvesTab.
            _vectorPaths[i] = new UnitySteer.Vector3Pathway( vecList, 1, false );
		}
	}

	public Vector3 ComputeNearestSplinePositionFrom(Vector3 refPos_)
	{
		IList<Vector3> vecList = new ArrayList<Vector3>();
		// Takes the nearest point on each pathway, then keeps the one closest to refPos_. Squared
		// distances are compared, which keeps the ordering without a square root.
		for(int i = 0; i < _vectorPaths.Length; i++)
		{
			vecList.Add(_vectorPaths[i].GetNearestCurvePoint(refPos_));
		}

		int posNb = vecList.Count;
		float refDist = 100000;
		int index = -1;
		for(int i = 0; i < posNb; i++)
		{
			Vector3 dir = refPos_ - vecList[i];
			float sqrDist = Vector3.SqrMagnitude(dir);
			if(sqrDist < refDist)
			{
				refDist = sqrDist;
				index = i;
			}
		}
		return vecList[index];
	}

	public Vector3 GetNearestSplinePositionFrom(Vector3 refPos_)
	{
		if(null != RALSAVO_BasicBoss.Instance)
			return RALSAVO_BasicBoss.Instance.GetNearestSplinePositionFrom(refPos_);
		return ComputeNearestSplinePositionFrom(refPos_);
	}

	public IEnumerator LaunchFirstVortex(float delay_)
	{
		if( _waves.Length <= 0 )
			yield break;

		yield return new WaitForSeconds(delay_);
		// Opens the first wave's vortex after delay_ seconds and records it as the active vortex.
		_waves[0].wave.Vortex.Open();
		CurrentActiveVortex = _waves[0].wave.Vortex;
	}

	public IEnumerator ShowFirstPathes(float delay_)
	{
		if( _waves.Length <= 0 )
			yield break;

		yield return new WaitForSeconds(delay_);
		LaunchEventWaveActivated(_waves[0].wave.Splines, false);
	}

	public void StopWaves()
	{
		Stop = true;
		// Stop is set first so active waves halt. Then every coroutine on this sequencer is
		// stopped, and listeners receive null with clearFirst_ true.
		StopAllCoroutines();
		WaveActivated(null, true);
	}

	public bool IsWaveStarted(int waveId_)
	{
		return _waves[waveId_].State == Wave.WaveState.Active; 
	}

	[System.Serializable]
    public class Wave
    {
        public RALSAVO_ShadowUnitsWave wave;
        public bool timeCondition = true;
		public bool killCondition;
		public float startTime;
		public bool desactivateVortexAtEnd;
		public bool alertOnPathChanged;
		public bool alertOnNewVortex;
		private WaveState _state = WaveState.Inactive;

		public WaveState State
		{
			get { return _state; }
			set { _state = value; }
		}

		public enum WaveState
		{
			Inactive,
			WaitingForVortex,
			Active,
			Ended,
			Dead
		}
    }
}
