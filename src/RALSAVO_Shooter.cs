/*
 * Runs a shooting companion that turns toward the detector's target. When it is aimed within
 * _maxShootAngle and off cooldown, it plays a shot on alternating sides, starting with the right.
 * Attack only starts the clip, the muzzle FX and the cooldown, and records the target. The bullet
 * leaves when the animation raises ShotLeftAnimationEvent or ShotRightAnimationEvent; these place
 * the current pool bullet at the matching launcher and call LaunchBullet. Damage and cooldown come
 * from per-level arrays in UpdateFromLevel, and the five bullets built in Awake are used in turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Companions/RALSAVO_Shooter")]
public class RALSAVO_Shooter : RALSAVO_BasicCompanion
{
	#region Constants
	/// <summary>
	/// Bullets are reused in turn, so a sixth shot takes the first bullet again.
	/// </summary>
	private const int POOL_SIZE = 5;
	#endregion
	
	#region Inspector fields
	[SerializeField]
	private int[] _directLightDamageByLevel = {20, 20, 20};
	[SerializeField]
	private float[] _shootTimeByLevel = {1.0f, 1.0f, 1.0f};
	
	[SerializeField]
	private RALSAVO_LinearBullet _bulletPrefab = null;
	[SerializeField]
	private Transform _launcherLeft = null;
	[SerializeField]
	private Transform _launcherRight = null;

	[SerializeField]
	private float _bulletVelocity = 10.0f;
	[SerializeField]
	private float _rotationVelocity = 5.0f;
	[SerializeField]
	private float _maxShootAngle = 30.0f;
	
    [SerializeField]
    private AudioClip _shootAudioClip = null;
	
    [SerializeField]
    private GameObject _shooterFXPrefab = null;
    [SerializeField]
    private Transform _bone08end = null;
    [SerializeField]
    private Transform _bone11end = null;
    
    #endregion
    #region Members
	private GameObject _shooterLeftFX = null;
	private GameObject _shooterRightFX = null;
	private bool _attackAvailable = true;
	private int _bulletIndex = 0;
	private RALSAVO_LinearBullet[] _bulletsPool;
	/// <summary>
	/// False sends the next shot to the right side and true to the left; Attack flips it after each
	/// shot.
	/// </summary>
	private bool _attackAlternance = false;
	
	private RALSAVO_TargetDetector _detector;
	/// <summary>
	/// Captured when the shot starts, so the animation event fires at this shadow even if the
	/// detector has moved on.
	/// </summary>
	private RALSAVO_BasicShadow _currentTarget;
	private int _directLightDamage;
	private float _shootTime;
    #endregion

    #region Use properties
    public override bool Lightoff
    {
        get
        {
            return base.Lightoff;
        }
        set
        {
            base.Lightoff = value;
			// Unlike the Rainbow companion, these setters refresh the clip at once, even during a
			// shot.
			SetIdleAnimation(false);
        }
    }
    public override bool Disable
    {
        get
        {
            return base.Disable;
        }
        set
        {
            base.Disable = value;
			base.SendMessage("SetAnimation", "idle");
        }
    }
    public override bool Frozen
    {
        get
        {
            return base.Frozen;
        }
        set
        {
            base.Frozen = value;
            SetIdleAnimation(false);
        }
    }
    public override bool Stuned
    {
        get
        {
            return base.Stuned;
        }
        set
        {
            base.Stuned = value;
            SetIdleAnimation(false);
        }
    }

	public int[] DirectLightDamageByLevel
	{
		get
		{
			return _directLightDamageByLevel;
		}
	}
	public float[] ShootTimeByLevel
	{
		get
		{
			return _shootTimeByLevel;
		}
	}
	#endregion
	
	protected override void Awake()
	{
		base.Awake();
		
		//Construction des projectiles
		_bulletsPool = new RALSAVO_LinearBullet[POOL_SIZE];
		for(int i=0; i<POOL_SIZE; ++i)
		{
			_bulletsPool[i] = (RALSAVO_LinearBullet)Object.Instantiate(_bulletPrefab, _outOfSpace, Quaternion.identity);
			_bulletsPool[i].Velocity = _bulletVelocity;
			_bulletsPool[i].Creator = gameObject;
		}
		
		_detector = _lightCookie.GetComponent<RALSAVO_TargetDetector>();		
		_detector.Creator = this;
        
        //Construction des FX
        if(_shooterFXPrefab) {
            // The offset is added in world space at the bone end. Parenting to the bone makes the
            // FX follow the animated bone, and the frozen clip with WrapMode.Once waits for Attack
            // to play it.
            Vector3 offsetFx = new Vector3(0.04f,0,0);
            _shooterLeftFX = (GameObject)Object.Instantiate(_shooterFXPrefab, _bone08end.position + offsetFx, _bone08end.rotation);
            _shooterLeftFX.transform.parent = _bone08end;
		
            _shooterLeftFX.animation["SHOOTER_VFXs"].speed = 0.0f;
		    _shooterLeftFX.animation["SHOOTER_VFXs"].wrapMode = WrapMode.Once;

            _shooterRightFX = (GameObject)Object.Instantiate(_shooterFXPrefab, _bone11end.position + offsetFx, _bone11end.rotation);
            _shooterRightFX.transform.parent = _bone11end;
		
            _shooterRightFX.animation["SHOOTER_VFXs"].speed = 0.0f;
		    _shooterRightFX.animation["SHOOTER_VFXs"].wrapMode = WrapMode.Once;
        }
	}
	
	protected override void UpdateFromLevel()
	{
		base.UpdateFromLevel();
		
		// Without a bonus pack manager the damage keeps its previous value. Otherwise the level's
		// base damage is scaled by _damagesModifier, rounded and adjusted; for example, 20 × 1.2
		// gives 24 before the bonus.
		if(RALSAVO_BonusPackManager.Instance) {
			_directLightDamage = RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.LightAttackDamages, Mathf.RoundToInt(_directLightDamageByLevel[_level] * _damagesModifier));
		}
		
		_shootTime = _shootTimeByLevel[_level];
		
		for(int i=0; i<POOL_SIZE; ++i)		
		{
			// Every pooled bullet gets the base damage, and LaunchBullet still sets the damage
			// again for each shot.
			_bulletsPool[i].Damage = _directLightDamage;
		}
	}
	
    #region Update methods
	private void Update()
	{
		if(Active && _detector.UpdateTarget())
		{
			UpdateTargeting();
		}
	}
	private void UpdateTargeting()
	{
		Vector3 target = _detector.Target.transform.position;
		Vector3 direction = target - transform.position;
		Quaternion lookRotation = Quaternion.LookRotation(direction, Vector3.up);
		transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, Time.deltaTime * _rotationVelocity);
		
		if(_attackAvailable && Vector3.Angle(transform.forward, direction) < _maxShootAngle)
		{
			Attack();
		}
	}
	
	private void Attack()
	{		
		if(_attackAlternance)
		{			
			SendMessage("SetAnimation", "left_shoot");
			
			if(_shooterLeftFX)
			{
				_shooterLeftFX.animation["SHOOTER_VFXs"].speed = 1.0f;
				_shooterLeftFX.animation.Play();
			}
		}
		else
		{
			SendMessage("SetAnimation", "right_shoot");
			
			if(_shooterRightFX)
			{
				_shooterRightFX.animation["SHOOTER_VFXs"].speed = 1.0f;
				_shooterRightFX.animation.Play();
			}
		}
		
		_currentTarget = _detector.Target;
		// Queued, so idle follows the shot clip instead of cutting it.
		SetIdleAnimation(true);
		_attackAlternance = !_attackAlternance;
		StartCoroutine(AttackTimerCoroutine());
	}
	private IEnumerator AttackTimerCoroutine()
	{
		// This runs before StartCoroutine returns, so the next frame cannot fire again; the flag
		// comes back after _shootTime seconds.
		_attackAvailable = false;
		
		yield return new WaitForSeconds(_shootTime);
		
		_attackAvailable = true;
	}
	private void nextBullet()
	{
		++_bulletIndex;
		if(_bulletIndex >= _bulletsPool.Length)
		{
			_bulletIndex = 0;
		}
	}
	#endregion

	#region Animation events
	public void ShotLeftAnimationEvent()
	{
		// A null or destroyed target drops the shot without moving the pool index.
		if(_currentTarget == null)
		{
			return;
		}
		
		Transform t = _bulletsPool[_bulletIndex].gameObject.transform;
		t.position = _launcherLeft.position;
		t.rotation = _launcherLeft.rotation;
		
		LaunchBullet();
	}
	public void ShotRightAnimationEvent()
	{
		if(_currentTarget == null)
		{
			return;
		}
		
		Transform t = _bulletsPool[_bulletIndex].gameObject.transform;
		t.position = _launcherRight.position;
		t.rotation = _launcherRight.rotation;
		
		LaunchBullet();
	}
	#endregion
    #region Other events
	public void LaunchBullet()
	{
		RALSAVO_LinearBullet b = _bulletsPool[_bulletIndex];
		
		//Rattrapage des différences de hauteurs
		Vector3 pos = new Vector3(0.0f, b.transform.position.y, 0.0f);
		// The launch vector carries only the bullet's current height, raised one unit for a flying
		// target.
		if (_currentTarget.Flying)
		{
			pos += Vector3.up;
		}
		
		//BoostCoeff du sonar
		if (_currentTarget == RALSAVO_LevelData.Instance.TargetToFocus)
		{
			// The sonar focus target takes boosted damage rounded down; for example, 25 × 1.1 =
			// 27.5 gives 27.
			b.Damage = Mathf.FloorToInt(_directLightDamage * _sonarBoostCoeff);
		}
		else
		{
			b.Damage = _directLightDamage;
		}
		
		//Lancement du projectile
		b.Launch(_currentTarget, pos);
		nextBullet();
	}
	#endregion
	#region Other methods
	/// <summary>
	/// Frozen stops the animation first; light-off or stun uses lightoffM, and otherwise idle
	/// plays, queued or immediate as queued_ asks.
	/// </summary>
	public void SetIdleAnimation(bool queued_)
	{
		if(Frozen)
		{
			SendMessage("StopAnimation");
		}
		else if(Lightoff || Stuned)
		{
			SendMessage(queued_ ? "SetQueueAnimation" : "SetAnimation", "lightoffM");
		}
		else
		{
			SendMessage(queued_ ? "SetQueueAnimation" : "SetAnimation", "idle");
		}
	}
    public void PlayShootSoundEvent()
    {
        CYREVIO_Mgr.Sound.Play(_shootAudioClip, audio);
    }
	#endregion
}
