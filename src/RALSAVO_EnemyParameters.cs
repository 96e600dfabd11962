/*
 * Stores each shadow type's prefab and per-level stats, and returns the stats for a requested
 * level.
 */
using UnityEngine;


[System.Serializable]
[AddComponentMenu("Scripts/Shadows/RALSAVO_EnemyParameters")]
public class RALSAVO_EnemyLevelProperties
{
	public float _velocityCoeff = 0;
	public int _life = 0;
	public int _armor = 0;
	public int _memoryDamage = 0;
	public int _nbBonus = 0;
	public float _scaleCoeff = 1f;
}

/*
 * Class	: 	RALSAVO_EnemyParameters
 * Role		:	This class stores the type, prefab and per-level properties of a shadow type.
 */
public class RALSAVO_EnemyParameters : MonoBehaviour 
{
	[SerializeField]
	private TypeOfShadow _type;

	[SerializeField]
	private RALSAVO_BasicShadow _prefab;

	[SerializeField]
	private RALSAVO_EnemyLevelProperties[] _levels;
	
	public TypeOfShadow Type { get{ return _type; } }

	public RALSAVO_BasicShadow Prefab { get { return _prefab; } } 

	public RALSAVO_EnemyLevelProperties GetLevelProperties(int level_)
	{
		// Levels outside 1 to 5 are logged and treated as level 1. Level 3 reads _levels[2], so
		// _levels needs an entry for every level in use.
		if (level_ < 1 || level_ > 5) {
			Debug.LogWarning("Une ombre de type " + _type + " possede un level + " + level_ + " incorrect !");

			level_ = 1;
		}

		return _levels[level_-1];
	} 
}
