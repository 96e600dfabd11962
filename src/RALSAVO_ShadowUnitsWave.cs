/*
 * Spawns one wave of shadow units at a vortex and sends each one along a pathway built from a
 * Bezier spline. Start, or LaunchOnSpecificVortexAndSplines, converts the splines to pathways, and
 * Launch runs CreateUnits. CreateUnits handles the `UnitSpawn` entries in order. For each one it
 * waits for that entry's time and kill conditions and for Stop to clear. It then picks a spline,
 * places and orients the shadow, has the waves sequencer create it, and assigns its path. When
 * every entry has spawned, it reports the end of the wave with its Id and can destroy itself.
 */
using System.Collections;
using System.Collections.Generic;
using C5;
using UnityEngine;
using UnitySteer;

/// <summary>
/// One wave entry holds the shadow type and level and a spline index, where -1 means a random
/// spline. It can wait `_delay` seconds, wait until all earlier shadows of the wave are gone, or
/// both, before spawning.
/// </summary>
[System.Serializable]
[AddComponentMenu("Scripts/Waves/RALSAVO_ShadowUnitsWave")]
public class UnitSpawn
{
    public TypeOfShadow _type;
    public bool killCondition;
    public float _delay;
    public bool timeCondition = true;
    public int _level = 1;
    public int _splineID = -1;

}

[System.Serializable]
public class UnitPath
{
    // Reference to the Bezier Curve representing the Spline
    public AntaresBezierCurve _refSpline;
    public Transform _spawnPoint;

}


public class RALSAVO_ShadowUnitsWave : MonoBehaviour
{
    public float _vortexRadius; // Radius of the sphere where shadows will be spawned
    public Transform _vortex; // Vortex prefab
    [SerializeField] private AntaresBezierCurve[] _splines; // Table of Bezier Curve representing the 3 possible paths

    // Units
    public UnitSpawn[] _enemies; // Table structure representing a whole wave
    private int nbUnitsInWave; // Total number of units in the wave
    private RALSAVO_BasicShadow basicAIController; // Temp...
    private int nbSpawnUnits; // Number of units spawned since start of wave (iem on counter value)
    private int nbSpawnPoints;


    // Paths
    private Vector3Pathway[] _vectorPaths; // Table of Vector3Pathway corresponding to _splines->CurvePoints()
    private Vector3 _vortexPosition; // _vortex->position
    private RALSAVO_Vortex _vortexScript;

    private bool _condTime;
    private bool _condKill;

    /// <summary>
    /// Pruned of destroyed shadows each time a kill condition is checked.
    /// </summary>
    private List<RALSAVO_BasicShadow> _spawnedShadows = new List<RALSAVO_BasicShadow>();

    private bool _isHardMode;
    private bool _autoDestroy;
    /// <summary>
    /// While true, CreateUnits holds after an entry's conditions are met and spawns that unit as
    /// soon as it turns false.
    /// </summary>
    private bool _stop = false;

    public AntaresBezierCurve[] Splines
    {
        get { return _splines; }
    }

    public bool Stop
    {
        get { return _stop; }
        set { _stop = value; }
    }

    public bool AutoDestroy
    {
        get { return _autoDestroy; }
        set { _autoDestroy = value; }
    }

	public RALSAVO_Vortex Vortex
	{
		get{return _vortexScript;}
		set{_vortexScript=value;}
	}

    /// <summary>
    /// Passed to CreateShadow for every unit and to EndOfWave once the wave has fully spawned.
    /// </summary>
    public uint Id
    {
        get;
        set;
    }

    /// <summary>
    /// Reset to false when CreateUnits begins and set to true just before the first unit spawns.
    /// </summary>
    public bool HasSpawnedItsFirstShadow
    {
        get;
        set;
    }

	void Awake()
	{
		_vortexScript = _vortex.GetComponentInChildren<RALSAVO_Vortex>();

		if(_vortexScript == null)
		{
			Debug.LogError("VortexGao ne possÃ¨de pas de script RALSAVO_Vortex !");
		}

		// We take the absolute value of this radius because we use it when calculating random position in _vortexRadius_ circle
		_vortexRadius = Mathf.Abs(_vortexRadius);
		// Cached once here; LaunchOnSpecificVortexAndSplines refreshes it when the vortex is
		// replaced.
		_vortexPosition = _vortex.position;
		nbSpawnUnits = 0;
	}

