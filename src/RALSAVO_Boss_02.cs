/*
 * Runs a boss that grows through stages as it loses life, sends waves of shadow units out of
 * vortices, and teleports between vortices after enough kills. LaunchCoroutine spawns waves from
 * _waves at the index held by WaveCounter, whose setter flags the next launch. Update counts kills
 * against saved snapshots and starts SpeechCoroutine once the Life setter crosses a stage
 * threshold, or Teleport once the kill threshold is met. Teleport chains coroutines, timed on
 * animation clip lengths, that free grid tiles, move the boss, kill nearby companions, take tiles
 * again and return to IDLE. Animation events deal the arm impacts, and Stop and StartDeath end the
 * cycle.
 */
#region Using Statements
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
#endregion

[AddComponentMenu("Scripts/Shadows/RALSAVO_Boss_02")]
public class RALSAVO_Boss_02 : RALSAVO_BasicBoss
{
	#region Fields
	[SerializeField]
	private float _impactRadius;

	[SerializeField]
	private int _teleportImpactDamages;
	[SerializeField]
	private int _deathImpactDamages;

	[SerializeField]
	private Transform _leftArm;

	[SerializeField]
	private Transform _rightArm;

	[SerializeField]
	private Transform _leftArmEnd;

	[SerializeField]
	private Transform _rightArmEnd;

	[SerializeField]
	private GameObject _punchFXPrefab;

	[SerializeField]
	private GameObject _eyesProjectors;
	[SerializeField]
	private Color _eyesProjectorsMinColor;
	[SerializeField]
	private Color _eyesProjectorsMaxColor;
	[SerializeField]
	private Color _bodyMainColorMinColor;
	[SerializeField]
	private Color _bodyMainColorMaxColor;
	[SerializeField]
	private Color _bodySpecColorMinColor;
	[SerializeField]
	private Color _bodySpecColorMaxColor;
	[SerializeField]
	private Color _bodyEmissiveColorMinColor;
	[SerializeField]
	private Color _bodyEmissiveColorMaxColor;

	/// <summary>
	/// Each entry pairs a vortex with the splines its waves follow and the Euler rotation the boss
	/// takes when it teleports there.
	/// </summary>
	[SerializeField]
	private VortexInfo[] _vortexInfos;

	[SerializeField]
	private Wave[] _waves;
	private bool _teleporting = false;
	/// <summary>
	/// Index into _waves; read and write it through WaveCounter so the clamp and the launch flag
	/// are applied.
	/// </summary>
	private uint _waveCounter;
	[SerializeField]
	private Transform _leftCone;
	[SerializeField]
	private Transform _rightCone;
	/// <summary>
	/// Index into _stages for the current stage; SpeechCoroutine increments it before it reads the
	/// new scale.
	/// </summary>
	private int _stageCounter;
	#endregion
	private int _layer;
	private SkinnedMeshRenderer _skinnedMeshRenderer;
	private MeshRenderer[] _eyesProjectorsMeshRenderers;
	private GameObject _punchFXLeft;
	private GameObject _punchFXRight;
	/// <summary>
	/// Captured from the left cone only and used for both cones whenever they are scaled.
	/// </summary>
	private Vector3 _normalConeScale;

	[SerializeField]
	private float _zoneBaseRadius = 4.0f;

	[SerializeField]
	private float _handRadius = 1.5f;

	[SerializeField]
	private float _growingDuration = 1.5f;

	[SerializeField]
	private AudioClip _scaleClip;
	[SerializeField]
	private AudioClip _stunClip;
	[SerializeField]
	private AudioClip _fightInClip;
	[SerializeField]
	private AudioClip _fightOutClip;
	[SerializeField]
	private AudioClip _berserkClip;

	[SerializeField]
	private Stage[] _stages = new Stage[4];

	[SerializeField]
	private int _killedShadowsThreshold = 10;
	private int _nbShadowsInWave = 1;
	private int _nbKilledShadows;
	/// <summary>
	/// Manager kill totals saved at wave start and teleport start; Update subtracts them to get
	/// per-wave and per-teleport counts.
	/// </summary>
	private int _nbKilledShadowsAtWaveStart;
	private int _nbKilledShadowsSinceLastTeleport;
	private int _nbKilledShadowsAtTeleportStart;
	/// <summary>
	/// Progress from 0 to 1 of the skin colour blend between the previous stage and the current
	/// one.
	/// </summary>
	private float _colorInterpolation;
	private float _colorRatio;
	private int _vortexNum;

