/*
 * Lets the player switch game speed between normal and _timeAccelerationValue with the space bar,
 * keeping the toggle button in step. A press counts only while the switch is enabled, time runs,
 * no dialogue plays, and the intro is done but the level not ended. Stopped time drops the fast
 * state, and on resume the button returns to Normal once. A coroutine adds up real time spent
 * above normal speed.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/HUD/RALSAVO_ToggleTimeScale")]
public class RALSAVO_ToggleTimeScale : MonoBehaviour
{
	#region Editable Parameters
	[SerializeField]
	private float _timeAccelerationValue = 2f;
	
	[SerializeField]
	private AudioClip _toggleOnClip;
	[SerializeField]
	private AudioClip _toggleOffClip;
	#endregion
	
	
	private static RALSAVO_ToggleTimeScale _instance = null;
	public static RALSAVO_ToggleTimeScale Instance
	{
		get {return _instance;}
	}
	
	private bool _enable = true;
	public bool Enable
	{
		get{return _enable;}
		// Setting Enable always returns to normal speed. It uses the button fetched in Start, so
		// Start must run first.
		set{
		   _state = false;
		   _enable = value;
			Time.timeScale = 1;
			
			_toggleButton.SetToggleState("Normal");
		}
	}
	
	private bool _state;
	
	private bool _resetState;
	
	private UIStateToggleBtn _toggleButton;
	
	private float _timeAtLastFrame;
	private float _timeAtCurrentFrame;
	private float _deltaTime;
	
	private float _elapsedTime;
	public float ElapsedTimeInAcceleration
	{
		get{return _elapsedTime;}
	}
	
	void Awake()
	{
		_instance = this;
		_elapsedTime = 0f;
	}

	void Start () 
	{
		_toggleButton = GetComponent<UIStateToggleBtn>();
		StartCoroutine(CheckElapsedTimeCoroutine());
	}
	
	void Update () 
	{
		
		if(Time.timeScale <= 0)
		{
			_resetState = true;
			_state = false;
			_toggleButton.SetToggleState("Normal");
		}
		else if(_resetState && Time.timeScale > 0)
		{
			_toggleButton.SetToggleState("Normal");
			_resetState = false;
		}
		else if(	Input.GetKeyDown(KeyCode.Space) 
			&& _enable
			&& Time.timeScale > 0
			&& CYREVIO_Mgr.Dialogue.IsPlaying == false
			&& RALSAVO_LevelManager.Instance.IntroPlayed
			&& !RALSAVO_LevelManager.Instance.Ended)
		{
			Toggle();
			if(_state == true){_toggleButton.SetToggleState("Active");}
			else {_toggleButton.SetToggleState("Normal");}
		}
	}
	
	void Toggle()
	{
		_state = !_state;
		if(_state == true)
		{
			CYREVIO_Mgr.Sound.Play(_toggleOnClip, audio);
			Time.timeScale = _timeAccelerationValue;
		}
		else
		{
			CYREVIO_Mgr.Sound.Play(_toggleOffClip, audio);
			Time.timeScale = 1;
		}
	}
	
	IEnumerator CheckElapsedTimeCoroutine()
	{
		while(Application.isPlaying)
		{
			_timeAtLastFrame = _timeAtCurrentFrame;
			_timeAtCurrentFrame = Time.realtimeSinceStartup;
			
			// On the first pass the previous time is 0, so the delta is all the time since
			// startup, and it counts only if time is already fast. Real time is used, so 3 real
			// seconds at double speed add 3, not 6.
			_deltaTime = _timeAtCurrentFrame - _timeAtLastFrame;
			
			if(Time.timeScale > 1)
			{
				_elapsedTime += _deltaTime;
			}
		
			yield return null;
		}
	}
	
}
