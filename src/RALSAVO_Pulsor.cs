/*
 * Runs a companion that strikes everything within its light range in one area blow, then recharges
 * before it can strike again. A small state machine guards the cycle. From IDLE, Update starts
 * PunchCoroutine when the detector has a target or obstacles are listed, and after a two-second
 * wind-up the punch animation plays. PunchAnimationEvent, when called, applies light and physical
 * damage to shadows and physical damage to obstacles, then sets FLAT and starts Charge. Charge
 * waits out the per-level delay and any stun or freeze, then plays the load animation.
 * ChargeEndAnimationCoroutine returns the state to IDLE shortly before that clip ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Companions/RALSAVO_Pulsor")]

public class RALSAVO_Pulsor : RALSAVO_BasicCompanion
{
    [SerializeField]
    private LayerMask _shadowLayer = 0;
    [SerializeField]
    private LayerMask _obstacleLayer = 0;

    [SerializeField]
    private int _directLightDamage    = 0;
    [SerializeField]
    private float[] _delayBeforeCharge = new float[3];
    [SerializeField]
    private int _directPhysicalDamage = 0;
    
    [SerializeField]
    private AudioClip _punchAudioClip = null;
    [SerializeField]
    private AudioClip _loadAudioClip = null;

    [SerializeField]
    private GameObject _pulsorFXPrefab = null;
    private GameObject _pulsorFX = null;

    private RALSAVO_TargetDetector _detector = null;

    /// <summary>
    /// Set at the end of Start; until then Charge skips its delay.
    /// </summary>
    private bool _initialized = false;

	private List<RALSAVO_Obstacle> _obstaclesList = new List<RALSAVO_Obstacle>();
    
    /// <summary>
    /// Update may begin a punch only from IDLE. PUNCH covers the wind-up, FLAT the time after
    /// impact, and CHARGE the reload animation.
    /// </summary>
    private enum State
    {
        IDLE,
        CHARGE,
        PUNCH,
        FLAT
    }

    private State _state = State.IDLE;

    public override bool Lightoff
    {
        get { return base.Lightoff; }
        set 
        { 
            base.Lightoff = value;
            // The pose is refreshed only while idle, so the punch and charge animations are not
            // cut off.
            if (_state == State.IDLE)
            {
                SetIdleAnimation(false);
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
            // Animation is paused or resumed only on an actual change, compared against the old
            // value before it is stored.
            if (!value && Frozen)
            {
                SendMessage("PauseAnimation", false);
            }
            else if (value && !Frozen)
            {
                SendMessage("PauseAnimation", true);
            }
            base.Frozen = value;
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
                SetIdleAnimation(false);
            }
        }
    }

    public float[] DelayBeforeCharge
    {
        get
        {
            return _delayBeforeCharge;
        }
    }

    public int DirectLightDamage
    {
        get
        {
            return _directLightDamage;
        }
    }

    public int DirectPhysicalDamage
    { 
        get
        {
            return _directPhysicalDamage;
        }
    }

    protected override void Awake()
    {
		base.Awake();
		
        _detector = _lightCookie.GetComponent<RALSAVO_TargetDetector>();
        _detector.Creator = this;

        if (_pulsorFXPrefab)
        {
            _pulsorFX = (GameObject)Instantiate(_pulsorFXPrefab, transform.position, Quaternion.identity);
            _pulsorFX.transform.parent = transform;
            // The effect is prepared at speed 0 and clamped on its end frame, so it waits until
            // PunchCoroutine sets its speed to 1 and plays it.
            _pulsorFX.animation["PULSEUR_VFXs"].speed = 0;
            _pulsorFX.animation["PULSEUR_VFXs"].wrapMode = WrapMode.ClampForever;
        }
    }
	
	protected override void Start()
	{
		base.Start();
        // Damage is converted once, here: scaled by _damagesModifier, rounded, then passed through
        // the bonus pack manager. For example, 10 with modifier 1.5 becomes 15 before bonuses, and
        // the properties report the converted values from then on.
        _directLightDamage = RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.LightAttackDamages, Mathf.RoundToInt(_directLightDamage * _damagesModifier));
        _directPhysicalDamage = RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.PhysicalDamages, Mathf.RoundToInt(_directPhysicalDamage * _damagesModifier));
		_initialized = true;
	}

    protected override void UpdateFromLevel()
    {
		base.UpdateFromLevel();
    }

    private static bool isNull(MonoBehaviour p)
    {
        return null == p;
    }
    private void Update()
    {
        if (Active && _state == State.IDLE)
        {
            if (_detector.UpdateTarget())
            {
                StartCoroutine(PunchCoroutine());
            }
			else if (_obstaclesList.Count > 0)
			{
				// The null check goes through Unity's overloaded equality, so a destroyed obstacle
				// at the head of the list triggers a cleanup instead of a punch; the next frame
				// looks again.
				if (null == _obstaclesList[0]) _obstaclesList.RemoveAll(isNull);
				else StartCoroutine(PunchCoroutine());
			}
        }
    }

    private IEnumerator PunchCoroutine()
    {
        // Leaving IDLE at once stops Update from starting another coroutine during the wait.
        _state = State.PUNCH;
        yield return new WaitForSeconds(2);
        _obstaclesList.RemoveAll(isNull);
        // Targets are checked again after the wind-up; if none remain, the punch is cancelled and
        // the state goes back to IDLE.
        if (_detector.UpdateTarget() || _obstaclesList.Count > 0)
        {
            CYREVIO_Mgr.Sound.Play(_punchAudioClip, audio);
            SendMessage("SetAnimation", "punch_impact");
            // The flat pose is queued to follow the impact clip.
            SendMessage("SetQueueAnimation", "flat");
            if (_pulsorFX)
            {
                _pulsorFX.animation["PULSEUR_VFXs"].speed = 1;
                _pulsorFX.animation.Play();
            }
        }
        else
        {
            _state = State.IDLE;
        }
    }

    public void PunchAnimationEvent()
    {
        Collider[] colliders = Physics.OverlapSphere(transform.position
            , CorrectedLightRange
            , _shadowLayer);
        if (colliders.Length > 0)
        {
            // Boosted values are computed once per blow and used only for the level's focus
            // target.
            int boostedLightDamage = Mathf.FloorToInt(_directLightDamage * _sonarBoostCoeff);
            int boostedPhysicalDamage = Mathf.FloorToInt(_directPhysicalDamage * _sonarBoostCoeff);

            foreach (Collider col in colliders)
            {
                RALSAVO_BasicShadow shadow = RALSAVO_BasicShadow.GetShadow(col.gameObject);
                // Fog shields a shadow here whatever the level's fog setting is.
                if (shadow && !shadow.InTheFog)
                {
					if (!shadow.Flying || _canTouchFlying)
					{
                        if (shadow == RALSAVO_LevelData.Instance.TargetToFocus)
                        {
                            shadow.AddPhysicalDamage(boostedPhysicalDamage);
                            shadow.AddDirectLightDamage(boostedLightDamage);
                        }
                        else
                        {
                            shadow.AddPhysicalDamage(_directPhysicalDamage);
                            shadow.AddDirectLightDamage(_directLightDamage);
                        }
						// Hitting a RALSAVO_Boss_03 ends the loop, so no later shadow in this blow
						// takes damage.
						if (shadow.GetComponent<RALSAVO_Boss_03>())
						{
							// do not continue only for pulsor boss fight
							break;
						}
					}
                }
            }
        }
		
		colliders = Physics.OverlapSphere(transform.position
			, CorrectedLightRange
			, _obstacleLayer);
		if (colliders.Length > 0)
		{
			foreach (Collider col in colliders)
			{
				RALSAVO_Obstacle obstacle = col.GetComponent<RALSAVO_Obstacle>();
				
				if (null != obstacle)
				{
					// Obstacles receive the unboosted physical damage.
					obstacle.AddPhysicalDamage(_directPhysicalDamage);
				}
			}
		}
			
        // The state stays FLAT through the charge delay, so Update cannot punch again until
        // charging finishes.
        _state = State.FLAT;
        StartCoroutine(Charge());
    }


    private IEnumerator Charge()
    {
		if (_initialized)
		{
			// A blow that lands before Start has finished goes straight to charging with no delay.
			yield return new WaitForSeconds(_delayBeforeCharge[_level]);
		}
        // Charging is held back, checked every frame, while stunned or frozen.
        while (Stuned || Frozen)
        {
            yield return null;
        }
        _state = State.CHARGE;
        CYREVIO_Mgr.Sound.Play(_loadAudioClip, audio);
        // Level 0 plays load_lvl1, level 1 plays load_lvl2, and so on.
        string anim = "load_lvl" + (_level + 1);
        SendMessage("SetAnimation", anim);
        // Queues the idle or light-off pose to follow the load clip.
        SetIdleAnimation(true);
        StartCoroutine(ChargeEndAnimationCoroutine());
    }
	
	private IEnumerator ChargeEndAnimationCoroutine()
	{
		// IDLE returns 0.3 seconds before the load clip ends; for example, a 1.5-second clip frees
		// the companion after 1.2 seconds.
		yield return new WaitForSeconds(animation.GetClip("load_lvl" + (_level + 1)).length - 0.3f);
		_state = State.IDLE;
	}
	
	public void ChargeEndAnimationEvent()
	{
	}

    public void SetIdleAnimation(bool queued_)
    {
		if (Frozen)
		{
            SendMessage("PauseAnimation", true);
		}
		else if (Lightoff)
		{
			SendMessage(queued_ ? "SetQueueAnimation" : "SetAnimation", "lightoffM");
		}
		else if (Stuned)
		{
			// A stunned Pulsor that is lying flat keeps that pose instead of switching to
			// light-off.
			if (_state != State.FLAT)
			{
				SendMessage(queued_ ? "SetQueueAnimation" : "SetAnimation", "lightoffM");
			}
		}
		else
		{
			SendMessage(queued_ ? "SetQueueAnimation" : "SetAnimation", "idle");
		}
    }
	
    protected override void OnDestroy()
    {
		base.OnDestroy();
        // The effect object is destroyed along with the companion.
        Destroy(_pulsorFX);
    }
}
