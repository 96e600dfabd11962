/*
 * Replaces the Noiraude death with a delayed explosion that stuns companions. CheckDeath starts
 * ExplodeCoroutine once, when life reaches zero. The coroutine stops the shadow and plays "blast"
 * to its end. It then spawns the explosion effect, stuns companions within a level-based radius,
 * ejects bonuses, hides the meshes and destroys the object two seconds later.
 */
using UnityEngine;
using System.Collections;

/*
 * Class	: 	RALSAVO_ExplosiveNoiraudeShadow
 * Role		:	Enemy class for the Explosive Noiraude type. Explosive Noiraude is a Noiraude which has a timed death. It explodes in a masive noise (stuncompanions in his explosion radius)
 */
[AddComponentMenu("Scripts/Shadows/RALSAVO_ExplosiveNoiraudeShadow")]
public class RALSAVO_ExplosiveNoiraudeShadow : RALSAVO_NoiraudeShadow
{
	#region Attributes
	
	/*
	 * Personnal Variables
	 */
	[SerializeField]
	private GameObject _explosionPrefab;
	[SerializeField]
	private Vector3 _explosionOffset;
	[SerializeField]
	private LayerMask _companionLayer;
	[SerializeField]
	private float[] _stunDelayByLevel = new float[3];
	[SerializeField]
	private float[] _stunRadiusByLevel;
	[SerializeField]
	private AudioClip _explodeAudioClip;
	private GameObject _explosionFX;

	bool _deathState = false;
	
	#endregion
	
	#region Properties

	public override bool Still {
		get {
			return base.Still;
		}
		set {
			base.Still = value;

			// Unpauses animation after the base setter runs, so a frozen dying shadow still plays
			// its blast to the end.
			if (_deathState) {
				SendMessage("PauseAnimation", false);
			}
		}
	}
	#endregion
	
	#region Unity
	#region SubClasses

	#endregion

	#region Accessors
	/*
	 * Personnal Accessors
	 */
	#endregion
	#endregion
		
	#region Unity
	#region Functions
	#region Loops
	protected override void CheckDeath()
	{
		// _deathState stops later calls from starting a second explosion.
		if (Life <= 0 && !_deathState) {
			_deathState = true;
			StartCoroutine(ExplodeCoroutine());
		}
	}
	#endregion
	#region Startup
	#endregion
	#region Quit
	#endregion
	#region Behaviour
	#endregion
	IEnumerator ExplodeCoroutine()
	{
		Debug.Log("Explode coroutine");
		
		SendMessage("PauseAnimation", false);
		SendMessage("SetAnimation", "blast", SendMessageOptions.DontRequireReceiver);

		// Setting the base speed to zero stops the shadow during the blast.
		_baseSpeed = 0;

		CYREVIO_Mgr.Sound.Play(_explodeAudioClip, audio);
		
		yield return new WaitForSeconds(animation.GetClip("blast").length);
		
		// Array of colliders hit by explosion
		Debug.Log("Explosion and Death");
		
		_explosionFX = (GameObject)Instantiate(_explosionPrefab, transform.position, Quaternion.identity);
		_explosionFX.transform.position = transform.position + _explosionOffset;
		_explosionFX.animation.Play();

		Destroy(_explosionFX, 2f);
		
		// Radius and stun length are indexed by Level - 1. Each companion collider needs a parent
		// that carries RALSAVO_BasicCompanion.
		Collider[] detectedColliders = Physics.OverlapSphere(transform.position, _stunRadiusByLevel[Level - 1], _companionLayer);
		if (detectedColliders.Length > 0)
		{
			foreach (Collider coll in detectedColliders)
			{
				RALSAVO_BasicCompanion companion = coll.transform.parent.GetComponent<RALSAVO_BasicCompanion>();
				// Active here is this shadow's own flag, not the companion's; Protected companions
				// are not stunned.
				if (companion && Active && !companion.Protected)
				{
					companion.Stun(_stunDelayByLevel[Level - 1]);
				}
			}
		}
		
		EjectBonus();

		// Hiding the meshes keeps the object alive two more seconds for the effect and sound.
		foreach(SkinnedMeshRenderer skin in _skins) {
			skin.enabled = false;
		}
		
		Destroy(gameObject, 2f);

	}
	#endregion
	#endregion
}