	private bool _endOfWaves = false;
	private bool _readyToSpeech = false;
	private bool _readyToTeleport = false;
	private bool _endOfSpeech = false;
	private bool _stopped = false;
	private bool _startNextWave = true;

	/// <summary>
	/// Pool of vortex indices drawn without replacement by GetRandomVortex.
	/// </summary>
	private List<int> _randomList;

	private States _state;

	#region Accessors

	private uint WaveCounter
	{
		get { return _waveCounter; }
		// Clamps to the last wave, so with 6 waves a value of 7 stores 5. Any assignment, even of
		// the same value, also zeroes the kill count and raises _startNextWave, so LaunchCoroutine
		// spawns _waves[_waveCounter] on its next pass. The log prints the requested value, not
		// the clamped one.
		set
		{
			// Prevent overflow
			if (value >= _waves.Length)
				_waveCounter = (uint)(_waves.Length - 1);
			else
				_waveCounter = value;

			Debug.Log("WaveCounter : " + value);
			_startNextWave = true;
			_nbKilledShadows = 0;
		}
	}

	public override int Life
	{
		get
		{
			return base.Life;
		}

		// Damage is dropped while teleporting or after Stop, so the boss cannot be hurt during the
		// hit, in and out sequence.
		set
		{
			if (_teleporting == false && _stopped == false)
			{
				base.Life = value;
				_lifePercent = (float)value / (float)_initialLife;

				if (value > 0)
				{
					if (_endOfWaves)
						return;

					// Example: _initialLife 1000 and lifeRatio 0.75 trigger at 750 or below.
					// _readyToSpeech stops a retrigger until SpeechCoroutine has moved to the next
					// stage.
					if(value <= _stages[_stageCounter].lifeRatio * _initialLife && !_readyToSpeech)
					{
						// The jump is chosen from the parity of the index alone, not from
						// isLooping: counter 2 becomes 5 and counter 3 becomes 5. Both are subject
						// to the setter's clamp.
						_readyToSpeech = true;
						// Boss Speak and interrupt wave
						if (WaveCounter % 2 == 0)
						{
							// If it's a looping wave, shift to next normal wave
							WaveCounter += 3;
						}
						else
						{
							WaveCounter += 2;
							_currentWave.Stop = true;
						}
					}
				}
				else
					Debug.Log("Boss 02 - Life <= 0");
			}
		}
	}

	#endregion

	#region Initialisation

	protected override void Awake()
	{
		base.Awake();

		_state = States.IDLE;
		_currentWave = _waves[0].wave;

		// Layer used by Impact to recognise companion colliders.
		_layer = LayerMask.NameToLayer("Select");
		_skinnedMeshRenderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		_eyesProjectorsMeshRenderers = _eyesProjectors.GetComponentsInChildren<MeshRenderer>();

		// The cones start hidden and are grown back by ScaleConesCoroutine(true, …) in OnOut.
		_normalConeScale = _leftCone.localScale;
		_leftCone.localScale = Vector3.zero;
		_rightCone.localScale = Vector3.zero;

		// Vortex 0 is left out at first, so the first teleport goes to vortex 1 or 2. After the
		// pool empties it is refilled with all three indices.
		_randomList = new List<int> { 1, 2 };
		_vortexNum = 0;

		transform.localScale = Vector3.one * _stages[0].scale;
	}

	protected override void Start()
	{
		base.Start();

		if (RALSAVO_WilliamLevel.Instance)
			RALSAVO_WilliamLevel.Instance.LookAt(transform.position);

		if (_punchFXPrefab)
		{
			// The FX instances are parked at speed 0 until Impact sets speed 1 and plays them.
			_punchFXLeft = (GameObject)Instantiate(_punchFXPrefab);
			_punchFXLeft.animation["BOSS_2_VFXs"].speed = 0f;
			_punchFXLeft.animation["BOSS_2_VFXs"].wrapMode = WrapMode.Once;

			_punchFXRight = (GameObject)Instantiate(_punchFXPrefab);
			_punchFXRight.animation["BOSS_2_VFXs"].speed = 0f;
			_punchFXRight.animation["BOSS_2_VFXs"].wrapMode = WrapMode.Once;
		}

		StartCoroutine("LaunchCoroutine");

		// The entrance animation is paused here and resumed by SpawnCoroutine when the first
		// wave's vortex arrival is close.
		SendMessage("SetAnimation", "custom_firstout");
		SendMessage("PauseAnimation", true);
		SendMessage("SetQueueAnimation", "idle");

		// Disable vortex audio
		for (int j = 1; j < _vortexInfos.Length; j++)
			_vortexInfos[j].vortex.audio.enabled = false;
	}
	#endregion
	
