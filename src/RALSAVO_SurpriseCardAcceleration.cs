/*
 * On activation, speeds up every enemy still present in the level manager's list by
 * _accelerateCoeff for _accelerateDuration seconds. A coroutine on this card plays the begin clip
 * at once and the end clip after that same duration.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/LevelBonus/SurpriseCards/Acceleration")]
public class RALSAVO_SurpriseCardAcceleration : RALSAVO_SurpriseCard
{
	[SerializeField] private float		_accelerateDuration	= 3.0f;
	[SerializeField] private float		_accelerateCoeff	= 1.5f;
	[SerializeField] private AudioClip	_beginClip			= null;
	[SerializeField] private AudioClip	_endClip			= null;
	
	public override void ActivateCard()
	{
		base.ActivateCard();
		foreach(RALSAVO_BasicShadow enemy in RALSAVO_LevelManager.Instance.EnemiesList)
			if(enemy)
				enemy.Accelerate(_accelerateCoeff, _accelerateDuration);
		StartCoroutine(EndOfAccelerationCoroutine());
	}
	
	private System.Collections.IEnumerator EndOfAccelerationCoroutine()
	{
		CYREVIO_Mgr.Sound.Play(_beginClip, audio);
		yield return new WaitForSeconds(_accelerateDuration);
		CYREVIO_Mgr.Sound.Play(_endClip, audio);
	}
}
