/*
 * Picks a target shadow for the creator companion by scanning enemy, boss and ice-boss colliders
 * within the detector's radius and ranking them by priorities the creator supplies, with lower
 * numbers winning. Trigger events, a once-per-second loop in Start and calls to UpdateTarget all
 * end in FindTarget, which rebuilds the proximity list by a physics overlap before choosing. A
 * focused shadow from the level data wins when it can be reached. Otherwise the current target is
 * kept while its priority matches the best one nearby, and ties are broken by distance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Companions/RALSAVO_TargetDetector")]
[RequireComponent(typeof(SphereCollider))]
public class RALSAVO_TargetDetector : MonoBehaviour
{
	#region Members
	
	private RALSAVO_BasicShadow _target;
	private RALSAVO_BasicCompanion _creator;
	
	private int _layerEnemy;
	private int _layerBoss;
	private int _layerIceBoss;
	
	private RALSAVO_BasicShadow _justEntered;
	private RALSAVO_BasicShadow _justExited;
	
	private int _bestPriority;
	private int _targetPriority;
	private bool _targetInProximity;
	
	/// <summary>
	/// Cleared and refilled on every UpdateProximityList call, so entries added elsewhere last only
	/// until the next rebuild.
	/// </summary>
	private List<PrioritizedShadow> _proximityList = new List<PrioritizedShadow>();
	
	#endregion
	
	#region Accessors
	
	public RALSAVO_BasicShadow Target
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
	
	public RALSAVO_BasicCompanion Creator
	{
		get
		{
			return _creator;
		}
		set
		{
			_creator = value;
		}
	}
	
	public List<PrioritizedShadow> ProximityList
	{
		get
		{
			UpdateProximityList();
			return _proximityList;
		}
	}
	
	#endregion
	
	#region MonoBehaviour
	
	protected void Awake()
	{
		_layerEnemy = LayerMask.NameToLayer("Enemy");
		_layerBoss = LayerMask.NameToLayer("Boss");
		_layerIceBoss = LayerMask.NameToLayer("IceBoss");
	}
	
	public IEnumerator Start()
	{
		// If no creator is set when Start runs, the loop ends at once and is not restarted.
		while (null != _creator && Application.isPlaying)
		{
			yield return new WaitForSeconds(1.0f);
			FindTarget();
		}
	}
	
	public void OnTriggerEnter(Collider other_)
	{
		if (null != _creator)
		{
			RALSAVO_BasicShadow shadow = RALSAVO_BasicShadow.GetShadow(other_.gameObject);
			if (shadow)
			{
				_proximityList.Add(new PrioritizedShadow(shadow, GetPriority(shadow)));
				if (null == _target)
				{
					// The entering shadow is left out of the rebuild inside FindTarget, so this
					// call chooses among shadows already in range.
					_justEntered = shadow;
					FindTarget();
					_justEntered = null;
				}
			}
		}
	}
	
	public void OnTriggerExit(Collider other_)
	{
		if (null != _creator)
		{
			RALSAVO_BasicShadow shadow = RALSAVO_BasicShadow.GetShadow(other_.gameObject);
			if (shadow)
			{
				_proximityList.Remove(new PrioritizedShadow(shadow, GetPriority(shadow)));
				if (null != _target && shadow == _target)
				{
					// Marking the leaving shadow keeps it out of the rebuild inside FindTarget, so
					// the choice falls on another shadow.
					_justExited = shadow;
					_target = null;
					FindTarget();
					_justExited = null;
				}
			}
		}
	}
	
	#endregion
	
	#region Targeting
	
	private bool FindTarget()
	{
		// The squared limit of 10000 (100 units) only restrains shadows at the default priority
		// 10; a lower number replaces the best pick whatever its distance, and priorities above 10
		// are never chosen.
		float bestSqrDistance = 10000.0f;
		float sqrDistance = 0.0f;
		int bestPriority = 10;
		
		UpdateProximityList();
		if (_proximityList.Count <= 0)
		{
			return false;
		}
		
		//-- a shadow requested as focus wins if it can be reached
		if (RALSAVO_LevelData.Instance.TargetToFocus)
		{
			foreach (PrioritizedShadow entry in _proximityList)
			{
				RALSAVO_BasicShadow shadow = entry.shadow;
				if (shadow == RALSAVO_LevelData.Instance.TargetToFocus && shadow.Active && shadow.Life > 0)
				{
					if (!shadow.Flying || _creator.CanTouchFlying)
					{
						_target = RALSAVO_LevelData.Instance.TargetToFocus;
						return true;
					}
				}
			}
		}
		
		//-- keep the current target while it is still among the best ones
		if (_target)
		{
			// These flags are set by the rebuild just above; if the target has left or something
			// better is nearby, it is dropped and the loop below reselects.
			if (_targetInProximity && _targetPriority == _bestPriority)
			{
				return true;
			}
			_target = null;
		}
		
		foreach (PrioritizedShadow entry in _proximityList)
		{
			RALSAVO_BasicShadow shadow = entry.shadow;
			if (!shadow.Active || shadow.Life <= 0)
			{
				continue;
			}
			if (shadow.Flying && !_creator.CanTouchFlying)
			{
				continue;
			}
			
			int priority = entry.priority;
			if (priority < 0)
			{
				continue;
			}
			// Priority 0 ends the search at once, taking the first such shadow in list order
			// rather than the closest.
			if (priority == 0)
			{
				_target = shadow;
				return true;
			}
			if (priority > bestPriority)
			{
				continue;
			}
			
			sqrDistance = Vector3.SqrMagnitude(shadow.transform.position - transform.position);
			// With two shadows at priority 3 and squared distances 50 then 20, the first is taken
			// and then replaced by the second; an equal distance keeps the earlier one.
			if (priority == bestPriority && !(sqrDistance < bestSqrDistance))
			{
				continue;
			}
			
			_target = shadow;
			bestPriority = priority;
			bestSqrDistance = sqrDistance;
		}
		
		return _target != null;
	}
	
	private void UpdateProximityList()
	{
		_proximityList.Clear();
		_targetInProximity = false;
		_bestPriority = 10;
		
		Collider detector = GetComponent<Collider>();
		float radius;
		if (detector is SphereCollider)
		{
			radius = (detector as SphereCollider).radius;
		}
		else if (detector is CapsuleCollider)
		{
			radius = (detector as CapsuleCollider).radius;
		}
		else
		{
			// Without a sphere or capsule collider, the list stays empty and FindTarget returns
			// false.
			return;
		}
		// Only the x scale is applied, and the query is a sphere even for a capsule collider.
		radius *= transform.lossyScale.x;
		
		Collider[] colliders = Physics.OverlapSphere(transform.position, radius);
		foreach (Collider other in colliders)
		{
			int layer = other.gameObject.layer;
			if (layer != _layerEnemy && layer != _layerBoss && layer != _layerIceBoss)
			{
				continue;
			}
			
			RALSAVO_BasicShadow shadow = RALSAVO_BasicShadow.GetShadow(other.gameObject);
			if (!shadow)
			{
				continue;
			}
			if ((null != _justExited && shadow == _justExited) || (null != _justEntered && shadow == _justEntered))
			{
				continue;
			}
			
			int priority = GetPriority(shadow);
			if (_target == shadow)
			{
				_targetInProximity = true;
				_targetPriority = priority;
			}
			if (priority < _bestPriority)
			{
				_bestPriority = priority;
			}
			_proximityList.Add(new PrioritizedShadow(shadow, priority));
		}
	}
	
	public bool UpdateTarget()
	{
		// Drops a target that is missing, inactive, dead or flying beyond the creator's reach
		// before searching again.
		if (!_target || !_target.Active || _target.Life <= 0 || (_target.Flying && !_creator.CanTouchFlying))
		{
			_target = null;
		}
		return FindTarget();
	}
	
	private int GetPriority(RALSAVO_BasicShadow shadow)
	{
		// The checks run in order, so a flying or armored boss gets the boss priority and an
		// armored flyer gets the flying one.
		if (shadow.gameObject.layer == _layerBoss || shadow.gameObject.layer == _layerIceBoss)
		{
			return _creator.PrioritiesDict[PriorityType.Boss];
		}
		if (shadow.Flying)
		{
			return _creator.PrioritiesDict[PriorityType.Flying];
		}
		if (shadow.Armor > 0)
		{
			return _creator.PrioritiesDict[PriorityType.Physical];
		}
		return _creator.PrioritiesDict[PriorityType.Lighting];
	}
	
	#endregion
	
	#region PrioritizedShadow
	
	public class PrioritizedShadow
	{
		public RALSAVO_BasicShadow shadow;
		public int priority;
		
		public PrioritizedShadow(RALSAVO_BasicShadow shadow_, int priority_)
		{
			shadow = shadow_;
			priority = priority_;
		}
	}
	
	#endregion
}
