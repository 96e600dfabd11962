/*
 * Periodically stops a Crier shadow so it can shout a damaging wave at nearby companions. Start
 * runs a loop coroutine that waits until the shadow is out of the fog and the first-wave delay has
 * passed, then calls LaunchWave every _delayBetweenWaves seconds. LaunchWave halts movement and
 * starts the shout visuals. LaunchWaveCoroutine deals damage at the midpoint of the shout and
 * restores movement at the end. _isWaving is shared with the Still setter, so unfreezing in the
 * middle of a wave does not restart movement early.
 */
using UnityEngine;
using System.Collections;

/*
 * Class	: 	RALSAVO_CrierShadow
 * Role		:	Enemy class for the Crier type. Crier type shadow is a weakness destroyer shadow
 */
[AddComponentMenu("Scripts/Shadows/RALSAVO_CrierShadow")]
public class RALSAVO_CrierShadow : RALSAVO_BasicShadow
{
	#region Attributes
	
	/*
	 * Personnal Variables
	 */
	[SerializeField]
	private GameObject _wavePrefab;
	[SerializeField]
	private Vector3 _waveOffset;
	[SerializeField]
	private LayerMask _companionLayer;
	[SerializeField]
	private float[] _damageRadiusByLevel;
	[SerializeField]
	private float _delayBeforeFirstWave;
	[SerializeField]
	private float _delayBetweenWaves;
	[SerializeField]
	private int[] _waveDamage = new int[3];
	[SerializeField]
	private GameObject _waveFX;
	[SerializeField]
	private ParticleEmitter _glowWaveEmitter;
	[SerializeField]
	private AudioClip cryClip;
	
	private float _savedSpeed;
	private Animation _animFX;
	/// <summary>
	/// True from LaunchWave until LaunchWaveCoroutine ends; the Still setter reads it to keep the
	/// shadow stopped during a wave.
	/// </summary>
	private bool _isWaving = false;
	
	#endregion
	
	#region Properties
	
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
	public override bool Still {
		get {
			return _still;
		}
		set {
			_still = value;
			if (!value) {
				SendMessage("PauseAnimation", false);
				SendMessage("SetAnimation", "walk", SendMessageOptions.DontRequireReceiver);
				
				// Unfreezing during a wave leaves the shadow kinematic with steering off;
				// LaunchWaveCoroutine turns movement back on when the wave ends.
				CanMove = !_isWaving;
				rigidbody.isKinematic = _isWaving;
				foreach (Steering steer in _splineFollowingSteers) {
					steer.enabled = !_isWaving;
				}
			} else {
				CanMove = false;
				rigidbody.isKinematic = true;
				foreach (Steering steer in _splineFollowingSteers) {
					steer.enabled = false;
				}
				SendMessage("PauseAnimation", true);
			}
		}
	}
	#endregion
	#region Startup
	protected override void Awake(){
		base.Awake();
		
		_splineFollowingSteers = new Steering[2];
		_splineFollowingSteers[0] = GetComponent<SteerForPathSimplified>();
		_splineFollowingSteers[1] = GetComponent<SteerForSeparation>();

		_animFX = _waveFX.GetComponent<Animation>();
		_waveFX.SetActiveRecursively(false);
	}
	
	protected override void Start()
	{
		base.Start();

		StartCoroutine(WaveInvocatorCoroutine());
	}
	
	IEnumerator WaveInvocatorCoroutine()
	{
		float delay = 0f;
		
		while (InTheFog)
			yield return null;
		
		yield return new WaitForSeconds(_delayBeforeFirstWave);

		while (Application.isPlaying)
		{
			// The shadow never shouts while it is in the fog or frozen.
			while (InTheFog || _still)
				yield return null;
			
			LaunchWave();
			
			// Only unfrozen time counts toward the gap: with a 5 s gap and 2 s frozen midway, the
			// next wave comes 7 s after the last one.
			while (delay < _delayBetweenWaves)
			{
				if (!_still)
					delay += Time.deltaTime;
				yield return null;
			}
			delay = 0;
		}
	}

	void LaunchWave() {
		CanMove = false;
		_isWaving = true;

		rigidbody.isKinematic = true;
		foreach (Steering steer in _splineFollowingSteers) {
			steer.enabled = false;
		}
		
		SendMessage("SetAnimation", "shout", SendMessageOptions.DontRequireReceiver);
		SendMessage("SetQueueAnimation", "walk", SendMessageOptions.DontRequireReceiver);
		
		_waveFX.SetActiveRecursively(true);
		_animFX.Play();
		_glowWaveEmitter.emit = true;
		
		CYREVIO_Mgr.Sound.Play(cryClip, audio);
		StartCoroutine(LaunchWaveCoroutine());
	}
	
	IEnumerator LaunchWaveCoroutine() {
		// Damage lands halfway through the longer of the shout animation and the effect clip;
		// clips of 2 s and 3 s give a hit at 1.5 s and a wave end at 3 s.
		float maxDelay = Mathf.Max(animation.GetClip("shout").length, _animFX.clip.length);
	
		yield return new WaitForSeconds(maxDelay/2f);
		
		// Only colliders on the companion layer count, and each needs a parent that carries
		// RALSAVO_BasicCompanion. Companions that are Building take no damage.
		Collider[] detectedColliders = Physics.OverlapSphere(transform.position, _damageRadiusByLevel[Level - 1], _companionLayer);
		
		if (detectedColliders.Length > 0) {
			foreach (Collider coll in detectedColliders) {
				RALSAVO_BasicCompanion companion = coll.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
				if (companion && !companion.Building) {
					companion.Life -= _waveDamage[Level - 1];
				}
			}
		}

		yield return new WaitForSeconds(maxDelay/2f);

		_glowWaveEmitter.emit = false;
		_waveFX.SetActiveRecursively(false);
		
		_isWaving = false;
		
		// If the shadow is frozen when the wave ends, movement stays off until the Still setter
		// restores it on unfreeze.
		if (!_still) {
			CanMove = true;
	
			rigidbody.isKinematic = false;
			foreach (Steering steer in _splineFollowingSteers) {
				steer.enabled = true;
			}
		}
	}
	#endregion
	#region Quit
	
	#endregion
	#region Behaviour
	
	#endregion
	#endregion
	#endregion
}
