/*
 * Holds the player's persistent progress as public serialized fields with matching properties.
 * These cover tutorial and tip flags, companion levels, spells, nightmare settings, lifetime
 * counters and per-level states. Level, bonus and boss states live in three arrays addressed by a
 * type and a 1-based number: GetLevelState and SetLevelState map that pair onto array indices, and
 * GetLevelName turns it into a zero-padded scene name. Bonus packs are the bits of one int, which
 * are set, toggled and tested by id.
 */
using UnityEngine;

/// <summary>
/// RALSAVO game profile.
/// Data structures and functions for profile management.
/// </summary>

[AddComponentMenu("Scripts/Global/RALSAVO_GameProfile")]
[System.Serializable]
public class RALSAVO_NightmareParams
{
	/// <summary>
	/// Plain serializable pair: whether a nightmare variant is on and its wave count, with
	/// properties that just expose both fields.
	/// </summary>
	public bool _enabled;
	public int _nbWaves;
	
	public bool Enabled
	{
		get { return _enabled; }
		set { _enabled = value; }
	}
	
	public int NbWaves
	{
		get { return _nbWaves; }
		set { _nbWaves = value; }
	}
}

/// <summary>
/// The component carries no logic beyond index and bit arithmetic. Every other member reads or
/// writes a field directly.
/// </summary>
public class RALSAVO_GameProfile : MonoBehaviour
{
	public bool			_shopPoint;
	/// <summary>
	/// The initializer creates three null slots, and each element is a reference to a
	/// RALSAVO_NightmareParams instance.
	/// </summary>
	public RALSAVO_NightmareParams[] _nightmares = new RALSAVO_NightmareParams[3];
	/// <summary>
	/// Ten slots, indexed by companion. CompanionsTipsPlayed below uses the same size of ten.
	/// </summary>
	public int[]		_companionsLvl = new int[10];
	public bool[] 		_spellsEnabled = new bool[10];
	public int 			_bonusPacksEnabledMask;	// Enabled bonus packs bit mask
	
	public bool			_firstTutoPlayed;		// Is first tuto played ?
	public bool			_lvl1TutoPlayed;		// Is level 1 tuto played ?  
	public bool			_spellTutoPlayed;		// Is spell tuto played ?
	public bool			_eggTutoPlayed;			// Is eggs tuto played ?
	public bool			_levelTutoPlayed;		// Is Level tuto played ?
	public bool			_map1TutoPlayed;		// Is map 1 tuto played ?
	public bool			_map2TutoPlayed;		// Is map 2 tuto played ?
	public bool			_shopTutoPlayed;		// Is shop tuto played ?
	public bool			_companionsTutoPlayed; 	// Is bonds tuto played ?
	public bool[] 		_companionsTipsPlayed = new bool[10];
	public bool			_shopInfoUpgrade; 		// Display SHOP UPGRADE info on shop Menu ?
	
	public bool			_digTipsPlayed;						// Is tip for Dig/Select ?
	public bool			_sonarTargetingTipPlayed; 			// is tip for sonar targeting ?
	public bool			_blizzardTipsPlayed;				// blizzard tips
	public bool			_amplifierTipsPlayed;				// Amplifier tips
	
	[SerializeField]
	private bool		_comingFromMap; 		// Does game is coming from Map ?
	/// <summary>
	/// Private and not marked SerializeField, so Unity doesn't serialize it and it starts false on
	/// every instance.
	/// </summary>
	private bool		_menusAlreadyLaunched;	// Force skipping fadeIn from menus (because of menu animations) 
		
	public bool			_challengeModeActivated; // Is map has challenge mode has been activated ?
	
	/// <summary>
	/// The counters below start at 0 and are plain ints with setters. Nothing here clamps them or
	/// checks for overflow.
	/// </summary>
	public int 			_nbUnlockedSharpnessPictures = 0; // Current player's unlocked pictures of Sharpness game mode selection
	public int			_totalNbOfKilledShadows = 0;		// The number of shadows terra buster has hit since profile creation.
	public int			_nbUnexplodeLeaderBombs = 0;			// The number of bombs carried and not exploited by a leader shadows.
	public int			_nbEatenEggs = 0; 					// The number of eaten eggs.
	
