/*
 * On activation, this malus plays its sound, then subtracts _damages from the Life of each
 * companion still above zero and marks it poisoned. Companions at zero or below are skipped.
 */
using UnityEngine;

[AddComponentMenu("Scripts/LevelBonus/SurpriseCards/Intoxication")]
public class RALSAVO_SurpriseCardIntoxication : RALSAVO_SurpriseCard
{
	[SerializeField] int _damages;
	
	public override void ActivateCard()
	{
		base.ActivateCard();

        audio.Play();

        var companionsList = RALSAVO_LevelManager.Instance.CompanionsList.ToArray();
		for(int i = 0 ; i < companionsList.Length ; i++)
		{
			if(companionsList[i].Life > 0)
			{
				companionsList[i].Life -= _damages;
				companionsList[i].Poisoned();
			}
		}
	}
}
