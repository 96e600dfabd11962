/*
 * On activation, runs the blizzard sequencer's launch coroutine on this card.
 */
using UnityEngine;

[AddComponentMenu("Scripts/LevelBonus/SurpriseCards/Blizzard")]
public class RALSAVO_SurpriseCardBlizzard : RALSAVO_SurpriseCard
{
	public override void ActivateCard()
	{
		base.ActivateCard();
		StartCoroutine(RALSAVO_BlizzardSequencer.Instance.LaunchBlizzard());
	}
}
