/*
 * A shadow that keeps a pool of ravens orbiting an attach point and sends all of them at the
 * nearest eligible companion. The ravens are created once start scaling completes. Each Update,
 * while the shadow is active, moving, ready and out of the fog, it searches for a target. A launch
 * marks the target ToBeLightPenalized, detaches and launches every raven, then starts a cooldown.
 * The cooldown waits for the mark to clear and for the first raven's trail time before allowing
 * attacks again.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/Shadows/RALSAVO_RavensShadow")]
public class RALSAVO_RavensShadow : RALSAVO_BasicShadow
{
	[SerializeField]
	private RALSAVO_Raven _ravenPrefab;
	[SerializeField]
	private float[] _ravenStunDuration = new float[3];
	[SerializeField]
	private float _ravenStunRangecoeff = 0.5f;
	[SerializeField]
	private float _ravenVelocity = 20;
	[SerializeField]
	private float _detectionRadius;
	[SerializeField]
	private LayerMask _companionLayer;
	[SerializeField]
	private Vector3 _ravenOffset = Vector3.zero;
	[SerializeField]
	private float _ravenPathAngle = 30.0f;
	[SerializeField]
	private int _nbRavensInOrbit = 3;
	[SerializeField]
	private float _ravenOrbitRadius = 0.5f;
	[SerializeField]
	private float _ravenBeatAroundVelocity = 2f;
	[SerializeField]
	private Transform _refRotationPoint;
	[SerializeField]
	private AudioClip _attackClip;
	
	private RALSAVO_Raven[] _ravensPool;
	private Quaternion _aroundOrientation;
	private Vector3 _rotationAxis;
	
	private RALSAVO_BasicCompanion _currentTarget;
	
	private bool _attackAvailable = true;
	
	public Vector3 RavenOffset
	{
		set { _ravenOffset = value; }
		get { return _ravenOffset; }
	}
	
	public int NbRavensInOrbit
	{
		get { return _nbRavensInOrbit; }
	}
	
	public float RavenOrbitRadius
	{
		get { return _ravenOrbitRadius; }
	}
	
	public float StunDuration
	{
		// Per-level stun duration; Level 1 reads index 0.
		get { return _ravenStunDuration[Level - 1]; }
	}
	
	public float StunRangeCoeff
	{
		get	{ return _ravenStunRangecoeff; }
	}
	
	public float RavenPathAngle
	{
		get { return _ravenPathAngle; }
		set { _ravenPathAngle = value; }
	}
	
	public Transform AttachPoint
	{
		get { return _refRotationPoint; }
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		_splineFollowingSteers = new Steering[2];
		_splineFollowingSteers[0] = GetComponent<SteerForPathSimplified>();
		_splineFollowingSteers[1] = GetComponent<SteerForSeparation>();
		// tablo des ravens
		_ravensPool = new RALSAVO_Raven[_nbRavensInOrbit];
	}
	
	protected override void OnStartScaleComplete()
	{
		base.OnStartScaleComplete();
		// Créer les ravens
		for (int i = 0; i < _nbRavensInOrbit; i++)
		{
			// Fills the pool sized in Awake; each raven's ID sets its place around the creator.
			_ravensPool[i] = (RALSAVO_Raven)Instantiate(_ravenPrefab);
			_ravensPool[i].Velocity = _ravenVelocity;
			_ravensPool[i].Creator = this;
			_ravensPool[i].BeatAroundVelocity = _ravenBeatAroundVelocity;
			_ravensPool[i].ID = i;
			_ravensPool[i].Trail.enabled = true;
			_ravensPool[i].transform.parent = _refRotationPoint;
			_ravensPool[i].InitializePositionAroundCreator();
		}
	}
	
	public override void Update()
	{
		base.Update();
		
		if (!_active || _still || !_attackAvailable || InTheFog)
			return;
		
		LaunchRaven();
	}

	private IEnumerator AttackTimerCoroutine()
	{
		_attackAvailable = false;
		// Waits while the target still exists and is still marked; a destroyed target ends the
		// wait at once.
		while (_currentTarget && _currentTarget.ToBeLightPenalized)
			yield return null;
	
		if (_ravensPool[0].Trail)
			yield return new WaitForSeconds(_ravensPool[0].Trail.time);
		
		// If the first raven's trail no longer exists, _attackAvailable stays false and the shadow
		// stops attacking.
		if (_ravensPool[0].Trail)
		{
			// Ravens are back, we can attack again !
			for (int i = 0; i < _nbRavensInOrbit; i++)
			{
				_ravensPool[i].Trail.enabled = true;
			}
			_attackAvailable = true;
		}
	}
	
	public void LaunchRaven()
	{
		// On récupère le pnj le plus prêt de nous et libre
		_currentTarget = null;
		Collider[] detectedColliders = Physics.OverlapSphere(transform.position, _detectionRadius, _companionLayer);
		
		if (detectedColliders.Length > 0)
		{
			// Squared distances are compared, so no square root is needed; a companion 3 units
			// away scores 9.
			float smallestDist = 10000, dist = 0;
			
			foreach (Collider coll in detectedColliders)
			{
				RALSAVO_BasicCompanion companion = coll.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
				
				// Only active, unmarked, living, unprotected companions qualify; the mark set
				// below makes later searches skip this one.
				if (companion.Active && !companion.ToBeLightPenalized && companion.Life > 0
				    && !companion.Protected)
				{
					dist = Vector3.SqrMagnitude(companion.transform.position - transform.position);
				
					if (dist < smallestDist)
					{
						_currentTarget = companion;
						smallestDist = dist;
					}
				}
			}
		}
		
		// Dispatching
		if (_currentTarget)
		{
			_currentTarget.ToBeLightPenalized = true;
			CYREVIO_Mgr.Sound.Play(_attackClip, audio);
			for (int i = 0; i < _nbRavensInOrbit; i++)
			{
				// Ravens leave the attach point so they fly freely toward the target.
				_ravensPool[i].transform.parent = null;
				_ravensPool[i].Launch(_currentTarget);
				_ravensPool[i].Trail.enabled = true;
			}
			StartCoroutine(AttackTimerCoroutine());
		}
	}
	
	public override void Kill()
	{
		
		// Cleared before the base kill so Update cannot launch ravens again.
		_attackAvailable = false;
		base.Kill();
	}
}