	#region Updates

	public override void Update()
	{
		// Once stopped, neither kill tracking nor the speech, teleport and colour logic runs
		// again.
		if(_stopped == true)
			return;

		base.Update();

		// Counts are frozen during TELEPORT. Teleport resets the teleport snapshot, and
		// LaunchCoroutine resets the wave snapshot.
		if (_state != States.TELEPORT)
		{
			_nbKilledShadows = RALSAVO_LevelManager.Instance.NbKilledShadows - _nbKilledShadowsAtWaveStart;
			_nbKilledShadowsSinceLastTeleport = RALSAVO_LevelManager.Instance.NbKilledShadows - _nbKilledShadowsAtTeleportStart;
		
			// Example: threshold 10, snapshot 40 and manager total 50 give 10 kills, so a teleport
			// is flagged.
			if(_nbKilledShadowsSinceLastTeleport >= _killedShadowsThreshold)
				_readyToTeleport = true;
		}

		if(_state == States.IDLE)
		{
			// Speech wins over teleport when both are pending. Either one only starts from IDLE,
			// which blocks overlapping sequences.
			if(_readyToSpeech)
				StartCoroutine(SpeechCoroutine());

			else if(_readyToTeleport)
				Teleport();
		}
		else if(_endOfSpeech && _colorInterpolation < 1.0f)
		{
			_colorInterpolation += Time.deltaTime / _growingDuration;
			_colorRatio = Mathf.Lerp(1.0f - _stages[_stageCounter - 1].lifeRatio, 1.0f - _stages[_stageCounter].lifeRatio, _colorInterpolation);
			ColorizeSkin(_colorRatio);
		}
	}

	public override IEnumerator SpawnCoroutine(float delay_)
	{
		yield return StartCoroutine(base.SpawnCoroutine(delay_));

		foreach(VortexInfo vortexInfo in _vortexInfos)
			vortexInfo.vortex.Open();

		// Waves start from vortex 0 until the first teleport changes CurrentActiveVortex.
		CurrentActiveVortex = _vortexInfos[0].vortex;
		RALSAVO_WavesSequencer.Instance.LaunchEventWaveActivated(_waves[0].wave.Splines, true);

		// Resumes the paused entrance animation 2 seconds before the first wave's vortex arrival
		// ends.
		yield return new WaitForSeconds(_waves[0].wave.Vortex.ArrivalDuration - 2f);
		CYREVIO_Mgr.Sound.Play(_outClip, audio);
		SendMessage("PauseAnimation", false);

		yield return new WaitForSeconds(8f);
	}

	protected IEnumerator LaunchCoroutine()
	{
		// _isLaunched is set by the base class; the waves wait for it and then for the first
		// wave's startTime.
		while (_isLaunched == false)
			yield return null;

		yield return new WaitForSeconds(_waves[0].startTime);

		while (WaveCounter < _waves.Length)
		{
			yield return null;

			if(_state != States.TELEPORT)
			{
				// When every unit of the current wave has been killed, a normal wave advances the
				// index and a looping wave is relaunched.
				if(_nbKilledShadows >= _nbShadowsInWave)
				{
					if(!_waves[_waveCounter].isLooping)
					{
						WaveCounter++; // Will trigger start new wave from new stage
					}
					else
					{
						_startNextWave = true; // If it's a loop, launch the same wave
					}
				}

				if (_state != States.TELEPORT)
				{
					// A stopped wave is replaced too, which covers the Life setter stopping a wave
					// and the Stop set in Teleport.
					if (_startNextWave || _currentWave.Stop)
					{
						if (_waves[_waveCounter].isLooping)
						{
							Debug.Log("Launch Loop Wave");
							_currentWave = (RALSAVO_ShadowUnitsWave)Instantiate(_waves[_waveCounter].wave);
							_currentWave.AutoDestroy = true;
						}
						else
						{
							Debug.Log("Launch Normal Wave");
							_currentWave = (RALSAVO_ShadowUnitsWave)Instantiate(_waves[_waveCounter].wave);
							_currentWave.AutoDestroy = true;
						}

						// Uses CurrentActiveVortex and the splines of _vortexNum, so after a
						// teleport waves come from the boss's new vortex.
						_currentWave.LaunchOnSpecificVortexAndSplines(CurrentActiveVortex, _vortexInfos[_vortexNum].splineTab);

						_nbKilledShadows = 0;
						_nbShadowsInWave = _currentWave._enemies.Length;
						// Snapshot for Update, which then counts only kills made after this
						// launch.
						_nbKilledShadowsAtWaveStart = RALSAVO_LevelManager.Instance.NbKilledShadows;
						_startNextWave = false;
					}
				}
			}
		}

		_endOfWaves = true;
	}

