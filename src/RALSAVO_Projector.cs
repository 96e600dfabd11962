/*
 * Drives a companion that turns toward the target given by its RALSAVO_TargetDetector. Once aimed
 * closely enough, it shines light onto the target through a Unity Projector, dealing light damage
 * over time to shadows around it. Each frame Update asks the detector for a target, and
 * UpdateTargeting turns the body and opens the beam through Shoot. Attack converts elapsed beam
 * time into whole damage points, and SetIdleAnimation switches the beam, sound and effects off.
 * UpdateFromLevel sets range, damage rate and cone scale per level, passing damage through the
 * bonus pack manager. The light-off, frozen and stunned setters all route through
 * SetIdleAnimation.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Companions/RALSAVO_Projector")]

public class RALSAVO_Projector : RALSAVO_BasicCompanion
{
    [SerializeField]
    private LayerMask _shadowLayer = 0;

    [SerializeField]
    private Projector _projector = null;

    [SerializeField]
    private GameObject _headLightFX = null;
    [SerializeField]
    private GameObject _phare = null;
    [SerializeField]
    private Transform _phareCone = null;
    
    [SerializeField]
    private float _rotationVelocity = 3f;
    [SerializeField]
    private float _maxShootAngle = 30f;
	
	[SerializeField]
    private AudioClip _burnFollowClip = null;

    [SerializeField]
    private float[] _rangeByLevel = new float[] {0.5f, 1f, 1.5f};
    [SerializeField]
    private int[] _directLightDamageByLevel = new int[] { 5, 10, 15 };
    [SerializeField]
    private Vector3[] _phareConeScaleByLevel = new Vector3[] { Vector3.one, Vector3.one, Vector3.one };
    
    private float _range          = 1f;
    private int _directLightDamage          = 0;
    /// <summary>
    /// Seconds of beam time per damage point, the inverse of _directLightDamage.
    /// </summary>
    private float _tick              = 0f;
    /// <summary>
    /// Accumulates beam time not yet turned into damage and is carried across frames.
    /// </summary>
    private float _timer             = 0;

    private RALSAVO_TargetDetector _detector = null;
    
    private bool _attacking = false;

    public override bool Lightoff
    {
        get { return base.Lightoff; }
        set
        {
            base.Lightoff = value;
            // The head light effect shows only while the light is on.
            _headLightFX.SetActiveRecursively(!value);
            SetIdleAnimation();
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
            SetIdleAnimation();
        }
    }

    public override bool Stuned
    {
        get { return base.Stuned; }
        set 
        { 
            base.Stuned = value;
            SetIdleAnimation();
        }
    }

    public float[] RangeByLevel 
	{ 
		get
		{
			return _rangeByLevel;
		} 
	}
    
    public int[] DirectLightDamageByLevel
	{
		get
		{
			return _directLightDamageByLevel;
		}
	}

    protected override void Awake()
    {
		base.Awake();
		
        // The detector lives on _lightCookie, and setting Creator links it back to this companion.
        _detector = _lightCookie.GetComponent<RALSAVO_TargetDetector>();
        _detector.Creator = this;
        _projector.enabled = false;
        // The projector and _phare start hidden; Shoot shows them and SetIdleAnimation hides them
        // again.
        _phare.SetActiveRecursively(false);
    }
	
	protected override void UpdateFromLevel()
	{
		base.UpdateFromLevel();
		
        _range = _rangeByLevel[_level];
        _projector.orthographicSize = _range;
        // Without a bonus pack manager the damage keeps its previous value, which starts at 0.
        if (RALSAVO_BonusPackManager.Instance)
        {
            _directLightDamage = RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.LightAttackDamages, Mathf.RoundToInt(_directLightDamageByLevel[_level] * _damagesModifier));
        }
        // For example, 10 damage per second gives a tick of 0.1 seconds per point.
        _tick = 1.0f / _directLightDamage;		
		
        _phareCone.localScale = _phareConeScaleByLevel[_level];
	}

    private void Update()
    {
        if (Active)
        {
            if (_detector.UpdateTarget())
            {
                UpdateTargeting();
                if (_attacking)
                {
                    Attack();
                }
            }
            else
            {
                // Losing the target mid-attack shuts the beam down; if no attack is running there
                // is nothing to reset.
                if (_attacking)
                {
                    SetIdleAnimation();
                }
            }
        }
    }

    public void UpdateTargeting()
    {
        Vector3 targetPos = _detector.Target.transform.position;
        Vector3 targetDir = targetPos - transform.position;
        Quaternion quat = Quaternion.LookRotation(targetDir, Vector3.up);
        // Lerp eases the body toward the target instead of snapping, so firing waits until the
        // angle falls under _maxShootAngle.
        transform.rotation = Quaternion.Lerp(transform.rotation, quat, Time.deltaTime * _rotationVelocity);
        if (Vector3.Angle(transform.forward, targetDir) < _maxShootAngle)
        {
            if (!_attacking)
            {
                Shoot();
            }
            Vector3 projectorTargetPos = _detector.Target.transform.position;
            // The projector is placed one unit above the target's position and follows it on every
            // aimed frame.
            projectorTargetPos.y++;
            _projector.transform.position = projectorTargetPos;
        }
    }

    private void Shoot()
    {
        _attacking = true;
        _projector.enabled = true;
        _phare.SetActiveRecursively(true);
        // Resetting the timer makes damage count from the moment the beam opens.
        _timer = 0;

        SendMessage("StopAnimation");
    }

    private void Attack()
    {
        _timer += Time.deltaTime;
        // Only whole points are dealt. For example, 10 damage per second over 0.25 seconds gives
        // 2, and the leftover 0.05 seconds stays in _timer after the subtraction below.
        int damage = Mathf.FloorToInt(_timer * _directLightDamage);
        if (damage > 0)
        {

            // The damage area is centred on the target and uses the level's _range, the same size
            // given to the projector.
            Collider[] colliders = Physics.OverlapSphere(_detector.Target.transform.position
                                                         , _range
                                                         , _shadowLayer);
            if (colliders.Length > 0)
            {
				// The burn clip starts only if the source is not already playing, so it is not
				// restarted every frame.
				if (!audio.isPlaying)
				{
					CYREVIO_Mgr.Sound.Play(_burnFollowClip, audio, true);
				}
				
                RALSAVO_BasicShadow shadow;
                foreach (Collider col in colliders)
                {
                    shadow = RALSAVO_BasicShadow.GetShadow(col.gameObject);
                    if (shadow)
                    {
                        // Shadows inside fog are skipped only while fog is enabled for the level.
                        if (!shadow.InTheFog || !RALSAVO_LevelManager.Instance.FogEnable)
                        {
                            if (!shadow.Flying || _canTouchFlying)
                            {
                                // The level's focus target takes damage scaled by
                                // _sonarBoostCoeff, rounded down.
                                if (shadow == RALSAVO_LevelData.Instance.TargetToFocus)
                                {
                                    shadow.AddDirectLightDamage(Mathf.FloorToInt(damage * _sonarBoostCoeff));
                                }
                                else
                                {
                                    shadow.AddDirectLightDamage(damage);
                                }
                            }
                        }
                    }
                }
            }
            // Subtracting only the time already paid for lets fractional progress keep building;
            // this also runs when no shadow was hit.
            _timer -= damage * _tick;
        }
    }


    public void SetIdleAnimation()
    {
		if (_attacking)
		{
			// Audio is stopped only when leaving an attack.
			audio.Stop();
		}
        _attacking = false;
        _projector.enabled = false;
        _phare.SetActiveRecursively(false);

        // Frozen takes priority over light-off and stunned.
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

}
