/*
 * First boss. It plays the shadow-unit waves in _waves in sequence and interleaves breath attacks
 * and speeches. LaunchCoroutine waits for Launch, then moves WaveCounter through the waves as each
 * wave is cleared. The Life setter jumps the counter forward and requests a speech each time life
 * drops past 75, 50 or 25 percent. Update starts the speech or breath coroutine only while the
 * state is IDLE, and breathing holds back new waves. Animations are driven with SendMessage to a
 * sibling component that exposes SetAnimation, SetQueueAnimation and PauseAnimation, as
 * CYREVIO_BasicAnimation does.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Shadows/RALSAVO_Boss_01")]
public class RALSAVO_Boss_01 : RALSAVO_BasicBoss
{
	/// <summary>
	/// startTime is only read for the first entry. A looping entry is relaunched as a fresh copy
	/// each time it is cleared, while a non-looping entry advances the counter.
	/// </summary>
	[System.Serializable]
	public class Wave
	{
		public RALSAVO_ShadowUnitsWave wave = null;
		public float startTime = 0;
		public bool isLooping = true;
	}
	
	[System.Serializable]
	public class TransformArray
	{
		/// <summary>
		/// One set of lightning strike points; a breath picks one set at random.
		/// </summary>
		public Transform[] transforms = null;
	}
	
	private enum States
	{
		IDLE,
		BREATH,
		SPEAK
	}
	
	private uint _waveCounter = 0;
	private RALSAVO_Boss_01.States _state = RALSAVO_Boss_01.States.IDLE;
	private bool _breathing = false;
	private bool _endOfWaves = false;
	private int _lastNbshadows = 0;
	private int _nbKilledShadowsInWave = 0;
	private int _nbKilledShadowsAtWaveStart = 0;
	/// <summary>
	/// Starts at 1 so the "wave cleared" test (kills &gt;= size) cannot pass before the first wave
	/// sets its real size.
	/// </summary>
	private int _nbShadowsInWave = 1;
	
	private GameObject[] _boss01TorusFX = null;
	private GameObject _boss01DischargeFX = null;
	private GameObject[] _boss01LightingDownFX = null;
	/// <summary>
	/// Added to the bone's world position when the discharge effect is placed.
	/// </summary>
	private Vector3 _offsetDummy07 = new Vector3(-0.4688785f, 0, 0);
	
	private bool _readyToSpeech = false;
	private bool _readyToBreath = false;
	private float _oldLifePercent = 0;
	private bool _startNextWave = true;
	
	

	[SerializeField] private float _breathingDuration = 3.0f;
	[SerializeField] private float _breathingStunDuration = 20.0f;
	[SerializeField] private float _breathingStunRangeCoeff = 0.5f;
	[SerializeField] private int _breathingTickDamage = 5;
	[SerializeField] private float _breathingTickDelay = 3.0f;
	[SerializeField] private float _lightningInterval = 0.25f;
	[SerializeField] private float _lightningShowingDelay = 0.5f;
	
	[SerializeField] private Wave[] _waves = null;
	[SerializeField] private GameObject _boss01TorusFXPrefab = null;
	[SerializeField] private GameObject _boss01DischargeFXPrefab = null;
	[SerializeField] private GameObject _boss01LightingDownFXPrefab = null;
	[SerializeField] private Transform[] _bonesTorus = null;
	[SerializeField] private Transform _boneDummy07 = null;
	[SerializeField] private AudioClip _breathClip = null;
	[SerializeField] private AudioClip _thunderClip = null;
	[SerializeField] private TransformArray[] _lightingDownTransforms = null;
	/// <summary>
	/// Indexed by _nbSpeeches, which stops at 3, so four entries cover every index Update reads.
	/// </summary>
	[SerializeField] private int[] _nbKillsBetweenBreathes = new int[4];

	public override int Life
	{
		get
		{
			return base.Life;
		}
		set
		{
			base.Life = value;
			_oldLifePercent  = _lifePercent;
			_lifePercent = (float)value/_initialLife;
			
			if (value > 0)
			{
				if (_endOfWaves)
					return;
				
				// Each threshold fires once, when it is crossed downward: with 2000 initial life,
				// a drop from 1600 (0.8) to 1400 (0.7) crosses 0.75. A hit that crosses two
				// thresholds at once still fires only once.
				if ((_oldLifePercent > 0.75f && _lifePercent <= 0.75f) ||
				    (_oldLifePercent > 0.50f && _lifePercent <= 0.50f) ||
				    (_oldLifePercent > 0.25f && _lifePercent <= 0.25f) )
				    
				{
					_readyToSpeech = true;
					// Moves to the next even index above the current one: 0 and 1 go to 2, and 2
					// and 3 go to 4. The result can pass _waves.Length, which LaunchCoroutine
					// checks before indexing.
					if (WaveCounter % 2 == 0)
					{
						WaveCounter += 2;
					}
					else 
					{
						WaveCounter += 1;
					}
					
					Debug.Log("WaveCounter : " + WaveCounter);
					
					// Stopping the current wave makes LaunchCoroutine launch the wave at the new
					// index.
					_currentWave.Stop = true;
					_nbKilledShadowsInWave = 0;
				}
				
			}
		}
	}
	
	
	private uint WaveCounter 
	{ 
		get
		{
			return _waveCounter;
		}
		set
		{
			_waveCounter = value;
			// Every assignment, including the increment in LaunchCoroutine, asks for the wave at
			// the new index to be launched.
			_startNextWave = true;
		}
	}
	
	// Use this for initialization
	protected override void Awake ()
	{
		base.Awake();
		_state = RALSAVO_Boss_01.States.IDLE;
		_lifePercent = 1.0f;
		// _waves must contain at least one entry.
		_currentWave = _waves[0].wave;
		if (_boss01TorusFXPrefab)
		{
			_boss01TorusFX = new GameObject[_bonesTorus.Length];
			for (int i = 0; i<_bonesTorus.Length; i++)
			{
				_boss01TorusFX[i] = (GameObject)Instantiate(_boss01TorusFXPrefab, _bonesTorus[i].position, _bonesTorus[i].rotation);
				_boss01TorusFX[i].transform.parent = _bonesTorus[i];
			}
		}

        if (_boss01DischargeFXPrefab)
        {
            _boss01DischargeFX = (GameObject)Instantiate(_boss01DischargeFXPrefab,
                                            _boneDummy07.position + _offsetDummy07, _boneDummy07.rotation);
            _boss01DischargeFX.transform.parent = _boneDummy07;
            // The discharge animation is frozen at speed 0 until BreathCoroutine sets it to 1.
            _boss01DischargeFX.animation["BOSS_01_DISCHARGE"].speed = 0;
            _boss01DischargeFX.animation["BOSS_01_DISCHARGE"].wrapMode = WrapMode.Once;
        }

		if (_boss01LightingDownFXPrefab)
		{
			// The pool is sized to the longest transform set, so any set picked in BreathCoroutine
			// fits its indices.
			int maxTransform = 0;
			foreach (TransformArray t in _lightingDownTransforms)
			{
				maxTransform = Mathf.Max(maxTransform, t.transforms.Length);
			}
			_boss01LightingDownFX = new GameObject[maxTransform];
			
			for (int i = 0; i < maxTransform; i++)
			{
				// Pooled strikes wait inactive at _outOfSpace until LaunchLightningCoroutine moves
				// and shows them.
				_boss01LightingDownFX[i] = (GameObject)Instantiate(_boss01LightingDownFXPrefab, _outOfSpace, Quaternion.identity);
				_boss01LightingDownFX[i].SetActiveRecursively(false);
			}
			
			
		}
	}
	
	protected override void Start()
	{
		base.Start();

		StartCoroutine(LaunchCoroutine());

		// Sets up the entrance clip with idle queued behind it, then freezes both until
		// SpawnCoroutine unpauses them.
		SendMessage("SetAnimation", "out");
		SendMessage("SetQueueAnimation", "idle");
		SendMessage("PauseAnimation", true);


	}
	
	public override IEnumerator IntroCoroutine()
	{
        yield return new WaitForSeconds(1.0f);
        yield return StartCoroutine(base.IntroCoroutine());
	}
	
	public override IEnumerator SpawnCoroutine(float delay_)
	{
		yield return StartCoroutine(base.SpawnCoroutine(delay_));
		CurrentActiveVortex = _waves[0].wave.Vortex;
		
		_waves[0].wave.Vortex.Open();
		
		// The animation resumes two seconds before the vortex's arrival duration ends, and the
		// first wave's splines are activated 5 seconds after that.
		yield return new WaitForSeconds(_waves[0].wave.Vortex.ArrivalDuration - 2.0f);

        CYREVIO_Mgr.Sound.Play(_outClip, _audio1);
		
		SendMessage("PauseAnimation", false);

        yield return new WaitForSeconds(5);

		RALSAVO_WavesSequencer.Instance.LaunchEventWaveActivated(_waves[0].wave.Splines, false);
	}
	
	public override void Update()
	{
		// Once killed, even the base update stops.
		if(_killed)
			return;
		
		base.Update();
		// A breath becomes due once the level's kill count rises by the threshold for the current
		// speech count since the last breath; with a threshold of 10, the tenth kill after a
		// breath sets the flag.
		if (RALSAVO_LevelManager.Instance.NbKilledShadows - _lastNbshadows >= _nbKillsBetweenBreathes[_nbSpeeches])
		{
			_readyToBreath = true;
		}
		
		if (_state == States.IDLE)
		{
			// A speech takes priority over a breath, and the IDLE check keeps the two coroutines
			// from overlapping.
			if (_readyToSpeech)
			{
				StartCoroutine(SpeechCoroutine());
			}
			else if (_readyToBreath)
			{
				StartCoroutine(BreathCoroutine());
			}
		}
		
		// Derived every frame from the level-wide kill total and the baseline stored at wave
		// launch.
		_nbKilledShadowsInWave = RALSAVO_LevelManager.Instance.NbKilledShadows - _nbKilledShadowsAtWaveStart;
	}
	
	protected IEnumerator LaunchCoroutine()
	{
		// Polls once per frame until Launch is called.
		while (!_isLaunched)
		{
			yield return null;
		}
		yield return new WaitForSeconds(_waves[0].startTime);
		
		while (WaveCounter < _waves.Length)
		{
			yield return null;
			if (WaveCounter >= _waves.Length)
				break;
			
			// A wave counts as cleared when kills since its launch reach its enemy count and no
			// launch is already pending.
			if (!_startNextWave && _nbKilledShadowsInWave >= _nbShadowsInWave)
			{
				if (!_waves[WaveCounter].isLooping)
				{
					WaveCounter++;
				}
				else
				{
					_startNextWave = true;
				}
			}
			
			if (WaveCounter >= _waves.Length)
				break;
			
			// While breathing, no wave is launched, but the counter checks above still run.
			if (_breathing)
				continue;
			
			// The Stop flag, set by the Life setter, also triggers a launch.
			if (_startNextWave || _currentWave.Stop)
			{
				// The counter may have jumped in Life; it is below _waves.Length here.
				if (_waves[WaveCounter].isLooping)
				{
					Debug.Log("Launch Loop Wave");
					// Looping waves run as a new self-destroying copy each time, so the template
					// object is reused; non-looping waves launch the scene object directly.
					_currentWave = (RALSAVO_ShadowUnitsWave)Instantiate(_waves[WaveCounter].wave);
					_currentWave.AutoDestroy = true;
					
				}
				else
				{
					Debug.Log("Launch Normal Wave");
					_currentWave = _waves[WaveCounter].wave;
				}
				
				_currentWave.Launch();
				_nbKilledShadowsInWave = 0;
				_nbShadowsInWave = _currentWave._enemies.Length;
				
				// Baseline for _nbKilledShadowsInWave, which Update recomputes.
				_nbKilledShadowsAtWaveStart = RALSAVO_LevelManager.Instance.NbKilledShadows;
				_startNextWave = false;
			}
			
			
		}
		// From here on, life thresholds no longer skip waves.
		_endOfWaves = true;
	}
	
	protected IEnumerator BreathCoroutine()
	{
		 _state = States.BREATH;
		_readyToBreath = false;
		_breathing = true;
		// Resets the baseline that Update uses to schedule the next breath.
		_lastNbshadows = RALSAVO_LevelManager.Instance.NbKilledShadows;
		CYREVIO_Mgr.Sound.Play(_breathClip, _audio1);

		SendMessage("SetAnimation", "breath");
		SendMessage("SetQueueAnimation", "idle");
		
		foreach (GameObject torus in _boss01TorusFX)
		{
			torus.SendMessage("SetAnimation", "BOSS_01_TORUS_CHARGE_DISCHARGE");
		}
		
		if (_boss01DischargeFX)
		{
			
			_boss01DischargeFX.animation["BOSS_01_DISCHARGE"].speed = 1.0f;
			_boss01DischargeFX.animation.Play();
			
		}
		
		yield return new WaitForSeconds(_breathingDuration);
		
		
		foreach (GameObject torus in _boss01TorusFX)
		{
			torus.SendMessage("SetAnimation", "BOSS_01_TORUS_LOOP");
		}
		
		if (_boss01LightingDownFXPrefab)
		{
			TransformArray tArray = _lightingDownTransforms[Random.Range(0, _lightingDownTransforms.Length)];
			CYREVIO_Mgr.Sound.Play(_thunderClip, _audio1);
			
			for (int i = 0; i < tArray.transforms.Length; i++)
			{
				// Companions are hit on the third strike, so only when the chosen set has at least
				// three points.
				if (i == 2)
                {
                    
                    ApplyEffectOnCompanions();
				}
					
				StartCoroutine(LaunchLightningCoroutine(i, tArray.transforms[i].position));
				// Strikes are staggered by _lightningInterval, and each hides itself after
				// _lightningShowingDelay.
				yield return new WaitForSeconds(_lightningInterval);
				
				
			}
			
			
		}
		
		
		_breathing = false;
		_state = States.IDLE;
	}
	
	private IEnumerator LaunchLightningCoroutine(int index_, Vector3 position_)
	{ 
		// index_ stays below the pool length because Awake sized the pool to the longest set.
		_boss01LightingDownFX[index_].transform.position = position_;
        _boss01LightingDownFX[index_].SetActiveRecursively(true);
		
		yield return new WaitForSeconds(_lightningShowingDelay);	
		
		_boss01LightingDownFX[index_].SetActiveRecursively(false);
	}
	
	private void ApplyEffectOnCompanions()
	{
		// Iterates a copy of the companions list.
		RALSAVO_BasicCompanion[] companions = RALSAVO_LevelManager.Instance.CompanionsList.ToArray();
		
		// Fog smoothing speeds up to 1 and returns to 0.2 three seconds later.
		VolumeFogEffect.Instance.FogSmoothingSpeed = 1.0f;
		StartCoroutine(RestoreFogSpeedCoroutine());
		RALSAVO_ChallengeManager.Instance.Challenges[13].Progress();
		for (int i = 0; i < companions.Length; i++)
		{	
			// Destroyed companions and those that are building or protected are skipped.
			if (companions[i] && !companions[i].Building && !companions[i].Protected)
			{
				companions[i].ReduceLightZoneBriefly(_breathingStunDuration, _breathingStunRangeCoeff, true);
				companions[i].AddTickDamageBriefly(_breathingStunDuration, _breathingTickDamage, _breathingTickDelay);
			}
		}
	}

    private IEnumerator RestoreFogSpeedCoroutine()
    {
        yield return new WaitForSeconds(3.0f);
        VolumeFogEffect.Instance.FogSmoothingSpeed = 0.2f;
    }
	
	private IEnumerator SpeechCoroutine()
	{
		_state = States.SPEAK;
		_readyToSpeech = false;
		// The time-scale toggle is disabled for the whole subtitle.
		RALSAVO_ToggleTimeScale.Instance.Enable = false;
		if (_nbSpeeches == 0)
		{
			yield return StartCoroutine(CYREVIO_Mgr.Subtitle.PlaySimpleCoroutine("IGC_ID001", 3.0f, true, TypeOfOffset.High));
			_nbSpeeches += 1;
		}
		else if (_nbSpeeches == 1)
		{
			yield return StartCoroutine(CYREVIO_Mgr.Subtitle.PlaySimpleCoroutine("IGC_ID002", 3.0f, true, TypeOfOffset.High));
			_nbSpeeches += 1;
		}
		else if (_nbSpeeches == 2)
		{
			yield return StartCoroutine(CYREVIO_Mgr.Subtitle.PlaySimpleCoroutine("IGC_ID003", 3.0f, true, TypeOfOffset.High));
			_nbSpeeches += 1;
		}
		
		RALSAVO_ToggleTimeScale.Instance.Enable = true;
		_state = States.IDLE;
		
	}
	
	public override void Kill()
	{
        if (CYREVIO_Mgr.Profile.GetCurrentLevelState() == LevelState.Accessible)
        {
            // When the level state is Accessible, the three companion levels are set to 1.
            CYREVIO_Mgr.Profile.CompanionsLvl[(int)TypeOfCompanion.Taupe] = 1;
            CYREVIO_Mgr.Profile.CompanionsLvl[(int)TypeOfCompanion.Doc] = 1;
            CYREVIO_Mgr.Profile.CompanionsLvl[(int)TypeOfCompanion.Sonar] = 1;
        }

		_killed = true;
		
		RALSAVO_LevelManager.Instance.Next();
		_currentWave.Stop = true;
		_currentWave.StopAllCoroutines();
		// This also ends LaunchCoroutine and any breath or speech in progress.
		StopAllCoroutines();
		
	}
	
	public override void Stop()
	{
		StopFX();
		
		// Unlike Kill, Stop accepts a missing current wave.
		if (_currentWave)
		{
			_currentWave.Stop = true;
			_currentWave.StopAllCoroutines();
		}
		
		StopAllCoroutines();
		
	}
	
	public override void StartDeath()
	{
		base.StartDeath();
		
		StopFX();
		
		SendMessage("SetAnimation", "death");
	}
	
	
	private void StopFX()
	{
		foreach (GameObject lightning in _boss01LightingDownFX)
		{
			lightning.SetActiveRecursively(false);
		}
		
		if (_boss01DischargeFX)
		{
			_boss01DischargeFX.animation.Stop();
		}
		
		foreach (GameObject torus in _boss01TorusFX)
		{
			torus.SendMessage("SetAnimation", "BOSS_01_TORUS_LOOP");
		}
	}
	

}
