/*
 * Runs a companion that turns toward the target picked by its light-cookie detector and starts a
 * shoot animation and a cooldown once it is aimed within a set angle. The projectile leaves later,
 * when the animation raises AttackAnimationEvent. That event launches the next trail from a
 * four-slot pool built in Start, using the bonus-adjusted damages and the rebound count set for
 * the current level. While an attack is pending, _attacking keeps targeting running, so the last
 * known head position stays fresh for the launch.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/Companions/RALSAVO_Rainbow")]
public class RALSAVO_Rainbow : RALSAVO_BasicCompanion
{
    #region Constants
    /// <summary>
    /// The fifth launch reuses the trail at index 0, because nextTrail wraps the launch index at
    /// this size.
    /// </summary>
    private const int POOL_SIZE = 4;
    #endregion

    #region Inspector fields
    [SerializeField]
    private int[] _directLightDamages = { 40, 20, 10, 5 };
    [SerializeField]
    private int[] _nbReboundsByLevel = { 2, 3, 4 };

    [SerializeField]
    private bool _trailCorrected = false;

    [SerializeField]
    private RALSAVO_RainbowTrail _rainbowTrailPrefab = null;
    [SerializeField]
    private Transform _launcherPoint = null;

    [SerializeField]
    private float _rotationVelocity = 5.0f;
    [SerializeField]
    private float _trailVelocity = 10.0f;
    [SerializeField]
    private float _trailGravity = 100.0f;
    [SerializeField]
    private float _maxAttackAngle = 30.0f;
    [SerializeField]
    private float _timeBetweenAttacks = 2.0f;

    [SerializeField]
    private AudioClip _shootClip1 = null;
    [SerializeField]
    private AudioClip _shootClip2 = null;

    [SerializeField]
    private GameObject _burstFXPrefab = null;
    [SerializeField]
    private GameObject _launchFXPrefab = null;
    [SerializeField]
    private GameObject _sphereFXPrefab = null;
    #endregion
    #region Members
    /// <summary>
    /// False from the start of an attack until its cooldown ends. While it is false the state
    /// setters skip their idle refresh and leave the shoot animation playing.
    /// </summary>
    private bool _attackAvailable = true;
    private int _trailIndex = 0;
    private int _nbRebounds;
    private RALSAVO_RainbowTrail[] _trailsPool;
    /// <summary>
    /// True from the start of an attack until AttackAnimationEvent. While it is true, Update keeps
    /// aiming even when the detector reports no update.
    /// </summary>
    private bool _attacking = false;

    private RALSAVO_TargetDetector _detector;
    private GameObject _launchFX;
    private Vector3 _lastTargetHeadKnowed = new Vector3();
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
            // The clip is refreshed only when no attack is running; otherwise the end of the
            // cooldown queues the matching clip.
            if (_attackAvailable)
            {
                SetIdleAnimation(false);
            }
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
            if (_attackAvailable)
            {
                SetIdleAnimation(false);
            }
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
            if (_attackAvailable)
            {
                SetIdleAnimation(false);
            }
        }
    }

    public int DirectLightDamagesByRebound
    {
        get
        {
            return _directLightDamages[0];
        }
    }
    public int[] NbReboundsByLevel
    {
        get
        {
            return _nbReboundsByLevel;
        }
    }
    public float TimeBetweenAttacks
    {
        get
        {
            return _timeBetweenAttacks;
        }
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();

        _detector = _lightCookie.GetComponent<RALSAVO_TargetDetector>();
        _detector.Creator = this;

        //Construction des FX
        if (_launchFXPrefab)
        {
            // The FX becomes a child of the companion and keeps the prefab's local pose. Its
            // launch clip is held at speed 0 with WrapMode.Once, so it stays still until
            // AttackCoroutine sets speed 1 and plays it once.
            _launchFX = (GameObject)Object.Instantiate(_launchFXPrefab);
            _launchFX.transform.parent = transform;
            _launchFX.transform.localPosition = _launchFXPrefab.transform.localPosition;
            _launchFX.transform.localRotation = _launchFXPrefab.transform.localRotation;

            _launchFX.animation["RAINBOW_LAUNCH_VFXs"].speed = 0.0f;
            _launchFX.animation["RAINBOW_LAUNCH_VFXs"].wrapMode = WrapMode.Once;
        }
    }
    protected override void Start()
    {
        base.Start();

        //Recalcul des dégâts suite aux bonus pack
        for (int i = 0; i < _directLightDamages.Length; ++i)
        {
            // Each damage is multiplied by _damagesModifier and rounded before the bonus pack
            // adjustment; for example, 40 with a modifier of 1.5 becomes 60 before the bonus.
            _directLightDamages[i] = RALSAVO_BonusPackManager.Instance.UpdateWithBonus(BonusPackType.LightAttackDamages, Mathf.RoundToInt(_directLightDamages[i] * _damagesModifier));
        }

        //Construction des projectiles
        _trailsPool = new RALSAVO_RainbowTrail[POOL_SIZE];
        for (int i = 0; i < POOL_SIZE; ++i)
        {
            // Trails are created as separate objects parked at _outOfSpace, not as children, which
            // is why OnDestroy destroys them itself.
            _trailsPool[i] = (RALSAVO_RainbowTrail)Object.Instantiate(_rainbowTrailPrefab, _outOfSpace, Quaternion.identity);
            _trailsPool[i].Damages = _directLightDamages;
            _trailsPool[i].VelocityX = _trailVelocity;
            _trailsPool[i].Gravity = _trailGravity;
            _trailsPool[i].Corrected = _trailCorrected;
            _trailsPool[i].Creator = this;

            _trailsPool[i].SphereFXPrefab = _sphereFXPrefab;
            _trailsPool[i].BurstFXPrefab = _burstFXPrefab;
        }
    }
    /// <summary>
    /// The launch FX is lifted to this transform's parent while base.UpdateFromLevel runs and
    /// attached back afterwards; the rebound count for later launches is then read at the new
    /// _level.
    /// </summary>
    protected override void UpdateFromLevel()
    {
        //Detachement du launch FX
        if (_launchFX)
        {
            _launchFX.transform.parent = transform.parent;
        }

        base.UpdateFromLevel();

        //Réattachement du launch FX
        if (_launchFX)
        {
            _launchFX.transform.parent = transform;
        }

        //Nb de rebonds
        _nbRebounds = _nbReboundsByLevel[_level];
    }

    #region Update methods
    private void Update()
    {
        if (Active)
        {
            // Targeting runs on frames where the detector reports a target update, and on every
            // frame while an attack waits for its animation event.
            if (_attacking || _detector.UpdateTarget())
            {
                UpdateTargeting();
            }
        }
    }
    private void UpdateTargeting()
    {
        if (_detector.Target == null)
        {
            return;
        }

        Vector3 target = _detector.Target.transform.position;
        Vector3 direction = target - transform.position;
        Quaternion lookRotation = Quaternion.LookRotation(direction, Vector3.up);
        // Lerp with t = deltaTime × _rotationVelocity closes a share of the remaining turn each
        // frame; at 50 frames per second and a velocity of 5, t is 0.1.
        transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, Time.deltaTime * _rotationVelocity);

        _lastTargetHeadKnowed = _detector.Target.HeadPosition;

        if (_attackAvailable && Vector3.Angle(transform.forward, direction) < _maxAttackAngle)
        {
            StartCoroutine(AttackCoroutine());
        }
    }

    private IEnumerator AttackCoroutine()
    {
        // Both flags are set before the first yield, which runs inside StartCoroutine, so the next
        // Update cannot start a second attack.
        _attacking = true;
        _attackAvailable = false;

        //Lancement de l'animation
        SendMessage("SetAnimation", "shoot_light");

        //Configuration des fx
        if (_launchFX)
        {
            _launchFX.animation["RAINBOW_LAUNCH_VFXs"].speed = 1.0f;
            _launchFX.animation.Play();
        }

        //Temporisation avant l'autoris d'attaquer à nouveau
        yield return new WaitForSeconds(_timeBetweenAttacks);

        // After _timeBetweenAttacks seconds a new attack is allowed, and the idle or light-off
        // clip is queued behind the current one.
        _attackAvailable = true;
        SetIdleAnimation(true);
    }
    private void nextTrail()
    {
        ++_trailIndex;
        if (_trailIndex >= _trailsPool.Length)
        {
            _trailIndex = 0;
        }
    }
    #endregion

    #region Animation events
    public void AttackAnimationEvent()
    {
        _attacking = false;

        //Lancement du projectile
        LaunchTrail();
    }
    #endregion

    #region Other events
    public void PrecalculateDirection()
    {
        if (_launchFX)
        {
            _trailsPool[_trailIndex].gameObject.transform.position = _launcherPoint.position;
            // Puts the trail about to be launched at the launcher and aims the launch FX at the
            // point that trail computes for the current target.
            _launchFX.transform.LookAt(_trailsPool[_trailIndex].PrecalculateDirection(_detector.Target));
        }
    }

    public void LaunchTrail()
    {
        _trailsPool[_trailIndex].gameObject.transform.position = _launcherPoint.position;
        _trailsPool[_trailIndex].Damages = _directLightDamages;
        // The trail gets the last recorded head position and the level's rebound count, and the
        // index then moves to the next pool slot.
        _trailsPool[_trailIndex].Launch(_detector.Target, _lastTargetHeadKnowed, _nbRebounds);
        nextTrail();
    }
    #endregion
    #region Other methods
    /// <summary>
    /// Frozen takes precedence and stops the animation; light-off or stun selects lightoffM, and
    /// otherwise idle plays. queued_ chooses between queuing the clip and playing it at once.
    /// </summary>
    public void SetIdleAnimation(bool queued_)
    {
        if (Frozen)
        {
            SendMessage("StopAnimation");
        }
        else if (Lightoff || Stuned)
        {
            SendMessage(queued_ ? "SetQueueAnimation" : "SetAnimation", "lightoffM");
        }
        else
        {
            SendMessage(queued_ ? "SetQueueAnimation" : "SetAnimation", "idle");
        }
    }

    private void PlayAttackSoundEvent()
    {
        //Choix aléatoire entre le son1 et le son 2
        int indexActifClip = Random.Range(0, 2);

        // Random.Range with integer bounds excludes the upper bound, so the index is 0 or 1 and
        // each clip has an even chance.
        if (indexActifClip == 0)
        {
            CYREVIO_Mgr.Sound.Play(_shootClip1, audio);
        }
        else
        {
            CYREVIO_Mgr.Sound.Play(_shootClip2, audio);
        }
    }
    #endregion

    protected override void OnDestroy()
    {
        base.OnDestroy();

        //Destruction des trails
        if (_trailsPool != null)
        {
            // The pool is null if Start never ran, and each trail is checked in case its object is
            // already destroyed.
            for (int i = 0; i < POOL_SIZE; ++i)
            {
                if (_trailsPool[i] && _trailsPool[i].gameObject)
                {
                    Object.Destroy(_trailsPool[i].gameObject);
                }
            }
        }

        //Destruction des FX
        if (_launchFX)
        {
            Object.Destroy(_launchFX);
        }
    }
}
