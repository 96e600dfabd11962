/*
 * Base boss built on a shadow unit. It exposes the last awoken boss as a static Instance and
 * copies the inspector life and armor into the base fields in Awake. Start finds the boss life
 * bar, and the Life setter keeps that bar in step. The boss always counts as outside the fog,
 * never in it, and ignores slow-downs. Subclasses override the intro and spawn coroutines,
 * StartDeath and Stop, and poll _isLaunched, which Launch sets. AddGridOccupation gathers the grid
 * tiles covered by a circle into _tilesList.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Shadows/RALSAVO_BasicBoss")]
public class RALSAVO_BasicBoss : RALSAVO_BasicShadow
{
	public class IntCoords
	{
		public IntCoords(int x_, int y_) { x = x_; y = y_; }
		
		public int x;
		public int y;
	}
	
	/// <summary>
	/// Overwritten by every Awake and never cleared.
	/// </summary>
	private static RALSAVO_BasicBoss _instance = null;
	public static RALSAVO_BasicBoss Instance{ get { return _instance; } }
	
	/// <summary>
	/// Only read in Awake, where it seeds both _initialLife and _lifePoints.
	/// </summary>
	[SerializeField] private int _life = 2000; // Internal, do not use directly !
	[SerializeField] private int _armor = 0; // Internal, do not use directly !
	[SerializeField] private string _introDial = null;
	[SerializeField] private int _introDialMusicId = -1;
	[SerializeField] private string _endDial = null;
	[SerializeField] protected AudioSource _audio1 = null;
	[SerializeField] protected AudioSource _audio2 = null;
	[SerializeField] private AudioClip _agonizeClip = null;
	[SerializeField] protected AudioClip _outClip = null;
	[SerializeField] protected Transform _targetTransformRef = null;

	protected System.Collections.Generic.List<IntCoords> _tilesList = new System.Collections.Generic.List<IntCoords>();
	
	protected bool _isLaunched = false;
	protected RALSAVO_ShadowUnitsWave _currentWave = null; public RALSAVO_ShadowUnitsWave CurrentWave { get { return _currentWave; } }
	protected bool _killed = false;
	protected float _lifePercent = 0;
	protected int _nbSpeeches = 0;
	
	protected UIProgressBar _lifeBar = null;

	
	/// <summary>
	/// The getter always reports 1, and the setter resets the base counter to 0 whatever value is
	/// assigned.
	/// </summary>
	public override int OutsideFogCount { get{ return 1; } 
		set
		{
			_outsideFogCount = 0;
		}
	}
	
	public override bool InTheFog { get { return false; } }
	
	public override int Life
	{
		get
		{
			return base.Life;
		}
		set
		{
			base.Life = value;
			if (_lifeBar)
			{
				
				// The float cast avoids integer division: 500 points left of 2000 gives 0.25. The
				// bar hides once the ratio reaches exactly 0.
				_lifeBar.Value = (float)_lifePoints/_initialLife;
				if (_lifeBar.Value == 0)
				{
					_lifeBar.Hide(true);
				}
			}
		}
	}
	
	
	public override bool Still
	{
		get
		{
			return _still;
		}
		set
		{
			_still = value;
			// A still boss cannot move, and releasing it allows movement again.
			CanMove = !value;
		}
	}
	
	public string EndDialogue { get  { return _endDial ;} }

	public RALSAVO_Vortex CurrentActiveVortex { get; set; }
	

	// Use this for initialization
	protected override void Awake ()
	{
		base.Awake();
		_instance = this;
		// _initialLife is the divisor used by the Life setters here and in subclasses, so it must
		// be set before any damage arrives.
		_initialLife = _lifePoints = _life;
		_armorPoints = _armor;
		_killed = false;
		_nbSpeeches = 0;
		CurrentActiveVortex = null;
	}
	
	protected override void Start()
	{
		base.Start();
		// Needs the level manager and a boss panel that holds a UIProgressBar; HideLifeBar depends
		// on the reference stored here.
		_lifeBar = RALSAVO_LevelManager.Instance.LifeBarBossPanel.GetComponentInChildren<UIProgressBar>();
		_lifeBar.Value = 1.0f;

	}
	
	public virtual IEnumerator SpawnCoroutine(float delay_)
	{
		yield return new WaitForSeconds(delay_);
	}
	
	public virtual IEnumerator IntroCoroutine()
	{
		// The intro dialogue and its music play only while the level state is Accessible, but the
		// camera move to the memory object always happens.
		if (CYREVIO_Mgr.Profile.GetCurrentLevelState() == LevelState.Accessible)
		{
            CYREVIO_Mgr.Music.Play(_introDialMusicId, false);
            yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(_introDial, false));
        }

        yield return StartCoroutine(Camera.main.GetComponent<CYREVIO_CameraTD>().GoToTarget(RALSAVO_Memory.Instance.transform, 10.0f));
	}
	
	public void Launch()
	{
		_isLaunched = true;
	}
	
	public virtual Vector3 GetNearestSplinePositionFrom(Vector3 refPos_)
	{
		if (null != _currentWave)
			return _currentWave.GetNearestSplinePositionFrom(refPos_);
		
		// Without a current wave this returns a random unit vector rather than a spline point.
		return Random.onUnitSphere;
	}
	
	public override void SlowDown(float coeff_, float duration_)
	{
		// Does nothing, boss cannot be slowed down
	}
	
	public override void HideLifeBar()
	{
		_lifeBar.Hide(true);
	}
	
	public override void Select(GameObject fxPrefab_, float tipDuration_)
	{
		_selectFX = (GameObject)Instantiate(fxPrefab_,
				                   transform.position + _selectFXOffset, transform.rotation);
		_selectFX.transform.parent = transform;
		
		CYREVIO_Mgr.Tips.Show(_nameTextId, _descriptionTextId, tipDuration_);
	}
	
	public virtual void StartDeath()
	{
		Still = false;

		KillSonarTarget();

		CYREVIO_Mgr.Sound.Play(_agonizeClip, _audio1);
	}
	
	public virtual void Stop()
	{

	}
	
	public override void SetTargetMarker(bool state_)
	{
		if (state_)
		{
			// Calling with true a second time keeps the existing marker.
			if (_targetMarker)
				return;
			
			_targetMarker = (GameObject)Instantiate(RALSAVO_HUDController.Instance.TargetMarkerPrefab);
			// The marker follows _targetTransformRef instead of the boss root.
			_targetMarker.GetComponent<CYREVIO_SimpleBillboard>().SetRefTransform(_targetTransformRef, _targetMarkerOffset, true);
			
			_targetMarker.GetComponent<UIPanel>().BringIn();
			
		}
		else
		{
			if (!_targetMarker)
				return;
			
			Destroy(_targetMarker);
			_targetMarker = null;
		}
	}
	
	/// <summary>
	/// Scans a square of tiles reaching range = (int)(radius_/tileSize) tiles on each side of
	/// pos_'s tile, and keeps the tiles within radius_ that lie inside the grid. With radius 2.5
	/// and tile size 1, range is 2, so a 5 by 5 square is tested. The list is appended to and never
	/// cleared here, so repeated calls can add the same tile twice.
	/// </summary>
	protected void AddGridOccupation(Vector3 pos_, float radius_)
	{
		Vector3 m = Vector3.zero;
		int nTileX, nTileY;
		
		float tileSize = RALSAVO_GridController.Instance.TileSize;
		int nCenterTileX, nCenterTileY;
		
		Vector3 centerTile = RALSAVO_GridController.Instance.GetGridPosition(pos_, out nCenterTileX, out nCenterTileY);
		
		float sqrR = radius_*radius_;
		int range = (int)(radius_ / tileSize);
		
		for (int i = -range; i <= range; i++)
		{
			for (int j = -range; j <= range; j++)
			{
				
				// Offsets are measured from pos_ itself, not from the centre tile, and m.y stays
				// 0, so only the XZ distance counts.
				m.x = centerTile.x + i * tileSize - pos_.x;
				m.z = centerTile.z + j * tileSize - pos_.z;
				
				if (m.sqrMagnitude <= sqrR)
				{
					nTileX = nCenterTileX + i;
					nTileY = nCenterTileY + j;
					
					if (nTileX < RALSAVO_GridController.Instance.GridSizeX && nTileX >= 0 && nTileY < RALSAVO_GridController.Instance.GridSizeZ && nTileY >= 0)
					{
						_tilesList.Add(new IntCoords(nTileX, nTileY));
					}
				}
			}
		}
	}
}
