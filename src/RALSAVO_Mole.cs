/*
 * Moves a companion by digging to a point passed to `Dig`. It first turns toward the point. Once
 * within `_maxDigAngle` it plays dig-in and sinks its mesh for a level-dependent time. A coroutine
 * then frees its old grid tile, teleports it and ejects souls. `_diggingAvailable` is false for
 * the whole dig and feeds `UpdateActive`, so `Dig` is ignored until it finishes. `Update` either
 * turns (`_targeting`) or sinks (`_diggingIn`).
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Companions/RALSAVO_Mole")]
public class RALSAVO_Mole : RALSAVO_BasicCompanion
{
	// ______________________________________________________________ PRIVATE TYPES
	// ______________________________________________________________ CONST & ATTRIBUTES

	// Editor
	[SerializeField] protected GameObject _mesh;
	[SerializeField] private AudioClip _digInClip;
	[SerializeField] private AudioClip _digOutClip;
	[SerializeField] private AudioClip _digLoopClip;
	/// <summary>
	/// Indexed by `_level`, as `_nbSoulsToEject` is.
	/// </summary>
	[SerializeField] float[] _diggingTimeByLevel = { 10f, 8f, 6f };
	[SerializeField] float _rotationVelocity = 5f;
	[SerializeField] float _maxDigAngle = 10f;
	/// <summary>
	/// Total depth sunk over the whole dig, since it is scaled by `_invDiggingTime` (level 0: 1
	/// unit over 10s).
	/// </summary>
	[SerializeField] float _diggingInVelocity = 1f;
	[SerializeField] GameObject _digInFX;
	[SerializeField] GameObject _digDestPrefab;
	[SerializeField] GameObject _digOutFX;
	[SerializeField] GameObject _soulPrefab;
	
	/// <summary>
	/// Soul launch velocity: 2.5 horizontally, turned by a random yaw, plus 2.5 up.
	/// </summary>
	private Vector3 _soulEjectVelocity = new Vector3(2.5f,2.5f,0f);
	/// <summary>
	/// Offset above the pivot where souls spawn.
	/// </summary>
	private Vector3 _effectsOffset = new Vector3(0f,0.7f,0f);
	
	// Internal
	
	private float _diggingTime;
	private float _invDiggingTime;

	private bool _targeting = false;
	private bool _diggingIn = false;
	private bool _diggingAvailable = true;
	private Vector3 _digPosition;
	/// <summary>
	/// The destination marker is created on first use, reused, and destroyed in `OnDestroy`.
	/// </summary>
	private GameObject _digDestFX;
	
	private ParticleEmitter[] _digInEmitters;
	private ParticleEmitter[] _digOutEmitters;
	private ParticleEmitter[] _digDestEmitters;
	
	/// <summary>
	/// Souls ejected per level.
	/// </summary>
	private int[] _nbSoulsToEject = { 2, 4, 6 };
	 
	// ______________________________________________________________ OVERRIDES
	
	public override bool Lightoff
	{
		get { return base.Lightoff; }
		set 
		{
			base.Lightoff = value;
			// Skipped during a dig so the dig animations are not overridden.
			if(_diggingAvailable) SetIdleAnimation(false);
		}
	}

	public override bool Disable
	{
		get { return base.Disable; }
		set 
		{
			base.Disable = value;
			SendMessage("SetAnimation","idle");
		}
	}

	public override bool Frozen
	{
		get { return base.Frozen; }
		set 
		{
			base.Frozen = value; 
			if(_diggingAvailable) SetIdleAnimation(false);
		}
	}
	
	public override bool Stuned
	{
		get { return base.Stuned; }
		set 
		{
			base.Stuned = value; 
			if(_diggingAvailable) SetIdleAnimation(false);
		}
	}
	
	protected override void UpdateActive()
	{
		// A dig in progress makes the mole non-activable, so `Active` stays false until it ends.
		_activable = !Building && !Frozen && !Stuned && !Unfreezing && _diggingAvailable;		
		_active = _activable && !Lightoff;
	}
	
	public bool DiggingAvailable
	{
		get { return _diggingAvailable; }
	}
	
	/// <summary>
	/// Plain get and set of `_level`; nothing here recomputes level-based values.
	/// </summary>
	public override int Level
	{
		get { return _level; }
		set { _level = value; }
	}

	public float[] DiggingTimeByLevel
	{
		get { return _diggingTimeByLevel; }
	}
	
	public int[] NbSoulsToEject
	{
		get { return _nbSoulsToEject; }
	}
	
	// ______________________________________________________________ METHODS
	
	protected override void Awake()
	{
		base.Awake();
		_digInEmitters = _digInFX.GetComponentsInChildren<ParticleEmitter>();
		_digOutEmitters = _digOutFX.GetComponentsInChildren<ParticleEmitter>();
	}
	
	protected override void UpdateFromLevel ()
	{
		base.UpdateFromLevel();
		_diggingTime = _diggingTimeByLevel[_level];
		// Cached so `UpdateDiggingIn` multiplies instead of dividing (level 1: 1/8 = 0.125).
		_invDiggingTime = 1f / _diggingTime;
	}

	protected override void BuildCallback ()
	{}

	public override void UpdateSonarBoost ()
	{}

	void Update()
	{
		if(_targeting) UpdateTargeting();
		else if(_diggingIn) UpdateDiggingIn();
	}
	
	public void Dig(Vector3 position)
	{
		if(!Active) return;
		
		_diggingAvailable = false;
		// Recomputed at once so `Active` drops to false and further `Dig` calls are ignored.
		UpdateActive();
		
		_digPosition = position; 
		
		if(null == _digDestFX)
		{
			_digDestFX = Instantiate(_digDestPrefab) as GameObject;
			_digDestEmitters = _digDestFX.GetComponentsInChildren<ParticleEmitter>();
		}
		
		_digDestFX.transform.position = _digPosition;
		
		foreach(ParticleEmitter emitter in _digDestEmitters)
			emitter.emit = true;
		
		// Turning starts on the next `Update`.
		_targeting = true;
	}
	
	void UpdateTargeting()
	{
		Vector3 direction = _digPosition - transform.position;
		Quaternion lookRotation = Quaternion.LookRotation(direction, Vector3.up);
		transform.rotation = Quaternion.Lerp(transform.rotation,lookRotation,Time.deltaTime * _rotationVelocity);
				
		// `DigIn` clears `_targeting`, so it runs once per dig.
		if(Vector3.Angle(transform.forward,direction) < _maxDigAngle)
			DigIn();
	}
	
	void DigIn()
	{
		_targeting = false;
		_diggingIn = true;
		
		foreach(ParticleEmitter emitter in _digInEmitters)
			emitter.emit = true;
		
		_mesh.SendMessage("SetAnimation","dig_inM");
		// The dig loop is queued to follow dig-in.
		_mesh.SendMessage("SetQueueAnimation","digM");
		
		StartCoroutine(DigInTimerCoroutine());
	}
	
	void UpdateDiggingIn()
	{
		Vector3 meshPosition = _mesh.transform.position;
		// Sinks at `_diggingInVelocity/_diggingTime` per second.
		meshPosition.y -= Time.deltaTime * _diggingInVelocity * _invDiggingTime;
		_mesh.transform.position = meshPosition;
	}
	
	IEnumerator DigInTimerCoroutine()
	{
		yield return new WaitForSeconds(_diggingTime);
		
		foreach(ParticleEmitter emitter in _digInEmitters)
			emitter.emit = false;
	
		_diggingIn = false;
		
		Vector3 meshPosition = _mesh.transform.position;
		// Resets the mesh to world height 0 after sinking.
		meshPosition.y = 0f;
		_mesh.transform.position = meshPosition;
		
		int posX;
		int posY;
		// Frees the tile at the old position before moving.
		RALSAVO_GridController.Instance.GetGridPositionX4(transform.position,out posX,out posY);
		RALSAVO_GridController.Instance.SetTileStateX4(posX,posY,TileState.Free);
		
		transform.position = _digPosition;
		RALSAVO_LevelManager.Instance.AddToFogChangeList(this,true);
		
		foreach(ParticleEmitter emitter in _digOutEmitters)
			emitter.Emit();
		
		foreach(ParticleEmitter emitter in _digDestEmitters)
			emitter.emit = false;
		
		_mesh.SendMessage("SetAnimation","dig_outM");
		PopSouls();
		SetIdleAnimation(true);
		
		_diggingAvailable = true;
		UpdateActive();
	}
	
	void PopSouls()
	{
		if(null != _soulPrefab)
		{
			// Souls spawn only with no level bonus or when its spells are enabled.
			if(null == RALSAVO_LevelBonus.Instance || RALSAVO_LevelBonus.Instance.SpellEnabled)
			{
				Vector3 position = transform.position + _effectsOffset;
				Vector3 mainCamPosition = new Vector3(Camera.mainCamera.transform.position.x,position.y,Camera.mainCamera.transform.position.z);
				
				for(int i = 0; i < _nbSoulsToEject[_level]; i++)
				{
					GameObject soul = Instantiate(_soulPrefab,transform.position,Quaternion.identity) as GameObject;
					// Parenting applies the local offset; unparenting keeps that world pose. The
					// look target shares the soul's height, so it only yaws.
					soul.transform.parent = transform;
					soul.transform.localPosition = _effectsOffset;
					soul.transform.parent = null;
					soul.transform.LookAt(mainCamPosition);
					
					Rigidbody soulRigidbody = soul.GetComponent<Rigidbody>();
					// The int overload of `Random.Range` gives whole degrees 0–359.
					Quaternion rotation = Quaternion.AngleAxis(Random.Range(0,360),Vector3.up);
					Vector3 forceVector = rotation * _soulEjectVelocity;
				
					soulRigidbody.AddForce(forceVector,ForceMode.VelocityChange);
				}
			}
		}
	}
	
	/// <summary>
	/// When `queued_` is true, idle follows dig-out instead of cutting it off.
	/// </summary>
	public void SetIdleAnimation(bool queued_)
	{
		if(Frozen) _mesh.SendMessage("StopAnimation");
		else if(Lightoff || Stuned) _mesh.SendMessage(queued_ ? "SetQueueAnimation" : "SetAnimation","lightoffM");
		else _mesh.SendMessage(queued_ ? "SetQueueAnimation" : "SetAnimation","idle");
	}
	
	void PlayDigSoundEvent(int state_)
	{
		AudioClip clip;
		switch(state_)
		{
			case 0: clip = _digInClip; break;
			case 1: clip = _digOutClip; break;
			// Any value other than 0 or 1 plays the loop clip.
			default: clip = _digLoopClip; break;
		}
		CYREVIO_Mgr.Sound.Play(clip, audio);
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy();
		
		if(_digDestFX != null) Destroy(_digDestFX);
	}
}
