/*
 * Runs a companion that swings a ball at whatever is in front of it. It turns toward the
 * detector's target, or toward the nearest obstacle in range when there is none, and punches once
 * it faces within _maxShootAngle. The states IDLE, PUNCHING, RETRACTING and WAITING pace the
 * attacks. Attack starts the animation, and PunchAnimationEvent deals physical damage and a
 * slowdown to shadows around the ball, plus damage to obstacles. PunchEndAnimationEvent starts the
 * per-level pause, after which WaitBeforeIdleCoroutine reopens IDLE. Obstacles are gathered once
 * in Start and sorted nearest first by ObstacleComparer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Companions/RALSAVO_Puncher")]

public class RALSAVO_Puncher : RALSAVO_BasicCompanion
{
    [SerializeField]
    private Transform _ball = null;
    [SerializeField]
    private LayerMask _shadowLayer = 0;
    [SerializeField]
    private LayerMask _obstacleLayer = 0;
    [SerializeField]
    private int[] _directPhysicalDamageByLevel = new int[] { 20, 40, 60 };
    [SerializeField]
    private float[] _timeBetweenPunchByLevel = new float[] { 1f, 0.5f, 0f};
    
    [SerializeField]
    private float _rotationVelocity = 3f;
    [SerializeField]
    private float _maxShootAngle = 30f;

    [SerializeField]
    private int[] _slowDownDurationByLevel = new int[] { 2, 3, 4 };
    [SerializeField]
    private float[] _slowDownCoeffByLevel = new float[] { 0.7f, 0.5f, 0.3f };
    /// <summary>
    /// Radius of the hit around the ball, separate from the light range used for aiming and for
    /// gathering obstacles.
    /// </summary>
    [SerializeField]
    private float _punchRange = 2.5f;

    [SerializeField]
    private AudioClip _punchAudioClip = null;
    
    [SerializeField]
    private GameObject _puncherFXPrefab = null;
    [SerializeField]
    private Transform _bone10 = null;

	/// <summary>
	/// Filled once in Start and sorted nearest first; only the head is ever aimed at.
	/// </summary>
	private List<RALSAVO_Obstacle> _obstaclesList = new List<RALSAVO_Obstacle>();

    private GameObject _puncherFX = null;
    /// <summary>
    /// Update aims in every state except RETRACTING, but a punch can begin only from IDLE.
    /// </summary>
    private enum State
    {
        IDLE,
        PUNCHING,
        RETRACTING,
        WAITING
    }

    private State _state = State.IDLE;

    private RALSAVO_TargetDetector _detector = null;

    private int _directPhysicalDamage = 0;
    private int _slowDownDuration = 0;
    private float _slowDownCoeff = 0;
    private float _timeBetweenPunch = 0;

    public override bool Lightoff
    {
        get { return base.Lightoff; }
        set
        {
            base.Lightoff = value;
            // The pose is refreshed only while idle, so a swing in progress is not cut off.
            if (_state == State.IDLE)
            {
                SetIdleAnimation();
            }
        }
    }

    public override bool Disable
    {
        get { return base.Disable; }
        set 
        { 
            base.Disable = value;
            SendMessage("SetAnimation", "idle");
        }
    }

    public override bool Frozen
    {
        get { return base.Frozen; }
        set
        {
            base.Frozen = value;
            if (_state == State.IDLE)
            {
                SetIdleAnimation();
            }
        }
    }

    public override bool Stuned
    {
        get { return base.Stuned; }
        set 
        { 
            base.Stuned = value;
            if (_state == State.IDLE)
            {
                SetIdleAnimation();
            }
        }
    }

    public int[] DirectPhysicalDamageByLevel
	{
		get
		{
			return _directPhysicalDamageByLevel;
		}
	}
    public int[] SlowDownDurationByLevel
	{
		get
		{
			return _slowDownDurationByLevel;
		}
	}
    public float[] TimeBetweenPunchByLevel
	{
		get
		{
			return _timeBetweenPunchByLevel;
		}
	}

    protected override void Awake()
    {
		base.Awake();
		
        _detector = _lightCookie.GetComponent<RALSAVO_TargetDetector>();
        _detector.Creator = this;

        if (_puncherFXPrefab)
		{
			// The effect is spawned unparented at the companion's pose, and its trail is then
			// reparented to _bone10 so it follows that transform.
			_puncherFX = (GameObject)Instantiate(_puncherFXPrefab, transform.position, transform.rotation);
            // Parked at speed 0 and clamped on its end frame until Attack plays it.
            _puncherFX.animation["BEATER_VFXs"].speed = 0;
            _puncherFX.animation["BEATER_VFXs"].wrapMode = WrapMode.ClampForever;
			GameObject trail = _puncherFX.GetComponentInChildren<TrailRenderer>().gameObject;
			trail.transform.parent = _bone10;
		}
    }

	protected override void Start()
	{
		base.Start();
		
		// Obstacles are gathered only here, around the ball and within the light range.
		Collider[] colliders = Physics.OverlapSphere(_ball.position, CorrectedLightRange, _obstacleLayer);

		if (colliders.Length > 0)
		{
			foreach (Collider col in colliders)
			{
				_obstaclesList.Add(col.GetComponent<RALSAVO_Obstacle>());
			}
		}

		// Sorting by distance from the companion puts the nearest obstacle first, which is the one
		// Update aims at.
		_obstaclesList.Sort(new ObstacleComparer(transform.position));
	}
	
    protected override void UpdateFromLevel()
    {
		base.UpdateFromLevel();
		
        if (RALSAVO_BonusPackManager.Instance)
        {
            // Without a bonus pack manager the damage keeps its previous value. For example, 40
            // with _damagesModifier 1.5 gives 60 before bonuses.
            _directPhysicalDamage = RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.PhysicalDamages, Mathf.RoundToInt(_directPhysicalDamageByLevel[_level] * _damagesModifier));
        }
        _slowDownDuration = _slowDownDurationByLevel[_level];
        _slowDownCoeff = _slowDownCoeffByLevel[_level];
        _timeBetweenPunch = _timeBetweenPunchByLevel[_level];
    }

    private static bool isNull(MonoBehaviour p)
    {
        return null == p;
    }
    private void Update()
    {	
        // Nothing is aimed at while retracting. In PUNCHING and WAITING the body still turns, but
        // UpdateTargeting attacks only from IDLE.
        if (Active && _state != State.RETRACTING)
		{
			if (_detector.UpdateTarget())
			{
				UpdateTargeting(_detector.Target.transform.position);
			}
			else if (_state == State.IDLE && _obstaclesList.Count > 0)
			{
				// Obstacles are aimed at only from IDLE when no shadow target exists, and a
				// destroyed head triggers a cleanup instead for this frame.
				if (null == _obstaclesList[0]) _obstaclesList.RemoveAll(isNull);
				else if ((_obstaclesList[0].transform.position - transform.position).sqrMagnitude < UpdatedLightRange * UpdatedLightRange)
				{
					UpdateTargeting(_obstaclesList[0].transform.position);
				}
			}
		}
    }


    public void UpdateTargeting(Vector3 targetPoint_)
    {
		Vector3 targetDir = targetPoint_ - transform.position;
		// Flattening the direction turns the Puncher only about the vertical axis, and the firing
		// angle is measured on that flat direction too.
		targetDir.y = 0;
        Quaternion quat = Quaternion.LookRotation(targetDir, Vector3.up);
        transform.rotation = Quaternion.Lerp(transform.rotation, quat, Time.deltaTime * _rotationVelocity);
        if (_state == State.IDLE && Vector3.Angle(transform.forward, targetDir) < _maxShootAngle)
        {
            Attack();
        }
    }

    private void Attack()
    {
        SendMessage("SetAnimation", "punch_impact");
        // Leaving IDLE here stops repeated triggers while the swing plays.
        _state = State.PUNCHING;
        if (_puncherFX)
        {
            _puncherFX.animation["BEATER_VFXs"].speed = 1;
            _puncherFX.animation.Play();
        }
    }

    public void PunchAnimationEvent()
    {
        if (_puncherFX)
        {
            Vector3 puncherFXPos = _bone10.transform.position;
            // The effect takes _bone10's horizontal position but sits 0.1 above the companion's
            // own base height.
            puncherFXPos.y = transform.position.y + 0.1f;
            _puncherFX.transform.position = puncherFXPos;
            _puncherFX.transform.rotation = transform.rotation;
        }
		
        Collider[] colliders;
        RALSAVO_BasicShadow shadow;
        // The boosted damage is used for the focus shadow and for every obstacle hit below.
        int boostedPhysicalDamage = Mathf.FloorToInt(_directPhysicalDamage * _sonarBoostCoeff);

        colliders = Physics.OverlapSphere(_ball.position
	                                                 , _punchRange
	                                                 , _shadowLayer);
        if (colliders.Length > 0)
        {
            foreach (Collider col in colliders)
            {
                shadow = RALSAVO_BasicShadow.GetShadow(col.gameObject);
                if (shadow && !shadow.InTheFog)
                {
					if (!shadow.Flying || _canTouchFlying)
					{
                        if (shadow == RALSAVO_LevelData.Instance.TargetToFocus)
						{
							shadow.AddPhysicalDamage(boostedPhysicalDamage);
						}
                        else
                        {
                            shadow.AddPhysicalDamage(_directPhysicalDamage);
                        }
                        // Every shadow hit is slowed, whether boosted or not; at level 0 that
                        // means coefficient 0.7 with duration 2.
                        shadow.SlowDown(_slowDownCoeff, _slowDownDuration);
						// A RALSAVO_Boss_03 ends the loop after it has taken its hit and slowdown.
						if (shadow.GetComponent<RALSAVO_Boss_03>())
						{
							// do not continue only for puncher boss fight
							break;
						}
					}
                }
            }
        }
		
		colliders = Physics.OverlapSphere(_ball.position
			, _punchRange
			, _obstacleLayer);
		if (colliders.Length > 0)
		{
			foreach (Collider col in colliders)
			{
				RALSAVO_Obstacle obstacle = col.GetComponent<RALSAVO_Obstacle>();
				obstacle.AddPhysicalDamage(boostedPhysicalDamage);
			}
		}
        // RETRACTING stops Update from aiming until PunchEndAnimationEvent moves on to WAITING.
        _state = State.RETRACTING;
    }

    public void PunchEndAnimationEvent()
    {
        _state = State.WAITING;
        SetIdleAnimation();
        // The pause lasts _timeBetweenPunch for the current level.
        StartCoroutine(WaitBeforeIdleCoroutine());
    }

    public void PunchSoundEvent()
    {
        CYREVIO_Mgr.Sound.Play(_punchAudioClip, audio);
    }

    private IEnumerator WaitBeforeIdleCoroutine()
    {
        yield return new WaitForSeconds(_timeBetweenPunch);
        _state = State.IDLE;
    }
	
    public void SetIdleAnimation()
    {
        if (Frozen)
        {
            SendMessage("StopAnimation");
        }
		else if (Lightoff || Stuned)
		{
            SendMessage("SetAnimation", "lightoffM");
		}
		else
		{
			SendMessage("SetAnimation", "idle");
		}
    }

    protected override void OnDestroy()
    {
		base.OnDestroy();
        // The effect was spawned without a parent, so it is destroyed here explicitly.
        Destroy(_puncherFX);
    }

	/// <summary>
	/// Orders obstacles by squared distance from a point fixed when the comparer is built.
	/// </summary>
	private class ObstacleComparer : IComparer<RALSAVO_Obstacle>
	{
		private Vector3 _position;
	
		public ObstacleComparer(Vector3 position_)
		{
			_position = position_;
		}


		public int Compare(RALSAVO_Obstacle x, RALSAVO_Obstacle y)
		{	
			Vector3 xDir = x.transform.position - _position;
			Vector3 yDir = y.transform.position - _position;
			
			// The float difference is truncated to int, so squared distances less than 1 apart
			// compare as equal; for example, 4.6 and 4.1 give 0.
			return (int)(xDir.sqrMagnitude - yDir.sqrMagnitude);
		}
	}
}
