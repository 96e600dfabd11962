/*
 * These tests check when the challenges are achieved, each in the scene that checks it, and read
 * the result back through the challenge manager. One test sets level states in the profile and
 * lets the map play level 1's win sequence. One calls Progress on a challenge taken by index and
 * compares it with the profile's counter. One launches a level as the map would, adds resources,
 * kills the shadows and waits until the level is won.
 */
using UnityEngine;
using Xunit;

/// <summary>The challenges, each checked where the game checks it; the manager records what is achieved.</summary>
public class ChallengeTests : GameTest
{
	/// <summary>
	/// The challenge manager only exists once a scene or Managers() has built the managers, so each
	/// test builds those before it calls this.
	/// </summary>
	private static bool Achieved(string key_) { return CYREVIO_Mgr.Challenge.GetAchievement(key_); }

	[Theory]
	[InlineData(LevelState.JustWon, true, false)]
	[InlineData(LevelState.JustHugeWon, false, true)]
	public void TheMapChecksTheLevelChallengesAfterEachWinSequence(LevelState just_, bool allUnlocked_, bool allWon_)
	{
		new MapScene();
		RALSAVO_GameProfile p = CYREVIO_Mgr.Profile;
		p.Map1TutoPlayed = true;
		// Levels 2 to 15 become HugeWon and bonuses Won only in the all-won row; bosses stay
		// Accessible in both rows.
		for (int i = 2; i <= 15; i++) p.SetLevelState(LevelType.Level, i, allWon_ ? LevelState.HugeWon : LevelState.Accessible);
		for (int i = 1; i <= 6; i++) p.SetLevelState(LevelType.Bonus, i, allWon_ ? LevelState.Won : LevelState.Accessible);
		for (int i = 1; i <= 3; i++) p.SetLevelState(LevelType.Boss, i, LevelState.Accessible);
		if (allUnlocked_)
		{
			// In the unlock row, level 2 and bonus 1 start locked, yet UNLOCK_ALL_LEVELS is still
			// expected, so the win sequence on level 1 has to open them.
			p.SetLevelState(LevelType.Level, 2, LevelState.Inaccessible);
			p.SetLevelState(LevelType.Bonus, 1, LevelState.Inaccessible);
		}
		p.SetLevelState(LevelType.Level, 1, just_);
		Engine.MousePosition = new Vector3(640, 100, 0);
		// The wait stops at the first achievement; the extra second lets a later one from the same
		// sequence land before both are asserted.
		RunUntil(() => Achieved("UNLOCK_ALL_LEVELS") || Achieved("WIN_ALL_HARD_MODES"), 30f);
		Engine.Run(1f);

		Assert.Equal(allUnlocked_, Achieved("UNLOCK_ALL_LEVELS"));
		Assert.Equal(allWon_, Achieved("WIN_ALL_HARD_MODES"));
		Assert.Equal(allWon_, Achieved("WIN_ALL_SPECIALS"));
	}

	[Theory]
	[InlineData(23, 10, "KILL_10_LEADER_BOMBS")]
	[InlineData(24, 12, "EAT_12_EGGS")]
	public void ProgressChallengesCountInTheProfileAndAreAchievedWhenTheCounterReadsTheirGoal(int challenge_, int goal_, string key_)
	{
		Managers();
		RALSAVO_GameProfile p = CYREVIO_Mgr.Profile;
		RALSAVO_ChallengeManager.Challenge challenge = CYREVIO_Mgr.Challenge.Challenges[challenge_];
		// For a goal of 10 this makes 9 calls, which must not be enough; the next call reaches the
		// goal.
		for (int i = 1; i < goal_; i++) challenge.Progress();
		Assert.False(Achieved(key_));
		challenge.Progress();
		Assert.True(Achieved(key_));
		// Challenge 23 counts leader bombs and 24 counts eaten eggs, so the profile counter must
		// equal the goal exactly.
		Assert.Equal(goal_, challenge_ == 23 ? p.NbUnexplodeLeaderBombs : p.NbEatenEggs);
	}

	[Theory]
	[InlineData(1, "LEVEL_01_WITH_COLLECTOR_AND_GLUTTON")]
	[InlineData(14, "LEVEL_14_WITHOUT_AMPLIFIERS")]
	public void ALevelChecksTheGainsAsTheyComeTheKillsAndOnceWonItsEndOfLevelChallenges(int level_, string key_)
	{
		LevelScene.Start(new LevelScene.Options
		{
			Light = 1200,
			Energy = 260,
			AfterWake = () =>
			{
				LevelScene.FromMap(LevelType.Level, level_);
				// This runs after the managers wake, so the profile exists; the high kill total
				// lets this level's kills reach KILL_ENEMIES_STEP1.
				CYREVIO_Mgr.Profile.TotalNbOfKilledShadows = 999;
			}
		});
		// 1200 + 10 light reaches the first light step but not the second, and 260 + 1 energy
		// reaches the energy challenge.
		LevelScene.Manager.LightResources += 10;
		LevelScene.Manager.Energy += 1;
		Assert.True(Achieved("GAIN_LIGHT_RESOURCES_STEP1"));
		Assert.False(Achieved("GAIN_LIGHT_RESOURCES_STEP2"));
		Assert.True(Achieved("GAIN_ENERGY_RESOURCES"));
		RunUntil(() => LevelScene.Manager.EnemiesList.Count > 0, 10f);
		Assert.False(Achieved("KILL_ENEMIES_STEP1"));
		// Iterates over a copy because the list can change while shadows are killed.
		foreach (RALSAVO_BasicShadow shadow in LevelScene.Manager.EnemiesList.ToArray()) shadow.Kill();
		RunUntil(() => Achieved(key_), 60f);

		Assert.True(LevelScene.Manager.Winner);
		Assert.True(Achieved("KILL_ENEMIES_STEP1"));
		Assert.False(Achieved("BUILD_ALL_COMPANIONS"));
		Assert.False(Achieved("LAUNCH_ALL_SPELLS"));
		Assert.False(Achieved(level_ == 1 ? "LEVEL_14_WITHOUT_AMPLIFIERS" : "LEVEL_01_WITH_COLLECTOR_AND_GLUTTON"));
	}
}
