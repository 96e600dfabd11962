/*
 * Picks which nearby companion to heal. It scans a sphere around itself for colliders on the
 * "Select" layer whose parent holds a RALSAVO_BasicCompanion other than its own parent. The
 * sphere's radius is the parent companion's UpdatedLightRange. From those it keeps the companion
 * with the lowest share of MaxLife, counting healing already under way (CaringInProgress).
 * UpdateTarget keeps the current target while it is alive and still short of full, and rescans
 * otherwise. Awake must run before any scan, because the scan reads the parent companion cached
 * there.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
[AddComponentMenu("Scripts/Companions/RALSAVO_PatientDetector")]

public class RALSAVO_PatientDetector : MonoBehaviour
{
    private RALSAVO_BasicCompanion _target = null;
	
 	// parents of the detector
	private RALSAVO_BasicCompanion _parentCompanion = null;
 	
	private int _layer = 0;
    /// <summary>
    /// Cleared and rebuilt on every scan, so it only reflects the latest call to
    /// UpdateProximityList.
    /// </summary>
    private List<RALSAVO_BasicCompanion> _proximityList = new List<RALSAVO_BasicCompanion>();

    public RALSAVO_BasicCompanion Target
	{ 
		get
		{
			return _target;
		}
		
		set
		{
			_target = value;
		}
	}
	
	public List<RALSAVO_BasicCompanion> ProximityList
	{
		get
		{
            // Reading this property runs a fresh physics overlap query each time.
            UpdateProximityList();
			return _proximityList;
		}
	}

    protected void Awake()
    {
		// The detector must sit on a child object of the companion it belongs to, because the
		// parent's component is read here.
		_parentCompanion 	= transform.parent.GetComponent<RALSAVO_BasicCompanion>();
		_layer = LayerMask.NameToLayer("Select");
    }
	
	/**
	 * Check if the current target is valid
	 * If it is not, find another one
	 * @return 	whether we should do something
	 */	
	public bool UpdateTarget()
	{
		// A target is dropped once it is dead or once its life plus incoming care reaches MaxLife.
		// For example, Life 60 with CaringInProgress 40 and MaxLife 100 counts as already covered.
		if (!_target || _target.Life <= 0 || _target.Life + _target.CaringInProgress >= _target.MaxLife)
		{
			return FindNewTarget();
		}
		
		return true;
	}

    private bool FindNewTarget()
    {		
		// Starting at 1 means only patients below full can win, and a tie keeps the first one
		// found.
		float minRatio = 1f;
		float ratio = 0f;
		int lifeAndCaring = 0;

        UpdateProximityList();

        _target = null;

        // Find the most injured patient
        foreach (RALSAVO_BasicCompanion patient in _proximityList)
        {
			lifeAndCaring = patient.Life + patient.CaringInProgress;
            // For example, Life 30 plus care 10 over MaxLife 80 gives 0.5, which beats a patient
            // at 0.6.
            ratio = (float)lifeAndCaring / (float)patient.MaxLife;
            if (lifeAndCaring < patient.MaxLife && ratio < minRatio)
            {
                _target = patient;
                minRatio = ratio;
            }
        }

        return _target != null;
    }

    private void UpdateProximityList()
    {
        _proximityList.Clear();

        Collider[] colliders = Physics.OverlapSphere(transform.position
		                                                 , _parentCompanion.UpdatedLightRange);
        GameObject obj;
        RALSAVO_BasicCompanion comp;
        foreach (Collider collider in colliders)
        {
            obj = collider.gameObject;
            // The companion is looked up on the collider's parent, mirroring how this detector
            // hangs under its own companion.
            if (obj.layer == _layer && collider.transform.parent)
            {
				comp = collider.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
                if (comp && comp != _parentCompanion)
                {
                    _proximityList.Add(comp);
                }
            }
        }
    }

}
