/*
 * Runs each tutorial and tip component in a scene built by the LevelScene, UnitScene or MapScene
 * helpers and checks what it does: which dialogue ids end up in BossScene.Seen, where its arrow
 * goes, where the camera aims, which tip shows and which profile flags it sets. Level builds a
 * level whose tutorial fields are set by reflection before the scene wakes, and whose profile is
 * changed after the map launch. MapTuto does the same for map tutorials. Win kills every shadow
 * each frame until a condition holds. Each test then advances the engine with RunUntil, Run or
 * Step until the next checkpoint.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The tutorials and tips: each waits for its trigger, talks, points, moves the camera, tips, and marks itself played.</summary>
public class TutorialTests : GameTest
{
	/// <summary>
	/// Level num_ launched from the map, with this many waves of one shadow (one a second, a basic level 1 one unless
	/// given) and the tutorial T, whose fields setup_ sets before the scene wakes; afterWake_ then sets the profile.
	/// </summary>
	private static T Level<T>(int num_, int waves_, Action<T> setup_, Action afterWake_ = null, int memoryLife_ = 100, LevelScene.Unit unit_ = null) where T : Component
	{
		// Casts the component back to T for setup_, and casts the returned component to T the same
		// way.
		return (T)Level(typeof(T), num_, waves_, c_ => setup_((T)c_), afterWake_, memoryLife_, unit_);
	}

	/// <summary>
	/// Non-generic form, so the Theory below can pass the tutorial's Type at run time.
	/// </summary>
	private static Component Level(Type type_, int num_, int waves_, Action<Component> setup_, Action afterWake_ = null, int memoryLife_ = 100, LevelScene.Unit unit_ = null)
	{
		// Set only inside the BeforeWake lambda, so the value returned at the end is the component
		// that Build's wake created.
		Component tuto = null;
		LevelScene.Wave[] waves = new LevelScene.Wave[waves_];
		// A given unit_ is the same instance in every wave. Without one, each wave gets its own
		// default Unit. For example, waves_ = 6 gives six one-unit waves.
		for (int i = 0; i < waves_; i++) waves[i] = new LevelScene.Wave { StartTime = 1f, Units = new[] { unit_ ?? new LevelScene.Unit() } };
		// Cleared before the build so that Seen holds only the dialogue lines played in this
		// level.
		BossScene.Seen.Clear();
		// AfterWake launches the level from the map before afterWake_ runs, so profile changes
		// made in afterWake_ come after that launch.
		LevelScene.Build(new LevelScene.Options
		{
			Waves = waves,
			MemoryLife = memoryLife_,
			BeforeWake = () => setup_(tuto = LevelScene.Obj(type_.Name, null, type_).GetComponent(type_)),
			AfterWake = () => { LevelScene.FromMap(LevelType.Level, num_); if (afterWake_ != null) afterWake_(); }
		});
		return tuto;
	}

	/// <summary>Kills the shadows as they come until the condition holds (by default, until the level is won).</summary>
	private static void Win(Func<bool> until_ = null, float seconds_ = 60f)
	{
		BossScene.RunUntil(() =>
		{
			// ToArray takes a snapshot, because killing can change EnemiesList during the loop.
			// The Unity bool test skips shadows that are already destroyed. 1000 direct light
			// damage is meant to kill any test shadow.
			foreach (RALSAVO_BasicShadow s in LevelScene.Manager.EnemiesList.ToArray()) if (s) s.AddDirectLightDamage(1000);
			return until_ != null ? until_() : LevelScene.Manager.Ended;
		}, seconds_);
	}

	/// <summary>
	/// Places the arrow one unit above at_, at scale 1, on the GUI layer mask. The tests below
	/// check position and layer against exactly these values.
	/// </summary>
	private static RALSAVO_TutoFightLvl1.ArrowStep ArrowAt(Transform at_)
	{
		return new RALSAVO_TutoFightLvl1.ArrowStep { _arrowPosition = at_, _arrowOffset = Vector3.up, _arrowScale = 1f, _layer = LevelScene.Mask("GUI") };
	}

	[Fact]
	public void Level1TutorialPointsItsArrowsTalksTipsAsTheWavesComeAndIsMarkedPlayed()
	{
		// Two steps: after 1 s a line with an arrow on the memory, then an arrow on the vortex
		// alone.
		Level<RALSAVO_TutoFightLvl1>(1, 6, t =>
		{
			Program.Set(t, "_tutoArrowPrefab", BossScene.Arrow());
			Program.Set(t, "_tutoSteps", new[] {
				new RALSAVO_TutoFightLvl1.TutoStep { _delay = 1f, _dialog = BossScene.Dialogue("Dial_Lvl1"), _arrowStep = new[] { ArrowAt(LevelScene.Memory.transform) } },
				new RALSAVO_TutoFightLvl1.TutoStep { _arrowStep = new[] { ArrowAt(LevelScene.Vortex.transform) } } });
		});
		BossScene.RunUntil(() => CYREVIO_Mgr.Dialogue.IsPlaying, 10f);
		// One extra frame so that the arrow has been moved to its first step.
		Engine.Step();
		RALSAVO_TutoArrow arrow = BossScene.Arrows()[0];
		Assert.Equal(LevelScene.MemoryPosition + Vector3.up, arrow.transform.position);
		Assert.Equal(LevelScene.Layer("GUI"), arrow.gameObject.layer);
		// Expects the first four of the ten companions at level 1 and the other six at 0.
		Assert.Equal(new[] { 1, 1, 1, 1, 0, 0, 0, 0, 0, 0 }, CYREVIO_Mgr.Profile.CompanionsLvl);

		BossScene.RunUntil(() => BossScene.Shown("Tips/Description") == "TUTO_ID003", 10f);
		// Again one frame after the second step's tip, so that the arrow has moved on to the
		// vortex.
		Engine.Step();
		Assert.Equal(LevelScene.VortexPosition + Vector3.up, arrow.transform.position);
		BossScene.RunUntil(() => CYREVIO_Mgr.Profile.Lvl1TutoPlayed, 10f);
		// Once the tutorial is played, the same arrow object is sent to (1000, 1000, 1000) and is
		// not removed.
		Assert.Equal(new Vector3(1000f, 1000f, 1000f), arrow.transform.position);
		BossScene.RunUntil(() => BossScene.Seen.Contains("TUTO_ID062"), 20f);
		// xUnit's Subset checks that its second argument is inside its first, so all four ids must
		// be in Seen.
		Assert.Subset(BossScene.Seen, new System.Collections.Generic.HashSet<string> { "DIAL_SAMPLE_01", "TUTO_ID049", "TUTO_ID063", "TUTO_ID062" });
	}

	[Fact]
	public void FirstFightTutorialTalksStepByStepHasTwoCollectorsBuiltOpensTheVortexThenEndsTheTutorialLevel()
	{
		// Two tiles 4 units to each side of the memory along x.
		Vector3[] collectPoints = { LevelScene.MemoryPosition + new Vector3(4f, 0f, 0f), LevelScene.MemoryPosition + new Vector3(-4f, 0f, 0f) };
		// The scene is named Level_Tuto after wake. The asserts below then expect tutorial mode
		// and a profile coming from the map. The second unit enters 3 s after the first.
		UnitScene.Start(new LevelScene.Options
		{
			Waves = new[] { new LevelScene.Wave { StartTime = 1f, Units = new[] { new LevelScene.Unit(), new LevelScene.Unit { Delay = 3f } } } },
			MemoryLife = 100,
			AfterWake = () => Application.loadedLevelName = "Level_Tuto"
		}, () =>
		{
			RALSAVO_TutoFight1 tuto = LevelScene.Obj("Tuto", null, typeof(RALSAVO_TutoFight1)).GetComponent<RALSAVO_TutoFight1>();
			RALSAVO_TutoFight1.TutoStep[] steps = new RALSAVO_TutoFight1.TutoStep[11];
			for (int i = 0; i < steps.Length; i++)
			{
				// Eleven steps, each with a 0.5 s delay and a line Dial_Tuto0 to Dial_Tuto10. None
				// has an arrow until step 0 gets one just below.
				steps[i] = new RALSAVO_TutoFight1.TutoStep { _delay = 0.5f, _dialog = BossScene.Dialogue("Dial_Tuto" + i), _arrowStep = new RALSAVO_TutoFight1.ArrowStep[0] };
			}
			steps[0]._arrowStep = new[] { new RALSAVO_TutoFight1.ArrowStep { _arrowPosition = LevelScene.Memory.transform, _arrowScale = 1f, _layer = LevelScene.Mask("GUI") } };
			Program.Set(tuto, "_tutoArrowPrefab", BossScene.Arrow());
			Program.Set(tuto, "_tutoSteps", steps);
			Program.Set(tuto, "_vortex", LevelScene.Vortex.transform);
			Program.Set(tuto, "_memory", LevelScene.Memory.transform);
			Program.Set(tuto, "_collectPoint", LevelScene.Memory.transform);
			// Before wake, the grid tiles under both collect points are marked Collector, so the
			// collectors placed later have tiles to go on.
			RALSAVO_GridController grid = UnitScene.Scene("Grid").GetComponent<RALSAVO_GridController>();
			foreach (Vector3 at in collectPoints)
			{
				int x, z;
				grid.GetGridPositionX4(at, out x, out z);
				grid.SetTileStateX4(x, z, TileState.Collector);
			}
		});
		RALSAVO_GameProfile p = CYREVIO_Mgr.Profile;
		Assert.True(p.ComingFromMap);
		Assert.True(LevelScene.Manager.TutoMode);
		Assert.Equal(new[] { 1, 1, 0, 0, 0, 0, 0, 0, 0, 0 }, p.CompanionsLvl);
		// At the start the first two companion slots of the bar are disabled.
		Assert.True(LevelScene.Bar.Disabled[0] && LevelScene.Bar.Disabled[1]);

		// After five lines the collector's slot opens and its tip shows; two collectors built, the slot closes again.
		BossScene.RunUntil(() => p.CompanionsTipsPlayed[0], 30f);
		Assert.Equal("TUTO_ID009", BossScene.Shown("Tips/Description"));
		Assert.False(LevelScene.Bar.Disabled[0]);
		foreach (Vector3 at in collectPoints) LevelScene.Place(TypeOfCompanion.Collector, at);
		BossScene.RunUntil(() => LevelScene.Bar.Disabled[0], 5f);
		// No shadow has come in yet: the wave waits for the vortex, which the tutorial has not
		// opened.
		Assert.Empty(LevelScene.Manager.EnemiesList);

		// Two more lines, then the wave's vortex opens and the shadow is held until both slots open.
		BossScene.RunUntil(() => LevelScene.Vortex.GetComponent<RALSAVO_Vortex>().Opened, 30f);
		BossScene.RunUntil(() => !LevelScene.Bar.Disabled[1] && !LevelScene.Bar.Disabled[0], 30f);
		BossScene.RunUntil(() => BossScene.Shown("Tips/Description") == "TUTO_ID001", 30f);
		Engine.Run(1f);

		// The last shadow gone: the tutorial level's own ending, the last two lines, the puzzle picture, then the map.
		Win(() => Engine.LevelRequests.Count > 0, 90f);
		Assert.Equal("Map", Engine.LevelRequests[0]);
		Assert.True(p.FirstTutoPlayed);
	}

	[Fact]
	public void CompanionsTutorialTalksAfterTheIntroAndIsMarkedPlayed()
	{
		// Level 3 with one wave. The line waits 2 s after the intro.
		Level<RALSAVO_TutoCompanions>(3, 1, t =>
		{
			Program.Set(t, "_delay", 2f);
			Program.Set(t, "_dialog", BossScene.Dialogue("Dial_Companions"));
		});
		BossScene.RunUntil(() => LevelScene.Manager.IntroPlayed, 5f);
		Engine.Run(2f);
		// Two seconds after the intro, no dialogue is playing at that moment. The test then waits
		// for the played flag and checks that the line was seen.
		Assert.False(CYREVIO_Mgr.Dialogue.IsPlaying);
		BossScene.RunUntil(() => CYREVIO_Mgr.Profile.CompanionsTutoPlayed, 5f);
		Assert.Contains("DIAL_SAMPLE_01", BossScene.Seen);
	}

	[Fact]
	public void NewPathTipShowsOnItsWave()
	{
		// Three waves. The tip is keyed TIP_PATH.
		RALSAVO_TipOnNewPath tip = Level<RALSAVO_TipOnNewPath>(1, 3, t => Program.Set(t, "_tipId", "TIP_PATH"));
		int appeared = 0;
		// Subscribed only after Level returns, so the count covers waves that appear from then
		// until the tip shows.
		LevelScene.Sequencer.WaveAppeared += () => appeared++;
		BossScene.RunUntil(() => BossScene.Shown("Tips/Description") == "TIP_PATH", 20f);
		// Two waves must have appeared by the time the tip shows.
		Assert.Equal(2, appeared);
	}

	[Fact]
	public void SpellTutorialTalksAtTheFirstSoulThenAtTheFirstSpellItCanCastAndIsMarkedPlayedOnAWin()
	{
		// Level 2, two waves. Before wake: the spell bar, an orb tagged Soul, and energy at 9.
		// After wake: Flash is enabled and level 1 basic shadows carry one bonus.
		Level<RALSAVO_TutoSpell>(2, 2, t =>
		{
			UnitScene.Spells();
			LevelScene.Orb().tag = "Soul";
			Program.Set(LevelScene.Manager.GetComponent<RALSAVO_LevelData>(), "_energy", 9);
			Program.Set(t, "_tutoSteps", new[] {
				new RALSAVO_TutoSpell.TutoStep { _dialog = BossScene.Dialogue("Dial_Soul") },
				new RALSAVO_TutoSpell.TutoStep { _dialog = BossScene.Dialogue("Dial_Spell", "DIAL_SAMPLE_02") } });
		}, () =>
		{
			CYREVIO_Mgr.Profile.SpellsEnabled[(int)TypeOfSpell.Flash] = true;
			LevelScene.Sequencer.GetProperties(TypeOfShadow.Basic).GetLevelProperties(1)._nbBonus = 1;
		});
		RALSAVO_BasicShadow shadow = null;
		// Find(s_ => s_) takes the first shadow still alive. The assignment inside the lambda
		// hands it out of RunUntil.
		BossScene.RunUntil(() => (shadow = LevelScene.Manager.EnemiesList.Find(s_ => s_)) != null, 10f);
		// No line plays before the first shadow dies.
		Assert.DoesNotContain("DIAL_SAMPLE_01", BossScene.Seen);
		shadow.AddDirectLightDamage(1000);
		BossScene.RunUntil(() => !CYREVIO_Mgr.Dialogue.IsPlaying && BossScene.Seen.Contains("DIAL_SAMPLE_01"), 10f);
		Assert.DoesNotContain("DIAL_SAMPLE_02", BossScene.Seen);

		LevelScene.Point(GameObject.FindGameObjectWithTag("Soul").transform.position);
		BossScene.RunUntil(() => BossScene.Seen.Contains("DIAL_SAMPLE_02"), 5f);
		// Pointing at the soul collects it: energy goes from the 9 set above to 10.
		Assert.Equal(10, LevelScene.Manager.Energy);
		Win();
		// One frame after the win so that the profile flag has been written.
		Engine.Step();
		Assert.True(CYREVIO_Mgr.Profile.SpellTutoPlayed);
	}

	[Theory]
	[InlineData(typeof(RALSAVO_TutoFightLvl1), 1)]
	[InlineData(typeof(RALSAVO_TutoCompanions), 1)]
	[InlineData(typeof(RALSAVO_TutoEgg), 2)]
	[InlineData(typeof(RALSAVO_TutoSpell), 3)]
	[InlineData(typeof(RALSAVO_TutoLevel), 3)]
	public void ATutorialAlreadyPlayedOrOfAnotherLevelRemovesItselfAndPlaysNothing(Type type_, int level_)
	{
		// Cases: the level 1 fight tutorial and the egg tutorial on their own levels but already
		// played; the companions tutorial (level 3 in its own test), the spell tutorial (level 2)
		// and the level tutorial (level 4) each put on another level.
		Component tuto = Level(type_, level_, 1, c_ => { }, () =>
		{
			RALSAVO_GameProfile p = CYREVIO_Mgr.Profile;
			p.Lvl1TutoPlayed = p.CompanionsTutoPlayed = p.EggTutoPlayed = true;
		});
		BossScene.RunUntil(() => LevelScene.Manager.IntroPlayed, 5f);
		Engine.Run(5f);
		// Unity's == reports a destroyed component as null, so this checks that the tutorial
		// removed itself.
		Assert.True(tuto == null);
		Assert.False(CYREVIO_Mgr.Dialogue.IsPlaying);
		// Companion 0 stays at level 0, so nothing gave the player companions.
		Assert.Equal(0, CYREVIO_Mgr.Profile.CompanionsLvl[0]);
	}

	/// <summary>A hole in the fog, covered at the start.</summary>
	private static RALSAVO_FogHole FogHole()
	{
		// The manager object is created before the hole.
		LevelScene.Obj("FogHoles", null, typeof(RALSAVO_FogHoleManager));
		RALSAVO_FogHole hole = LevelScene.Obj("FogHole", null, typeof(RALSAVO_FogHole)).GetComponent<RALSAVO_FogHole>();
		hole.FogOvercast = true;
		return hole;
	}

	[Fact]
	public void LevelTutorialOpensTheFogAtTheFirstLevel2ShadowPausesOnItTalksTipsAndIsMarkedPlayedOnAWin()
	{
		RALSAVO_FogHole hole = null;
		// Level 4 with a single level 2 shadow, the case this tutorial waits for.
		Level<RALSAVO_TutoLevel>(4, 1, t =>
		{
			Program.Set(t, "_shadowLevelFogHole", hole = FogHole());
			Program.Set(t, "_tutoSteps", new[] { new RALSAVO_TutoLevel.TutoStep { _dialog = BossScene.Dialogue("Dial_Level") } });
		}, unit_: new LevelScene.Unit { Level = 2 });
		BossScene.RunUntil(() => LevelScene.Manager.EnemiesList.Count > 0, 10f);
		Engine.Step();
		// The hole opens at the first level 2 shadow.
		Assert.False(hole.FogOvercast);
		// A time scale of 0 is the pause on the shadow.
		BossScene.RunUntil(() => Time.timeScale == 0f, 6f);
		Transform shadow = LevelScene.Manager.EnemiesList[0].transform;
		BossScene.RunUntil(() => CYREVIO_Mgr.Dialogue.IsPlaying, 10f);
		// Only x and z are compared: the camera target must sit over the shadow whatever its
		// height.
		Assert.Equal(new Vector2(shadow.position.x, shadow.position.z), new Vector2(CYREVIO_CameraTD.Instance.TargetHelper.position.x, CYREVIO_CameraTD.Instance.TargetHelper.position.z));
		BossScene.RunUntil(() => BossScene.Shown("Tips/Description") == "TUTO_ID006", 5f);
		// The tip's display comes with the fog covering the hole again.
		Assert.True(hole.FogOvercast);
		Win();
		Engine.Step();
		Assert.True(CYREVIO_Mgr.Profile.LevelTutoPlayed);
	}

	[Fact]
	public void EggTutorialShowsTheFirstEggTalksTipsAndStaysUnplayedWhenTheLevelIsLost()
	{
		RALSAVO_FogHole hole = null;
		// After wake, the EggShell type gets 10 life, 20 armor and a Shell child. With memory life
		// 1, the level is meant to be lost.
		Level<RALSAVO_TutoEgg>(2, 1, t =>
		{
			Program.Set(t, "_eggShellFogHole", hole = FogHole());
			Program.Set(t, "_tutoSteps", new[] { new RALSAVO_TutoEgg.TutoStep { _dialog = BossScene.Dialogue("Dial_Egg") } });
		}, () => UnitScene.ShadowType<RALSAVO_EggShellShadow>(TypeOfShadow.EggShell, 10, 20, (s_, go_) => Program.Set(s_, "shell_", LevelScene.Asset("Shell", go_))),
		1, new LevelScene.Unit { Type = TypeOfShadow.EggShell });
		BossScene.RunUntil(() => LevelScene.Manager.EnemiesList.Count > 0, 10f);
		Transform egg = LevelScene.Manager.EnemiesList[0].transform;
		Engine.Step();
		Assert.False(hole.FogOvercast);
		BossScene.RunUntil(() => CYREVIO_Mgr.Dialogue.IsPlaying, 10f);
		// The last argument is xUnit's precision, so z must match to one decimal place.
		Assert.Equal(egg.position.z, CYREVIO_CameraTD.Instance.TargetHelper.position.z, 1);
		BossScene.RunUntil(() => BossScene.Shown("Tips/Description") == "TUTO_ID005", 5f);
		Assert.True(hole.FogOvercast);
		BossScene.RunUntil(() => LevelScene.Manager.Ended, 30f);
		Engine.Step();
		Assert.False(LevelScene.Manager.Winner);
		// The level was lost, so the egg tutorial stays unplayed.
		Assert.False(CYREVIO_Mgr.Profile.EggTutoPlayed);
	}

	/// <summary>A tutorial object of the map scene (with an audio source), its fields set before it wakes.</summary>
	private static T MapTuto<T>(params object[] fields_) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		// The object stays inactive while its components and fields are set, and is activated only
		// after that, so the tutorial wakes with every field in place.
		go.active = false;
		go.AddComponent<AudioSource>();
		T tuto = go.AddComponent<T>();
		Program.Set(tuto, "_tutoArrowPrefab", BossScene.Arrow());
		// fields_ alternates field names and values: index i is a name, i + 1 its value.
		for (int i = 0; i < fields_.Length; i += 2) Program.Set(tuto, (string)fields_[i], fields_[i + 1]);
		go.active = true;
		return tuto;
	}

	[Fact]
	public void Map1TutorialTalksWhenLevel1OpensPointsAtItThenFreesWilliam()
	{
		CYREVIO_DialogueInstance hello = BossScene.Dialogue("Dial_Map1_01"), there = BossScene.Dialogue("Dial_Map1_02", "DIAL_SAMPLE_02");
		MapScene map = new MapScene();
		Transform spot = map.Spots["Level1"].transform;
		MapTuto<RALSAVO_TutoMap1>("_shopPanel", map.ShopButton.GetComponent<UIPanel>(), "_tutoSteps", new[] {
			new RALSAVO_TutoMap1.TutoStep { _dialog = hello },
			new RALSAVO_TutoMap1.TutoStep { _delay = 1f, _dialog = there, _arrowPosition = spot, _arrowOffset = Vector3.up, _arrowScale = 1f } });
		// Cleared after the tutorial is created, so only lines played from here on count.
		BossScene.Seen.Clear();

		BossScene.RunUntil(() => map.Spots["Level1"].State == LevelState.Accessible, 10f);
		// William is held while level 1 is being opened.
		Assert.True(RALSAVO_MapManager.Instance.WilliamTargetLocked);
		BossScene.RunUntil(() => BossScene.Seen.Contains("DIAL_SAMPLE_02"), 10f);
		Engine.Step();
		Assert.Equal(spot.position + Vector3.up, BossScene.Arrows()[0].transform.position);
		Assert.Contains("DIAL_SAMPLE_01", BossScene.Seen);
		BossScene.RunUntil(() => CYREVIO_Mgr.Profile.Map1TutoPlayed, 10f);
		Assert.False(RALSAVO_MapManager.Instance.WilliamTargetLocked);
		// At the end the arrow is sent to (1000, 1000, 1000), as in the level 1 tutorial.
		Assert.Equal(new Vector3(1000f, 1000f, 1000f), BossScene.Arrows()[0].transform.position);
	}

	[Fact]
	public void Map2TutorialAfterLevel1IsWonOpensTheShopWhoseTutorialPointsAtASpellThenBothAreMarkedPlayed()
	{
		CYREVIO_DialogueInstance[] dials = new CYREVIO_DialogueInstance[6];
		// Even indexes play DIAL_SAMPLE_01 and odd ones DIAL_SAMPLE_02. For example, dials[4]
		// plays 01 and dials[5] plays 02.
		for (int i = 0; i < dials.Length; i++) dials[i] = BossScene.Dialogue("Dial_Tuto" + i, i % 2 == 0 ? "DIAL_SAMPLE_01" : "DIAL_SAMPLE_02");
		MapScene map = new MapScene();
		// Level 2 follows level 1, and level 1 was just won. This is the state the map 2 tutorial
		// starts from.
		Program.Set(map.Spots["Level1"], "_nextLevels", new[] { map.Spots["Level2"] });
		RALSAVO_GameProfile p = CYREVIO_Mgr.Profile;
		p.Map1TutoPlayed = true;
		p.SetLevelState(LevelType.Level, 1, LevelState.JustWon);
		RALSAVO_BuySpell flash = map.BuyButton<RALSAVO_BuySpell>("Flash", Vector3.zero, "_spell", TypeOfSpell.Flash, "_spellLink", MapScene.Add<SimpleSprite>(map.ShopPanel, "FlashLink"));
		RALSAVO_TutoMap2.TutoStep[] steps = new RALSAVO_TutoMap2.TutoStep[4];
		for (int i = 0; i < 4; i++) steps[i] = new RALSAVO_TutoMap2.TutoStep { _delay = 0.5f, _dialog = dials[i] };
		MapTuto<RALSAVO_TutoMap2>("_shopPanel", map.ShopButton.GetComponent<UIPanel>(), "_tutoSteps", steps,
			"_shopAnnounceClip", Sound("Announce", 0.5f), "_bookIconClip", Sound("Book", 0.5f));
		MapTuto<RALSAVO_TutoShop>("_tutoSteps", new[] {
			new RALSAVO_TutoShop.TutoStep { _dialog = dials[4], _arrowPosition = flash.transform, _arrowScale = 1f },
			new RALSAVO_TutoShop.TutoStep { _dialog = dials[5] } });
		// Puts the pointer at a fixed screen point, (640, 100), for the map's input.
		Engine.MousePosition = new Vector3(640, 100, 0);

		BossScene.RunUntil(() => map.Shop.Launched, 60f);
		Assert.True(p.ShopPoint);
		BossScene.RunUntil(() => BossScene.Arrows()[0].transform.position == flash.transform.position, 10f);
		// Taps the Flash button and, half a second later, the Yes of the shop's confirm box.
		flash.GetComponent<RALSAVO_UIStateToggleBtn>().ActivateManually();
		Engine.Run(0.5f);
		map.ShopBox._buttonYes.ActivateManually();
		BossScene.RunUntil(() => !map.Shop.Launched, 10f);
		// The shop tutorial is not marked played when the shop closes. That is only checked once
		// the map 2 tutorial has ended.
		Assert.False(p.ShopTutoPlayed);

		SpriteText box = BossScene.Label("DialogBox/DialogBoxSmall/Text");
		// Waits for the small dialogue box to show the translated MENU_ID106, then confirms with
		// Return.
		BossScene.RunUntil(() => box.Text == CYREVIO_LocalizationManager.Translate("MENU_ID106"), 10f);
		Engine.Run(1f);
		Tap(KeyCode.Return);
		BossScene.RunUntil(() => p.Map2TutoPlayed, 5f);
		Assert.True(p.ShopTutoPlayed);
		Assert.True(p.SpellsEnabled[(int)TypeOfSpell.Flash]);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AmplifierTipShowsWhenACompanionIsBuiltInReachOfAnAmplifierOnceInAProfile(bool played_)
	{
		// The amplifier sphere is 5 units along x from the memory, and the shooter is placed at 4,
		// one unit from it. Setting CompanionsLvl[1] to 1 gives the player the shooter.
		Level<RALSAVO_TipAmplifier>(1, 1, t =>
		{
			Program.Set(t, "_amplifierLayer", LevelScene.Mask("Amplifier"));
			GameObject amplifier = LevelScene.Obj("Amplifier", null, typeof(SphereCollider));
			amplifier.layer = LevelScene.Layer("Amplifier");
			amplifier.transform.position = LevelScene.MemoryPosition + new Vector3(5f, 0f, 0f);
		}, () => { CYREVIO_Mgr.Profile.AmplifierTipsPlayed = played_; CYREVIO_Mgr.Profile.CompanionsLvl[1] = 1; });
		BossScene.RunUntil(() => LevelScene.Manager.IntroPlayed, 5f);
		Engine.Run(0.6f);
		LevelScene.Place(TypeOfCompanion.Shooter, LevelScene.MemoryPosition + new Vector3(4f, 0f, 0f));
		Engine.Step();
		// The tip shows only when the profile has not played it yet.
		Assert.Equal(!played_, BossScene.Shown("Tips/Description") == "TUTO_ID008");

		Win();
		Engine.Step();
		// After a win the flag is true in both cases.
		Assert.True(CYREVIO_Mgr.Profile.AmplifierTipsPlayed);
	}
}