    // Use this for initialization
    void Start()
    {
        // CreateUnits indexes these pathways, so Launch must run after Start, or the wave must be
        // started through LaunchOnSpecificVortexAndSplines.
        _vectorPaths = new Vector3Pathway[_splines.Length];

        for (int i = 0; i < _splines.Length; ++i)
        {
            Vector3[] values = _splines[i].GetCurvePoints();
            C5.IList<Vector3> list = new C5.ArrayList<Vector3>();
            list.AddAll(values);

            _vectorPaths[i] = new Vector3Pathway(list, 1, false); // FALSE -> WE WANT SIMPLE PATHWAYS
        }
    }

    IEnumerator CreateUnits()
    {
        HasSpawnedItsFirstShadow = false;
        _isHardMode = CYREVIO_Mgr.Profile.ChallengeModeActivated;
        while (nbSpawnUnits < _enemies.Length)
        {
            // Returns at once when the entry has neither condition set.
            yield return StartCoroutine(WaitForNextShadowCoroutine());

            while( _stop )
            {
                yield return null;
            }

            //Marquage pour que le wavesSequencer, sache qu'au moins un shadow a Ã©tÃ© spawnÃ©
            //Utile pour la dÃ©termination du temps de la vague (Ã§a sert quand le single spawn_delay == 0, on peut alors tricher le temps de la vague)
            if( nbSpawnUnits == 0 )
            {
                HasSpawnedItsFirstShadow = true;
            }

            SteerForPathSimplified _steerPath;
            
            int splineNum = _enemies[nbSpawnUnits]._splineID;

            // Valid values are -1 through `_splines.Length - 1`; with 3 splines, an ID of 3 or -2
            // is logged and treated as random.
            if (splineNum >= _splines.Length || splineNum < -1)
            {
                Debug.LogWarning("Une unitÃ© de la vague courante possÃ¨de un numÃ©ro de spline " + splineNum + " incorrect !");
                splineNum = -1;
            }

            if (splineNum == -1)
            {
                // The integer overload excludes the max, so the result is a valid index from 0 to
                // Length - 1.
                splineNum = UnityEngine.Random.Range(0, _splines.Length);
            }

            Vector3 spawnPosition = GetNormalRandomPosition(_vectorPaths[splineNum].FirstPoint);
            int level = _enemies[nbSpawnUnits]._level;

            if (_isHardMode)
            {
                // In challenge mode, levels 1, 2 and 4 become 2, 3 and 5; level 3 and levels 5 and
                // above stay unchanged.
                if (level <= 2 || level == 4)
                {
                    level++;
                }
            }

            Vector3 vOffset = _vectorPaths[splineNum].FirstPoint - _vortexPosition;

            vOffset.y = 0;

            // Yaw only: the y component is zeroed above, so the shadow faces horizontally from the
            // vortex toward the start of its path.
            Quaternion orientation = Quaternion.FromToRotation(Vector3.forward, vOffset);

            basicAIController = RALSAVO_WavesSequencer.Instance.CreateShadow(
                                                                                     _enemies[nbSpawnUnits]._type,
                                                                                     level,
                                                                                     spawnPosition,
                                                                                     orientation,
                                                                                     Id,
                                                                                     _splines[splineNum]._customValue,
                                                                                     true
                                                                                     );
            _spawnedShadows.Add(basicAIController);
            _steerPath = basicAIController.GetComponent<SteerForPathSimplified>();
            _steerPath.Path = _vectorPaths[splineNum];


            nbSpawnUnits++;
            
        }
        // Reached only after every entry has spawned, not after the shadows die.
        RALSAVO_WavesSequencer.Instance.EndOfWave(Id);

        if( _autoDestroy )
        {
            Destroy( gameObject );
        }

    }