	protected IEnumerator SpeechCoroutine()
	{
		_readyToSpeech = false;
		_endOfSpeech = false;
		_state = States.SPEAK;
		_colorInterpolation = 0.0f;
		// The dialogue comes from the stage being left; the increment means the scale below comes
		// from the next stage, so _stages needs an entry past the last threshold that is reached.
		string dial = _stages[_stageCounter].dial;
		_stageCounter++;

		// Pop up
		RALSAVO_ToggleTimeScale.Instance.Enable = false;
		yield return StartCoroutine(CYREVIO_Mgr.Subtitle.PlaySimpleCoroutine(dial, 3f, true, TypeOfOffset.High));
		RALSAVO_ToggleTimeScale.Instance.Enable = true;
		_endOfSpeech = true;

		Vector3 scaleVector = Vector3.one * _stages[_stageCounter].scale;
		iTween.ScaleTo(gameObject, iTween.Hash("scale", scaleVector, "time", _growingDuration, "easetype", iTween.EaseType.easeOutBounce));
		CYREVIO_Mgr.Sound.Play(_scaleClip, _audio1);

		// The grid is recomputed halfway through the growth tween, then the state returns to IDLE
		// so queued teleports can run.
		yield return new WaitForSeconds(_growingDuration * 0.5f);

		GrowingUpdate();

		_state = States.IDLE;
	}
	#endregion

	#region Teleportation

	protected void Teleport()
	{
		_state = States.TELEPORT;
		_readyToTeleport = false;
		_teleporting = true;
		_nbKilledShadows = 0;
		_nbKilledShadowsSinceLastTeleport = 0;
		// New snapshot, so the next teleport needs another _killedShadowsThreshold kills counted
		// from here.
		_nbKilledShadowsAtTeleportStart = RALSAVO_LevelManager.Instance.NbKilledShadows;

		CYREVIO_Mgr.Sound.Play(_stunClip, _audio2);
		SendMessage("SetAnimation", "custom_hit");
		SendMessage("SetQueueAnimation", "custom_in");

		// LaunchCoroutine does not relaunch while the state is TELEPORT; the setter calls below
		// have already flagged the next launch.
		_currentWave.Stop = true;

		// Manage interrupted waves
		if (_waves[_waveCounter].isLooping && _waveCounter > 0)
			WaveCounter--;// Will continue same loop if it was a loop
		else
			WaveCounter = WaveCounter; // For implicit clarity, will create new wave from new stage

		// Both run in parallel: the first plays the in sound just before the hit clip ends, and
		// the second moves the boss after the hit and in clips.
		StartCoroutine(PlayCustomInSoundCoroutine());
		StartCoroutine(EndOfInStateCoroutine());
	}

	protected IEnumerator PlayCustomInSoundCoroutine()
	{
		yield return new WaitForSeconds(animation.GetClip("custom_hit").length - 0.3f);
		CYREVIO_Mgr.Sound.Play(_fightInClip, _audio1);
	}

	public void HitAnimationEvent()
	{
		if (_state == States.DEATH)
			return;

		Debug.Log("<==== Event - Big Hit ====>");
		CYREVIO_CameraTD.Instance.ShakeIntensity = 2.5f;
		StartCoroutine(Shake(1.5f));

		// Integer split across both arms: 25 gives 12 per arm.
		int teleportImpactDamages = _teleportImpactDamages / 2;
		Impact(Arm.Left, teleportImpactDamages);
		Impact(Arm.Right, teleportImpactDamages);

		// The cones shrink while the boss is in its in phase and regrow in OnOut.
		StartCoroutine(ScaleConesCoroutine(false, 2f));
		foreach (RALSAVO_BasicCompanion comp in RALSAVO_LevelManager.Instance.CompanionsList)
			comp.Stun(_stages[_stageCounter].stunDuration);
	}

