/*
 * Runs a support companion whose sonar cookie is scaled to the level's distance and carries an
 * invincibility zone. Selecting it makes every companion listed by that zone invincible and
 * remembers them; unselecting or being killed withdraws it. BuildCallback, level changes and
 * light-on events place and scale the matrix FX and send a CheckProximity broadcast. The state
 * setters keep the level or light-off animation in step.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Companions/RALSAVO_Sonar")]
public class RALSAVO_Sonar : RALSAVO_BasicCompanion
{
    #region Inspector fields
    [SerializeField]
    protected GameObject _sonarCookie = null;
    [SerializeField]
    private LayerMask _shadowLayer;

	[SerializeField]
	private float[] _sonarDistanceByLevel = { 10.0f, 15.0f, 20.0f };
	[SerializeField]
	private float[] _sonarBoostByLevel = { 1.1f, 1.2f, 1.3f };
	#endregion
	
	#region Members
	private bool _started = false;
	private bool _firstLightOn = true;
	private RALSAVO_InvincibilityZone _detector;
	private List<RALSAVO_BasicCompanion> _inRangeCompanions;
	#endregion

	protected override void Awake()
	{
		base.Awake();

		// Uniform scale equal to the level's distance, for example 10 at level 0.
		_sonarCookie.transform.localScale = Vector3.one * _sonarDistanceByLevel[_level];
		
		_detector = _sonarCookie.GetComponent<RALSAVO_InvincibilityZone>();
        
        _inRangeCompanions = new List<RALSAVO_BasicCompanion>();
	}
	protected override void Start()
	{
		base.Start();

        // Set after base.Start, so UpdateFromLevel refreshes the animation only once the companion
        // has started.
        _started = true;
        SetIdleAnimation();
	}

	protected override void BuildCallback()
	{
		//Lancement du socle matriciel
		_sonarFX.transform.position = transform.position + _fxOffset;
		_sonarFX.transform.parent = transform;
		
		ScaleSonarFX(_sonarCookie.transform.localScale);
		
        if(!Lightoff)
        {
		    PingDetection();
        }		
	}
	private void PingDetection()
	{
		// RequireReceiver makes Unity report an error when nothing on this object or its children
		// handles CheckProximity.
		BroadcastMessage("CheckProximity", SendMessageOptions.RequireReceiver);
		_sonarFX.SetActiveRecursively(true);
	}
	protected override void UpdateFromLevel()
	{
        //Retrait du parent pour le sonar
		Transform oldParent = _sonarFX.transform.parent;
		// The cookie is unparented while scaled and reparented afterwards, so its size is set in
		// world units rather than relative to this transform.
		_sonarCookie.transform.parent = null;
		
        // For example, level 1 with a size modifier of 2 gives a scale of 17.
        _sonarCookie.transform.localScale = Vector3.one * (_sonarDistanceByLevel[_level] + _lightZoneSizeModifier);
		
		//Pas de parent pour le socle
		if(_sonarFX && oldParent != null)
		{
			_sonarFX.transform.parent = null;
			//il faut maj la taille du socle matriciel
			ScaleSonarFX(_sonarCookie.transform.localScale);
		}
		
        base.UpdateFromLevel();
		
        //Re parentage
		_sonarCookie.transform.parent = transform;
		
		if(_sonarFX && oldParent != null)
		{
			_sonarFX.transform.parent = transform;
		}
		
		if(_started)
		{
			SetIdleAnimation();
		}
		
		// Level 0 is pinged from BuildCallback instead, so this branch covers upgrades only.
		if(!Lightoff && _level > 0)
		{
			PingDetection();
		}
	}
	
    #region Other events
	public void SetIdleAnimation()
	{	
		if(Frozen)
		{
			SendMessage("StopAnimation");
		}
		else if(Lightoff || Stuned)
		{
			SendMessage("SetAnimation",  "lightoffM");
		}
		else
		{
			// Levels 0, 1 and 2 map to lvl1, lvl2 and lvl3; any other level sends no clip.
			switch(_level)
			{
			case 2:
				SendMessage("SetAnimation", "lvl3");
				break;
			case 1:
				SendMessage("SetAnimation", "lvl2");
				break;
			case 0:
				SendMessage("SetAnimation", "lvl1");
				break;
			}
		}
	}
	
	public override void  Select()
	{
		base.Select();
        
        foreach(RALSAVO_BasicCompanion o in _detector.ProximityList)
        {
            // Each listed companion is made invincible and stored, so UnSelect undoes exactly
            // those.
            o.UpdateInvincibility(true);
            _inRangeCompanions.Add(o);
        }
	}
    
	public override void UnSelect()
	{
		base.UnSelect();
        
        foreach(RALSAVO_BasicCompanion o in _inRangeCompanions)
        {
            // Destroyed companions are skipped.
            if(o)
            {
                o.UpdateInvincibility(false);
            }
        }
        _inRangeCompanions.Clear();
	}
	#endregion
	
	#region Properties
    public override bool Lightoff
    {
        get
        {
            return base.Lightoff;
        }
        set
        {
            base.Lightoff = value;
            // The cookie, and with it the zone, is active only while the light is on.
            _sonarCookie.active = !base.Lightoff;
			SetIdleAnimation();
        
            if (!_lightoff)
            {
				// Light-ons after the first one ping. The first one builds the FX through
				// BuildCallback only when _levelBonusEconomy is set.
				if(!_firstLightOn)
				{
					PingDetection();
				}
				else if(_levelBonusEconomy)
				{
					BuildCallback();
				}
            }
            else if (_sonarFX)
            {
                _sonarFX.SetActiveRecursively(false);
            }
			
			_firstLightOn = false;
		}
    }
    public float SonarDistance
    {
        get
        {
            return _sonarDistanceByLevel[_level];
        }
    }
	public float[] SonarDistanceByLevel
	{
		get
		{
			return _sonarDistanceByLevel;
		}
	}
	public float[] BoostCoeffs
	{
		get
		{
			return _sonarBoostByLevel;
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
			switch(_level)
			{
			case 2:
				SendMessage("SetAnimation", "lvl3");
				break;
			case 1:
				SendMessage("SetAnimation", "lvl2");
				break;
			case 0:
				SendMessage("SetAnimation", "lvl1");
				break;
			}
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
			SetIdleAnimation();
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
			SetIdleAnimation();
		}
	}
	#endregion

	#region Other events
    public override void OnKilled()
    {
        if(_selected) {
            UnSelect();
        }
        
        base.OnKilled();
        
        // After the base kill handling, the level manager re-checks the sonar target.
        RALSAVO_LevelManager.Instance.CheckSonarTarget();
    }

    public override void OnSelled()
    {
        // Selling runs the base kill handling and then the same sonar target check.
        base.OnKilled();
        
        RALSAVO_LevelManager.Instance.CheckSonarTarget();
    }
	#endregion
}