	public LevelType 	_currentLevelType;
	/// <summary>
	/// Starts at 1 because level numbers are 1-based, so GetCurrentLevelState reads _levelState[0]
	/// by default.
	/// </summary>
	public int			_currentLevelNum = 1;
	public LevelState[] _levelState = new LevelState[15];	// 15 level ([0-14])
	public LevelState[] _bonusState = new LevelState[8]; 	// 08 bonus ([0-07])
	public LevelState[] _bossState = new LevelState[3];		// 03 bosses ([0-2])	
	public RALSAVO_NightmareParams[] Nightmares
	{
		get { return _nightmares; }
		set { _nightmares = value; }
	}
	
	public int[] CompanionsLvl
	{
		get { return _companionsLvl; }
		set {_companionsLvl = value; }
	}
	
	public bool[] SpellsEnabled
	{
		get { return _spellsEnabled; }
		set { _spellsEnabled = value; }
	}
	
	public bool ShopPoint
	{
		get { return _shopPoint; }
		set { _shopPoint = value; }
	}

	public LevelType CurrentLevelType
	{
		get { return _currentLevelType; }
		set { _currentLevelType = value; }
	}

	public int CurrentLevelNum
	{
		get { return _currentLevelNum; }
		set { _currentLevelNum = value; }
	}

	public bool ComingFromMap
	{
		get { return _comingFromMap; }
		set { _comingFromMap = value; }
	}

	public int BonusPacksEnabledMask
	{
		get { return _bonusPacksEnabledMask; }
		set { _bonusPacksEnabledMask = value; }
	}

	public bool FirstTutoPlayed
	{
		get { return _firstTutoPlayed; }
		set { _firstTutoPlayed = value; }
	}
	
	public bool Lvl1TutoPlayed
	{
		get { return _lvl1TutoPlayed; }
		set { _lvl1TutoPlayed = value; }
	}
	
	public bool SpellTutoPlayed
	{
		get { return _spellTutoPlayed; }
		set { _spellTutoPlayed = value; }
	}

	public bool EggTutoPlayed
	{
		get { return _eggTutoPlayed; }
		set { _eggTutoPlayed = value; }
	}

	public bool LevelTutoPlayed
	{
		get { return _levelTutoPlayed; }
		set { _levelTutoPlayed = value; }
	}
	
	public bool Map1TutoPlayed
	{
		get { return _map1TutoPlayed; }
		set { _map1TutoPlayed = value; }
	}
	
	public bool Map2TutoPlayed
	{
		get { return _map2TutoPlayed; }
		set { _map2TutoPlayed = value; }
	}
	
	public bool ShopTutoPlayed
	{
		get { return _shopTutoPlayed; }
		set { _shopTutoPlayed = value; }
	}

	public bool CompanionsTutoPlayed
	{
		get { return _companionsTutoPlayed; }
		set { _companionsTutoPlayed = value; }
	}
	
	
	public bool[] CompanionsTipsPlayed
	{
		get { return _companionsTipsPlayed; }
		set { _companionsTipsPlayed = value; }
	}
	
	public bool DigTipsPlayed
	{
		get { return _digTipsPlayed; }
		set { _digTipsPlayed = value; }
	}

	public bool SonarTargetingTipPlayed
	{
		get { return _sonarTargetingTipPlayed; }
		set { _sonarTargetingTipPlayed = value; }
	}	

	public bool BlizzardTipsPlayed
	{
		get { return _blizzardTipsPlayed; }
		set { _blizzardTipsPlayed = value; }
	}
	
	public bool AmplifierTipsPlayed
	{
		get { return _amplifierTipsPlayed; }
		set { _amplifierTipsPlayed = value; }
	}

	public bool MenusAlreadyLaunched
	{
		get { return _menusAlreadyLaunched; }
		set { _menusAlreadyLaunched = value; }
	}
	
