/*
 * Drives a companion that catches shadows with its tongue and then chews them. While IDLE it asks
 * its detector for a target each frame and turns toward it; once the target is within
 * `_maxGobbleAngle` the catch sequence runs as open, stretch, shrink, close and chew. `Update`
 * dispatches on `_state`; `CatchingCoroutine`, `ChewingCoroutine` and `CloseAndIdleCoroutine`
 * advance the state on timers. They share `_state`, `_target`, `_canceling` and `_chewingType`. If
 * the target disappears while opening or stretching, `_canceling` routes the sequence back to IDLE
 * without chewing.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Companions/RALSAVO_Gobbler")]
public class RALSAVO_Gobbler : RALSAVO_BasicCompanion
{
	// ______________________________________________________________ PRIVATE TYPES
	
	enum State
	{
		IDLE,
		OPENING,
		STRETCHING,
		SHRINKING,
		CLOSING,
		CHEWING
	}
	
	enum ChewingType
	{
		NORMAL,
		POISONED,
		ARMURED,
		BOSS
	}
		
	// ______________________________________________________________ CONST & ATTRIBUTES

	// Editor
	[SerializeField] float[] _chewingTimeByLevel = { 10f, 8f, 6f };
	[SerializeField] private AudioClip _openClip;
	[SerializeField] private AudioClip _closeClip;
	[SerializeField] private AudioClip _chewClip;
	[SerializeField] private AudioClip _beuargClip;
	
	/// <summary>
	/// Poisoned and armored meals chew for `_chewingTime - _beuargTime` and then play the beuarg
	/// for this long, so the total matches `_chewingTime` (level 0: 8s + 2s).
	/// </summary>
	[SerializeField] float _beuargTime = 2f;
	[SerializeField] float _rotationVelocity = 5f;
	/// <summary>
	/// The catch starts only when the angle in degrees between forward and the target direction is
	/// below this.
	/// </summary>
	[SerializeField] float _maxGobbleAngle = 10f;
	[SerializeField] float _openingTime = 0.83f;
	[SerializeField] float _closingTime = 0.67f;
	/// <summary>
	/// Rate per second at which the tongue's local z scale grows while stretching and drops while
	/// shrinking.
	/// </summary>
	[SerializeField] float _tongueVelocity = 5f;
	/// <summary>
	/// Tongue z scale at or below which non-boss prey is killed during shrinking.
	/// </summary>
	[SerializeField] float _dropDist = 0.05f;
	/// <summary>
	/// Prey z scale reached at the moment the tongue shrinks to `_dropDist`.
	/// </summary>
	[SerializeField] float _dropScale = 0.01f;
	/// <summary>
	/// Life the Gobbler loses after a poisoned or armored meal.
	/// </summary>
	[SerializeField] int _beuargSelfDamage = 50;

	// Internal
	
	private float _enemyScaleVelocity;
	private Transform _tongue;

	[SerializeField] Transform _tonguePart01;
	[SerializeField] Transform _tonguePart02;
	[SerializeField] Transform _tonguePart03;
	
	[SerializeField] GameObject _chewNormalFXPrefab;
	[SerializeField] GameObject _chewPoisonedFXPrefab;
	[SerializeField] GameObject _chewPoisonedLoopFXPrefab;
	[SerializeField] GameObject _chewArmorFXPrefab;
	[SerializeField] GameObject _chewArmorLoopFXPrefab;
	
	[SerializeField] Transform _bone09;
	[SerializeField] Transform _bone16;
	
	/// <summary>
	/// Set from `_chewingTimeByLevel` in `UpdateFromLevel`.
	/// </summary>
	private float _chewingTime;
	
	private RALSAVO_TargetDetector _detector;
	private RALSAVO_BasicShadow _target;
	/// <summary>
	/// Set when the target vanishes mid-catch; it is cleared only at the end of
	/// `CloseAndIdleCoroutine`.
	/// </summary>
	private bool _canceling = false;
	/// <summary>
	/// Boss prey is never deactivated or killed; only the beuarg plays.
	/// </summary>
	private bool _targetIsBoss = false;
	
	private RALSAVO_LevelBonusGobbler _levelBonusGobbler;
	
	private GameObject _chewNormalFX;
	private GameObject _chewPoisonedFX;
	private GameObject _chewPoisonedLoopFX;
	private GameObject _chewArmorFX;
	private GameObject _chewArmorLoopFX;
	
	private ParticleEmitter _chewNormalEmitter;
	private ParticleEmitter _chewPoisonedEmitter;
	private ParticleEmitter _chewPoisonedLoopEmitter;
	private ParticleEmitter _chewArmorEmitter;
	private ParticleEmitter _chewArmorLoopEmitter;

	/// <summary>
	/// Tip markers: the first child of each tongue part.
	/// </summary>
	private Transform _tonguePart01End;
	private Transform _tonguePart02End;
	private Transform _tonguePart03End;

	// ______________________________________________________________ OVERRIDES	

	State _state = State.IDLE;
	/// <summary>
	/// Chosen in `LaunchShrinking` and only when not canceling, so a canceled catch leaves the
	/// previous value.
	/// </summary>
	ChewingType _chewingType;
	/// <summary>
	/// The idle animation is refreshed only in IDLE, so toggling this does not cut into catch or
	/// chew animations.
	/// </summary>
	public override bool Lightoff
	{
		get { return base.Lightoff; }
		set 
		{
			base.Lightoff = value; 
			if(State.IDLE == _state) SetIdleAnimation();
		}
	}

	public override bool Disable
	{
		get { return base.Disable; }
		set 
		{
			base.Disable = value;
			// Unlike the other overrides, this forces the idle animation whatever the state.
			SendMessage("SetAnimation","idle");
		}
	}

	public override bool Frozen
	{
		get { return base.Frozen; }
		set 
		{
			base.Frozen = value; 
			if(State.IDLE == _state) SetIdleAnimation();
		}
	}
	
	public override bool Stuned
	{
		get { return base.Stuned; }
		set 
		{
			base.Stuned = value; 
			if(State.IDLE == _state) SetIdleAnimation();
		}
	}
	
	/// <summary>
	/// The z scale of part 02 is the tongue length. Setting it moves part 03 onto part 02's tip,
	/// and part 03 is halved when z is exactly 0.01, the fully retracted value.
	/// </summary>
	private Vector3 TongueScale
	{
		get { return _tonguePart02.localScale; }
		set
		{
			_tonguePart02.localScale = value;
			_tonguePart03.position = _tonguePart02End.position;
			_tonguePart03.localScale = new Vector3(1f,1f,value.z == 0.01f ? 0.5f : 1f);
		}
	}

	public float[] ChewingTimeByLevel
	{
		get { return _chewingTimeByLevel; }
	}
		
	// ______________________________________________________________ METHODS
	
	protected override void Awake()
	{
		base.Awake();
		// The detector sits on the base class's light cookie and is told which companion owns it.
		_detector = _lightCookie.GetComponent<RALSAVO_TargetDetector>();
		_detector.Creator = this;
		
		// Each FX prefab is optional. It is parented to this transform so it takes the prefab's
		// local offset, then reparented to a bone keeping that world pose. Its emitter stays off
		// until chewing.
		if(_chewPoisonedFXPrefab)
		{
			_chewPoisonedFX = Instantiate(_chewPoisonedFXPrefab,transform.position,transform.rotation) as GameObject;
			_chewPoisonedFX.transform.parent = transform;
			_chewPoisonedFX.transform.localPosition = _chewPoisonedFXPrefab.transform.localPosition;
			_chewPoisonedFX.transform.localRotation = _chewPoisonedFXPrefab.transform.localRotation;
			_chewPoisonedFX.transform.parent = _bone16;
			// The clip is paused at speed 0 until `ChewingCoroutine` sets speed 1 and plays it.
			_chewPoisonedFX.animation["GLUTTON_CHEW_POISONED"].speed = 0f;
			_chewPoisonedEmitter = _chewPoisonedFX.GetComponentInChildren<ParticleEmitter>();
			_chewPoisonedEmitter.emit = false;
		}
		
		if(_chewNormalFXPrefab)
		{
			_chewNormalFX = Instantiate(_chewNormalFXPrefab,transform.position,transform.rotation) as GameObject;
			_chewNormalFX.transform.parent = transform;
			_chewNormalFX.transform.localPosition = _chewNormalFXPrefab.transform.localPosition;
			_chewNormalFX.transform.localRotation = _chewNormalFXPrefab.transform.localRotation;
			_chewNormalFX.transform.parent = _bone09;
			_chewNormalEmitter = _chewNormalFX.GetComponentInChildren<ParticleEmitter>();
			_chewNormalEmitter.emit = false;
		}
		
		if(_chewPoisonedLoopFXPrefab)
		{
			_chewPoisonedLoopFX = Instantiate(_chewPoisonedLoopFXPrefab,transform.position,transform.rotation) as GameObject;
			_chewPoisonedLoopFX.transform.parent = transform;
			_chewPoisonedLoopFX.transform.localPosition = _chewPoisonedLoopFXPrefab.transform.localPosition;
			_chewPoisonedLoopFX.transform.localRotation = _chewPoisonedLoopFXPrefab.transform.localRotation;
			_chewPoisonedLoopFX.transform.parent = _bone16;
			_chewPoisonedLoopEmitter = _chewPoisonedLoopFX.GetComponentInChildren<ParticleEmitter>();
			_chewPoisonedLoopEmitter.emit = false;
		}
		
		if(_chewArmorFXPrefab)
		{
			_chewArmorFX = Instantiate(_chewArmorFXPrefab,transform.position,transform.rotation) as GameObject;
			_chewArmorFX.transform.parent = transform;
			_chewArmorFX.transform.localPosition = _chewArmorFXPrefab.transform.localPosition;
			_chewArmorFX.transform.localRotation = _chewArmorFXPrefab.transform.localRotation;
			_chewArmorFX.transform.parent = _bone16;
			_chewArmorEmitter = _chewArmorFX.GetComponentInChildren<ParticleEmitter>();
			_chewArmorEmitter.emit = false;
		}

		if(_chewArmorLoopFXPrefab)
		{
			_chewArmorLoopFX = Instantiate(_chewArmorLoopFXPrefab,transform.position,transform.rotation) as GameObject;
			_chewArmorLoopFX.transform.parent = transform;
			_chewArmorLoopFX.transform.localPosition = _chewArmorLoopFXPrefab.transform.localPosition;
			_chewArmorLoopFX.transform.localRotation = _chewArmorLoopFXPrefab.transform.localRotation;
			_chewArmorLoopFX.transform.parent = _bone09;
			_chewArmorLoopEmitter = _chewArmorLoopFX.GetComponentInChildren<ParticleEmitter>();
			_chewArmorLoopEmitter.emit = false;
		}
		
		// Each tongue part must have at least one child.
		_tonguePart01End = _tonguePart01.GetChild(0);
		_tonguePart02End = _tonguePart02.GetChild(0);
		_tonguePart03End = _tonguePart03.GetChild(0);
		
		// Starts fully retracted.
		TongueScale = new Vector3(1f,1f,0.01f);
	}

	protected override void Start()
	{
		// Kept only for a Gobbler level bonus; each normal meal then reports `ShadowEaten`.
		if(RALSAVO_LevelBonus.Instance && LevelBonusType.Gobbler == RALSAVO_LevelBonus.Instance.Type)
		{
			_levelBonusGobbler = RALSAVO_LevelBonus.Instance as RALSAVO_LevelBonusGobbler;
		}
		
		base.Start();
	}

	protected override void UpdateFromLevel ()
	{
		base.UpdateFromLevel();
		// `_level` must be a valid index into `_chewingTimeByLevel` (0–2 with the default three
		// entries).
		_chewingTime = _chewingTimeByLevel[_level];
	}

	protected override void BuildCallback ()
	{}

	public override void UpdateSonarBoost ()
	{}

	void Update()
	{
		switch(_state)
		{
			case State.IDLE:
			{
				// Only an active Gobbler acquires targets.
				if(Active && _detector.UpdateTarget())
				{
					_target = _detector.Target;
					UpdateTargeting();
				}
				break;
			}
			
			case State.OPENING:
			{
				// If the target is destroyed while the mouth opens, the named coroutine is stopped
				// so it cannot switch to STRETCHING, and the mouth closes.
				if(_target) UpdateTargeting();
				else
				{
					_canceling = true;
					StopCoroutine("CatchingCoroutine");
					StartCoroutine(CloseAndIdleCoroutine());
				}
				break;
			}

			case State.STRETCHING:
			{
				if(_target)
				{
					UpdateTargeting();
					UpdateStreching();
				}
				else
				{
					// Canceling still retracts the tongue first; `UpdateShrinking` then closes
					// instead of chewing.
					_canceling = true;
					LaunchShrinking();
				}
				break;
			}
			
			case State.SHRINKING:
			{
				UpdateShrinking();
				break;
			}
			
			// These states are advanced only by the coroutines.
			case State.CLOSING:
			case State.CHEWING:
			{	
				break;
			}
		}
	}
	
	void UpdateTargeting()
	{
		if(!_target) return;
		
		Vector3 targetPosition = _target.transform.position;
		Vector3 direction = targetPosition - transform.position;
		Quaternion lookRotation = Quaternion.LookRotation(direction, Vector3.up);
		// The lerp factor `deltaTime*5` (about 0.083 at 60 fps) makes the rotation ease toward the
		// target.
		transform.rotation = Quaternion.Lerp(transform.rotation,lookRotation,Time.deltaTime * _rotationVelocity);
		
		// Example: at 8° with the default 10° limit, an active target triggers the catch, but only
		// from IDLE.
		if(State.IDLE == _state && _target.Active && Vector3.Angle(transform.forward,direction) < _maxGobbleAngle)
		{
			// Counts as a boss if it is a `RALSAVO_BasicBoss` or above level 3; a boss stays
			// active.
			_targetIsBoss = _target is RALSAVO_BasicBoss || _target.Level > 3;
			if(!_targetIsBoss) _target.Active = false;
			// Started by name so `Update` can stop it with `StopCoroutine("CatchingCoroutine")`.
			StartCoroutine("CatchingCoroutine");
		}
	}
	
	IEnumerator CatchingCoroutine()
	{
		_state = State.OPENING;
		
		SendMessage("SetAnimation","openM");
		yield return new WaitForSeconds(_openingTime);
		
		_state = State.STRETCHING;
	}
	
	void UpdateStreching()
	{
		Vector3 targetPosition = _target.transform.position;
		// Compares the squared distance from the tongue base (part 01 tip) to the target against
		// the squared reach (part 01 tip to part 03 tip).
		Vector3 distance = targetPosition - _tonguePart01End.position;
		float sqrDistance = distance.sqrMagnitude;
		
		Vector3 fullsize = _tonguePart03End.position - _tonguePart01End.position;
		float sqrFullSize = fullsize.sqrMagnitude;
		
		if(sqrFullSize >= sqrDistance)
		{
			// Reached non-boss prey is deactivated, then dragged in by `UpdateShrinking`.
			if(!_targetIsBoss) _target.gameObject.active = false;
			LaunchShrinking();
		}
		else
		{
			Vector3 scale = TongueScale;
			scale.z += Time.deltaTime * _tongueVelocity;
			TongueScale = scale;
		}
	}

	void LaunchShrinking()
	{
		// Time to shrink from the current length to `_dropDist`. Example: z=1.05, `_dropDist`
		// 0.05, velocity 5 gives 0.2s. The clamp prevents dividing by zero or a negative.
		float reductionTime = (TongueScale.z - _dropDist) / _tongueVelocity;
		if(reductionTime <= 0f) reductionTime = 0.001f;
		
		_state = State.SHRINKING;
		
		if(!_canceling)
		{
			// Example: prey scale 1 gives (1-0.01)/0.2 = 4.95 per second, so the prey reaches
			// `_dropScale` as the tongue reaches `_dropDist`.
			_enemyScaleVelocity = (_target.transform.localScale.z - _dropScale) / reductionTime;
			
			if(_targetIsBoss)
				_chewingType = ChewingType.BOSS;
			else if(_target is RALSAVO_PoisonerShadow || _target is RALSAVO_DeceiverShadow)
				_chewingType = ChewingType.POISONED;
			else if(_target is RALSAVO_EggShellShadow || _target is RALSAVO_ArmoredGiantShadow)
			{
				// Eggshell or armored giant prey counts as armored only while it still has armor.
				if(_target.Armor > 0)
					_chewingType = ChewingType.ARMURED;
				else
					_chewingType = ChewingType.NORMAL;
			}
			else
				_chewingType = ChewingType.NORMAL;
		}
	}
	
	void UpdateShrinking()
	{
		Vector3 scale = TongueScale;
		// Fully retracted: leftover non-boss prey is killed, then it chews or closes. Starting
		// either coroutine sets CLOSING before its first yield, so this branch runs once.
		if(scale.z <= 0.01f)
		{
			scale.z = 0.01f;
			TongueScale = scale;
			
			if(_target && !_targetIsBoss)
			{
				// Challenge progress is counted for eggshell kills.
				if(_target is RALSAVO_EggShellShadow)
					CYREVIO_Mgr.Challenge.Challenges[24].Progress();
					
				_target.Kill();
			}
			
			if(!_canceling) StartCoroutine(ChewingCoroutine());
			else StartCoroutine(CloseAndIdleCoroutine());
		}
		else
		{
			scale.z -= Time.deltaTime * _tongueVelocity;
			// Clamped so the next frame takes the retracted branch.
			if(scale.z <= 0.01f) scale.z = 0.01f;
			TongueScale = scale;
			
			if(_target && !_targetIsBoss)
			{
				// Below `_dropDist` the prey is killed. Otherwise it is pinned to the tongue tip
				// and shrunk.
				if(scale.z <= _dropDist)
				{
					if(_target is RALSAVO_EggShellShadow)
						CYREVIO_Mgr.Challenge.Challenges[24].Progress();
					
					_target.Kill();
				}
				else
				{
					Transform targetTransform = _target.transform;
					targetTransform.position = _tonguePart03End.position;
					scale = targetTransform.localScale;
					// The chained assignment sets x, y and z all to the reduced z.
					scale.x = scale.y = scale.z -= Time.deltaTime * _enemyScaleVelocity;
					targetTransform.localScale = scale;
				}
			}
		}
	}

	IEnumerator ChewingCoroutine()
	{	
		// CLOSING keeps `Update` idle while the mouth closes.
		_state = State.CLOSING;

		SendMessage("SetAnimation","closeM");
		yield return new WaitForSeconds(_closingTime);
		
		_state = State.CHEWING;
		
		switch(_chewingType)
		{
			case ChewingType.ARMURED:
			{
				if(_chewArmorLoopEmitter) _chewArmorLoopEmitter.emit = true;
				
				SendMessage("SetAnimation","chewM");
				yield return new WaitForSeconds(_chewingTime - _beuargTime);
				
				if(_chewArmorLoopEmitter) _chewArmorLoopEmitter.emit = false;
				
				// Uses the base `Life` property.
				Life -= _beuargSelfDamage;
				
				if(_chewArmorFX)
				{
					_chewArmorEmitter.emit = true;
					// The armor FX must also hold a clip named GLUTTON_CHEW_POISONED.
					_chewArmorFX.animation["GLUTTON_CHEW_POISONED"].speed = 1f;
					_chewArmorFX.animation.Play();
				}
				
				SendMessage("SetAnimation","beuargM");
				yield return new WaitForSeconds(_beuargTime);
				
				if(_chewArmorFX) 
				{
					_chewArmorFX.animation.Stop();
					_chewArmorEmitter.emit = false;
				}
				
				break;
			}
			
			case ChewingType.POISONED:
			{
				if(_chewPoisonedLoopEmitter) _chewPoisonedLoopEmitter.emit = true;
				
				SendMessage("SetAnimation","chewM");
				yield return new WaitForSeconds(_chewingTime - _beuargTime);
				
				if(_chewPoisonedLoopEmitter) _chewPoisonedLoopEmitter.emit = false;
				
				Life -= _beuargSelfDamage;
				
				if(_chewPoisonedFX)
				{
					_chewPoisonedEmitter.emit = true;
					_chewPoisonedFX.animation["GLUTTON_CHEW_POISONED"].speed = 1f;
					_chewPoisonedFX.animation.Play();
				}
				
				SendMessage("SetAnimation","beuargM");
				yield return new WaitForSeconds(_beuargTime);

				if(_chewPoisonedFX) 
				{
					_chewPoisonedFX.animation.Stop();
					_chewPoisonedEmitter.emit = false;
				}
				
				break;
			}
			
			case ChewingType.NORMAL:
			{
				// Only normal meals count for the level bonus.
				if(_levelBonusGobbler) _levelBonusGobbler.ShadowEaten();
				
				SendMessage("SetAnimation","chewM");
				if(_chewNormalEmitter) _chewNormalEmitter.emit = true;
				
				yield return new WaitForSeconds(_chewingTime);
				
				if(_chewNormalEmitter) _chewNormalEmitter.emit = false;
				
				break;
			}
			
			// Boss meals only play the beuarg: no chewing and no self damage.
			case ChewingType.BOSS:
			{
				SendMessage("SetAnimation","beuargM");
				yield return new WaitForSeconds(_beuargTime);

				break;
			}
		}
		
		// `_canceling` is already false on this path.
		_state = State.IDLE;
		SetIdleAnimation();
	}
	
	IEnumerator CloseAndIdleCoroutine()
	{	
		_state = State.CLOSING;
		
		SendMessage("SetAnimation","closeM");	
		yield return new WaitForSeconds(_closingTime);

		_state = State.IDLE;
		SetIdleAnimation();
		
		// Cleared only after returning to IDLE, so `LaunchShrinking` skips target data until then.
		_canceling = false;
	}
	
	/// <summary>
	/// Frozen takes priority over Lightoff and Stuned.
	/// </summary>
	public void SetIdleAnimation()
	{
		if(Frozen) SendMessage("StopAnimation");
		else if(Lightoff || Stuned) SendMessage("SetAnimation","lightoffM");
		else SendMessage("SetAnimation","idle");
	}
	
	/// <summary>
	/// Values 0 to 3 map to the four clips; any other value plays nothing.
	/// </summary>
	void PlaySoundEvent(int value_)
	{
		switch(value_)
		{
			case 0: CYREVIO_Mgr.Sound.Play(_openClip, audio); break;
			case 1: CYREVIO_Mgr.Sound.Play(_closeClip, audio); break;
			case 2: CYREVIO_Mgr.Sound.Play(_chewClip, audio); break;
			case 3: CYREVIO_Mgr.Sound.Play(_beuargClip, audio); break;
		}
	}
	
	public override void OnKilled ()
	{
		// If the Gobbler dies holding prey that is still active or being pulled in, the prey is
		// killed too, so it is not left frozen with Active off.
		if(_target && !_targetIsBoss && (_target.gameObject.active || State.SHRINKING == _state)) _target.Kill();
		base.OnKilled ();
	}
}