	public void InAnimationEvent()
	{
	}

	IEnumerator EndOfInStateCoroutine()
	{
		// Each stage of the chain waits on clip lengths less 0.3 s and exits early if the boss has
		// died meanwhile.
		yield return new WaitForSeconds(animation.GetClip("custom_hit").length + animation.GetClip("custom_in").length - 0.3f);

		if (_state == States.DEATH)
			yield break;

		SendMessage("SetAnimation", "custom_out");

		Debug.Log("<==== Event - In ====>");
		// Frees the tiles at the old spot while _tilesList still holds them, before the boss
		// moves.
		OnIn();

		CurrentActiveVortex = GetRandomVortex();
		transform.position = CurrentActiveVortex.transform.position;
		transform.rotation = Quaternion.Euler(_vortexInfos[_vortexNum].rotation);

		// Kill all companions in zoneRadius before widening
		Collider[] colls = Physics.OverlapSphere(transform.position, _stages[_stageCounter].scale * _zoneBaseRadius, 1 << LayerMask.NameToLayer("Select"));
		foreach (Collider coll in colls)
		{
			// Companions on the Select layer are assumed to have a parent carrying
			// RALSAVO_BasicCompanion.
			RALSAVO_BasicCompanion comp = coll.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
			// 10000 is subtracted as a kill, whatever the companion's life.
			comp.Life -= 10000;
		}

		if (RALSAVO_WilliamLevel.Instance)
			RALSAVO_WilliamLevel.Instance.LookAt(transform.position);

		CYREVIO_Mgr.Sound.Play(_fightOutClip, _audio2);

		StartCoroutine(EndOfOutStateCoroutine());
	}

	public void OutAnimationEvent()
	{
	}

	private IEnumerator EndOfOutStateCoroutine()
	{
		// Berserk and then idle are queued to follow custom_out.
		SendMessage("SetQueueAnimation", "custom_berserk");
		SendMessage("SetQueueAnimation", "idle");

		yield return new WaitForSeconds(animation.GetClip("custom_out").length - 0.3f);

		if (_state == States.DEATH)
			yield break;

		Debug.Log("<==== Event - Out ====>");
		ManageGridOccupation();
		OnOut();
		// From here the Life setter accepts damage again.
		_teleporting = false;

		CYREVIO_Mgr.Sound.Play(_berserkClip, _audio1);

		StartCoroutine(EndOfBerserkStateCoroutine());
	}

	private IEnumerator EndOfBerserkStateCoroutine()
	{
		yield return new WaitForSeconds(animation.GetClip("custom_berserk").length - 0.3f);

		if (_state == States.DEATH)
			yield break;

		Debug.Log("<==== Event - Berserk End ====>");
		// Only now can Update start another speech or teleport.
		_state = States.IDLE;
	}

	public void BerserkImpactAnimationEvent(Arm arm_)
	{
		if (_state == States.DEATH)
			return;

		CYREVIO_CameraTD.Instance.ShakeIntensity = 2.0f;
		StartCoroutine(Shake(0.9f));

		// Damage comes from the current stage's berserkImpactDamage.
		Impact(arm_, _stages[_stageCounter].berserkImpactDamage);
	}

	public void BerserkEndAnimationEvent()
	{
	}

	public void DeathImpactAnimationEvent(Arm arm_)
	{
		if (_state == States.DEATH)
			return;

		Impact(arm_, _deathImpactDamages);
	}

	public void FirstOutAnimationEvent()
	{
		ManageGridOccupation();
		OnOut();
	}

