/*
 * Makes a giant shadow whose armor is split into five visible parts. Physical hits wear the armor
 * down and hide one part for each armor step lost, with a burst effect and a break sound. Light
 * damage is scaled by a coefficient that rises as parts fall. The armor step is set when level
 * properties are assigned, and the coefficient is first computed in Start, so both must run before
 * damage arrives.
 */
using UnityEngine;
using CYREVIO;

[AddComponentMenu("Scripts/Shadows/RALSAVO_ArmoredGiantShadow")]
public class RALSAVO_ArmoredGiantShadow : RALSAVO_GiantShadow
{
	#region Members
	
	private const int _NbArmorParts = 5;
	
	[SerializeField]
	private GameObject[] armorParts = new GameObject[_NbArmorParts];
	
	[SerializeField]
	private GameObject _eggBurstFXPrefab;
	
	private float _damageCoeff = 0.0f;
	
	private int _nbRemainingParts = _NbArmorParts;
	private int _armorStep = 0;
	
	[SerializeField]
	private AudioClip _armorBreakClip;
	
	#endregion
	
	#region Accessors
	
	public override RALSAVO_EnemyLevelProperties LevelProperties 
	{ 
		get
		{
			return base.LevelProperties;
		}
		set 
		{ 
			base.LevelProperties = value;
			// Armor per visible part, computed after the base setter so it uses the armor that
			// setter leaves; for example, 100 armor gives a step of 20.
			_armorStep = Mathf.RoundToInt(Armor / _NbArmorParts);
		}
	}

	#endregion
	
	#region MonoBehaviour
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();
		UpdateDamageCoeff();
	}
	
	#endregion
	
	#region DirectDamage
	
	public override void AddDirectLightDamage(int damage_)
	{
		// Until Start has run, the coefficient is still 0, so light damage rounds to nothing.
		base.AddDirectLightDamage(Mathf.RoundToInt(damage_ * _damageCoeff));
	}
	
	public override void AddContinuousLightDamage(int damage_)
	{
		base.AddContinuousLightDamage(Mathf.RoundToInt(damage_ * _damageCoeff));
	}

	public override void AddPhysicalDamage(int damage_)
	{
		if (Armor > 0)
		{
			Armor -= damage_;
			
			if(_impactWithPhysicalProjectileFXPrefab)
	        {
				GameObject fxprojectile = (GameObject)GameObject.Instantiate(_impactWithPhysicalProjectileFXPrefab, HeadPosition, transform.rotation);
				fxprojectile.transform.parent = transform;
				fxprojectile.animation["IMPACT_PROJ_LIGHT_VFXs"].wrapMode = WrapMode.Once;
				fxprojectile.animation.Play();
	        }
			
			//-- make sure we don't have negative armor parts counts

			int newNbArmorParts = Mathf.Max(Mathf.FloorToInt((Armor + _armorStep - 1) / _armorStep), 0);
			// The count above rounds up, so a partly worn part still shows: with a step of 20 and
			// 55 armor, (55 + 19) / 20 leaves 3 parts.
			if (newNbArmorParts != _nbRemainingParts)
			{
				// Parts are hidden from the front of the array: going from 5 to 3 remaining hides
				// indices 0 and 1.
				for (int i = _NbArmorParts - _nbRemainingParts; i < _NbArmorParts - newNbArmorParts; ++i)
				{
					if (_eggBurstFXPrefab)
					{
						GameObject fxprojectile = (GameObject)GameObject.Instantiate(_eggBurstFXPrefab, HeadPosition, transform.rotation);
						fxprojectile.GetComponentInChildren<Animation>()["EGG_BURST_anim"].wrapMode = WrapMode.Once;
						fxprojectile.transform.parent = transform;
					}
					armorParts[i].active = false;
				}
				_nbRemainingParts = newNbArmorParts;
				UpdateDamageCoeff();
				CYREVIO_Mgr.Sound.Play(_armorBreakClip, audio);
			}
		}
	}
	
	private void UpdateDamageCoeff()
	{
		// The coefficient is (6 - remaining) / 6: 1/6 with all five parts, 0.5 with three, and
		// full damage with none left.
		_damageCoeff = _NbArmorParts - (_nbRemainingParts - 1);
		_damageCoeff /= _NbArmorParts+1;
	}
	
	#endregion
}
