/*
 * Runs a stationary companion that periodically gathers light resources. While Active, Update
 * counts time, and once the per-level tick delay passes it marks a collection as started.
 * SetIdleAnimation then turns on the particle FX and plays the collect loop, and IncResourcesEvent
 * adds _collecting to the HUD total and returns to idle. The amount is the per-level rate,
 * adjusted by bonus packs and the boost spell. Before building it may turn to face the nearest
 * collect point, and when destroyed it writes its state back to its grid tile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Scripts/Companions/RALSAVO_Collector")]
public class RALSAVO_CollectorLevelProperties
{
	public float _velocityCoeff;
	public int _life;
}

public class RALSAVO_Collector : RALSAVO_BasicCompanion
{
	#region members
	// collect
	public float[] _collectTickDelayByLevel = {1,2,3};
	public int[] _collectRatesByLevel = {1,2,3};
	/// <summary>
	/// Per-level rate after bonus packs. _collecting is this rate times the active modifier,
	/// rounded, and is what each collection adds.
	/// </summary>
	private int _collectRate;
	private float _tickElapsedTime;
	// zone
	public float _rotationSpeed;
	public LayerMask _collectPointLayer;
	
	private float _lastLightRange;
	private int _collecting;
	private float _collectingModifier = 1;
	// visual
	[SerializeField]
	private GameObject _collectFX;
	[SerializeField]
	private AudioClip _collectClip;
	private bool _collectFXIsActive;
	private bool _collectStarted;
	#endregion
	
	#region properties
	/// <summary>
	/// Each state setter passes the value to the base and then recomputes animation and FX through
	/// SetIdleAnimation. Disable instead forces the idle animation directly.
	/// </summary>
	public override bool Lightoff
	{
		get{ return (base.Lightoff); }
		set
		{
			base.Lightoff = value;
			SetIdleAnimation();
		}
	}
	public override bool Disable
	{
		get{ return (base.Disable); }
		set
		{
			base.Disable = value;
			this.SendMessage("SetAnimation", "idle");
		}
	}
	
	public override bool Frozen
	{
		get{ return (base.Frozen); }
		set
		{
			base.Frozen = value;
			SetIdleAnimation();
		}
	}
	
	public override bool Stuned
	{
		get{ return (base.Stuned); }
		set
		{
			base.Stuned = value;
			SetIdleAnimation();
		}
	}
	
	public float CollectingModifier
	{
		get{ return _collectingModifier; }
		set
		{
			_collectingModifier = value;
			// Rounds to whole resources; for example, rate 2 with modifier 1.5 gives 3.
			_collecting = Mathf.RoundToInt(_collectRate*_collectingModifier);
		}
	}
	
	public float[] CollectTickDelayByLevel
	{
		get{ return _collectTickDelayByLevel; }
	}
	
	public int[] CollectRatesByLevel
	{
		get{ return (_collectRatesByLevel); }
	}
	#endregion
	
	#region engine methods
	protected override void Awake()
	{
		base.Awake();
		animation.wrapMode = WrapMode.Loop;
		animation.Stop();
		_collectStarted = false;
	}
	#endregion
	
	#region building methods
	public override IEnumerator InitCoroutine()
	{
		// Orients toward the nearest collect point before the build coroutine runs. InitCoroutine
		// finishes only when BuildCoroutine does.
		DetectCollectPoint(true);
		yield return (StartCoroutine(BuildCoroutine()));
	}
	
	protected override void BuildCallback()
	{
		// Restarting the tick here makes the first collection wait a full delay after building.
		_tickElapsedTime = 0;
		
		SetIdleAnimation();
		// If the boost spell is running when building finishes, its effect replaces the plain
		// modifier.
		if (RALSAVO_SpellManager.Instance.InBoostCollecting)
			CollectingModifier = RALSAVO_SpellManager.Instance.GetSpell(TypeOfSpell.BoostCollecting).effect;
	}
	#endregion
	
	#region sonar
	public override void UpdateSonarBoost()
	{
		// no boost for collectors
	}
	#endregion
	
	#region level
	protected override void UpdateFromLevel()
	{
		base.UpdateFromLevel();
		
		// resources
		if (RALSAVO_BonusPackManager.Instance)
			_collectRate = RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.LightCollect, _collectRatesByLevel[_level]);
		// Without a bonus pack manager, _collectRate keeps its previous value, and _level must
		// index into _collectRatesByLevel. Here the multiplier is _damagesModifier, but the boost
		// spell below overrides it through CollectingModifier.
		_collecting = Mathf.RoundToInt(_collectRate*_damagesModifier);	
		 
		if (RALSAVO_SpellManager.Instance.InBoostCollecting)
			CollectingModifier = RALSAVO_SpellManager.Instance.GetSpell(TypeOfSpell.BoostCollecting).effect;
	}
	#endregion
	
	#region update
	void Update()
	{
		if (Active)
		{
			_tickElapsedTime += Time.deltaTime;
			
			// Level must index into _collectTickDelayByLevel. The timer keeps running during the
			// collect animation, so ticks are measured from the start of each collection.
			if (_tickElapsedTime > _collectTickDelayByLevel[Level])
			{
				_tickElapsedTime = 0;
				_collectStarted = true;
				SetIdleAnimation();
			}
		}
	}
	
	#region zone
	private void DetectCollectPoint(bool orient_)
	{
		if (CorrectedLightRange != _lastLightRange)
		{
			float newdistSqr, distSqr = float.PositiveInfinity;
			Vector3 newdirection, targetDirection = Vector3.one;
			
			// Only colliders on _collectPointLayer within the corrected light range count, and the
			// loop keeps the nearest one by squared distance.
			Collider[] colliders = Physics.OverlapSphere (transform.position, CorrectedLightRange, _collectPointLayer);
			if (colliders.Length > 0)
			{
				foreach (Collider obj in colliders) 
				{
					newdirection = obj.transform.position - transform.position;
					newdistSqr = Vector3.SqrMagnitude(obj.transform.position-transform.position);
					if (newdistSqr < distSqr)
					{
						distSqr = newdistSqr;
						targetDirection = newdirection;
					}
				}
				
				// Zeroing y limits the rotation to a turn about the vertical axis.
				targetDirection.y = 0;
				Quaternion rotation = Quaternion.LookRotation(targetDirection);
				transform.rotation = rotation;
			}
			
			SetIdleAnimation();
		}
	}
	#endregion
	#endregion
	
	#region collect
	void ActiveCollectFX(bool state_)
	{
		// Skipping an unchanged state avoids walking the emitter children on every call. Besides
		// toggling emission, this leaves _collectStarted as the opposite of the new FX state.
		if (_collectFXIsActive == state_)
			return;
		ParticleEmitter[] emitters = _collectFX.GetComponentsInChildren<ParticleEmitter>();
		foreach (ParticleEmitter emitter in emitters)
			emitter.emit = state_;
		_collectFXIsActive = state_;
		_collectStarted = !state_;
	}
	#endregion
	
	#region animations
	/// <summary>
	/// Picks the animation by priority: frozen stops it, light-off or stunned plays the dark pose,
	/// an active companion with a started collection plays the collect loop with FX, and anything
	/// else plays idle. FX are switched off in every branch except the collect one.
	/// </summary>
	public void SetIdleAnimation()
	{
		if (Frozen)
		{
			ActiveCollectFX(false);
			this.SendMessage("StopAnimation");
		}
		else if (Lightoff||Stuned)
		{
			ActiveCollectFX(false);
			this.SendMessage("SetAnimation", "lightoffM");
		}		
		else if (Active&&_collectStarted)
		{
			ActiveCollectFX(true);
			this.SendMessage("SetAnimation", "collect_new");
		}
		else
		{
			ActiveCollectFX(false);
			this.SendMessage("SetAnimation", "idle");
		}
	}
	
	#region event
	void PlayCollectSound()
	{
		CYREVIO_Mgr.Sound.Play(_collectClip, audio);
	}
	
	void IncResourcesEvent()
	{
		// Reads _collecting at payout time, so a modifier change during the animation affects the
		// amount. The counter message needs no receiver, and the idle reset readies the next tick.
		RALSAVO_HUDController.Instance.LightResources += _collecting;
		this.SendMessage("ShowCounter", _collecting, SendMessageOptions.DontRequireReceiver);
		ActiveCollectFX(false);
		_collectStarted = false;
		this.SendMessage("SetAnimation", "idle");
	}
	#endregion
	#endregion
	
	#region AI
	protected override void OnDestroy()
	{
		if (!IsDummy)
		{
			int x, z ;
			// Converts the world position to grid coordinates and writes the Collector state to
			// that tile, except for dummy instances.
			RALSAVO_GridController.Instance.GetGridPositionX4(transform.position, out x, out z);
			RALSAVO_GridController.Instance.SetTileStateX4(x,z, TileState.Collector);
		}
		
		// lightcookie management
		if (_lightCookie)
			_lightCookie.GetComponent<RALSAVO_LightZone>().ScaleDown();
	}
	#endregion
}