	/// <summary>
	/// Places and plays the arm's punch FX, then damages every companion whose collider is on the
	/// Select layer within the stage-scaled radius of the arm, skipping companions that are still
	/// building.
	/// </summary>
	protected void Impact(Arm arm_, int damages_)
	{
		Transform arm = null;
		Vector3 impactPoint = Vector3.zero;
		GameObject punchFx = null;

		switch (arm_)
		{
			case Arm.Left:
				arm = _leftArm;
				impactPoint = _leftArmEnd.position;
				punchFx = _punchFXLeft;
				break;
			
			case Arm.Right:
				arm = _rightArm;
				impactPoint = _rightArmEnd.position;
				punchFx = _punchFXRight;
				break;
		}

		if (punchFx)
		{
			// The FX is dropped to ground level under the arm end.
			impactPoint.y = 0f;
			punchFx.transform.position = impactPoint;

			punchFx.animation["BOSS_2_VFXs"].speed = 1f;
			punchFx.animation.Play();
			// Playback jumps to one second into the clip.
			punchFx.animation["BOSS_2_VFXs"].time = 1f;
		}

		// Example: stage scale 2 and _impactRadius 3 give a 6-unit sphere.
		Collider[] impactCollider = Physics.OverlapSphere(arm.position, _stages[_stageCounter].scale * _impactRadius);

		foreach (Collider coll in impactCollider)
		{
			if (coll.gameObject.layer == _layer && coll.transform.parent)
			{
				RALSAVO_BasicCompanion comp = coll.transform.parent.GetComponent<RALSAVO_BasicCompanion>();

				if (comp && !comp.Building)
					comp.Life -= damages_;
			}
		}
	}

	private IEnumerator Shake(float duration_)
	{
		CYREVIO_CameraTD.Instance.ShakeOn = true;
		yield return new WaitForSeconds(duration_);
		CYREVIO_CameraTD.Instance.ShakeOn = false;
		// Intensity goes back to 1 after each shake, so the values set by the callers only last
		// for the shake.
		CYREVIO_CameraTD.Instance.ShakeIntensity = 1f;
	}

	#endregion

	#region Death

	public override void Kill()
	{
		Debug.Log("Boss 02 - Kill() ");

		if (CYREVIO_Mgr.Profile.GetCurrentLevelState() == LevelState.Accessible)
		{
			CYREVIO_Mgr.Profile.CompanionsLvl[7] = 1;
			CYREVIO_Mgr.Profile.CompanionsLvl[4] = 1;
			CYREVIO_Mgr.Profile.CompanionsLvl[9] = 1;
		}

		RALSAVO_LevelManager.Instance.Next();
		// Stop halts all coroutines, so the cone shrink is started afterwards to survive it.
		Stop();

		StartCoroutine(ScaleConesCoroutine(false, 2f));
	}

	#endregion

	#region Events

	private void OnOut()
	{
		// Marks the tiles in _tilesList as blocked. ManageGridOccupation must already have filled
		// the list for the current spot.
		ChangeGridState(TileState.Unavailable);
		StartCoroutine(ScaleConesCoroutine(true, 2f));

		// Killing animation
		Collider[] colls = Physics.OverlapSphere(transform.position, _stages[_stageCounter].scale * _zoneBaseRadius, 1 << LayerMask.NameToLayer("Select"));
		foreach (Collider coll in colls)
		{
			RALSAVO_BasicCompanion comp = coll.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
			comp.Life -= 10000;
		}
	}

	private void OnIn()
	{
		ChangeGridState(TileState.Free);
	}

	/// <summary>
	/// Kills companions under the body and hands first, then rebuilds _tilesList. Example: scale 2
	/// gives a body radius of 3 and a hand radius of 2 for occupation, and a body kill radius of 8
	/// with _zoneBaseRadius 4.
	/// </summary>
	private void ManageGridOccupation()
	{
		GrowingKill(transform.position, _zoneBaseRadius);
		GrowingKill(_leftArm.position, _handRadius);
		GrowingKill(_rightArm.position, _handRadius);

		_tilesList.Clear();
		AddGridOccupation(transform.position, 1.5f * _stages[_stageCounter].scale);
		AddGridOccupation(_leftArm.position, 1.0f * _stages[_stageCounter].scale);
		AddGridOccupation(_rightArm.position, 1.0f * _stages[_stageCounter].scale);
	}

	/// <summary>
	/// The order matters: the old tiles are freed before the list is rebuilt at the new scale, then
	/// the new tiles are blocked.
	/// </summary>
	private void GrowingUpdate()
	{
		ChangeGridState(TileState.Free);
		ManageGridOccupation();
		ChangeGridState(TileState.Unavailable);
	}

	private void GrowingKill(Vector3 pos_, float radius_)
	{
		// The radius is scaled by the current stage, so companions out of reach at one stage can
		// be killed by a larger one.
		Collider[] fatalcolls = Physics.OverlapSphere(pos_, _stages[_stageCounter].scale * radius_, 1 << LayerMask.NameToLayer("Select"));
		foreach (Collider fcoll in fatalcolls)
		{
			RALSAVO_BasicCompanion fcomp = fcoll.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
			fcomp.Life -= 10000;
		}
	}

