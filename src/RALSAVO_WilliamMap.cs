/*
 * Switches the character between idle and walk animations from the speed of its AutonomousVehicle,
 * and plays a waiting animation after a random 7 to 10 seconds by default of standing still.
 */
using UnityEngine;

[AddComponentMenu("Scripts/William/RALSAVO_WilliamMap")]
public class RALSAVO_WilliamMap : MonoBehaviour
{
	#region MEMBERS
	private AutonomousVehicle	_vehicle;
	private bool				_moving;
	private float				_timer = 0;
	
	[SerializeField] private float _inactiveTimeMin = 7f;
	[SerializeField] private float _inactiveTimeMax = 10f;
	#endregion
	
	#region ENGINE
	void Awake()
	{
		_vehicle = GetComponent<AutonomousVehicle>();
	}

	// Use this for initialization
	void Start () 
	{
		_moving = false;
		SendMessage("SetAnimation", "idle");
		_timer = Random.Range(_inactiveTimeMin, _inactiveTimeMax);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// A squared speed above 0.4, about 0.63 units per second, counts as walking.
		if (_vehicle.LastAppliedVelocity.sqrMagnitude > 0.4f)
		{
			if (!_moving)
			{
				_moving = true;
				SendMessage("SetAnimation", "walk");
			}
		}
		else if (_moving)
		{
			_moving = false;
			SendMessage("SetAnimation", "idle");
			// The idle timer restarts on every stop, so the waiting animation never follows a walk
			// straight away.
			_timer = Random.Range(_inactiveTimeMin, _inactiveTimeMax);
		}
		else
		{
			_timer -= Time.deltaTime;
			
			if (_timer <= 0)
			{
				//start the animation of waiting
				SendMessage("SetAnimation", "inactiveidle");
				SendMessage("SetQueueAnimation", "idle");
				_timer = Random.Range(_inactiveTimeMin, _inactiveTimeMax);
			}
		}
	}
	#endregion
}
