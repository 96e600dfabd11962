/*
 * Turns an armored egg into a new shadow once its shell breaks. Light damage is passed on as zero,
 * so only physical hits count; they lower Armor and refresh the life display. The hit that brings
 * Armor to zero starts BreakShellCoroutine. That coroutine asks the scene's RALSAVO_EggShellSpawns
 * for a shadow type and level based on the wave sequencer's elapsed time, spawns that shadow here
 * with the egg's path and speed, then removes the egg through Kill.
 */
using UnityEngine;
using System.Collections;

/*
 * Class	: 	RALSAVO_EggShellShadow
 * Role		:	Enemy class for the Egg Shell type. Egg Shell is a shadow encapsuled in a shell which will naturaly spawn another generated shadow.
 */
[AddComponentMenu("Scripts/Shadows/RALSAVO_EggShellShadow")]
public class RALSAVO_EggShellShadow : RALSAVO_BasicShadow
{
	#region Attributes
	
	/*
	 * Personnal Variables
	 */
	[SerializeField]
	private GameObject shell_;
	[SerializeField]
	private GameObject _eggBurstFXPrefab;
	[SerializeField]    
	private AudioClip _breakClip;

	private RALSAVO_EggShellSpawns _spawnParameters;
	private GameObject _eggBurstFX;

	private TypeOfShadow _shadowToSpawn;

	/// <summary>
	/// A small lift so the spawned shadow appears just above the egg.
	/// </summary>
	private Vector3 vSpawnOffset = Vector3.up*.1f;
	
	#endregion
	
	#region Properties

	public TypeOfShadow ShadowToSpawn  {
		get { return _shadowToSpawn; }
		set { _shadowToSpawn = value;}
	}

	public override RALSAVO_EnemyParameters Parameters {
		get { return _parameters;}
		set { _parameters = value;}
	}

	public override RALSAVO_EnemyLevelProperties LevelProperties {
		set {
			base.LevelProperties = value;
			// Pushes _armorPoints as the display total after the base setter runs, so the bar
			// tracks armor.
			SendMessage("SetTotalLife", _armorPoints, SendMessageOptions.DontRequireReceiver);
		}
		
		get { return base.LevelProperties;}
		}

	#endregion
	
	#region Unity
	#region SubClasses

	#endregion

	#region Accessors
	/*
	 * Personnal Accessors
	 */
	#endregion
	#endregion
		
	#region Unity
	#region Functions
	#region Loops
	#endregion
	#region Startup
	protected override void Awake(){
		base.Awake();
		
		_splineFollowingSteers = new Steering[2];
		_splineFollowingSteers[0] = GetComponent<SteerForPathSimplified>();
		_splineFollowingSteers[1] = GetComponent<SteerForSeparation>();
		
		// Needs one RALSAVO_EggShellSpawns in the scene; without it, breaking the shell fails on a
		// null reference.
		_spawnParameters = (RALSAVO_EggShellSpawns)FindObjectOfType(typeof(RALSAVO_EggShellSpawns));
		if (_spawnParameters == null) {
			Debug.LogError("PrÃ©sence d'une ombre coquille mais absence des paramÃ¨tres de spawn !");
		}
		
		shell_.active = false;
	}
	#endregion
	#region Quit
	
	#endregion
	#region Behaviour

	public override void AddPhysicalDamage(int damage_) {
		// Once Armor is at zero, further hits return here, so the break coroutine starts only
		// once.
		if (Armor <= 0)
		{
			return;
		}
		
		Armor -= damage_;
		
		if (_impactWithPhysicalProjectileFXPrefab) {
			GameObject impact_ = (GameObject) Instantiate(_impactWithPhysicalProjectileFXPrefab, HeadPosition,  transform.rotation);
			impact_.transform.parent = transform;
			impact_.animation["IMPACT_PROJ_LIGHT_VFXs"].wrapMode = WrapMode.Once;
			impact_.animation.Play();
		}
		
		SendMessage("UpdateLife", Armor, SendMessageOptions.DontRequireReceiver);
		
		if (Armor <= 0) {
			StartCoroutine(BreakShellCoroutine());
		}
	}

	public override void AddDirectLightDamage(int damage_) {
		base.AddDirectLightDamage(0);
	}

	public override void AddContinuousLightDamage(int damage_) {
		base.AddContinuousLightDamage(0);
	}
	
	IEnumerator BreakShellCoroutine() {
		yield return null;
		
		CYREVIO_Mgr.Sound.Play(_breakClip, audio);
		
		if (_eggBurstFXPrefab) {
			_eggBurstFX = (GameObject) Instantiate(_eggBurstFXPrefab, transform.position, transform.rotation);
			_eggBurstFX.GetComponentInChildren<Animation>()["EGG_BURST_anim"].wrapMode = WrapMode.Once;
			Destroy(_eggBurstFX, 6f);
		}

		float elapsedTime_ = RALSAVO_WavesSequencer.Instance.ElapsedTime;

		int level_;
		_spawnParameters.SelectedShadowFromProba(elapsedTime_, out _shadowToSpawn, out level_);
		
		// Challenge mode raises levels 1 and 2 by one, so 2 becomes 3; level 3 and above stay
		// unchanged.
		if (CYREVIO_Mgr.Profile.ChallengeModeActivated && level_ <= 2) {
			level_ += 1;
		}
		
		RALSAVO_BasicShadow shadow = RALSAVO_WavesSequencer.Instance.CreateShadow(ShadowToSpawn, level_, transform.position + vSpawnOffset, Quaternion.identity, _waveId, SplineCustomValue, false);
		SteerForPathSimplified _steerPath = shadow.GetComponent<SteerForPathSimplified>();
		// The new shadow takes over the egg's own path and speed.
		_steerPath.Path = GetComponent<SteerForPathSimplified>().Path;
		shadow.Speed = Speed;

		Kill();
	}
	
	/// <summary>
	/// Only plays the death clip and destroys the object; the base is not called.
	/// </summary>
	public override void Kill()
	{
		if (_deathAudioClip) {
			CYREVIO_Mgr.Sound.Play(_deathAudioClip, transform, _deathAudioSourcePrefab);
		}
		
		Destroy(gameObject);
	}
	
	#endregion
	#endregion
	#endregion
}
