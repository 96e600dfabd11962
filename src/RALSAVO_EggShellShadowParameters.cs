/*
 * Holds spawn tables indexed by elapsed time and picks a weighted random shadow type and level
 * from them.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Scripts/Shadows/RALSAVO_EggShellParameters")]
public class RALSAVO_ShadowProbaArray
{
	public float _time;
	public RALSAVO_ShadowSpawnProba[] _spawns = new RALSAVO_ShadowSpawnProba[1];
}


[System.Serializable]
public class RALSAVO_ShadowSpawnProba
{
	public TypeOfShadow _shadow;
	public float _probability;
	public int _level = 1;
}

/*
 * Class	: 	RALSAVO_EggShellParameters
 * Role		:	Script component for EggShellShadow. It gives spawn probabilities, elapsed time indexed.
 */
public class RALSAVO_EggShellSpawns : MonoBehaviour {
	
	/*
	 * Personnal Variables
	 */
	[SerializeField]
	private RALSAVO_ShadowProbaArray[] _contexts = new RALSAVO_ShadowProbaArray[1];

	public void SelectedShadowFromProba(float elapsedTime_, out TypeOfShadow shadow_, out int level_)
	{
		int indexContext;
		// Finds the last context whose _time is below elapsedTime_, which assumes contexts are
		// sorted by time. With times 0, 60 and 120 and 90 s elapsed, the loop stops at 2 and steps
		// back to 1; at 0 s it falls to -1 and is clamped to 0.
		for (indexContext = 0; (indexContext < _contexts.Length) && (elapsedTime_ > _contexts[indexContext]._time); indexContext++) {
		}
		indexContext--;
		if (indexContext < 0)
			indexContext = 0;
		
		float totalProba = 0;
		foreach (RALSAVO_ShadowSpawnProba spawnProba in _contexts[indexContext]._spawns) {
			totalProba += spawnProba._probability;
		}
		
		// Weighted pick: with probabilities 1 and 3, the total is 4; a roll of 2.5 makes the
		// running sum reach 1, then 4, so the second entry wins. The weights need not sum to 1.
		float selectedProba = Random.Range(0, totalProba);
		float innerProba = 0;
		int indexProba = -1;
		
		while (innerProba < selectedProba) {
			indexProba++;
			innerProba += _contexts[indexContext]._spawns[indexProba]._probability;
		}
		
		shadow_ = _contexts[indexContext]._spawns[indexProba]._shadow;
		level_ = _contexts[indexContext]._spawns[indexProba]._level;
	}
}
