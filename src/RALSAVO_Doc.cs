/*
 * Runs a healer companion that orbits a small pool of bubbles around itself and fires them at
 * patients found by its detector. BuildCallback creates a fixed pool of four bubbles and
 * deactivates those beyond the per-level count, and UpdateFromLevel reactivates slots unlocked
 * later. While Active, Update moves the orbiting bubbles each frame and, when a care is available
 * and the detector has a target, turns toward that target. Within _maxShootAngle, Cure starts the
 * care animation and a cooldown, and LaunchBubble sends the current bubble with _directCare and
 * advances the index. Selecting the doc also makes companions in its proximity list invincible
 * until it is unselected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Companions/RALSAVO_Doc")]
public class RALSAVO_Doc : RALSAVO_BasicCompanion
{
	#region members
	/// <summary>
	/// Fixed pool size; entries in _nbBubbleByLevel must not exceed it.
	/// </summary>
	const int POOL_SIZE = 4;
	const float _twoPI = 2*Mathf.PI;

	// bubble
	[SerializeField]
	private RALSAVO_DocBubble	_bubblePrefab;
	[SerializeField]
	private int _directCare = 20;
	[SerializeField]
	private int[] _nbBubbleByLevel = {2,3,4};
	private int _bubbleIndex;
	[SerializeField]
	private float _bubbleVelocity = 10;
	[SerializeField]
	private float _bubbleRotationVelocity = 3.5f;
	private RALSAVO_DocBubble[] _bubblesPool;
	private Vector3[] _offsets = new Vector3[POOL_SIZE];

	// targeting
	[SerializeField]
	private float  _rotationVelocity = 5;
	[SerializeField]
	private float _maxShootAngle = 30;
	private RALSAVO_PatientDetector _detector;
	[SerializeField]
	private float _timeBetweenCares = 1;
	[SerializeField]
	private float _bubbleRechargingTime = 4;
	private int _nbBubble;
	/// <summary>
	/// Current orbit phase in radians, randomized in Awake so separate docs do not orbit in step.
	/// </summary>
	private float _angleOffset;
	private List<RALSAVO_BasicCompanion> _inRangeCompanions;
	/// <summary>
	/// False during the care cooldown; it blocks targeting and the state setters' animation
	/// refresh.
	/// </summary>
	private bool _careAvailable = true;
	/// <summary>
	/// Set to 1.8 under the economy level bonus; it scales both the orbit and each bubble's
	/// ScaleCoeff.
	/// </summary>
	private float _bubbleOffsetCoeff = 1;
	[SerializeField]
	private AudioClip _launchBubbleClip;
	#endregion

	#region properties
	//---------------------------------------------------------------
	public override bool Lightoff
	{
		get{ return (base.Lightoff); }
		set
		{
			// Animation is refreshed only outside the care cooldown, so the custom_care clip is
			// not cut off. CureTimerCoroutine calls SetIdleAnimation at its end to apply any state
			// change made in the meantime. Frozen and Stuned follow the same rule.
			base.Lightoff = value;
			if (_careAvailable)
				SetIdleAnimation();		
		}
	}
	
	//---------------------------------------------------------------
	public override bool Disable
	{
		get{ return (base.Disable); }
		set
		{
			base.Disable = value;
			this.SendMessage("SetAnimation", "idle");
		}
	}
	
	//---------------------------------------------------------------
	public override bool Frozen
	{
		get{ return (base.Frozen); }
		set
		{
			base.Frozen = value;
			if (_careAvailable)
				SetIdleAnimation();			
		}
	}
	
	//---------------------------------------------------------------
	public override bool Stuned
	{
		get{ return (base.Stuned); }
		set
		{
			base.Stuned = value;
			if (_careAvailable)
				SetIdleAnimation();		
		}
	}
	
	//---------------------------------------------------------------
	public int[] NbBubbleByLevel
	{
		get{ return (_nbBubbleByLevel); }
	}

	//---------------------------------------------------------------
	public int DirectCare
	{
		get{ return _directCare; }
	}

	//---------------------------------------------------------------
	public float BubbleRechargingTime
	{
		get{ return (_bubbleRechargingTime); }
	}
	#endregion
	
	#region engine methods
	//---------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();
		_angleOffset = Random.Range(0,_twoPI);
		// _lightCookie must already carry a RALSAVO_PatientDetector at this point.
		_detector = _lightCookie.GetComponent<RALSAVO_PatientDetector>();
		_inRangeCompanions = new List<RALSAVO_BasicCompanion>();
	}
	#endregion

	#region Building methods
	//---------------------------------------------------------------
	protected override void BuildCallback()
	{
		if (RALSAVO_LevelBonus.Instance && (RALSAVO_LevelBonus.Instance is RALSAVO_LevelBonusEconomy))
		{
			_bubbleOffsetCoeff = 1.8f;
		}

		// Every slot is instantiated regardless of level, so later level-ups only need to
		// reactivate them.
		_bubblesPool = new RALSAVO_DocBubble[POOL_SIZE];
		for (int i = 0 ; i < POOL_SIZE ; ++i)
		{
			_bubblesPool[i] = (RALSAVO_DocBubble)Instantiate(_bubblePrefab, transform.position + _offsets[i], Quaternion.identity);
			_bubblesPool[i].Velocity = _bubbleVelocity;
			_bubblesPool[i].Creator = gameObject;
			_bubblesPool[i].RechargingTime = _bubbleRechargingTime;
			_bubblesPool[i].ScaleCoeff = _bubbleOffsetCoeff;
		}

		// disable if we dont have enough points
		for (int i = _nbBubble ; i < POOL_SIZE ; ++i)
		{
			// Slots from _nbBubble upward stay inactive; for example, _nbBubble 2 deactivates
			// slots 2 and 3.
			_bubblesPool[i].gameObject.SetActiveRecursively(false);
		}
	}
	#endregion
	
	#region sonar
	public override void UpdateSonarBoost()
	{
		// no boost for doc
	}
	#endregion
	
	#region level
	protected override void UpdateFromLevel()
	{
		base.UpdateFromLevel();

		// Only slots from the old count up to the new one are activated. A lower count deactivates
		// nothing here, and during building BuildCallback handles activation instead.
		int oldNb = _nbBubble;

		_nbBubble = _nbBubbleByLevel[_level];

		if (!Building)
		{
			// activate bubbles
			for (int i = oldNb ; i < _nbBubble ; ++i)
			{
				_bubblesPool[i].gameObject.SetActiveRecursively(true);
			}
		}
	}
	#endregion

	#region Monobehaviour methods
	//---------------------------------------------------------------
	protected void OnDisable()
	{
		if (!Building)
		{
			// Only the level's active slots are turned off. The null check skips bubbles that are
			// already destroyed.
			for (int i = 0 ; i < _nbBubble ; ++i)
			{
				if (_bubblesPool[i])
					_bubblesPool[i].gameObject.SetActiveRecursively(false);
			}
		}
	}

	//---------------------------------------------------------------
	void Update()
	{
		if (Active)
		{
			DispatchBubbles();

			// UpdateTarget must report a target before UpdateTargeting reads _detector.Target.
			if (_careAvailable && _detector.UpdateTarget())
			{
				UpdateTargeting();
			}
		}
	}
	#endregion
	
	#region bubble
	//---------------------------------------------------------------
	private void DispatchBubbles()
	{
		// Bubbles are spaced evenly on a circle of radius 0.2, one unit up, and both distances are
		// scaled by _bubbleOffsetCoeff. For example, with 4 bubbles slot 1 sits π/2 ahead of slot
		// 0, and with a coefficient of 1.8 the radius is 0.36 and the height 1.8. Bubbles that are
		// not Rotating are left where they are.
		_angleOffset += _bubbleRotationVelocity * Time.deltaTime ;
		for (int i = 0 ; i < _nbBubble; ++i)
		{
			if (_bubblesPool[i].Rotating)
			{
				Vector3 offset = Vector3.up;

				float angle = _angleOffset + _twoPI/_nbBubble*i ;
				offset.x = Mathf.Cos(angle)*0.2f;
				offset.z = Mathf.Sin(angle)*0.2f;
				offset *= _bubbleOffsetCoeff;

				_bubblesPool[i].transform.position = transform.position + offset;
			}
		}
	}
	#endregion
	
	#region targeting
	//---------------------------------------------------------------
	private void UpdateTargeting()
	{
		// orient to target
		Vector3 target = _detector.Target.transform.position;
		Vector3 direction = target - transform.position;
		Quaternion newRotation = Quaternion.LookRotation(direction,Vector3.up);
		// Lerping by deltaTime times _rotationVelocity eases toward the target instead of snapping
		// to it.
		transform.rotation = Quaternion.Lerp(transform.rotation, newRotation, Time.deltaTime*_rotationVelocity);
		// check angle --> only shoot when facing
		if (Vector3.Angle(transform.forward, direction) < _maxShootAngle)
		{
			Cure();
		}
	}
	
	//---------------------------------------------------------------
	private void Cure()
	{
		// If the current bubble is not Available, the index advances one slot and no care starts
		// this frame; the next eligible frame tries that slot.
		if (!_bubblesPool[_bubbleIndex].Available)
		{
			nextBubble();
			return;
		}

		// Locks targeting until CureTimerCoroutine frees it after _timeBetweenCares seconds.
		_careAvailable = false;
		this.SendMessage("SetAnimation", "custom_care");
		this.SendMessage("SetQueueAnimation","idle");
		StartCoroutine(CureTimerCoroutine());
	}
	
	//---------------------------------------------------------------
	IEnumerator CureTimerCoroutine()
	{
		yield return new WaitForSeconds(_timeBetweenCares);
		_careAvailable = true;	
		SetIdleAnimation();
	}
	
	//---------------------------------------------------------------
	private void nextBubble()
	{
		// Cycles only through active slots; for example, with 3 bubbles the index goes 0, 1, 2, 0.
		_bubbleIndex++;
		if(_bubbleIndex >= _nbBubble)
		{
			_bubbleIndex = 0 ;
		}
	}
	
	//---------------------------------------------------------------
	public void LaunchBubble()
	{
		// Fires the slot that Cure checked, then clears the detector target so a new one must be
		// found.
		RALSAVO_DocBubble bubble = _bubblesPool[_bubbleIndex];
		
		CYREVIO_Mgr.Sound.Play(_launchBubbleClip, audio);
		
		bubble.Launch(_detector.Target, _directCare);
		_detector.Target = null;
		nextBubble();
	}

	#endregion
	
	#region animation
	//---------------------------------------------------------------
	public void SetIdleAnimation()
	{
		// Uses the same priority as the state setters: frozen stops the animation, light-off or
		// stunned plays the dark pose, and anything else plays idle.
		if (Frozen)
		{
			this.SendMessage("StopAnimation");
		}
		else if (Lightoff||Stuned)
		{
			this.SendMessage("SetAnimation", "lightoffM");
		}
		else
		{
			this.SendMessage("SetAnimation", "idle");
		}
	}
	#endregion
	
	#region Abstract Methods
	//---------------------------------------------------------------
	public override void Select()
	{
		base.Select();
		// Invincibility goes to the companions in range at selection time. They are remembered so
		// UnSelect reverses exactly these, even if the proximity list changes later.
		foreach (RALSAVO_BasicCompanion companion in _detector.ProximityList)
		{
			companion.UpdateInvincibility(true);
			_inRangeCompanions.Add(companion);
		}
	}
	
	//---------------------------------------------------------------
	public override void UnSelect()
	{
		base.UnSelect();
		foreach (RALSAVO_BasicCompanion companion in _inRangeCompanions)
		{
			// Skips companions destroyed since selection.
			if (companion)
				companion.UpdateInvincibility(false);
		}
		_inRangeCompanions.Clear();
	}
	
	//---------------------------------------------------------------
	public override void OnKilled()
	{
		// Unselecting first removes the invincibility granted to nearby companions before the base
		// kill handling runs.
		if (_selected) 
			UnSelect();
		base.OnKilled();
	}
	#endregion
}