    IEnumerator WaitForNextShadowCoroutine()
    {
        _condTime = true;
        _condKill = true;
        // Each check coroutine sets its flag to false before its first yield, so the loop below
        // already sees it as pending.
        if (_enemies[nbSpawnUnits].timeCondition)
        {
            StartCoroutine(CheckTimeCoroutine());
        }

        if (_enemies[nbSpawnUnits].killCondition)
        {
            StartCoroutine(CheckKillCoroutine());
        }
        while (!_condTime || !_condKill)
        {
            yield return null;
        }
    }

    IEnumerator CheckTimeCoroutine()
    {
        _condTime = false;

        // The delay is read from the entry current when the wait starts.
        yield return new WaitForSeconds(_enemies[nbSpawnUnits]._delay);

        _condTime = true;
    }

    IEnumerator CheckKillCoroutine()
    {
        _condKill = false;
        // The first unit of a wave never waits for kills.
        if (nbSpawnUnits > 0)
        {
            while (!CheckPreviousShadowsAreDead())
            {
                yield return null;
            }
        }
        _condKill = true;
    }

    private bool isNull( RALSAVO_BasicShadow p )
    {
        return p == null;
    }

    private bool CheckPreviousShadowsAreDead()
    {
        // Destroyed Unity objects compare equal to null, so this drops the shadows that have been
        // killed.
        _spawnedShadows.RemoveAll( isNull );
        if (_spawnedShadows.Count == 0)
        {
            return true;
        }
        return false;
    }

    public void Launch()
    {
        StartCoroutine(CreateUnits());
    }

	public void LaunchOnSpecificVortexAndSplines(RALSAVO_Vortex vortexScript_, AntaresBezierCurve[] splines_)
	{
		_splines = splines_;
		_vortexScript = vortexScript_;
		_vortex = _vortexScript.transform;
		_vortexPosition = _vortex.position;

		_vectorPaths = new Vector3Pathway[_splines.Length];
		
		for ( int i = 0; i < _splines.Length; ++i )
		{
			Vector3[] values = _splines[i].GetCurvePoints();
			C5.IList<Vector3> list = new C5.ArrayList<Vector3>();
			list.AddAll( values );
			
			_vectorPaths[ i ] = new Vector3Pathway( list, 1, false ); // FALSE -> WE WANT SIMPLE PATHWAYS
		}


		Launch();
	}

    Vector3 GetNormalRandomPosition(Vector3 pos_)
    {
        Vector3 vOffset = pos_ - _vortexPosition;
        // Example: a path start at vortex + (0,0,5) gives (5,0,0), so the spawn lands on the x
        // axis within ±radius of the vortex. If the start lies directly above the vortex, the
        // vector is zero and the spawn is the vortex centre.
        Vector3 vShift = new Vector3(vOffset.z, 0, vOffset.x);
        float randomFactor = UnityEngine.Random.Range(-_vortexRadius, _vortexRadius);
        
        return _vortexPosition + (vShift.normalized * randomFactor);
    }

    Vector3 GetCircleRandomPosition()
    {
        // Uniform point in a disc of radius `_vortexRadius` in the XZ plane, at the vortex height.
        Vector2 insideVect = UnityEngine.Random.insideUnitCircle * _vortexRadius;

        return new Vector3(_vortexPosition.x + insideVect.x, _vortexPosition.y, _vortexPosition.z + insideVect.y);
    }



    public Vector3 GetNearestSplinePositionFrom( Vector3 refPos_ )
    {
        C5.IList<Vector3> points = new ArrayList<Vector3>();
        for( int i = 0; i < _vectorPaths.Length; ++i )
        {
            // One candidate per pathway: that pathway's curve point closest to the reference.
            points.Add( _vectorPaths[i].GetNearestCurvePoint( refPos_ ) );
        }

        int max = points.Count;
        // Only candidates whose squared distance is below 100000 (a distance of about 316) can be
        // picked, and on ties the lower index wins because the comparison is strict.
        float minSqr = 100000;
        int minIndex = -1;
        for (int i = 0; i < max; ++i)
        {
            Vector3 offset = refPos_ - points[i];
            float sqrLen = Vector3.SqrMagnitude(offset);

            if (sqrLen < minSqr)
            {
                minSqr = sqrLen;
                minIndex = i;
            }
        }

        return points[minIndex];
    }

}
