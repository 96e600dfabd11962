/*
 * Drives the legacy Animation component with per-clip settings. In Awake the clip states are
 * paired by position with entries of _animationsParams and stored in _dict by state name, so Awake
 * must run before any other call. Each clip's speed is its own _speed times the shared
 * _velocityCoeff, unless the clip is marked _fixedSpeed. Pausing sets every state's speed to 0,
 * and unpausing recomputes the speeds from _dict.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Scripts/Animation/CYREVIO_BasicAnimation")]
public class CYREVIO_AnimationParams
{
	public bool _fixedSpeed = false;
	public bool _autoLaunch = false;
	public float _autoLaunchTime = 0.0f;
	public WrapMode _wrap = WrapMode.Loop; 
	public float _fadeLength = 0.3f;
	public float _speed = 1.0f;
}

public class CYREVIO_BasicAnimation : MonoBehaviour
{
	/// <summary>
	/// Keyed by state name; SetAnimation and SetQueueAnimation throw KeyNotFoundException for a
	/// name that is not registered.
	/// </summary>
	private Dictionary<string, CYREVIO_AnimationParams> _dict = new Dictionary<string, CYREVIO_AnimationParams>();
	[SerializeField] private CYREVIO_AnimationParams[] _animationsParams = null;
	
	private string _currentName = null;
	private bool _pause = false;

	private float _velocityCoeff = 0;
	
	void Awake()
	{
		_velocityCoeff = 1.0f;
		int count = 0;
		// The i-th state takes the i-th params, so the array needs at least as many entries as
		// there are states, and two states with the same name make Add throw.
		foreach(AnimationState state in animation)
		{
			state.wrapMode = _animationsParams[count]._wrap;
			state.speed = _animationsParams[count]._speed;
			_dict.Add(state.name, _animationsParams[count]);
			
			if (_animationsParams[count]._autoLaunch)
			{
				StartCoroutine(AutoLaunchCoroutine(state.name, _animationsParams[count]._autoLaunchTime));
			}
			count++;
		}
		
		_pause = false;
	}
	
	public void SetAnimation(string animName_)
	{
		animation.CrossFade(animName_, _dict[animName_]._fadeLength);
	}
	
	public void SetQueueAnimation(string animName_)
	{
		// The returned state can be a queued copy with its own name; registering it with the
		// source clip's params lets the pause and speed loops treat it like the source clip.
		AnimationState state = animation.CrossFadeQueued(animName_, _dict[animName_]._fadeLength, QueueMode.CompleteOthers);
		
		if (!_dict.ContainsKey(state.name))
		{
			_dict.Add(state.name, _dict[animName_]);
		}
		
		
	}
	
	public void StopAnimation()
	{
		animation.Stop();
	}
	
	public void PauseAnimation(bool pause_)
	{
		_pause = pause_;
		if (pause_)
		{
			foreach(AnimationState state in animation)
			{
				state.speed = 0;
			}
		}
		else 
		{
			foreach(AnimationState state in animation)
			{
				// States missing from _dict stay at speed 0 after unpausing.
				if (_dict.ContainsKey(state.name))
				{
					if (_dict[state.name]._fixedSpeed)
						state.speed = _dict[state.name]._speed;
					else
						state.speed = _dict[state.name]._speed * _velocityCoeff;
				}
				
			}
		}
	}
	
	
	public void ChangeAnimationsSpeed(float value_)
	{
		_velocityCoeff = value_;
		// While paused, only the coefficient is stored and PauseAnimation(false) applies it later;
		// for example _speed 1.5 with a coefficient of 2 gives 3.
		if (!_pause)
		{
			foreach(AnimationState state in animation)
			{
				if (_dict.ContainsKey(state.name))
				{
					if (_dict[state.name]._fixedSpeed)
						continue;

					state.speed = _dict[state.name]._speed * _velocityCoeff;
				}
			}
		}

		
	}
	
	public void RestoreAnimationsSpeed()
	{
		ChangeAnimationsSpeed(1.0f);
	}
	
	private IEnumerator AutoLaunchCoroutine(string animName_, float time_)
	{
		yield return new WaitForSeconds(time_);
		
		SetAnimation(animName_);
		
	}
}
