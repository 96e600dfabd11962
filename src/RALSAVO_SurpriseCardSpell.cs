/*
 * Spell bonus card that launches its spell on activation. At start it destroys itself when coming
 * from the map with that spell not enabled in the profile.
 */
using UnityEngine;

[AddComponentMenu("Scripts/LevelBonus/SurpriseCards/Spell")]
public class RALSAVO_SurpriseCardSpell : RALSAVO_SurpriseCard
{
	[SerializeField] private TypeOfSpell	_type;
	
	public TypeOfSpell Type{get{return _type;}}
	
	void Start()
	{
		if(CYREVIO_Mgr.Profile && CYREVIO_Mgr.Profile.ComingFromMap && !CYREVIO_Mgr.Profile.SpellsEnabled[(int)_type])
			Destroy(gameObject);
	}
	
	public override void ActivateCard()
	{
		base.ActivateCard();
		RALSAVO_SpellManager.Instance.LaunchSpell(_type);
	}
}
