/*
 * Runs a timed bonus level. Start finds the level manager's timer and light gauge, and a coroutine
 * waits for Launch, counts the timer down to zero, then calls Next. InitialLightoff counts
 * companions that start lit, up to a cap, and the gauge shows how many slots are free. Lightoff
 * toggles one companion and keeps track of which one is currently lit.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/LevelBonus/Economy")]
public class RALSAVO_LevelBonusEconomy : RALSAVO_LevelBonus
{
	[SerializeField] private float _levelDuration = 60f;
	[SerializeField] private int _maxActiveCompanions = 2;

	private int _activeCompanions = 0;
	private float _invMaxActiveCompanions;
	private float _timer;
	private SpriteText _timerSpriteText;
	private UIProgressBar _lightGauge;
	private RALSAVO_BasicCompanion _currentLightedCompanion;
	private CYREVIO_CircularTimer _circularTimer;

	public bool Full
	{
		get { return _activeCompanions == _maxActiveCompanions; }
	}
	
	protected int ActiveCompanions
	{
		get { return _activeCompanions; }
		set
		{
			_activeCompanions = value;
			if(_lightGauge)
			{
				// The gauge shows the free fraction: with a cap of 2 and 1 active companion, (2 -
				// 1) * 0.5 = 0.5.
				_lightGauge.Value = (_maxActiveCompanions - _activeCompanions) * _invMaxActiveCompanions;
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		_type = LevelBonusType.Economy;
		_timer = _levelDuration;
		_invMaxActiveCompanions = 1f / _maxActiveCompanions;
		_currentLightedCompanion = null;
	}

	protected void Start()
	{
		StartCoroutine(LaunchCoroutine());
		_circularTimer = (CYREVIO_CircularTimer) RALSAVO_LevelManager.Instance.TimerPanel.GetComponent(typeof(CYREVIO_CircularTimer));
		_lightGauge = RALSAVO_LevelManager.Instance.LightGaugePanel.GetComponentInChildren<UIProgressBar>();
		_circularTimer.SetValue(_timer, _levelDuration);
		// Assigns the count to itself so the setter gives the gauge, found just above, its first
		// value.
		ActiveCompanions = _activeCompanions;
		RALSAVO_LevelManager.Instance.FogEnable = false;
	}
	
	protected IEnumerator LaunchCoroutine()
	{
		while(!_isLaunched)
			yield return null;

		while(_timer > 0)
		{
			_timer -= Time.deltaTime;
			_circularTimer.SetValue(Mathf.CeilToInt(_timer), _levelDuration);
			yield return null;
		}

		RALSAVO_LevelManager.Instance.Next();
	}

	public void Lightoff(RALSAVO_BasicCompanion comp_)
	{
		// Lighting a companion that is off first turns off the one lit before it, if that is a
		// different companion. Turning off the lit companion clears the tracked reference.
		if(comp_.Lightoff)
		{
			if(_currentLightedCompanion && _currentLightedCompanion != comp_)
				_currentLightedCompanion.Lightoff = true;
			comp_.Lightoff = false;
			_currentLightedCompanion = comp_;
		}
		else
		{
			comp_.Lightoff = true;
			_currentLightedCompanion = null;
		}
	}

	public void InitialLightoff(bool lightoff_)
	{
		if(!lightoff_)
		{
			if(Full)
				Debug.LogWarning("Too many active companions");
			else
				ActiveCompanions ++;
		}
	}
}
