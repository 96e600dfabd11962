/*
 * Runs a timer-driven state machine that teleports this character between a resting spot and
 * action spots, and plays the matching animations, effects and sounds. Callers use Build, Spell,
 * Win, Lose, LeaveMap, Init and LookAt to set a target and a state, and Update advances the state
 * whenever _timer reaches zero. A normal action goes TELEPORT, TO_ACT, ACT, BACK and then IDLE,
 * while Win and Lose go to FINISHED and then END. Available tells callers when a new action may
 * start. Animation changes are sent through SendMessage to another component on the same object.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/William/RALSAVO_WilliamLevel")]
public class RALSAVO_WilliamLevel : MonoBehaviour
{
	#region SINGLETTON
	/// <summary>
	/// Set in Awake, so Instance is null until an instance has woken and then points to the most
	/// recently woken one.
	/// </summary>
	static RALSAVO_WilliamLevel _instance = null;
	public static RALSAVO_WilliamLevel Instance { get { return _instance; } }
	#endregion
	
	#region ENUM
	/// <summary>
	/// Chosen action, which decides the facing camera, animation, effects and sound when TO_ACT
	/// fires.
	/// </summary>
	enum Anim
	{
		SPELL,
		BUILDING,
		WIN,
		LOSE
	}
	
	/// <summary>
	/// Most states act only when _timer reaches zero, but TARGETING also rotates every frame.
	/// </summary>
	enum State
	{
		IDLE,
		TELEPORT,
		ACT,
		BACK,
		END,
		TARGETING,
		TO_ACT,
		FINISHED,
		OUTOFMAP,
		START
	}
	#endregion
	
	#region MEMBER
	[SerializeField] protected GameObject _poufFXPrefab;

	[SerializeField] private GameObject _williamSpellFXPrefab;
	[SerializeField] private GameObject _williamLayGlowFXPrefab;
	[SerializeField] private GameObject _williamLayFXPrefab;
	[SerializeField] private GameObject _williamOutFXPrefab;
	[SerializeField] private GameObject _williamInFXPrefab;
	[SerializeField] private Transform  _bone14end;
	[SerializeField] private Transform  _bone09end;
	[SerializeField] private Camera     _frontCamera;
	
	[SerializeField] private AudioClip _poufInClip;
	[SerializeField] private AudioClip _poufOutClip;
	[SerializeField] private AudioClip _launchSpellAudioClip;
	[SerializeField] private AudioClip _winHappyAudioClip;
	[SerializeField] private AudioClip _loseCryAudioClip;
	
	[SerializeField] private float _movingDuration = .5f;
	[SerializeField] private float _buildingDuration = 2f;
	[SerializeField] private float _spellDuration = 2f;
	[SerializeField] private float _winDuration = 3.5f;
	[SerializeField] private float _loseDuration = 4f;
	[SerializeField] private float _spellDistance  = 5f;
	
	[SerializeField] private float _inactiveTimeMin = 7f;
	[SerializeField] private float _inactiveTimeMax = 10f;
	[SerializeField] private float _rotationVelocity = 5f;
	
	/// <summary>
	/// Parking spot for the pooled effect objects while they are not playing.
	/// </summary>
	private Vector3 _outOfSpacePos = new Vector3(-10000, 10000, 0);
	private Vector3 _initPos;
	private Quaternion _initRot;
	/// <summary>
	/// Countdown in seconds shared by all states; each state sets the next delay when it advances.
	/// </summary>
	private float _timer = 0;
	private Vector3 _vDir;
	
	private Vector3 _currentPos;
	private float _currentTime;
	private bool _buildEscape = false;
	private Anim _currentAnim;
	private State _state;
	private GameObject _williamSpellFX      = null;
	private GameObject _williamLayGlowFX14  = null;
	private GameObject _williamLayGlowFX09  = null;
	private GameObject _williamOutFX        = null;
	private GameObject _williamInFX         = null;
	private SkinnedMeshRenderer _skin;
	private int _buildCounter = 0;
	
	/// <summary>
	/// True when resting, when walking back, or once a building action has run for 1.5 seconds
	/// (buildEscapeCoroutine sets _buildEscape), so a new action can interrupt it.
	/// </summary>
	public bool Available
	{ 
		get
		{
			return _state == State.IDLE || 
				_state == State.BACK || 
				(_state == State.ACT && _currentAnim == Anim.BUILDING && _buildEscape);
		}
	}
	
	public int BuildCounter
	{
		get { return _buildCounter; }
	}
	#endregion
	
	#region ENGINE
	void Awake() 
	{
		_instance = this;
		 
		//init and hide
		_state = State.IDLE;
		
		_buildEscape = false;
		
		_initPos = this.transform.position;
		_initRot = this.transform.rotation;
		// The first inactive idle comes after a random 7 to 10 seconds with the defaults.
		_timer = Random.Range(_inactiveTimeMin, _inactiveTimeMax);
		// Starts hidden until Init brings it in through the START state.
		this.transform.position = RALSAVO_GlobalEnums.OUT_OF_SPACE_POS;
		
		if (!_frontCamera)
		{
			_frontCamera = Camera.main;
		}
		
		//init William SpellFX
		if (_williamSpellFXPrefab)
		{
			_williamSpellFX = Instantiate(_williamSpellFXPrefab, _outOfSpacePos, Quaternion.identity) as GameObject;
			_williamSpellFX.animation["WILLIAM_SPELL_VFXs"].wrapMode = WrapMode.ClampForever;
		}
		
		//init William hand LayFx
		if (_williamLayGlowFXPrefab)
		{
			//bone14 hand
			_williamLayGlowFX14 = Instantiate(_williamLayGlowFXPrefab, _bone14end.position, _bone14end.rotation) as GameObject;
			_williamLayGlowFX14.transform.parent = _bone14end;
			Debug.Log(_williamLayGlowFX14.transform.localPosition);
			
			
			// Speed 0 freezes the hand glow until a building action sets it to 1.
			_williamLayGlowFX14.animation["WILLIAM_POSE_GLOW_HAND"].speed = 0f;
			_williamLayGlowFX14.animation["WILLIAM_POSE_GLOW_HAND"].wrapMode = WrapMode.Once;
			_williamLayGlowFX14.GetComponentInChildren<TrailRenderer>().enabled = false;
			
			//bone09 hand
			_williamLayGlowFX09 = Instantiate(_williamLayGlowFXPrefab, _bone09end.position, _bone09end.rotation) as GameObject;
			_williamLayGlowFX09.transform.parent = _bone09end;
			
			_williamLayGlowFX09.animation["WILLIAM_POSE_GLOW_HAND"].speed = 0f;
			_williamLayGlowFX09.animation["WILLIAM_POSE_GLOW_HAND"].wrapMode = WrapMode.Once;
			_williamLayGlowFX09.GetComponentInChildren<TrailRenderer>().enabled = false;
		}
		
		if (_williamOutFXPrefab)
		{
			//init Out FX
			_williamOutFX = Instantiate(_williamOutFXPrefab, _outOfSpacePos, Quaternion.identity) as GameObject;
			_williamOutFX.animation["WILLIAM_TELEPORT_VFXs"].wrapMode = WrapMode.ClampForever;
		}
		
		if (_williamInFXPrefab)
		{
			//init In FX
			_williamInFX = Instantiate(_williamInFXPrefab, _outOfSpacePos, Quaternion.identity) as GameObject;
			_williamInFX.animation["WILLIAM_TELEPORT_IN_VFXs"].wrapMode = WrapMode.ClampForever;
		}
		
		_skin = GetComponentInChildren<SkinnedMeshRenderer>();
	}
	
	void Start()
	{
		SendMessage("SetAnimation", "idle");
	}
	
	void Update()
	{
		switch (_state)
		{
			case State.TARGETING:
			{
				UpdateTargeting();
			}
			break;
		}
		
		// The timer also counts down during TARGETING, so the waiting animation can still play
		// while turning.
		_timer -= Time.deltaTime;
		
		if (_timer <= 0)
		{
			switch (_state)
			{
				case State.IDLE:
				case State.TARGETING:
				{
					//start the animation of waiting
					SendMessage("SetAnimation", "inactiveidle");
					SendMessage("SetQueueAnimation", "idle");
					_timer = Random.Range(_inactiveTimeMin, _inactiveTimeMax);
				}
				break;
				
				// _timer is not reset here, so it is still at or below zero and TO_ACT runs on the
				// next frame.
				case State.TELEPORT:
				{
					//switch to play place
					transform.position = _currentPos;
					Vector3 target;
					
					if (_currentAnim == Anim.BUILDING)
					{
						target = Camera.main.transform.position;
					}
					else
					{
						target = _frontCamera.transform.position;
					}
					
					// Flattening the target to the character's own height keeps LookAt to a turn
					// about the vertical axis.
					target.y = _currentPos.y;
					transform.LookAt(target);
																	
					PoufInFX(true);
					
					_state = State.TO_ACT;
				}
				break;
				
				// The timer is not reset, so the hidden position is applied again every frame
				// until another call changes the state.
				case State.OUTOFMAP:
				{
					//switch to play place
					transform.position = _currentPos;
				}
				break;
				
				
				case State.TO_ACT:
				{
					// While the skin is disabled the action waits; the timer stays at or below
					// zero, so this check repeats every frame.
					if (_skin.enabled == false)
					{
						break;
					}
					
					switch (_currentAnim)
					{
						case Anim.SPELL:
						{
							CYREVIO_Mgr.Sound.Play(_launchSpellAudioClip, audio);
							
							SendMessage("SetAnimation", "spell");
							if (_williamSpellFX)
							{
								_williamSpellFX.transform.position = transform.position;
								_williamSpellFX.transform.rotation = transform.rotation;
								_williamSpellFX.animation["WILLIAM_SPELL_VFXs"].time = 0;
								_williamSpellFX.animation.Play();
							}
						}
						break;
						
						case Anim.BUILDING:
						{
							StartCoroutine(buildEscapeCoroutine());
							
							SendMessage("SetAnimation", "building");
							
							if (_williamLayGlowFX14)
							{
								_williamLayGlowFX14.animation["WILLIAM_POSE_GLOW_HAND"].speed = 1f;
								_williamLayGlowFX14.animation["WILLIAM_POSE_GLOW_HAND"].time = 0;
								_williamLayGlowFX14.animation.Play();
							}
							
							if (_williamLayGlowFX09)
							{
								_williamLayGlowFX09.animation["WILLIAM_POSE_GLOW_HAND"].speed = 1f;
								_williamLayGlowFX09.animation["WILLIAM_POSE_GLOW_HAND"].time = 0;
								_williamLayGlowFX09.animation.Play();
							}
							
							if (_williamLayFXPrefab)
							{
								GameObject layFX = Instantiate(_williamLayFXPrefab, transform.position, Quaternion.identity) as GameObject;
								
								layFX.animation["WILLIAM_POSE_COMPAGNON"].wrapMode = WrapMode.ClampForever;
								layFX.animation.Play();
								
								StartCoroutine(CleanWilliamLayFXAtEndCoroutine(layFX));
							}
						}
						break;
						
						case Anim.WIN:
						{
							CYREVIO_Mgr.Sound.Play(_winHappyAudioClip, audio);
							SendMessage("SetAnimation", "happy");
							SendMessage("SetQueueAnimation", "idle");
							_state = State.FINISHED;
						}
						break;
						
						case Anim.LOSE:
						{
							CYREVIO_Mgr.Sound.Play(_loseCryAudioClip, audio);
							
							SendMessage("SetAnimation", "exhausted");
							SendMessage("SetQueueAnimation", "idle");
							_state = State.FINISHED;
						}
						break;
					}
					
					// The action lasts _currentTime, for example 2 seconds for a build with the
					// defaults, before ACT or FINISHED fires.
					_timer = _currentTime;
					
					// Win and Lose stay in FINISHED; other actions queue idle and go to ACT, which
					// later sends the character back.
					if (_currentAnim != Anim.WIN && _currentAnim != Anim.LOSE)
					{
						SendMessage("SetQueueAnimation", "idle");
						_state = State.ACT;
					}
				}
				break;
		
				// Plays the vanishing effect, then waits _movingDuration before reappearing at the
				// resting spot.
				case State.ACT:
				{
					PoufOutFX(true);
					
					_timer = _movingDuration;
					_state = State.BACK;
				}
				break;
				
				case State.BACK:
				{
					transform.position = _initPos;
					// Uses _initRot, which LookAt may have changed, so the character returns
					// facing the last requested direction.
					transform.rotation = _initRot;

					PoufInFX(true);
					
					_timer = Random.Range(_inactiveTimeMin, _inactiveTimeMax);
					_state = State.IDLE;
				}
				break;
				
				case State.FINISHED:
				{					
					PoufOutFX(true);
					
					_timer = _movingDuration;
					_state = State.END;
				}
				break;
				
				// Not reset either, so the character is moved back to the hidden position every
				// frame.
				case State.END:
				{
					//hide
					transform.position = RALSAVO_GlobalEnums.OUT_OF_SPACE_POS;
				}
				break;
				
				// The coroutine sets _timer positive before its first yield, so only one coroutine
				// starts per Init.
				case State.START:
				{
					StartCoroutine(InitialSpawnCoroutine());
				}
				break;
			}
		}
	}
	#endregion
	
	#region METHODS
	IEnumerator InitialSpawnCoroutine()
	{
		// The effect first plays at the current hidden position and is then moved to the resting
		// spot where the character appears 0.3 seconds later.
		PoufInFX(true);
		_williamInFX.transform.position = _initPos;
		_timer = Random.Range(_inactiveTimeMin, _inactiveTimeMax);
		
		yield return new WaitForSeconds(.3f);
		
		transform.position = _initPos;
		transform.rotation = _initRot;
		
		_state = State.IDLE;
		
	}
	
	/// <summary>
	/// Counts each build request, teleports to pos_ at the resting height and plays the building
	/// action.
	/// </summary>
	public void Build(Vector3 pos_)
	{
		_buildCounter++;
		
		pos_.y = _initPos.y;
		MoveAndAnim(pos_, Anim.BUILDING, _buildingDuration);
		
		// Delaying the teleport by _movingDuration lets the vanishing effect play first, while
		// Spell, Win and Lose teleport on the next frame.
		_timer = _movingDuration;
	}
	
	public void Spell()
	{
		// Viewport point (0.5, 0.37) is horizontally centred and a little below the middle, and
		// the spot is _spellDistance along that ray, 5 units with the default.
		Ray ray = _frontCamera.ViewportPointToRay(new Vector3(0.5f, 0.37f, 0));
		
		Vector3 pos = ray.origin + ray.direction * _spellDistance;
		
		MoveAndAnim(pos, Anim.SPELL, _spellDuration);
		
		_timer = 0;
	}
	
	/// <summary>
	/// Stores target, action and duration for the TELEPORT and TO_ACT steps; callers set _timer
	/// afterwards to choose the delay.
	/// </summary>
	void MoveAndAnim(Vector3 pos_, Anim anim_, float time_)
	{
		_currentPos = pos_;
		_currentAnim = anim_;
		_currentTime = time_;
		
		// The hide flag passed to the effect is true only for building actions.
		PoufOutFX(_currentAnim == Anim.BUILDING);
		
		_state = State.TELEPORT;
	}
	
	/// <summary>
	/// Sends the character to the hidden position on the next frame through OUTOFMAP, with the
	/// vanishing effect given a false hide flag.
	/// </summary>
	public void LeaveMap()
	{
		_timer = 0;
		_currentPos = RALSAVO_GlobalEnums.OUT_OF_SPACE_POS;
		PoufOutFX(false);
		
		_state = State.OUTOFMAP;
	}
	
	public void Win()
	{
		Ray ray = _frontCamera.ViewportPointToRay(new Vector3(0.5f, 0.37f, 0));
		Vector3 pos = ray.origin + ray.direction * _spellDistance;
		
		MoveAndAnim(pos, Anim.WIN, _winDuration);
		
		_timer = 0;
	}
	
	public void Lose()
	{
		Ray ray = _frontCamera.ViewportPointToRay(new Vector3(0.5f, 0.37f, 0));
		Vector3 pos = ray.origin + ray.direction * _spellDistance;
		
		MoveAndAnim(pos, Anim.LOSE, _loseDuration);
		
		_timer = 0;
	}
	
	/// <summary>
	/// Triggers the first appearance on the next frame through the START state.
	/// </summary>
	public void Init()
	{
		_state = State.START;
		_timer = 0;
	}
	
	/// <summary>
	/// Stores the new facing from the resting spot as _initRot; the turn starts only when resting,
	/// otherwise the next return to rest applies it.
	/// </summary>
	public void LookAt(Vector3 lookAt_)
	{
		_vDir = lookAt_ - _initPos;
		_initRot = Quaternion.LookRotation(_vDir, Vector3.up);
		
		if (_state == State.IDLE)
		{
			_state = State.TARGETING;
		}
	}
	
	void UpdateTargeting()
	{
		// At 60 frames per second with the default velocity of 5 each frame covers about 8 percent
		// of the remaining turn, and the state returns to IDLE within 10 degrees.
		transform.rotation = Quaternion.Lerp(transform.rotation, _initRot, Time.deltaTime * _rotationVelocity);
		
		if (Vector3.Angle(transform.forward, _vDir) < 10)
		{
			_state = State.IDLE;
		}
	}	
	
	/// <summary>
	/// Moves the pooled arrival effect to the character, restarts it from time 0, passes on the
	/// hide flag and plays the sound; does nothing without the effect.
	/// </summary>
	void PoufInFX(bool hide_)
	{
		if (_williamInFX)
		{
			_williamInFX.transform.position = transform.position;
			_williamInFX.transform.rotation = transform.rotation;
			_williamInFX.animation["WILLIAM_TELEPORT_IN_VFXs"].time = 0;
			_williamInFX.animation.Play();
			_williamInFX.GetComponent<RALSAVO_WilliamTeleportFX>().Hide = hide_;
			
			CYREVIO_Mgr.Sound.Play(_poufInClip, audio);
		}
	}
	
	void PoufOutFX(bool hide_)
	{
		if (_williamOutFX)
		{
			_williamOutFX.transform.position = transform.position;
			_williamOutFX.transform.rotation = transform.rotation;
			_williamOutFX.animation["WILLIAM_TELEPORT_VFXs"].time = 0;
			_williamOutFX.animation.Play();
			_williamOutFX.GetComponent<RALSAVO_WilliamTeleportFX>().Hide = hide_;
			
			CYREVIO_Mgr.Sound.Play(_poufOutClip, audio);
		}
	}
	
	/// <summary>
	/// Destroys a one-off lay effect after its clip length, since that clip clamps on its last
	/// frame instead of ending.
	/// </summary>
	private IEnumerator CleanWilliamLayFXAtEndCoroutine(GameObject williamLayFX_)
	{
		yield return new WaitForSeconds(williamLayFX_.animation.clip.length);
		Destroy(williamLayFX_);
	}
	
	/// <summary>
	/// Keeps Available false for the first 1.5 seconds of a building action.
	/// </summary>
	private IEnumerator buildEscapeCoroutine()
	{
		_buildEscape = false;
		yield return new WaitForSeconds(1.5f);
		_buildEscape = true;
	}
	
	/// <summary>
	/// Linear search by name; returns 0 when no animation state matches.
	/// </summary>
	private float GetAnimationLength(string animName_)
	{
		foreach(AnimationState anim in animation)
		{
			if (anim.name == animName_)
			{
				return anim.length;
			}
		}
		
		return 0;
	}
	#endregion
}
