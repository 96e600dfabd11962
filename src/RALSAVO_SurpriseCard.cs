/*
 * Base surprise card: ShuffleValue is its copy count in a bag, and LaunchCard hands it to the
 * surprise level.
 */
using UnityEngine;

public class RALSAVO_SurpriseCard : MonoBehaviour
{
	[SerializeField] protected int _shuffleValue	= 1;
	
	public int ShuffleValue{get{return _shuffleValue;}}
	
	public void LaunchCard()
	{
		(RALSAVO_LevelBonus.Instance as RALSAVO_LevelBonusSurprise).LaunchCard(this);
	}

	public virtual void ActivateCard()
	{}
}
