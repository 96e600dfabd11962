/*
 * A shadow that answers hits with a poison attack. A hit, when the attack is ready and the shadow
 * is not still, plays the launch animation, sound and particles. An animation event then calls
 * PoisonAnimationEvent, which schedules area poison after _poisonDelay and starts the reload
 * timer. The reload timer hides the ring effect and blocks new launches for _reloadtime seconds.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/Shadows/RALSAVO_PoisonerShadow")]
public class RALSAVO_PoisonerShadow : RALSAVO_BasicShadow
{
	[SerializeField]
	private float _reloadtime;
	[SerializeField]
	private LayerMask _companionLayer;
	
	[SerializeField]
	private float[] _damageRadiusByLevel;
	
	[SerializeField]
	private int[] _poisonDamage = new int[3];
	
	[SerializeField]
	private float _poisonDelay;
	
	[SerializeField]
	private Vector3 _poisonOffset;
	
	//FX
	[SerializeField]
	private ParticleEmitter[] _emittersFX;
	[SerializeField]
	private GameObject _ringParticles;
	[SerializeField]
	private AudioClip _poisonClip;
	
	private bool _attackAvailable = true;
	
	protected override void Awake()
	{
		base.Awake();
		
		_splineFollowingSteers = new Steering[2];
		_splineFollowingSteers[0] = GetComponent<SteerForPathSimplified>();
		_splineFollowingSteers[1] = GetComponent<SteerForSeparation>();
		_ringParticles.active = false;
	}
	
	/// <summary>
	/// The base method is not called here, so a hit only triggers the attack.
	/// </summary>
	public override void AddPhysicalDamage(int damage_)
	{
		if (_attackAvailable && !_still)
		{
			SendMessage("SetAnimation", "poison_lauch", SendMessageOptions.DontRequireReceiver);
			SendMessage("SetQueueAnimation", "walk", SendMessageOptions.DontRequireReceiver);
			
			//FX
			CYREVIO_Mgr.Sound.Play(_poisonClip, audio);
			
			foreach (ParticleEmitter emit in _emittersFX)
			{
				emit.emit = true;
			}
			_ringParticles.active = true;
		}
	}

	private IEnumerator AttackDelayCoroutine()
	{
		_ringParticles.active = false;
		_attackAvailable = false;
		yield return new WaitForSeconds(_reloadtime);
		_attackAvailable = true;
	}

	public void PoisonAnimationEvent()
	{
		// _attackAvailable stays true until this event runs, so any hits before it replay the
		// launch effects.
		StartCoroutine(PoisonCoroutine(transform.position));
		
		StartCoroutine(AttackDelayCoroutine());
	}
	
	public IEnumerator PoisonCoroutine(Vector3 pos_)
	{
		yield return new WaitForSeconds(_poisonDelay);
		
		// Uses the position captured when the event fired; radius and damage are per level, with
		// Level 1 at index 0.
		Collider[] detectedColliders = Physics.OverlapSphere(pos_, _damageRadiusByLevel[Level-1], _companionLayer);
		
		if (detectedColliders.Length > 0)
		{
			foreach (Collider coll in detectedColliders)
			{
				RALSAVO_BasicCompanion companion = coll.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
			
				// Companions that are Building are neither damaged nor poisoned.
				if (companion && !companion.Building)
				{
					companion.Life -= _poisonDamage[Level - 1];
					companion.Poisoned();
				}
			}
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
}