	private void ChangeGridState(TileState state_)
	{
		foreach (IntCoords tile in _tilesList)
			RALSAVO_GridController.Instance.SetTileState(tile.x, tile.y, state_);
	}

	private IEnumerator ScaleConesCoroutine(bool restore_, float duration_)
	{
		float smoothCoeff;
		float interpolationTime = 0f;
		while (interpolationTime < duration_)
		{
			// Time is normalised by the duration. SmoothStep eases the coefficient between 0 and
			// 1, growing the cones towards _normalConeScale or shrinking them to zero.
			interpolationTime += (Time.deltaTime / duration_);

			if (restore_)
				smoothCoeff = Mathf.SmoothStep(0f, 1f, interpolationTime);
			else
				smoothCoeff = Mathf.SmoothStep(1f, 0f, interpolationTime);

			_leftCone.localScale = _normalConeScale * smoothCoeff;
			_rightCone.localScale = _normalConeScale * smoothCoeff;

			yield return null;
		}
	}

	#endregion

	#region Stop

	public override void Stop()
	{
		Debug.Log("Boss 02 - Stop() ");

		// Stops Update and makes the Life setter ignore later damage.
		_stopped = true;

		if (_currentWave)
		{
			_currentWave.Stop = true;
			_currentWave.StopAllCoroutines();
		}

		StopAllCoroutines();

		_endOfWaves = true;

		SendMessage("SetQueueAnimation", "idle");
	}

	#endregion

	#region Death

	public override void StartDeath()
	{
		Debug.Log("Boss 02 - StartDeath() ");
		base.StartDeath();

		// DEATH makes pending teleport coroutines and the arm animation events exit early.
		_state = States.DEATH;
		SendMessage("SetAnimation", "custom_death");
	}

	#endregion

	#region Extend
	/// <summary>
	/// Draws without replacement: from {1,2}, index 0 gives 1 and leaves {2}, the next draw gives
	/// 2, and the empty pool is refilled with {0,1,2}. _vortexInfos needs at least three entries.
	/// </summary>
	RALSAVO_Vortex GetRandomVortex()
	{
		int index = Random.Range(0, _randomList.Count);
		int value = _randomList[index];
		_randomList.RemoveAt(index);
		if (_randomList.Count == 0)
			_randomList.AddRange(new int[] { 0, 1, 2 });
		_vortexNum = value;

		return _vortexInfos[value].vortex;
	}

	private void ColorizeSkin(float ratio_)
	{
		_skinnedMeshRenderer.material.color = Color.Lerp(_bodyMainColorMinColor, _bodyMainColorMaxColor, ratio_);
		_skinnedMeshRenderer.material.SetColor("_SpecColor", Color.Lerp(_bodySpecColorMinColor, _bodySpecColorMaxColor, ratio_));
		_skinnedMeshRenderer.material.SetColor("_Emission", Color.Lerp(_bodyEmissiveColorMinColor, _bodyEmissiveColorMaxColor, ratio_));
		Color color = Color.Lerp(_eyesProjectorsMinColor, _eyesProjectorsMaxColor, ratio_);
		foreach (MeshRenderer mesh in _eyesProjectorsMeshRenderers)
		{
			// Each renderer keeps its own alpha; only the RGB values follow the blend.
			color.a = mesh.material.GetColor("_COLOR").a;
			mesh.material.SetColor("_COLOR", color);
		}
	}
	#endregion

	#region Classes

	[System.Serializable]
	public class Wave
	{
		public RALSAVO_ShadowUnitsWave wave;
		public float startTime;
		/// <summary>
		/// Looping waves are relaunched when cleared instead of advancing WaveCounter.
		/// </summary>
		public bool isLooping = true;
	}

	[System.Serializable]
	public class VortexInfo
	{
		public RALSAVO_Vortex vortex;
		public AntaresBezierCurve[] splineTab;
		public Vector3 rotation;
	}
	[System.Serializable]
	public class Stage
	{
		/// <summary>
		/// The fraction of _initialLife at or below which this stage's speech starts.
		/// </summary>
		public float lifeRatio;
		public int berserkImpactDamage;
		public float scale;
		public float stunDuration;
		public string dial;
	}
	#endregion

	#region Enums

	public enum Arm { Left, Right };
	private enum States { IDLE, TELEPORT, SPEAK, DEATH };
	#endregion
}
