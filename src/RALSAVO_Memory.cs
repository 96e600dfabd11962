/*
 * The memory object that enemies attack. It holds life, reacts to hits with sound, pooled impact
 * FX and a screen flash, and plays a death sequence at zero. Awake stores it as the static
 * Instance, fixes the life cap from the serialized starting value, and builds the impact FX pool.
 * Shadows entering the trigger subtract their memory damage through Life. The life setter clamps
 * healing, reports changes by SendMessage, and on death notifies the level manager, disables
 * colliders and hides. LightZoneDamagesModifier drives rage animations and the child light zone's
 * damage multiplier.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
[AddComponentMenu("Scripts/InteractiveObjects/RALSAVO_Memory")]
public class RALSAVO_Memory : MonoBehaviour, RALSAVO_IFogInteractor 
{
	
	[SerializeField]			protected 			LayerMask					_layerMask;
	
	// Define des gameobject appele quand il y a une interaction
	[SerializeField]			protected 			string						_onEnemyEnter; 
	[SerializeField]			protected 			string						_onExitFunction;
	
	[SerializeField]			protected			int							life = 5;
	
	[SerializeField]			private 			AudioClip					_hurtClip;
	[SerializeField]			private 			AudioClip					_deathClip;
	
	[SerializeField]			private 			GameObject					_memoryFX;
	[SerializeField]			private 			GameObject					_memoryDeathFXPrefab;
		
	[SerializeField]			private				GameObject					_memoryImpactDeflectFXPrefab;
	[SerializeField]			private				Vector3						_memoryImpactOffset;
	[SerializeField]			private				int							_memoryImpactDeflectFXMaxNb = 5;
					
	[SerializeField]			private 			float						_flashDelayOnImpact = 0.5f;

	protected 			int							_maxLifePoints = 0; 
	private				Vector3						_outOfSpace = new Vector3(1000.0F, 1000.0F, 1000.0F);
	
	private				float						_range = 0.0F;
	
	private				GameObject[]				_memoryImpactDeflectFX;
	private				int 						_nextImpactFX;
	
	private				AudioSource					_audioSourceImpacts; 
	private				AudioSource					_audioSourceDeath; 
	
	private				Light						_light;
	
	private 			static				RALSAVO_Memory					_instance = null;
	public static		RALSAVO_Memory					Instance {get{return _instance;}}
	
	// Fog of war Interactions
	public		bool		FogOvercast 		{get{return false;}}
	public		Vector3		Position			{get{return this.transform.position;}}
	public		float		Range				{get{return _range;}}
	
	
	// Gestion des lumieres pour le destroyer
	public float LightZoneDamagesModifier
	{
		// Reads from the first RALSAVO_LightZone on this object or its children.
		get {return this.GetComponentInChildren<RALSAVO_LightZone>().DamagesModifier;}
		set 
		{
			// Changes are ignored after death.
			if(life > 0)
			{
				// A value above 1 enters rage at once. A value at 1 or below ends rage only if it
				// was active, and the new value is applied only after the rage-out clip finishes,
				// so the zone keeps its raised damage until then.
				if(value > 1)
				{
					_memoryFX.SendMessage("SetAnimation", "SOUVENIR_RAGE_LOOP");
					this.GetComponentInChildren<RALSAVO_LightZone>().DamagesModifier	= value;
				}
				else
				{
					if(this.GetComponentInChildren<RALSAVO_LightZone>().DamagesModifier > 1)
					{
						_memoryFX.SendMessage("SetAnimation", "SOUVENIR_RAGE_OUT");
						_memoryFX.SendMessage("SetQueueAnimation", "SOUVENIR_LOOP");
						StartCoroutine(EndOfRageCoroutine(value));
					}
				}
			}
		
		}
	}
	
	
	IEnumerator EndOfRageCoroutine(float value_)
	{
		// Waits for the length of the rage-out clip on the FX object before applying the value.
		yield return new WaitForSeconds(_memoryFX.animation.GetClip("SOUVENIR_RAGE_OUT").length);
		this.GetComponentInChildren<RALSAVO_LightZone>().DamagesModifier	= value_;
	}
	
	public int Life
	{
		get	{return life;}
		set 
		{
			// Once life reaches 0 no further change is accepted, so the death effects run only
			// once.
			if(life > 0)
			{
				life = value;
				
				if(life <= 0)
				{
					CYREVIO_Mgr.Sound.Play(_deathClip, _audioSourceDeath);
					RALSAVO_LevelManager.Instance.ForgottenMemory();
					_memoryFX.SendMessage("SetAnimation", "SOUVENIR_DEATH_BLUE");
					
					if(_light)
						_light.gameObject.animation.Play();
					
					if(_memoryDeathFXPrefab)
					{
						GameObject death = (GameObject) Instantiate(_memoryDeathFXPrefab, transform.position, transform.rotation);
						death.transform.parent = transform;
						death.animation["DEATH_SOUVENIR"].wrapMode = WrapMode.Once;
						death.animation.Play();
					}
					
					foreach(Collider memoryCollider in GetComponentsInChildren<Collider>())
					{
						memoryCollider.enabled = false;
					}
					
					SendMessage("Hide");
				}
				else
				{
					// Healing above the maximum is clamped. For example, with a maximum of 5 and
					// life at 4, adding 3 gives 5.
					if(life > _maxLifePoints)
					{
						life = _maxLifePoints;
					}
					SendMessage("UpdateLife", life, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	
	public int MaxLife
	{
		get {return _maxLifePoints;}
	}
	
	
	protected virtual void Awake() 
	{
		_instance = this;
		// The inspector's starting life becomes the cap for later healing.
		_maxLifePoints = life;
		SendMessage("SetTotalLife", life, SendMessageOptions.DontRequireReceiver);
		_range = RALSAVO_LevelManager.GetLightRangeFromTaggedObject(gameObject);
		
		// Definition de la position des projectiles de degat
		// + preparation des fx d'impacts sur le souvenir
		_memoryImpactDeflectFX = new GameObject[_memoryImpactDeflectFXMaxNb];
		// Builds a pool of impact FX parked at a far position; ImpactFx reuses them in turn.
		for(Int32 i = 0; i < _memoryImpactDeflectFXMaxNb; i++)
		{
			_memoryImpactDeflectFX[i]											= (GameObject) Instantiate(_memoryImpactDeflectFXPrefab);
			_memoryImpactDeflectFX[i].animation["SOUVENIR_IMPACT_OMBRES"].wrapMode 	= WrapMode.Once;
			_memoryImpactDeflectFX[i].transform.position						= _outOfSpace;
		}
		_nextImpactFX = 0;
		
		AudioSource[] audios 	= GetComponents<AudioSource>();
		// Needs two AudioSources on this object: the first for impacts and the second for death.
		_audioSourceImpacts 		= audios[0];
		_audioSourceDeath 		= audios[1];
		
		_light = GetComponentInChildren<Light>();
		
		if(_light == null)
			Debug.LogWarning("Pas de light associee au souvenir !");
	}
	
	public void OnTriggerEnter(Collider other) 
	{
		// dont manage enemy not on the collision mask
		if(_layerMask.value != -1 && ((_layerMask.value & 1 << other.gameObject.layer) == 0))
		{
			return;
		}
		
		// ecrit les degats dans le souvenir
		RALSAVO_BasicShadow script = other.GetComponent<RALSAVO_BasicShadow>();
		// The other collider must carry a RALSAVO_BasicShadow, or this line throws.
		Int32 dommages = script.LevelProperties._memoryDamage;
		Life -= dommages;
		
		// appel le gameobject pour les effets sur les demons
		if(_onEnemyEnter != string.Empty)
			other.SendMessage(_onEnemyEnter);
		
		// Particule et son d'impact sur le souvenir
		ImpactFx();
		
		//FlashRed
		StartCoroutine(CYREVIO_Vignetting.Instance.Flash(_flashDelayOnImpact));
	}
	
	protected void ImpactFx()
	{
		// Joue le son d'impacts
		CYREVIO_Mgr.Sound.Play(_hurtClip, _audioSourceImpacts);
		
		// Plays the next pooled effect at the offset. With a pool of 5, the sixth impact reuses
		// the first.
		_memoryImpactDeflectFX[_nextImpactFX].transform.position = transform.position + _memoryImpactOffset;
		_memoryImpactDeflectFX[_nextImpactFX].animation.Play();
		_nextImpactFX++;
		if(_nextImpactFX >= _memoryImpactDeflectFXMaxNb)
		{
			_nextImpactFX = 0;
		}
	}
	
	public void AddSacrificeLife(int lifeInc_)
	{
		// No revival: sacrifice life is ignored once the memory is dead.
		if(Life <= 0)
		{
			return;
		}
		
		Life += lifeInc_;
		
		SendMessage("ShowCounter", lifeInc_, SendMessageOptions.DontRequireReceiver);
	}
	
	public void HideLifeBar()
	{
		SendMessage("Hide", SendMessageOptions.RequireReceiver);
	}

	public void Stop()
	{
		// Cancels any pending rage-out coroutine before resetting. Setting 1 then ends rage
		// through the property if it was active.
		StopAllCoroutines();
		LightZoneDamagesModifier = 1.0F;
	}
	
}
