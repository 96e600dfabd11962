/*
 * Base component for a bonus level. Awake stores the newest instance in a static field, Launch
 * sets a flag that subclass coroutines wait on, and EnableBonusPacks passes each serialized pack
 * ID to the profile.
 */
using UnityEngine;
using System.Collections.Generic;

public class RALSAVO_LevelBonus : MonoBehaviour
{
	[SerializeField] protected bool _buildEnabled;
	[SerializeField] protected bool _spellEnabled;

	static private RALSAVO_LevelBonus _instance = null;
	protected bool _isLaunched;
	protected LevelBonusType _type;
	[SerializeField] protected List<int> _bonusPacksToWin = new List<int>();

	static public RALSAVO_LevelBonus Instance
	{
		get { return _instance; }
	}

	public LevelBonusType Type
	{
		get { return _type; }
	}

	public bool BuildEnabled
	{
		get { return _buildEnabled; }
	}

	public bool SpellEnabled
	{
		get { return _spellEnabled; }
	}

	protected virtual void Awake()
	{
		_instance = this;
	}

	public void Launch()
	{
		_isLaunched = true;
	}

	public void EnableBonusPacks()
	{
		foreach(int packID in _bonusPacksToWin)
		{
			CYREVIO_Mgr.Profile.EnableBonusPack(packID);
		}
	}

	/// <summary>
	/// Stops every coroutine started on this component, including a subclass's countdown coroutine.
	/// </summary>
	public virtual void Close()
	{
		StopAllCoroutines();
	}
}
