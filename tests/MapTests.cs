/*
 * Drives the world map through the shared Engine clock and mouse, seeding level states and flags
 * on the shared RALSAVO_GameProfile right after building the scene, so the map reads them on its
 * first frames. Most tests build a MapScene, run simulated time with Engine.Run or RunUntil, then
 * check spots, William, the camera target, the music and the profile. Saving is proven by
 * overwriting a profile value in memory and calling ProfileSaver.Load, which must bring the saved
 * value back. The last two tests leave the map: one builds a puzzle by hand, the other starts a
 * level scene with hard-mode values.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The world map's jobs: entry, spots, hovering, launching, and the puzzle.</summary>
public class MapTests : GameTest
{

	/// <summary>
	/// The mouse sits at a fixed screen point so hovering does not pick a spot. After 0.5 s the
	/// shop button is still hidden and the pause menu disabled. At 1.1 s in total both are back, so
	/// the map's entry sequence ends between those two times.
	/// </summary>
	[Fact]
	public void MapEntryMakesTheManagersAndPutsWilliamAndTheCameraOnTheCurrentSpot()
	{
		MapScene map = new MapScene();
		RALSAVO_GameProfile p = CYREVIO_Mgr.Profile;
		p.Map1TutoPlayed = p.Map2TutoPlayed = true;
		p.SetLevelState(LevelType.Level, 1, LevelState.Accessible);
		Engine.MousePosition = new Vector3(640, 360, 0);
		Engine.Run(0.5f);

		// Assert.Single fails on zero or on two managers, so entry must create the managers
		// exactly once.
		Assert.Single(Object.FindObjectsOfType(typeof(CYREVIO_Mgr)));
		Vector3 spot = map.Spots["Level1"].transform.position;
		// William stands one unit along +x from the current spot, Level1, while the camera target
		// sits on the spot itself.
		Assert.Equal(spot + new Vector3(1, 0, 0), map.William.transform.position);
		Assert.Equal(spot, CYREVIO_CameraTD.Instance.TargetHelper.position);
		Assert.Equal("Music1", MusicTrack().clip.name);
		Assert.True(p.ComingFromMap);
		Assert.False(map.ShopButton.active);
		Assert.True(RALSAVO_MenuPause.Instance.DisableState);

		Engine.Run(0.6f);
		Assert.True(map.ShopButton.active);
		Assert.False(RALSAVO_MenuPause.Instance.DisableState);
	}

	/// <summary>
	/// Nothing is set on the profile, so the map itself must open Level1 within 5 s. It enables the
	/// spot's collider and adds the vortex effect, while Level2 stays Inaccessible.
	/// </summary>
	[Fact]
	public void OnAFreshProfileLevel1UnlocksItselfAndIsSaved()
	{
		MapScene map = new MapScene();
		RunUntil(() => CYREVIO_Mgr.Profile.GetLevelState(LevelType.Level, 1) == LevelState.Accessible, 5f);

		RALSAVO_MapLevel spot = map.Spots["Level1"];
		Assert.Equal(LevelState.Accessible, spot.State);
		Assert.True(spot.collider.enabled);
		Assert.NotNull(spot.transform.Find("Vortex(Clone)"));
		Assert.Equal(LevelState.Inaccessible, map.Spots["Level2"].State);
		// The state is overwritten in memory and then reloaded, so the assert passes only if the
		// unlock was written to the save.
		CYREVIO_Mgr.Profile.SetLevelState(LevelType.Level, 1, LevelState.Inaccessible);
		CYREVIO_Mgr.ProfileSaver.Load();
		Assert.Equal(LevelState.Accessible, CYREVIO_Mgr.Profile.GetLevelState(LevelType.Level, 1));
	}

	/// <summary>
	/// The Just states become their final states once the win sequence ends. A plain win opens
	/// Level2 and Bonus1. A huge win is expected to leave both Inaccessible.
	/// </summary>
	[Theory]
	[InlineData(LevelState.JustWon, LevelState.Won, LevelState.Accessible)]
	[InlineData(LevelState.JustHugeWon, LevelState.HugeWon, LevelState.Inaccessible)]
	public void ReturningFromAWonLevelRunsTheWinSequenceUnlocksTheNextSpotsAndSaves(LevelState just_, LevelState won_, LevelState next_)
	{
		MapScene map = new MapScene();
		RALSAVO_GameProfile p = CYREVIO_Mgr.Profile;
		p.Map1TutoPlayed = true;
		p.SetLevelState(LevelType.Level, 1, just_);
		Engine.MousePosition = new Vector3(640, 360, 0);
		RunUntil(() => p.GetLevelState(LevelType.Level, 1) == won_, 30f);
		// The extra 15 s lets the rest of the win sequence finish after the state change, before
		// the spots are checked.
		Engine.Run(15f);

		Assert.Equal(won_, map.Spots["Level1"].State);
		Assert.NotNull(map.Spots["Level1"].transform.Find("MemoryBlue(Clone)"));
		Assert.Equal(next_, p.GetLevelState(LevelType.Level, 2));
		Assert.Equal(next_, p.GetLevelState(LevelType.Bonus, 1));
		// Putting the Just state back and reloading proves that the final state was the one saved.
		p.SetLevelState(LevelType.Level, 1, just_);
		CYREVIO_Mgr.ProfileSaver.Load();
		Assert.Equal(won_, p.GetLevelState(LevelType.Level, 1));
	}

	[Fact]
	public void UnlockingABossSpotPlaysItsDialoguesAndDoorMoviesThenOpensIt()
	{
		// The two dialogues must exist in the scene before the map is built, because the boss
		// unlock finds them by these names.
		MediaScene.Dialogue("Dial_MAP1_06", "DIAL_SAMPLE_01", Align.Left);
		MediaScene.Dialogue("Dial_MAP1_07", "DIAL_SAMPLE_02", Align.Right);
		MapScene map = new MapScene();
		RALSAVO_GameProfile p = CYREVIO_Mgr.Profile;
		p.Map1TutoPlayed = p.Map2TutoPlayed = true;
		p.SetLevelState(LevelType.Level, 1, LevelState.Won);
		p.SetLevelState(LevelType.Bonus, 1, LevelState.Accessible);
		// Level2 just won, with Level1 won and Bonus1 open, is the setup from which Boss1 gets
		// unlocked.
		p.SetLevelState(LevelType.Level, 2, LevelState.JustWon);
		p.CurrentLevelNum = 2;
		Engine.MousePosition = new Vector3(640, 360, 0);

		SpriteText line = GameObject.Find("TextPanel").transform.Find("Text").GetComponent<SpriteText>();
		HashSet<string> lines = new HashSet<string>();
		float movies = 0f;
		bool space = false;
		// Each frame, the loop adds the frame time while a movie plays and records the shown line
		// while a dialogue plays. It also presses Space on one frame and releases it on the next,
		// so every line gets a fresh key press.
		RunUntil(() =>
		{
			if (CYREVIO_Mgr.Movie.IsPlaying) movies += Engine.FrameTime;
			if (CYREVIO_Mgr.Dialogue.IsPlaying) lines.Add(line.Text);
			if (space) Engine.Release(KeyCode.Space); else if (CYREVIO_Mgr.Dialogue.IsPlaying) Engine.Press(KeyCode.Space);
			// The flag is true only on the frame right after a press. That frame releases Space.
			// While no dialogue plays, the flag stays false.
			space = !space && CYREVIO_Mgr.Dialogue.IsPlaying;
			return p.GetLevelState(LevelType.Boss, 1) == LevelState.Accessible;
		}, 120f);

		RALSAVO_MapLevel boss = map.Spots["Boss1"];
		Assert.Equal(LevelState.Accessible, boss.State);
		Assert.True(boss.collider.enabled);
		Assert.NotNull(boss.transform.Find("Vortex(Clone)"));
		Assert.Equal(LevelState.Won, p.GetLevelState(LevelType.Level, 2));
		// The door movies must add up to 19.5–21 s of play. The range allows for the per-frame
		// sampling.
		Assert.InRange(movies, 19.5f, 21f);
		Assert.Contains("The fog is coming back, Doudou.", lines);
		Assert.Contains("Then let's light the way!", lines);
		// Music3 plays once the boss spot is open, as in the camera-bounds cases where a boss is
		// open.
		Assert.Equal("Music3", MusicTrack().clip.name);
		Assert.True(map.ShopButton.active);
	}

	/// <summary>
	/// The low mouse position hovers no spot, so the overlay is still hidden after 1.2 s.
	/// </summary>
	[Fact]
	public void HoveringASpotWalksWilliamTowardItAndFillsTheOverlay()
	{
		MapScene map = new MapScene();
		RALSAVO_GameProfile p = CYREVIO_Mgr.Profile;
		p.Map1TutoPlayed = true;
		p.SetLevelState(LevelType.Level, 1, LevelState.HugeWon);
		p.SetLevelState(LevelType.Level, 2, LevelState.Accessible);
		p.SetLevelState(LevelType.Bonus, 1, LevelState.Won);
		Engine.MousePosition = new Vector3(640, 100, 0);
		Engine.Run(1.2f);
		Assert.False(map.Overlay.gameObject.active);

		Vector3 bonus = map.Spots["Bonus1"].transform.position;
		float before = Vector3.Distance(map.William.transform.position, bonus);
		// WorldToScreenPoint turns the spot's world position into the screen position that the
		// pointer needs to hover it.
		Engine.MousePosition = map.MapCamera.camera.WorldToScreenPoint(bonus);
		Engine.Run(0.5f);
		Assert.True(map.William.animation.IsPlaying("walk"));
		Engine.Run(2f);
		Assert.True(map.William.animation.IsPlaying("idle"));
		Assert.True(map.Overlay.gameObject.active);
		Assert.Equal("BONUS LEVEL", map.Manager.BonusTitle);
		Assert.Equal("Reward won:", map.Manager.BonusRewardTitle);
		// Bonus1 has no localized description, so the missing-key text is expected.
		Assert.Equal("<??? DESC_Bonus1 ???>", map.Manager.BonusRewardDesc);
		Assert.True(map.Manager.RewardSprite.IsHidden());
		// William must end at least 2 units closer than where he started, yet no nearer than 0.8
		// to the spot, so he walks toward it and stops short.
		Assert.InRange(Vector3.Distance(map.William.transform.position, bonus), 0.8f, before - 2f);

		// A single frame over Level1 switches the overlay to the nightmare fields. With Level1
		// HugeWon, the reward sprite shows and the bonus title clears.
		Engine.MousePosition = map.MapCamera.camera.WorldToScreenPoint(map.Spots["Level1"].transform.position);
		Engine.Step();
		Assert.Equal("<??? NAME_LEVEL1 ???>", map.Manager.NightmareTitle);
		Assert.Equal("Nightmare succeeded", map.Manager.NightmareSucceededTitle);
		Assert.False(map.Manager.RewardSprite.IsHidden());
		Assert.Equal("", map.Manager.BonusTitle);
	}

	/// <summary>
	/// Every spot is either won or open in this setup. Only Level1 expects challenge mode: the won
	/// Bonus1 and the open Boss1 do not.
	/// </summary>
	[Theory]
	[InlineData("Level1", true, "Level_01")]
	[InlineData("Bonus1", false, "Level_Bonus_01")]
	[InlineData("Boss1", false, "Level_Boss_01")]
	public void ClickingASpotSavesAndAsksForItsLevelInChallengeModeWhenReplayingAWonLevel(string spot_, bool challenge_, string scene_)
	{
		MapScene map = new MapScene();
		RALSAVO_GameProfile p = CYREVIO_Mgr.Profile;
		p.Map1TutoPlayed = true;
		p.SetLevelState(LevelType.Level, 1, LevelState.Won);
		p.SetLevelState(LevelType.Level, 2, LevelState.Won);
		p.SetLevelState(LevelType.Bonus, 1, LevelState.Won);
		p.SetLevelState(LevelType.Boss, 1, LevelState.Accessible);
		Engine.MousePosition = new Vector3(640, 100, 0);
		Engine.Run(1.2f);

		RALSAVO_MapLevel spot = map.Spots[spot_];
		Engine.MousePosition = map.MapCamera.camera.WorldToScreenPoint(spot.transform.position);
		// One frame registers the hover. The press and the release then come on separate frames to
		// form a click.
		Engine.Step();
		Engine.Press(KeyCode.Mouse0);
		Engine.Step();
		Engine.Release(KeyCode.Mouse0);
		RunUntil(() => Engine.LevelRequests.Count > 0, 5f);

		Assert.Equal(scene_, Engine.LevelRequests[0]);
		Assert.Equal(challenge_, p.ChallengeModeActivated);
		// The clicked spot's type must already be in the save when the level request is made, so
		// overwriting it and reloading restores it.
		p.CurrentLevelType = LevelType.Nightmare;
		CYREVIO_Mgr.ProfileSaver.Load();
		Assert.Equal(spot.Type, p.CurrentLevelType);
	}

	/// <summary>
	/// The camera target's x widens with the bosses beaten: 10 with Boss1 open, 30 with Boss1 won,
	/// and 40 with Boss2 also huge-won. Music3 is expected only while Boss1 is open.
	/// </summary>
	[Theory]
	[InlineData(LevelState.Accessible, LevelState.Inaccessible, 10f, "Music3")]
	[InlineData(LevelState.Won, LevelState.Inaccessible, 30f, "Music1")]
	[InlineData(LevelState.Won, LevelState.HugeWon, 40f, "Music1")]
	public void CameraBoundsWidenWithEachBossWonAndTheBossThemePlaysWhileABossIsOpen(LevelState boss1_, LevelState boss2_, float x_, string music_)
	{
		new MapScene();
		RALSAVO_GameProfile p = CYREVIO_Mgr.Profile;
		p.Map1TutoPlayed = true;
		p.SetLevelState(LevelType.Level, 1, LevelState.Won);
		p.SetLevelState(LevelType.Level, 2, LevelState.Accessible);
		p.SetLevelState(LevelType.Bonus, 1, LevelState.Accessible);
		p.SetLevelState(LevelType.Boss, 1, boss1_);
		p.SetLevelState(LevelType.Boss, 2, boss2_);
		p.CurrentLevelNum = 2;
		Engine.MousePosition = new Vector3(640, 100, 0);
		Engine.Run(0.5f);

		Assert.Equal(x_, CYREVIO_CameraTD.Instance.TargetHelper.position.x);
		Assert.Equal(music_, MusicTrack().clip.name);
	}

	/// <summary>
	/// Three draggable pieces sit at x = 0, 2, 4 and hold the numbers 2, 3, 1. The puzzle object
	/// stays inactive until its private fields are set, so they are in place when it wakes.
	/// </summary>
	[Fact]
	public void PuzzleSwapsTheDroppedPiecesAndOnceSolvedWinsTheLevelPlaysItsMovieAndGoesBackToTheMap()
	{
		Program.BuildUI();
		GameObject[] pieces = new GameObject[3];
		int[] nums = { 2, 3, 1 };
		for (int i = 0; i < 3; i++)
		{
			pieces[i] = new GameObject("Piece" + i);
			pieces[i].transform.position = new Vector3(2 * i, 0, 10);
			pieces[i].AddComponent<BoxCollider>();
			pieces[i].AddComponent<UIButton>().isDraggable = true;
			Program.Set(pieces[i].AddComponent<RALSAVO_PuzzlePicture>(), "_num", nums[i]);
		}
		GameObject puzzle = new GameObject("Puzzle");
		puzzle.active = false;
		UIScrollList list = puzzle.AddComponent<UIScrollList>();
		list.sceneItems = pieces;
		Program.Set(puzzle.AddComponent<RALSAVO_PuzzleManager>(), "_list", list);
		Program.Set(puzzle.GetComponent<RALSAVO_PuzzleManager>(), "_gameManagersPrefab", Program.ManagersPrefab());
		puzzle.active = true;
		RALSAVO_GameProfile p = CYREVIO_Mgr.Profile;
		p.ComingFromMap = true;
		p.CurrentLevelType = LevelType.Bonus;
		p.CurrentLevelNum = 2;
		Engine.Run(3.1f);

		// A drop on empty space sends the piece back to its own place at x = 0.
		LevelScene.DragPointer(pieces[0].transform.position, new Vector3(0, 3, 10));
		Assert.Equal(new Vector3(0, 0, 10), pieces[0].transform.position);
		// Dropping piece 0 on piece 2 swaps their positions, so the numbers read 1, 3, 2 from x =
		// 0 upward. That order is not solved, so Bonus2 is still Inaccessible.
		LevelScene.DragPointer(pieces[0].transform.position, pieces[2].transform.position);
		Assert.Equal(new Vector3(4, 0, 10), pieces[0].transform.position);
		Assert.Equal(new Vector3(0, 0, 10), pieces[2].transform.position);
		Assert.Equal(LevelState.Inaccessible, p.GetLevelState(LevelType.Bonus, 2));

		// Swapping piece 1 with piece 0 gives 1, 2, 3, which solves the puzzle and marks Bonus2 as
		// JustWon.
		LevelScene.DragPointer(pieces[1].transform.position, pieces[0].transform.position);
		Assert.Equal(LevelState.JustWon, p.GetLevelState(LevelType.Bonus, 2));
		RunUntil(() => CYREVIO_Mgr.Movie.IsPlaying, 2f);
		RunUntil(() => Engine.LevelRequests.Count > 0, 15f);
		Assert.True(CYREVIO_Mgr.Movie.LastMovieFullPlayed);
		Assert.Equal("Map", Engine.LevelRequests[0]);
	}

	/// <summary>
	/// The mask 1|2|8 enables packs 0, 1 and 3, applied in list order. Light: 300 + 11 = 311, then
	/// × 1.5 = 466.5, which gives 466. The reverse order would give 300 × 1.5 + 11 = 461. Energy:
	/// 20 + 3 = 23. Without the map, debug pack 1 alone gives 100 × 1.5 = 150 and 5.
	/// </summary>
	[Theory]
	[InlineData(true, 466, 23)]
	[InlineData(false, 150, 5)]
	public void ALevelInChallengeModeStartsWithItsHardModeValuesChangedByTheEnabledPacksInListOrder(bool fromMap_, int light_, int energy_)
	{
		LevelScene.Start(new LevelScene.Options
		{
			Light = 100,
			Energy = 5,
			BeforeWake = () =>
			{
				Program.Set(LevelScene.Manager.GetComponent<RALSAVO_LevelData>(), "_resourcesHardMode", 300);
				Program.Set(LevelScene.Manager.GetComponent<RALSAVO_LevelData>(), "_energyHardMode", 20);
				Program.Set(LevelScene.Manager.GetComponent<RALSAVO_LevelData>(), "_debugBonusPackEnabled", new List<int> { 1 });
				Program.Set(LevelScene.Manager.GetComponent<RALSAVO_BonusPackManager>(), "_bonusPacksData", new List<RALSAVO_BonusPackManager.BonusPackData> {
					LevelScene.Pack(0, BonusPackType.LightAtBegin, BonusUnitType.Unit, 11f), LevelScene.Pack(1, BonusPackType.LightAtBegin, BonusUnitType.Percent, 0.5f),
					LevelScene.Pack(2, BonusPackType.EnergyAtBegin, BonusUnitType.Percent, 1f), LevelScene.Pack(3, BonusPackType.EnergyAtBegin, BonusUnitType.Unit, 3f) });
			},
			AfterWake = () =>
			{
				// When the level does not come from the map, it keeps its plain values and the
				// debug pack list.
				if (!fromMap_) return;
				LevelScene.FromMap(LevelType.Level, 1);
				CYREVIO_Mgr.Profile.ChallengeModeActivated = true;
				CYREVIO_Mgr.Profile.BonusPacksEnabledMask = 1 | 2 | 8;
			}
		});

		Assert.Equal(light_, LevelScene.Manager.LightResources);
		Assert.Equal(energy_, LevelScene.Manager.Energy);
	}
}
