/*
 * Adds a ranged attack to the basic shadow. Spheres circle a spinning head pivot and bob up and
 * down. Whenever the shadow is active, moving, reloaded and out of the fog, it launches a pooled
 * larva at the nearest active, living companion in range. The larva starts from the orbit sphere
 * closest to the target, the three pooled larvas are reused in turn, and a reload coroutine blocks
 * the next shot. Orbit spheres are created in Awake and larvas in Start.
 */
using UnityEngine;
using System.Collections;
using CYREVIO;
[AddComponentMenu("Scripts/Shadows/RALSAVO_BowlerShadow")]
public class RALSAVO_BowlerShadow : RALSAVO_BasicShadow {

    [SerializeField]
    private RALSAVO_LauncherLarva _shadowSpherePrefab;
    [SerializeField]
    private GameObject _orbitSpherePrefab;
    [SerializeField]
    private int[] _shadowSphereDamage = new int[3];
    [SerializeField]
    private float _shadowSphereVelocity = 10.0f;

    [SerializeField]
    private float _reloadtime = 1.0f;

    [SerializeField]
    private int _nbShadowSphereInOrbit = 3;
    [SerializeField]
    private Transform _headSphere;
    [SerializeField]
    private float _shadowSphereOrbitVelocity = 20.0f;
    [SerializeField]
    private float _shadowSphereOrbitRadius = 2.0f;
    [SerializeField]
    private float _larvaOndulationVelocity = 1.0f;
    [SerializeField]
    private float _larvaOndulationMaxRange = 0.1f;
    [SerializeField]
    private float _larvaRotationVelocity = 5.0f;
    [SerializeField]
    private float _larvaInitialTargettingVelocity = 5.0f;

    /// <summary>
    /// The three pooled larvas are reused in turn, so a fourth launch reuses the first larva.
    /// </summary>
    private const int POOL_SIZE = 3;
    [SerializeField]
    private float _detectionRadius;
    [SerializeField]
    private LayerMask _companionLayer;


    [SerializeField]
    private Vector3 _shadowSphereOffset;
    [SerializeField]
    private AudioClip _attackClip;


    private bool _attackAvailable = true;
    private int _shadowSphereIndex;
    private GameObject[] _shadowSpheresOrbit;
    private RALSAVO_LauncherLarva[] _shadowSpheresPool;
    private float[] _larvasOndulationAngle;