	public bool ChallengeModeActivated
	{
		get { return _challengeModeActivated; }
		set { _challengeModeActivated = value; }
	}
	
	public int UnlockedSharpnessPictures
	{
		get { return _nbUnlockedSharpnessPictures; }
		set { _nbUnlockedSharpnessPictures = value; }
	}
	
	public bool ShopInfoUpgrade
	{
		get { return _shopInfoUpgrade; }
		set { _shopInfoUpgrade = value; }
	}
	
	public int TotalNbOfKilledShadows
	{
		get { return _totalNbOfKilledShadows; }
		set { _totalNbOfKilledShadows = value; }
	}	
	
	public int NbUnexplodeLeaderBombs
	{
		get { return _nbUnexplodeLeaderBombs; }
		set { _nbUnexplodeLeaderBombs = value; }
	}
	
	public int NbEatenEggs
	{
		get { return _nbEatenEggs; }
		set { _nbEatenEggs = value; }
	}	

	/// <summary>
	/// Types other than Level, Bonus and Boss leave the default Inaccessible.
	/// </summary>
	public LevelState GetLevelState(LevelType type_, int num_)
	{
		LevelState ret = LevelState.Inaccessible;

		switch (type_)
		{
		case LevelType.Level :
			// num_ is 1-based: level 1 reads index 0 and level 15 reads index 14. A num_ of 0 or
			// past the array length throws IndexOutOfRangeException.
			ret = _levelState[num_-1];
			break;
		case LevelType.Bonus :
			ret = _bonusState[num_-1];
			break;
		case LevelType.Boss :
			ret = _bossState[num_-1];
			break;
		}
		return (ret);
	}
	
	
	/// <summary>
	/// Uses the same 1-based indexing as GetLevelState. An unmatched type is ignored without any
	/// change.
	/// </summary>
	public void SetLevelState(LevelType type_, int num_, LevelState state_)
	{
		switch (type_)
		{
		case LevelType.Level :
			_levelState[num_-1] = state_;
			break;
		case LevelType.Bonus :
			_bonusState[num_-1] = state_;
			break;
		case LevelType.Boss :
			_bossState[num_-1] = state_;
			break;
		}		
	}

	public LevelState GetCurrentLevelState()
	{
		return (GetLevelState(_currentLevelType, _currentLevelNum));
	}

	public string GetLevelName(LevelType type_, int num_)
	{
		string ret = string.Empty;
		
		switch (type_)
		{
		case LevelType.Level :
			// D2 pads to two digits: Level 3 gives "Level_03", Bonus 12 gives "Level_Bonus_12". An
			// unmatched type returns an empty string.
			ret = string.Format("Level_{0:D2}", num_); 
			break;
		case LevelType.Bonus :
			ret = string.Format("Level_Bonus_{0:D2}", num_);
			break;
		case LevelType.Boss :
			ret = string.Format("Level_Boss_{0:D2}", num_);
			break;
		}
		return (ret);
	}

	public bool BonusPackEnabled(int id)
	{
		// C# masks an int shift count to its low 5 bits, so id 33 tests bit 1, matching the
		// explicit & 31 in the other two methods. With mask 5 (binary 101), ids 0 and 2 are
		// enabled.
		return ((_bonusPacksEnabledMask & (1 << id)) != 0);
	}
	
	public void ToggleBonusPack(int id)
	{
		// XOR flips one bit: mask 5 with id 2 becomes 1, and toggling id 2 again restores 5.
		_bonusPacksEnabledMask ^= 1 << (id & 31);
	}
	
	public void EnableBonusPack(int id)
	{
		// OR only sets the bit, so enabling an already enabled pack leaves the mask unchanged.
		_bonusPacksEnabledMask |= 1 << (id & 31);
	}
	
	public bool IsASpellEnabled()
	{
		// Returns true on the first enabled slot. An all-false or empty array gives false.
		foreach (bool b in _spellsEnabled)
		{
			if (b) { return true;}		
		}
		return false;
	}
}
