/*
 * Runs a timed bonus level. After Launch, a coroutine sets the memory's Life to 100000, counts the
 * timer down, and calls ForgottenMemory at zero. ShadowEaten counts eaten shadows and calls Next
 * when the target is reached.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/LevelBonus/Gobbler")]
public class RALSAVO_LevelBonusGobbler : RALSAVO_LevelBonus
{
	[SerializeField] private float _levelDuration = 60f;
	[SerializeField] private int _shadowNbToEat = 30;

	private int _shadowNbEaten = 0;
	private float _timer;
	private CYREVIO_CircularTimer _circularTimer;

	protected override void Awake()
	{
		base.Awake();
		_type = LevelBonusType.Gobbler;
		_timer = _levelDuration;
	}

	protected void Start()
	{
		StartCoroutine(LaunchCoroutine());
		_circularTimer = (CYREVIO_CircularTimer) RALSAVO_LevelManager.Instance.TimerPanel.GetComponent(typeof(CYREVIO_CircularTimer));
		_circularTimer.SetValue(_timer, _levelDuration);
	}
	
	protected IEnumerator LaunchCoroutine()
	{
		while(!_isLaunched)
			yield return null;

		RALSAVO_Memory.Instance.Life = 100000;
		while(_timer > 0)
		{
			_timer -= Time.deltaTime;
			_circularTimer.SetValue(Mathf.CeilToInt(_timer), _levelDuration);
			yield return null;
		}
		
		RALSAVO_LevelManager.Instance.ForgottenMemory();
	}

	public void ShadowEaten()
	{
		_shadowNbEaten ++;
		// The equality test fires Next once, on the call that brings the count to exactly
		// _shadowNbToEat, which is the 30th call with the default.
		if(_shadowNbEaten == _shadowNbToEat)
			RALSAVO_LevelManager.Instance.Next();
	}
}
