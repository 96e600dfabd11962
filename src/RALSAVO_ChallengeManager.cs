/*
 * Tracks in-game goals and records which ones have been reached. Awake makes this component the
 * shared instance and fills a list of Challenge subclasses, each tagged with a context.
 * UpdateContext runs Check on the end-of-level ones, and the whole list is exposed through
 * Challenges. On each scene load the per-level tallies of launched spells, companions and lost
 * companions are zeroed, and every challenge is Reset so that flags cleared during a level start
 * fresh. Each challenge reads state from the profile, level, spell and boss singletons, and on
 * success calls SetAchievement, which adds its key to an in-memory set that GetAchievement reads
 * back.
 */
using UnityEngine;
using System.Collections.Generic;

public class RALSAVO_ChallengeManager
	:
	MonoBehaviour
{
	#region --------------------- Singleton
	/// <summary>
	/// Assigned in Awake, so Instance returns null until this component has woken. If a second
	/// manager wakes, it replaces the first.
	/// </summary>
	private static RALSAVO_ChallengeManager _instance = null;
	public static RALSAVO_ChallengeManager Instance
	{
		get
		{	
			return _instance;
		}
	}
	#endregion

	#region --------------------- Member / Accessor


	/// <summary>
	/// Base of every goal. Check, Progress and Reset do nothing by default, so a subclass overrides
	/// only the hooks it uses. Flag-based goals clear a flag in Progress, test it in Check, and set
	/// it again in Reset.
	/// </summary>
	public abstract class Challenge
	{
		/// <summary>
		/// Set by no constructor shown here, so it keeps the enum's default value, and Type reports
		/// that.
		/// </summary>
		public ChallengeType _type;
		/// <summary>
		/// Each subclass constructor sets this. UpdateContext compares it to decide which
		/// challenges run at the end of a level.
		/// </summary>
		public ChallengeContext _context;

		protected
		Challenge () {}

		public ChallengeType
		Type { get { return _type; } }

		public virtual void
		Check () {}

		public virtual void
		Progress () {}

		public virtual void
		Reset () {}
	}


	/// <summary>
	/// Registration order in Awake is the order in which UpdateContext and OnLevelWasLoaded visit
	/// the challenges. The list stays null until Awake.
	/// </summary>
	List<Challenge> _challenges = null;
	public List<Challenge>
	Challenges { get { return _challenges; } }

	
	/// <summary>
	/// Launch counts per spell type, indexed by the enum cast to int. A type whose value is outside
	/// 0 to 9 throws IndexOutOfRangeException in LaunchSpell.
	/// </summary>
	int[] _spellTab = new int[10];
	public int[]
	SpellTab { get { return _spellTab; } }

	int[] _companionsTab = new int[10];
	public int[]
	CompanionTab { get { return _companionsTab; } }

	/// <summary>
	/// Per companion type, the number removed since the last scene load. Level09Lose4Collectors
	/// reads the Collector entry from here.
	/// </summary>
	int[] _killedCompanionsTab = new int[10];
	public int[]
	KilledCompanionsTab { get { return _killedCompanionsTab; } }
	#endregion

	#region --------------------- Mono
	/// <summary>
	/// Registers the instance before building the list, so a challenge whose Check runs later can
	/// reach the manager through Instance.
	/// </summary>
	void
	Awake ()
	{
		_instance = this;

		// Store all challenges
		_challenges = new List<Challenge>();

		_challenges.Add(new UnlockAllLevels());
		_challenges.Add(new WinAllHardModes());
		_challenges.Add(new WinAllSpecials());
		_challenges.Add(new UnlockAllUpgrades());
		_challenges.Add(new UnlockAllSpells());
		_challenges.Add(new LaunchLotOfSpells());
		_challenges.Add(new LaunchAllSpells());
		_challenges.Add(new BuildAllCompanions());
		_challenges.Add(new SellLotOfcompanions());
		_challenges.Add(new GainLightResources());
		_challenges.Add(new GainEnergyResources());
		_challenges.Add(new WatchTheCredits());

		_challenges.Add(new KillBosses());
		_challenges.Add(new Boss01WithoutElectrocution());
		_challenges.Add(new Boss02WithoutHeal());
		_challenges.Add(new Boss03WithoutSacrifice());

		_challenges.Add(new Level01WithCollectorAndGlutton());
		_challenges.Add(new Level05WithCollectorAndRainbow());
		_challenges.Add(new Level07WithCollectorAndPulser());
		_challenges.Add(new Level09Lose4Collectors());
		_challenges.Add(new Level14WithoutAmplifiers());
		_challenges.Add(new Level15WithoutGlutton());

		_challenges.Add(new KillEnemies());
		_challenges.Add(new Kill10LeaderBombs());
		_challenges.Add(new Eat12Eggs());
	}


	void
	Start () {}


		/// <summary>
		/// Unity calls this after a scene loads. Zeroing all three tallies makes them count a
		/// single level, and calling Reset on each challenge restores every _isWon flag to true.
		/// </summary>
		void
	OnLevelWasLoaded ()
	{
		for (int i = 0; i < _spellTab.Length; i++)
		{
			_spellTab[i] = 0;
		}

		for (int i = 0; i < _companionsTab.Length; i++)
		{
			_companionsTab[i] = 0;
		}

		for (int i = 0; i < _killedCompanionsTab.Length; i++)
		{
			_killedCompanionsTab[i] = 0;
		}


		// Guards against a load callback arriving before Awake has built the list.
		if (_challenges != null)
		{
			foreach (Challenge item in _challenges)
			{
				item.Reset();
			}
		}
	}
	#endregion

	#region --------------------- Method
	/// <summary>
	/// Only EndOfLevel is handled here, and any other context value returns without running a
	/// check. For that branch, every challenge tagged EndOfLevel runs Check once, in registration
	/// order. Awake must have run first, because the list is iterated without a null test.
	/// </summary>
	public void
	UpdateContext (ChallengeContext context_)
	{
		if (context_ == ChallengeContext.EndOfLevel)
		{
			foreach (Challenge item in _challenges)
			{
				if (item._context == ChallengeContext.EndOfLevel)
				{
					item.Check();
				}
			}
		}
	}


	/// <summary>
	/// Adds one to the lost count for this companion type. Example: four calls with Collector leave
	/// the entry at 4, which satisfies Level09Lose4Collectors.
	/// </summary>
	public void
	RemoveCompanion (TypeOfCompanion type_)
	{
		_killedCompanionsTab[(int)type_] += 1;
	}


	/// <summary>
	/// Adds one to this spell type's launch count for the current level.
	/// </summary>
	public void
	LaunchSpell (TypeOfSpell type_)
	{
		_spellTab[(int)type_] += 1;
	}


	/// <summary>
	/// The platform that kept the achievements is not here: the manager records them itself.
	/// </summary>
	HashSet<string> _achievements = new HashSet<string>();

	/// <summary>
	/// Adding a key that is already present leaves the set unchanged, so a repeated success records
	/// nothing new.
	/// </summary>
	public void
	SetAchievement (string keyName_, bool _store)
	{
		_achievements.Add(keyName_);
	}


	/// <summary>
	/// True once SetAchievement has recorded the key.
	/// </summary>
	public bool
	GetAchievement (string keyName_)
	{
		return _achievements.Contains(keyName_);
	}


	/// <summary>
	/// Gives the progress the key names, the event being counted included: the level raises the
	/// killed shadows before asking, the bomb and egg challenges raise their counters after (0 for
	/// another key).
	/// </summary>
	public void
	ProgressUpdate (string keyName_, out int progressValue_)
	{
		// progressValue_ is assigned in every branch, as an out parameter must be.
		switch (keyName_)
		{
			case "KILLED_SHADOWS":	progressValue_ = CYREVIO_Mgr.Profile.TotalNbOfKilledShadows;	break;
			// Example: with 9 bombs already stored this returns 10, and Kill10LeaderBombs then
			// raises the stored count to 10, so both values agree.
			case "KILLED_BOMBS":	progressValue_ = CYREVIO_Mgr.Profile.NbUnexplodeLeaderBombs + 1;	break;
			case "KILLED_EGGS":		progressValue_ = CYREVIO_Mgr.Profile.NbEatenEggs + 1;			break;
			// An unknown key yields 0, which matches no threshold in the callers.
			default:				progressValue_ = 0;												break;
		}
	}
	#endregion
	

	private class UnlockAllLevels : Challenge
	{
		public
		UnlockAllLevels ()
		{
			_context = ChallengeContext.Map;
		}

			
		public override void
		Check ()
		{
			// Levels are numbered from 1 here. The method returns at the first locked one, after
			// checking 15 regular, 6 bonus and 3 boss levels in that order.
			for (int i = 1; i <= 15; i++)
			{
				if (CYREVIO_Mgr.Profile.GetLevelState(LevelType.Level, i) == LevelState.Locked)
				{
					return;
				}
			}

			for (int i = 1; i <= 6; i++)
			{
				if (CYREVIO_Mgr.Profile.GetLevelState(LevelType.Bonus, i) == LevelState.Locked)
				{
					return;
				}
			}

			for (int i = 1; i <= 3; i++)
			{
				if (CYREVIO_Mgr.Profile.GetLevelState(LevelType.Boss, i) == LevelState.Locked)
				{
					return;
				}
			}

			RALSAVO_ChallengeManager.Instance.SetAchievement("UNLOCK_ALL_LEVELS", true);
			Debug.LogWarning("Challenge UnlockAllLevels succeeded");
		}
	}

	private class WinAllHardModes : Challenge
	{
		public
		WinAllHardModes ()
		{
			_context = ChallengeContext.Map;
		}


		public override void
		Check ()
		{
			for (int i = 1; i <= 15; i++)
			{
				// Relies on the integer order of LevelState: any state numbered at or above
				// HardMode passes. Example: a level still below HardMode stops the check.
				if ((int)CYREVIO_Mgr.Profile.GetLevelState(LevelType.Level, i) < (int)LevelState.HardMode)
				{
					return;
				}
			}

			RALSAVO_ChallengeManager.Instance.SetAchievement("WIN_ALL_HARD_MODES", true);
			Debug.LogWarning("Challenge WinAllHardModes succeeded");
		}
	}

	private class WinAllSpecials : Challenge
	{
		public
		WinAllSpecials ()
		{
			_context = ChallengeContext.Map;
		}


		public override void
		Check ()
		{
			for (int i = 1; i <= 6; i++)
			{
				// Uses the same integer comparison on the 6 bonus levels, so any state at or above
				// Unlocked counts.
				if ((int)CYREVIO_Mgr.Profile.GetLevelState(LevelType.Bonus, i) < (int)LevelState.Unlocked)
				{
					return;
				}
			}

			RALSAVO_ChallengeManager.Instance.SetAchievement("WIN_ALL_SPECIALS", true);
			Debug.LogWarning("Challenge WinAllSpecials succeeded");
		}
	}


	private class UnlockAllUpgrades : Challenge
	{
		public
		UnlockAllUpgrades ()
		{
			_context = ChallengeContext.Map;
		}


		public override void
		Check ()
		{
			// Every one of the first 10 companion levels must be at least 3. A single entry of 2
			// ends the check.
			for (int i = 0; i < 10; i++)
			{
				if (CYREVIO_Mgr.Profile.CompanionsLvl[i] < 3)
				{
					return;
				}
			}

			RALSAVO_ChallengeManager.Instance.SetAchievement("UNLOCK_ALL_UPGRADES", true);
			Debug.LogWarning("Challenge UnlockAllUpgrades succeeded");		
		}
	}


	private class UnlockAllSpells : Challenge
	{
		public
		UnlockAllSpells ()
		{
			_context = ChallengeContext.Map;
		}


		public override void
		Check ()
		{
			for (int i = 0; i < 10; i++)
			{
				// Every one of the first 10 spell flags must be true.
				if (!CYREVIO_Mgr.Profile.SpellsEnabled[i])
				{
					return;
				}
			}

			RALSAVO_ChallengeManager.Instance.SetAchievement("UNLOCK_ALL_SPELLS", true);
			Debug.LogWarning("Challenge UnlockAllSpells succeeded");		
		}
	}


	private class LaunchLotOfSpells : Challenge
	{
		public
		LaunchLotOfSpells ()
		{
			_context = ChallengeContext.EndOfLevel;
		}


		public override void
		Check ()
		{
			if (RALSAVO_LevelManager.Instance.Ended && RALSAVO_LevelManager.Instance.Winner)
			{
				// Needs at least 20 spells in a level that has ended in a win. Example: 19
				// returns, and 20 grants.
				if (RALSAVO_LevelData.Instance.NbLaunchedSpells < 20)
				{
					return;
				}

				RALSAVO_ChallengeManager.Instance.SetAchievement("LAUNCH_LOT_OF_SPELLS", false);
				Debug.LogWarning("Challenge LaunchLotOfSpells succeeded");		
			}
		}
	}


	private class LaunchAllSpells : Challenge
	{
		public
		LaunchAllSpells ()
		{
			_context = ChallengeContext.EndOfLevel;
		}


		public override void
		Check ()
		{
			if (RALSAVO_LevelManager.Instance.Ended && RALSAVO_LevelManager.Instance.Winner)
			{
				// Every entry in the level's spell counts must be non-zero. One unused spell type
				// ends the check.
				foreach (int item in RALSAVO_LevelManager.Instance.NumberOfSpells)
				{
					if (item == 0)
					{
						return;
					}
				}

				RALSAVO_ChallengeManager.Instance.SetAchievement("LAUNCH_ALL_SPELLS", false);
				Debug.LogWarning("Challenge LaunchAllSpells succeeded");	
			}
		}
	}


	private class BuildAllCompanions : Challenge
	{
		public
		BuildAllCompanions ()
		{
			_context = ChallengeContext.EndOfLevel;
		}


		public override void
		Check ()
		{
			if (RALSAVO_LevelManager.Instance.Ended && RALSAVO_LevelManager.Instance.Winner)
			{
				// Every companion type must have been built at least once in the winning level.
				foreach (int item in RALSAVO_LevelManager.Instance.NumberOfCompanions)
				{
					if (item == 0)
					{
						return;
					}
				}

				RALSAVO_ChallengeManager.Instance.SetAchievement("BUILD_ALL_COMPANIONS", false);
				Debug.LogWarning("Challenge BuildAllCompanions succeeded");	
			}
		}
	}


	private class SellLotOfcompanions : Challenge
	{
		public
		SellLotOfcompanions ()
		{
			_context = ChallengeContext.EndOfLevel;
		}


		public override void
		Check ()
		{
			if (RALSAVO_LevelManager.Instance.Ended && RALSAVO_LevelManager.Instance.Winner)
			{
				// The test is strict. Selling exactly 30 does not grant; 31 does.
				if (RALSAVO_LevelManager.Instance.NbSelledCompanions <= 30)
				{
					return;
				}

				RALSAVO_ChallengeManager.Instance.SetAchievement("SELL_LOT_OF_COMPANIONS", false);
				Debug.LogWarning("Challenge SellLotOfcompanions succeeded");	
			}
		}
	}


	private class GainLightResources : Challenge
	{
		public
		GainLightResources ()
		{
			_context = ChallengeContext.Immediate;
		}


		public override void
		Check ()
		{
			// The else branch means that a single call grants at most one step. At 2500 or more
			// only STEP2 is considered; STEP1 is granted only while the value is between 1000 and
			// 2499. Example: 1500 grants STEP1, and a later 3000 grants STEP2. The GetAchievement
			// checks keep a repeated call from setting and logging the same key again.
			if (RALSAVO_LevelManager.Instance.LightResources >= 2500)
			{
				if (!RALSAVO_ChallengeManager.Instance.GetAchievement("GAIN_LIGHT_RESOURCES_STEP2"))
				{
					RALSAVO_ChallengeManager.Instance.SetAchievement("GAIN_LIGHT_RESOURCES_STEP2", true);
					Debug.LogWarning("Challenge GainLightResources 2000 succeeded");	
				}
			}
			else
			{
				if (RALSAVO_LevelManager.Instance.LightResources >= 1000)
				{
					if (!RALSAVO_ChallengeManager.Instance.GetAchievement("GAIN_LIGHT_RESOURCES_STEP1"))
					{
						RALSAVO_ChallengeManager.Instance.SetAchievement("GAIN_LIGHT_RESOURCES_STEP1", true);
						Debug.LogWarning("Challenge GainLightResources 1000 succeeded");	
					}
				}
			}
		}
	}


	private class GainEnergyResources : Challenge
	{
		public
		GainEnergyResources ()
		{
			_context = ChallengeContext.Immediate;
		}
		

		public override void
		Check ()
		{
			// No prior-grant test here, so every call at 250 or more sets the key again, which the
			// set ignores.
			if (RALSAVO_LevelManager.Instance.Energy >= 250)
			{
				RALSAVO_ChallengeManager.Instance.SetAchievement("GAIN_ENERGY_RESOURCES", true);
				Debug.LogWarning("Challenge GainEnergyResources succeeded");	
			}
		}
	}


	/// <summary>
	/// Grants the goal for whichever boss type RALSAVO_BasicBoss.Instance currently holds; the caller
	/// decides when a boss counts as killed.
	/// </summary>
	private class KillBosses : Challenge
	{
		public
		KillBosses ()
		{
			_context = ChallengeContext.Immediate;
		}


		public override void
		Check ()
		{
			// Type tests pick the key. If Instance holds none of the three boss types, or is null,
			// nothing is granted.
			if (RALSAVO_BasicBoss.Instance is RALSAVO_Boss_01)
			{
				RALSAVO_ChallengeManager.Instance.SetAchievement("KILL_BOSS_01", true);
				Debug.LogWarning("Challenge KillBosses 01 succeeded");
			}
			else if (RALSAVO_BasicBoss.Instance is RALSAVO_Boss_02)
			{
				RALSAVO_ChallengeManager.Instance.SetAchievement("KILL_BOSS_02", true);
				Debug.LogWarning("Challenge KillBosses 02 succeeded");
			}
			else if (RALSAVO_BasicBoss.Instance is RALSAVO_Boss_03)
			{
				RALSAVO_ChallengeManager.Instance.SetAchievement("KILL_BOSS_03", true);
				Debug.LogWarning("Challenge KillBosses 03 succeeded");
			}
		}
	}


	private class Boss01WithoutElectrocution : Challenge
	{
	    /// <summary>
	    /// Starts true and is restored by Reset on each scene load. Once Progress clears it, the
	    /// flag stays false for the rest of the level.
	    /// </summary>
	    private bool
	    _isWon = true;

		public Boss01WithoutElectrocution ()
		{
			_context = ChallengeContext.EndOfLevel;
		}


		public override void
		Reset ()
		{
			_isWon = true;
		}


		public override void
		Check ()
		{
			// Instance is first used as a truth value, and then its type must be the first boss,
			// so on other levels this check grants nothing.
			if (RALSAVO_BasicBoss.Instance && (RALSAVO_BasicBoss.Instance is RALSAVO_Boss_01) && _isWon)
			{	
				RALSAVO_ChallengeManager.Instance.SetAchievement("BOSS_01_WITHOUT_ELECTROCUTION", false);
				Debug.LogWarning("Challenge Boss01WithoutElectrocution succeeded");
			}
		}


    	public override void
    	Progress ()
    	{
    		// Clears the flag when the spell state entry for Boss01_Electrocution reads false at
    		// the moment Progress is called.
    		if (RALSAVO_SpellManager.Instance.SpellsState[(int)TypeOfSpell.Boss01_Electrocution] == false)
    		{
	    		_isWon = false;	
    		} 	
    	}
	}


	private class Boss02WithoutHeal : Challenge
	{
	    private bool
	    _isWon = true;

		public
		Boss02WithoutHeal ()
		{
			_context = ChallengeContext.EndOfLevel;
		}


		public override void
		Reset ()
		{
			_isWon = true;
		}


		public override void
		Check ()
		{
    		if (RALSAVO_BasicBoss.Instance && (RALSAVO_BasicBoss.Instance is RALSAVO_Boss_02) && _isWon)
    		{
				// Besides the flag, the level must have built no Boss02_Heal companion. A count of
				// 1 blocks the grant.
				if (RALSAVO_LevelManager.Instance.NumberOfCompanions[(int)TypeOfCompanion.Boss02_Heal] == 0)
				{
					RALSAVO_ChallengeManager.Instance.SetAchievement("BOSS_02_WITHOUT_HEAL", false);
					Debug.LogWarning("Challenge Boss02WithoutHeal succeeded");	
				}
    		}			
		}


    	public override void
    	Progress ()
    	{
    		// The flag is cleared when the Boss02_Drain state reads true during a Progress call.
    		if (RALSAVO_SpellManager.Instance.SpellsState[(int)TypeOfSpell.Boss02_Drain] == true)
    		{
	    		_isWon = false;	
    		}   	
    	}
	}


	private class Boss03WithoutSacrifice : Challenge
	{
	    private bool
	    _isWon = true;

		public
		Boss03WithoutSacrifice ()
		{
			_context = ChallengeContext.EndOfLevel;
		}


		public override void
		Reset ()
		{
			_isWon = true;
		}


		public override void
		Check ()
		{
			if (RALSAVO_BasicBoss.Instance && (RALSAVO_BasicBoss.Instance is RALSAVO_Boss_03) && _isWon)
    		{
				RALSAVO_ChallengeManager.Instance.SetAchievement("BOSS_03_WITHOUT_SACRIFICE", false);
				Debug.LogWarning("Challenge Boss03WithoutSacrifice succeeded");	
			}
		}


    	public override void
    	Progress ()
    	{
    		// Any call at all clears the flag, so calling Progress once during the third boss
    		// fight rules out this goal until the next scene load.
    		_isWon = false;
    	}
	}


	private class Level01WithCollectorAndGlutton : Challenge
	{
		public Level01WithCollectorAndGlutton ()
		{
			_context = ChallengeContext.EndOfLevel;
		}


		public override void
		Check ()
		{
			if (CYREVIO_Mgr.Profile.CurrentLevelNum == 1 && CYREVIO_Mgr.Profile.CurrentLevelType == LevelType.Level && RALSAVO_LevelManager.Instance.Ended && RALSAVO_LevelManager.Instance.Winner)
			{
				for (int i = 0; i < RALSAVO_LevelManager.Instance.NumberOfCompanions.Length; i++)
				{
					// Collector and Boss03_Resurrection are skipped. Any other companion type with
					// a count above 0 ends the check. Example: counts only in those two slots
					// grant the goal.
					if (i == (int)TypeOfCompanion.Collector || i == (int)TypeOfCompanion.Boss03_Resurrection)
					{
						continue;
					}

					if (RALSAVO_LevelManager.Instance.NumberOfCompanions[i] > 0)
					{
						return;
					}
				}

				RALSAVO_ChallengeManager.Instance.SetAchievement("LEVEL_01_WITH_COLLECTOR_AND_GLUTTON", false);
				Debug.LogWarning("Challenge Level01WithCollectorAndGlutton succeeded");	
			}
		}
	}


	private class Level05WithCollectorAndRainbow : Challenge
	{
		public
		Level05WithCollectorAndRainbow ()
		{
			_context = ChallengeContext.EndOfLevel;
		}


		public override void
		Check ()
		{
			if (CYREVIO_Mgr.Profile.CurrentLevelNum == 5 && CYREVIO_Mgr.Profile.CurrentLevelType == LevelType.Level && RALSAVO_LevelManager.Instance.Ended && RALSAVO_LevelManager.Instance.Winner)
			{
				for (int i = 0; i < RALSAVO_LevelManager.Instance.NumberOfCompanions.Length; i++)
				{
					// Same rule as level 1, except that the allowed pair is Collector and
					// Boss01_Sweeper.
					if (i == (int)TypeOfCompanion.Collector || i == (int)TypeOfCompanion.Boss01_Sweeper)
					{
						continue;
					}

					if (RALSAVO_LevelManager.Instance.NumberOfCompanions[i] > 0)
					{
						return;
					}
				}

				RALSAVO_ChallengeManager.Instance.SetAchievement("LEVEL_05_WITH_COLLECTOR_AND_RAINBOW", false);
				Debug.LogWarning("Challenge Level05WithCollectorAndRainbow succeeded");	
			}		
		}
	}


	private class Level07WithCollectorAndPulser : Challenge
	{
		public
		Level07WithCollectorAndPulser ()
		{
			_context = ChallengeContext.EndOfLevel;
		}


		public override void
		Check ()
		{
			// This one tests only the level number and not the level type. Collector and
			// Boss03_Transformation are the allowed types.
			if (RALSAVO_LevelManager.Instance.Ended && RALSAVO_LevelManager.Instance.Winner && CYREVIO_Mgr.Profile.CurrentLevelNum == 7)
			{
				for (int i = 0; i < RALSAVO_LevelManager.Instance.NumberOfCompanions.Length; i++)
				{
					if (i == (int)TypeOfCompanion.Collector || i == (int)TypeOfCompanion.Boss03_Transformation)
					{
						continue;
					}

					if (RALSAVO_LevelManager.Instance.NumberOfCompanions[i] > 0)
					{
						return;
					}
				}

				RALSAVO_ChallengeManager.Instance.SetAchievement("LEVEL_07_WITH_COLLECTOR_AND_BEATER_AND_PULSER", false);
				Debug.LogWarning("Challenge Level07WithCollectorAndPulser succeeded");	
			}
		}
	}


	private class Level09Lose4Collectors : Challenge
	{
		public
		Level09Lose4Collectors ()
		{
			_context = ChallengeContext.EndOfLevel;
		}


		public override void
		Check ()
		{
			if (RALSAVO_LevelManager.Instance.Ended && RALSAVO_LevelManager.Instance.Winner && CYREVIO_Mgr.Profile.CurrentLevelNum == 9)
			{
				// Reads the Collector entry of the lost-companion tally, which the scene load has
				// zeroed. Three losses return, and four grant.
				if (RALSAVO_ChallengeManager.Instance.KilledCompanionsTab[(int)TypeOfCompanion.Collector] < 4)
				{
					return;
				}

				RALSAVO_ChallengeManager.Instance.SetAchievement("LEVEL_09_LOSE_4_COLLECTORS", false);
				Debug.LogWarning("Challenge Level09Lose4Collectors succeeded");	
			}		
		}
	}


	private class Level14WithoutAmplifiers : Challenge
	{
	    private bool
	    _isWon = true;

		public
		Level14WithoutAmplifiers ()
		{
			_context = ChallengeContext.EndOfLevel;
		}	


		public override void
		Reset ()
		{
			_isWon = true;
		}


		public override void
		Check ()
		{
			if (RALSAVO_LevelManager.Instance.Ended && RALSAVO_LevelManager.Instance.Winner && CYREVIO_Mgr.Profile.CurrentLevelNum == 14 && _isWon)
			{
				RALSAVO_ChallengeManager.Instance.SetAchievement("LEVEL_14_WITHOUT_AMPLIFIERS", false);
				Debug.LogWarning("Challenge Level14WithoutAmplifiers succeeded");	
			}
		}


    	public override void
    	Progress ()
    	{
    		// Clears the flag only while the current level is 14, so calls made on other levels
    		// have no effect.
    		if (CYREVIO_Mgr.Profile.CurrentLevelNum == 14)
    		{
    			_isWon = false;
    		}
    	}
	}


	private class Level15WithoutGlutton : Challenge
	{
		public
		Level15WithoutGlutton ()
		{
			_context = ChallengeContext.EndOfLevel;
		}


		public override void
		Check ()
		{
			if (CYREVIO_Mgr.Profile.CurrentLevelNum == 15 && RALSAVO_LevelManager.Instance.Ended && RALSAVO_LevelManager.Instance.Winner)
			{
				for (int i = 0; i < RALSAVO_LevelManager.Instance.NumberOfCompanions.Length; i++)
				{
					// Only the Boss03_Resurrection entry can stop the grant. Positive counts of
					// other types are not considered.
					if (i == (int)TypeOfCompanion.Boss03_Resurrection && RALSAVO_LevelManager.Instance.NumberOfCompanions[i] > 0)
					{
						return;
					}
				}

				RALSAVO_ChallengeManager.Instance.SetAchievement("LEVEL_15_WITHOUT_GLUTTON", false);
				Debug.LogWarning("Challenge Level15WithoutGlutton succeeded");	
			}
		}
	}


	private class KillEnemies : Challenge
	{
		int
		progressValue;

		public
		KillEnemies ()
		{
			_context = ChallengeContext.Immediate;
		}
		

		public override void
		Progress ()
		{
			// Reads the profile's running total. Per the ProgressUpdate note, that total already
			// includes the kill being reported.
			RALSAVO_ChallengeManager.Instance.ProgressUpdate("KILLED_SHADOWS", out progressValue);
			Debug.Log("Kill Progress : " + progressValue);

			// Equality rather than a range test: a step is granted only when the total lands
			// exactly on 5000, 2500 or 1000 at a call. Example: going from 999 to 1001 between two
			// calls skips STEP1.
			if (progressValue == 5000)
			{
				RALSAVO_ChallengeManager.Instance.SetAchievement("KILL_ENEMIES_STEP3", true);
				Debug.LogWarning("Challenge KillEnemies 5000 succeeded");	
			}
			else if (progressValue == 2500)
			{
				RALSAVO_ChallengeManager.Instance.SetAchievement("KILL_ENEMIES_STEP2", true);
				Debug.LogWarning("Challenge KillEnemies 2500 succeeded");	
			}
			else if (progressValue == 1000)
			{
				RALSAVO_ChallengeManager.Instance.SetAchievement("KILL_ENEMIES_STEP1", true);
				Debug.LogWarning("Challenge KillEnemies 1000 succeeded");
			}
		}
	}


	private class Kill10LeaderBombs : Challenge
	{
		int
		progressValue;

		public
		Kill10LeaderBombs ()
		{
			_context = ChallengeContext.Immediate;
		}
		

		public override void
		Progress ()
		{
			RALSAVO_ChallengeManager.Instance.ProgressUpdate("KILLED_BOMBS", out progressValue);
			// The increment comes after reading progress, and the +1 in ProgressUpdate makes up
			// for it. Example: stored 9 gives progress 10, then the stored count becomes 10.
			CYREVIO_Mgr.Profile.NbUnexplodeLeaderBombs++;

			if (progressValue == 10)
			{
				RALSAVO_ChallengeManager.Instance.SetAchievement("KILL_10_LEADER_BOMBS", true);
				Debug.LogWarning("Challenge Kill10LeaderBombs succeeded");
			}
		}
	}


	private class Eat12Eggs : Challenge
	{
		int
		progressValue;

		public
		Eat12Eggs ()
		{
			_context = ChallengeContext.Immediate;
		}
		

		public override void
		Progress ()
		{
			RALSAVO_ChallengeManager.Instance.ProgressUpdate("KILLED_EGGS", out progressValue);
			// Same read-then-increment order as the bombs. Example: 11 eggs stored gives progress
			// 12, the goal is granted, and the stored count becomes 12.
			CYREVIO_Mgr.Profile.NbEatenEggs++;

			if (progressValue == 12)
			{
				RALSAVO_ChallengeManager.Instance.SetAchievement("EAT_12_EGGS", true);
				Debug.LogWarning("Challenge Eat12Eggs succeeded");
			}
		}
	}	


	private class WatchTheCredits : Challenge
	{
		public
		WatchTheCredits ()
		{
			_context = ChallengeContext.General;
		}
		

		public override void
		Check ()
		{
			// Tagged General, so this is not run by UpdateContext's end-of-level branch. It grants
			// once the profile's movie state reports that the last movie played in full.
			if (CYREVIO_Mgr.Movie.LastMovieFullPlayed)
			{
				RALSAVO_ChallengeManager.Instance.SetAchievement("WATCH_THE_CREDITS", true);
				Debug.LogWarning("Challenge WatchTheCredits succeeded");
			}
		}
	}
}