    protected override void Awake()
    {
        base.Awake();

        // Only the two steers this shadow uses are stored, at SteersEnum indexes 0 and 1, so Still
        // can toggle them.
        _splineFollowingSteers = new Steering[2];
        _splineFollowingSteers[(int)SteersEnum.PATH_FOLLOWING] = GetComponent<SteerForPathSimplified>();
        _splineFollowingSteers[(int)SteersEnum.SEPARATION] = GetComponent<SteerForSeparation>();
        _shadowSpheresPool = new RALSAVO_LauncherLarva[POOL_SIZE];
        _shadowSpheresOrbit = new GameObject[_nbShadowSphereInOrbit];
        _larvasOndulationAngle = new float[_nbShadowSphereInOrbit];

        for (int i = 0; i < _nbShadowSphereInOrbit; ++i)
        {
            // Each orbit sphere gets a random bobbing phase and a random starting yaw, so they do
            // not move in step.
            _shadowSpheresOrbit[i] = Instantiate(_orbitSpherePrefab) as GameObject;
            _larvasOndulationAngle[i] = UnityEngine.Random.Range(0.0f, 360.0f);
            _shadowSpheresOrbit[i].transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0.0f, 360.0f), Vector3.up);
        }

        DispatchSpheres();
    }

    protected override void Start()
    {
        base.Start();
        for (int i = 0; i < POOL_SIZE; i++)
        {
            // Larvas wait at the out-of-space position until launched. Damage is indexed by Level
            // - 1, so Level must be set before Start and lie between 1 and the array length (3 by
            // default); _scaleCoeff must likewise already come from LevelProperties.
            _shadowSpheresPool[i] = Instantiate(_shadowSpherePrefab, RALSAVO_GlobalEnums.OUT_OF_SPACE_POS, Quaternion.identity) as RALSAVO_LauncherLarva;
            _shadowSpheresPool[i].Damage = _shadowSphereDamage[Level - 1];
            _shadowSpheresPool[i].Velocity = _shadowSphereVelocity;
            _shadowSpheresPool[i].RotationVelocity = _larvaRotationVelocity;
            _shadowSpheresPool[i].InitialTargettingVelocity = _larvaInitialTargettingVelocity;
            _shadowSpheresPool[i].Creator = gameObject;

            _shadowSpheresPool[i].transform.localScale *= _scaleCoeff;
        }
    }

    public override void Update()
    {
        base.Update();

        // The head pivot turns about world up and carries the parented orbit spheres around; each
        // sphere also spins on its own axis at 100 times the larva rotation velocity, in degrees
        // per second.
        _headSphere.transform.Rotate(Vector3.up * _shadowSphereOrbitVelocity * Time.deltaTime, Space.World);
        for (int i = 0; i < _nbShadowSphereInOrbit; ++i)
        {
            _shadowSpheresOrbit[i].transform.Rotate(Vector3.up, -Time.deltaTime * _larvaRotationVelocity * 100.0f);
        }

        OndulateLarvas();

        // With no fog exits counted, the bowler holds fire.
        if (_active && !_still && _attackAvailable && !InTheFog)
        {
            LaunchSphere();
        }

    }

    private IEnumerator AttackTimerCoroutine()
    {
        _attackAvailable = false;
        yield return new WaitForSeconds(_reloadtime);

        _attackAvailable = true;
    }

    private void DispatchSpheres()
    {
        for (int i = 0; i < _nbShadowSphereInOrbit; ++i)
        {
            _shadowSpheresOrbit[i].transform.parent = _headSphere;
            Vector3 newSpherePosition;
            newSpherePosition = _shadowSphereOffset;
            // Spheres are spaced evenly on a circle of _shadowSphereOrbitRadius in the head's
            // local x-z plane, e.g. 3 spheres at radius 2 sit at (2, 0), (-1, 1.73) and (-1,
            // -1.73); y comes from _shadowSphereOffset.
            float xFactor = (2 * Mathf.PI) / _nbShadowSphereInOrbit * i;
            newSpherePosition.x = Mathf.Cos(xFactor) * _shadowSphereOrbitRadius;
            newSpherePosition.z = Mathf.Sin(xFactor) * _shadowSphereOrbitRadius;
            _shadowSpheresOrbit[i].transform.localPosition = newSpherePosition;
        }
    }

    private void nextShadowSphere()
    {
        ++_shadowSphereIndex;
        // Cycles 0, 1, 2, 0 through the pool.
        if (_shadowSphereIndex >= _shadowSpheresPool.Length)
            _shadowSphereIndex = 0;
    }

    public void LaunchSphere()
    {
        RALSAVO_BasicCompanion target = null;
        RALSAVO_LauncherLarva largerva = _shadowSpheresPool[_shadowSphereIndex];
       

        Collider[] compagnions = Physics.OverlapSphere(transform.position, _detectionRadius, _companionLayer);
        if (compagnions.Length > 0)
        {
            // Squared distances are compared, so the starting value of 10000 excludes companions
            // more than 100 units away, even inside a larger detection radius.
            float shortestDist = 10000.0f;
            float currentDist = 0.0f;
            foreach (Collider c in compagnions)
            {
                // Each companion's collider is expected on a child of the object that holds
                // RALSAVO_BasicCompanion.
                RALSAVO_BasicCompanion b = c.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
                // Only active companions with life left are candidates.
                if (b.Active && b.Life > 0)
                {
                    currentDist = Vector3.SqrMagnitude(b.transform.position - transform.position);
                    if (currentDist < shortestDist)
                    {
                        target = b;
                        shortestDist = currentDist;
                    }

                }

            }

        }

        // With no target, neither the pool index nor the reload timer changes, so the search
        // repeats on the next frame.
        if (target)
        {
            CYREVIO_Mgr.Sound.Play(_attackClip, audio);
            largerva.transform.position = GetBulletStartPosition(target.transform.position);
            // Aims at half the target's height above its position.
            largerva.Launch(target, new Vector3(0, target.Height * 0.5f, 0));
            nextShadowSphere();
            StartCoroutine(AttackTimerCoroutine());
        }

    }

    private Vector3 GetBulletStartPosition(Vector3 targetPos_)
    {
        float shortestDist = 10000.0f;
        float currentDist = 0.0f;
        // Starts from the first orbit sphere, so at least one must exist; returns the world
        // position of the sphere nearest the target.
        Vector3 closestSpherePos = _shadowSpheresOrbit[0].transform.position;
        foreach (GameObject g in _shadowSpheresOrbit)
        {
            currentDist = Vector3.SqrMagnitude(g.transform.position - targetPos_);
            if (currentDist < shortestDist)
            {
                closestSpherePos = g.transform.position;
                shortestDist = currentDist;
            }
        }

        return closestSpherePos;

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Orbit spheres are separate instances created in Awake, so they are destroyed explicitly
        // with the shadow.
        for (int i = 0; i < _nbShadowSphereInOrbit; ++i)
        {
            Destroy(_shadowSpheresOrbit[i]);
        }
    }

    private void OndulateLarvas()
    {
        for (int i = 0; i < _nbShadowSphereInOrbit; ++i)
        {
            // The angle advances by 100 times the ondulation velocity per second and wraps at 360
            // to stay bounded.
            _larvasOndulationAngle[i] += Time.deltaTime * _larvaOndulationVelocity * 100;
            if (_larvasOndulationAngle[i] > 360.0f)
            { 
                _larvasOndulationAngle[i] -= 360.0f;

            }
            Vector3 newPosition = _shadowSpheresOrbit[i].transform.localPosition;

            // Height bobs within plus or minus _larvaOndulationMaxRange (0.1 by default) around
            // the offset height, while x and z keep the circle positions from DispatchSpheres.
            newPosition.y = _shadowSphereOffset.y+ Mathf.Cos(_larvasOndulationAngle[i])* _larvaOndulationMaxRange;
            _shadowSpheresOrbit[i].transform.localPosition = newPosition;

           
        }




    }

   




}
