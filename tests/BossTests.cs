/*
 * Drives the three bosses in levels built by BossScene.Build, where each setup lambda fills the
 * boss's private fields through Program.Set before the scene wakes. The helpers Hit, KillUntil and
 * TileAt supply the usual moves: a light hit that counts, killing the wave shadows, and reading
 * the grid under a point. Each boss test first plays the intro through BossScene.Play, then pushes
 * the boss through its stages by damage and animation events, and ends when a Map or Menus request
 * appears. The tests then check the level state and the companion levels the profile was left
 * with.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The jobs of the three bosses, in a boss level built on the level scene.</summary>
public class BossTests : GameTest
{
	/// <summary>Boss 1 with 7 waves (even ones played once, odd ones looping), its torus, lightning and breath.</summary>
	private static RALSAVO_Boss_01 Boss1(LevelState state_ = LevelState.Accessible, int life_ = 1000)
	{
		return BossScene.Build<RALSAVO_Boss_01>(1, life_, new[] { "out", "idle", "breath", "death" }, b =>
		{
			// Each of the seven waves has two shadows 0.5 s apart, and the odd indexes 1, 3 and 5
			// loop.
			RALSAVO_Boss_01.Wave[] waves = new RALSAVO_Boss_01.Wave[7];
			for (int i = 0; i < waves.Length; i++)
			{
				waves[i] = new RALSAVO_Boss_01.Wave { wave = BossScene.Wave(2, 0.5f), isLooping = i % 2 == 1 };
			}
			Program.Set(b, "_waves", waves);
			// Three kills per breath is what makes the third kill, two from wave 0 and one from
			// looping wave 1, start the breath in the wave test.
			Program.Set(b, "_nbKillsBetweenBreathes", new int[] { 3, 3, 3, 3 });
			Program.Set(b, "_breathClip", Sound("Breath"));
			Program.Set(b, "_thunderClip", Sound("Thunder"));
			GameObject torus = LevelScene.Fx("Torus", "BOSS_01_TORUS_CHARGE_DISCHARGE", "BOSS_01_TORUS_LOOP");
			torus.AddComponent<CYREVIO_BasicAnimation>();
			Program.Set(torus.GetComponent<CYREVIO_BasicAnimation>(), "_animationsParams", new[] { new CYREVIO_AnimationParams(), new CYREVIO_AnimationParams() });
			Program.Set(b, "_boss01TorusFXPrefab", torus);
			Program.Set(b, "_bonesTorus", new[] { b.transform });
			Program.Set(b, "_boss01LightingDownFXPrefab", LevelScene.Asset("Lightning", null));
			// There are three strike points in a single TransformArray entry.
			Transform[] strikes = new Transform[3];
			for (int i = 0; i < 3; i++) strikes[i] = LevelScene.Obj("Strike", null).transform;
			Program.Set(b, "_lightingDownTransforms", new[] { new RALSAVO_Boss_01.TransformArray { transforms = strikes } });
		}, state_);
	}

	/// <summary>The two other vortices of boss 2, in the Memory's light so that companions can stand there.</summary>
	private static readonly Vector3[] Boss2Vortices = { new Vector3(26f, 0f, 10f), new Vector3(14f, 0f, 10f) };

	/// <summary>Boss 2 at the level's vortex with two more, looping waves of two shadows, four stages, arms and cones.</summary>
	private static RALSAVO_Boss_02 Boss2()
	{
		string[] clips = { "custom_firstout", "idle", "custom_hit", "custom_in", "custom_out", "custom_berserk", "custom_death" };
		return BossScene.Build<RALSAVO_Boss_02>(2, 1000, clips, b =>
		{
			RALSAVO_Boss_02.VortexInfo[] vortices = new RALSAVO_Boss_02.VortexInfo[3];
			// Index 0 reuses the level's own vortex and spline, while indexes 1 and 2 get new
			// vortices whose straight splines run to the Memory.
			GameObject[] vortexObjects = { LevelScene.Vortex, BossScene.Vortex(Boss2Vortices[0]), BossScene.Vortex(Boss2Vortices[1]) };
			for (int i = 0; i < 3; i++)
			{
				GameObject spline = i == 0 ? LevelScene.Spline : BossScene.Spline(vortexObjects[i].transform.position, LevelScene.MemoryPosition);
				vortices[i] = new RALSAVO_Boss_02.VortexInfo { vortex = vortexObjects[i].GetComponent<RALSAVO_Vortex>(), splineTab = new[] { spline.GetComponent<AntaresBezierCurve>() } };
			}
			Program.Set(b, "_vortexInfos", vortices);
			RALSAVO_Boss_02.Wave[] waves = new RALSAVO_Boss_02.Wave[4];
			for (int i = 0; i < waves.Length; i++) waves[i] = new RALSAVO_Boss_02.Wave { wave = BossScene.Wave(2, 0.2f) };
			Program.Set(b, "_waves", waves);
			RALSAVO_Boss_02.Stage[] stages = new RALSAVO_Boss_02.Stage[4];
			for (int i = 0; i < 4; i++)
			{
				// For i = 0 to 3 this gives lifeRatio 0.75, 0.5, 0.25 and 0, scale 1, 1.5, 2 and
				// 2.5, and dial IGC_ID004 to IGC_ID007, so losing the first 250 of 1000 life
				// brings speech IGC_ID004 and a growth to scale 1.5.
				stages[i] = new RALSAVO_Boss_02.Stage { lifeRatio = 0.75f - 0.25f * i, scale = 1f + 0.5f * i, stunDuration = 5f, dial = "IGC_ID00" + (4 + i) };
			}
			Program.Set(b, "_stages", stages);
			Program.Set(b, "_impactRadius", 1f);
			foreach (string part in new[] { "_leftArm", "_rightArm", "_leftArmEnd", "_rightArmEnd", "_leftCone", "_rightCone" })
			{
				GameObject go = LevelScene.Obj(part, BossScene.Boss);
				// Left parts sit one unit to the boss's left, and right parts one unit to its
				// right.
				go.transform.localPosition = new Vector3(part.StartsWith("_left") ? -1f : 1f, 0f, 0f);
				Program.Set(b, part, go.transform);
			}
			GameObject eyes = LevelScene.Obj("Eyes", BossScene.Boss);
			LevelScene.Obj("Eye", eyes, typeof(MeshRenderer));
			Program.Set(b, "_eyesProjectors", eyes);
			Program.Set(b, "_bodyMainColorMaxColor", Color.red);
			LevelScene.Obj("Skin", BossScene.Boss, typeof(SkinnedMeshRenderer));
		});
	}

	/// <summary>Where boss 3's first spline ends; its second spline leads back to the level's vortex.</summary>
	private static readonly Vector3 Boss3Stop = new Vector3(20f, 0f, 22f);

	/// <summary>Boss 3 (life 400) walking two splines, with its ice, its vortex prefab, the blizzard and its four stages.</summary>
	private static RALSAVO_Boss_03 Boss3()
	{
		string[] clips = { "custom_out", "idle", "walkin", "walkloop", "flyin", "flyloop", "custom_tornadoin", "custom_tornado", "flyout",
			"tornadoout", "walkout", "custom_plant", "aspirate", "custom_displant", "custom_halfout", "aspiratehalf", "custom_falsedeath", "realdeath" };
		return BossScene.Build<RALSAVO_Boss_03>(3, 400, clips, b =>
		{
			// The first spline runs from the level's vortex to Boss3Stop, and the second brings
			// the boss back.
			GameObject there = BossScene.Spline(LevelScene.VortexPosition, Boss3Stop), back = BossScene.Spline(Boss3Stop, LevelScene.VortexPosition);
			Program.Set(b, "_splines", new[] { there.GetComponent<AntaresBezierCurve>(), back.GetComponent<AntaresBezierCurve>() });
			Program.Set(b, "_splineSpeed", 10f);
			// Armor 50 is the planted state the test waits for, and AddPhysicalDamage(50) is what
			// breaks it.
			Program.Set(b, "_iceArmor", 50);
			GameObject vortex = LevelScene.Asset("Boss3Vortex", null, typeof(RALSAVO_Vortex));
			Program.Set(vortex.GetComponent<RALSAVO_Vortex>(), "_openTime", 1f);
			Program.Set(b, "_vortexPrefab", vortex.GetComponent<RALSAVO_Vortex>());
			Program.Set(b, "_blobProjector", LevelScene.Obj("Blob", BossScene.Boss, typeof(Projector)).GetComponent<Projector>());
			LevelScene.Obj("Skin", BossScene.Boss, typeof(SkinnedMeshRenderer));
			Program.Set(b, "_icePrefab", LevelScene.Asset("Ice", null, typeof(MeshRenderer)));
			// With life 400, the stage bounds at 300, 200 and 100 split the fight into quarters,
			// and the resurrected stage starts again from 100.
			Program.Set(b, "_stageBase", new RALSAVO_Boss_03.StageBase { untilLife = 300 });
			Program.Set(b, "_stageRandomize", new RALSAVO_Boss_03.StageRandomize { untilLife = 200, translucentMaterial = new Material(Shader.Find("Translucent")) });
			Program.Set(b, "_stageFreezer", new RALSAVO_Boss_03.StageFreezer());
			Program.Set(b, "_stageResurected", new RALSAVO_Boss_03.StageResurected { fromLife = 100 });
			GameObject hand = LevelScene.Obj("Hand", BossScene.Boss);
			// The hand sits 4 units ahead of the boss, which is the point the false-death test
			// expects to become Unavailable.
			hand.transform.localPosition = new Vector3(0f, 0f, 4f);
			Program.Set(b, "_handInpacts", new[] { hand.transform });
			Program.Set(b, "_handImpactRadius", 2f);
			GameObject blizzard = LevelScene.Obj("Blizzard", null, typeof(RALSAVO_BlizzardSequencer), typeof(AudioSource), typeof(AudioSource));
			Program.Set(blizzard.GetComponent<RALSAVO_BlizzardSequencer>(), "_activableButNotTimed", true);
		});
	}

	/// <summary>Hits the boss with light each frame until a hit counts (it walks), then returns its life.</summary>
	private static int Hit(RALSAVO_BasicBoss boss_, int damage_)
	{
		// Damage is applied one call per frame and checked right after each call, so the loop
		// stops at the first call that changes Life and returns the new value.
		int life = boss_.Life;
		RunUntil(() => { boss_.AddDirectLightDamage(damage_); return boss_.Life != life; }, 30f);
		return boss_.Life;
	}

	private static TileState TileAt(Vector3 at_)
	{
		int x, z;
		// The world point is turned into grid coordinates before the tile state is read.
		RALSAVO_GridController.Instance.GetGridPosition(at_, out x, out z);
		return RALSAVO_GridController.Instance.GetTileState(x, z);
	}

	/// <summary>Kills a shadow of the boss's waves each frame one is there, until the condition holds.</summary>
	private static void KillUntil(System.Func<bool> condition_, float seconds_)
	{
		RunUntil(() =>
		{
			if (condition_()) return true;
			// The Unity bool check skips destroyed entries, and the boss is excluded so that only
			// wave shadows are killed, one per frame.
			RALSAVO_BasicShadow shadow = LevelScene.Manager.EnemiesList.Find(s_ => s_ && !(s_ is RALSAVO_BasicBoss));
			if (shadow) shadow.AddDirectLightDamage(1000);
			return false;
		}, seconds_);
	}

	[Fact]
	public void BossIntroPlaysMusicAndDialogueOpensVortexShowsPathsAndSelectingShowsTip()
	{
		RALSAVO_Boss_01 boss = Boss1();
		List<AntaresBezierCurve[]> paths = new List<AntaresBezierCurve[]>();
		// Every spline array the sequencer activates is recorded, so the test can later check that
		// the boss used the level's spline.
		LevelScene.Sequencer.WaveActivated += (s_, c_) => paths.Add(s_);

		// The check of the first dialogue line relies on it still being shown, and
		// BossScene.RunUntil is the helper that presses Space to pass lines.
		RunUntil(() => CYREVIO_Mgr.Dialogue.IsPlaying, 20f);
		Assert.True(LevelScene.Vortex.GetComponent<RALSAVO_Vortex>().Opened);
		Assert.Equal("Music3", BossScene.Music());
		Assert.Equal("DIAL_SAMPLE_01", BossScene.Shown("Dialogue/TextPanel/Text"));
		Assert.Same(LevelScene.Vortex.GetComponent<RALSAVO_Vortex>(), boss.CurrentActiveVortex);

		BossScene.RunUntil(() => LevelScene.Manager.IntroPlayed, 30f);
		Assert.Contains(paths, p => p != null && p.Length == 1 && p[0] == LevelScene.Spline.GetComponent<AntaresBezierCurve>());
		// A count above one means at least one shadow is out besides the boss.
		RunUntil(() => LevelScene.Manager.EnemiesList.Count > 1, 5f);

		// One unit up is the centre of the capsule that BossScene gives the boss, so the click
		// lands on the boss and opens its tip with the ids set in Build.
		LevelScene.Point(boss.transform.position + Vector3.up);
		LevelScene.Click();
		Assert.Equal("BOSS_NAME", BossScene.Shown("Tips/Title"));
		Assert.Equal("BOSS_DESC", BossScene.Shown("Tips/Description"));
	}

	[Fact]
	public void ReplayingAWonBossSkipsTheIntroDialogueAndItsMusicAndUnlocksNothing()
	{
		RALSAVO_Boss_01 boss = Boss1(LevelState.Won, 100);
		bool talked = false;
		// Frames are stepped by hand with no key presses, capped at 1800 frames, so any dialogue
		// that plays is caught in talked rather than passed.
		for (int n = 0; !LevelScene.Manager.IntroPlayed; n++)
		{
			Assert.True(n < 1800);
			talked |= CYREVIO_Mgr.Dialogue.IsPlaying;
			Engine.Step();
		}
		Assert.False(talked);
		Assert.NotEqual("Music3", BossScene.Music());

		Engine.Run(0.6f);
		// A hit of 100 equals the life of 100 that this test gave the boss, so one hit ends the
		// fight.
		boss.AddDirectLightDamage(100);
		BossScene.RunUntil(() => Engine.LevelRequests.Contains("Map"), 120f);
		Assert.Equal(LevelState.Won, CYREVIO_Mgr.Profile.GetLevelState(LevelType.Boss, 1));
		// Taupe stays at level 0, where a first win would have set it to 1.
		Assert.Equal(0, CYREVIO_Mgr.Profile.CompanionsLvl[(int)TypeOfCompanion.Taupe]);
	}

	[Fact]
	public void Boss1RunsItsWavesSpeaksAtEachQuarterBreathesAfterKillsAndUnlocksThreeCompanionsOnFirstWin()
	{
		RALSAVO_Boss_01 boss = Boss1();
		BossScene.Play();
		// The shooter stands 4 units from the Memory so that the strike after the breath has a
		// companion to penalise.
		RALSAVO_BasicCompanion collector = LevelScene.Place(TypeOfCompanion.Shooter, LevelScene.MemoryPosition + new Vector3(4f, 0f, 0f));

		// Wave 0 (two shadows) then the looping wave 1: the third kill makes the boss breathe, then strike the companions.
		KillUntil(() => BossScene.Playing("breath"), 30f);
		Assert.Equal(3, LevelScene.Manager.NbKilledShadows);
		Assert.Equal("Breath", boss.GetComponent<AudioSource>().clip.name);
		RunUntil(() => collector.LightPenalized, 5f);

		// Each quarter of life lost: a speech.
		string[] speeches = { "IGC_ID001", "IGC_ID002", "IGC_ID003" };
		foreach (string speech in speeches)
		{
			// Each 250 is a quarter of 1000, so life falls to 750, 500 and 250 and the speeches
			// IGC_ID001 to IGC_ID003 follow in order.
			boss.AddDirectLightDamage(250);
			RunUntil(() => BossScene.Shown("Subtitles/Offset/Label") == speech, 10f);
		}

		boss.AddDirectLightDamage(250);
		BossScene.RunUntil(() => Engine.LevelRequests.Contains("Map"), 120f);
		// A first win, which starts from Accessible, leaves the state as JustWon.
		Assert.Equal(LevelState.JustWon, CYREVIO_Mgr.Profile.GetLevelState(LevelType.Boss, 1));
		int[] levels = CYREVIO_Mgr.Profile.CompanionsLvl;
		Assert.Equal(new[] { 1, 1, 1 }, new[] { levels[(int)TypeOfCompanion.Taupe], levels[(int)TypeOfCompanion.Doc], levels[(int)TypeOfCompanion.Sonar] });
	}

	[Fact]
	public void Boss2TeleportsEveryTenKillsStunsAndCrushesCompanionsBlocksTilesGrowsByStageAndUnlocksItsCompanions()
	{
		RALSAVO_Boss_02 boss = Boss2();
		BossScene.Play();
		Assert.All(Object.FindObjectsOfType(typeof(RALSAVO_Vortex)), v_ => Assert.True(((RALSAVO_Vortex)v_).Opened));
		// The event that the first-out clip would send is sent directly, after which the tile
		// under the boss must be blocked.
		BossScene.Boss.SendMessage("FirstOutAnimationEvent");
		Assert.Equal(TileState.Unavailable, TileAt(LevelScene.VortexPosition));

		// A first stage lost: a speech, then the boss grows and takes the next colour.
		Color skin = boss.GetComponentInChildren<SkinnedMeshRenderer>().material.color;
		boss.AddDirectLightDamage(250);
		RunUntil(() => BossScene.Shown("Subtitles/Offset/Label") == "IGC_ID004", 5f);
		RunUntil(() => boss.transform.localScale.x >= 1.5f, 10f);
		Assert.NotEqual(skin, boss.GetComponentInChildren<SkinnedMeshRenderer>().material.color);

		RALSAVO_BasicCompanion[] companions = { LevelScene.Place(TypeOfCompanion.Shooter, Boss2Vortices[0]), LevelScene.Place(TypeOfCompanion.Shooter, Boss2Vortices[1]) };
		KillUntil(() => BossScene.Playing("custom_hit"), 30f);
		// The hit animation starts at the tenth kill.
		Assert.Equal(10, LevelScene.Manager.NbKilledShadows);
		BossScene.Boss.SendMessage("HitAnimationEvent");
		Assert.All(companions, c_ => Assert.True(c_.Stuned));
		// Life stays 750 after the first stage, so this extra light damage is expected not to
		// count at this point.
		boss.AddDirectLightDamage(100);
		Assert.Equal(750, boss.Life);
		RunUntil(() => boss.transform.position != LevelScene.VortexPosition, 5f);
		// The boss may land on either added vortex, so its position picks which companion must
		// have been crushed and which must still stand.
		int landed = boss.transform.position == Boss2Vortices[0] ? 0 : 1;
		Assert.Equal(Boss2Vortices[landed], boss.transform.position);
		RunUntil(() => TileAt(Boss2Vortices[landed]) == TileState.Unavailable, 5f);
		// The tile the boss left is freed again.
		Assert.Equal(TileState.Free, TileAt(LevelScene.VortexPosition));
		Assert.True(companions[landed] == null);
		Assert.True(companions[1 - landed] != null);

		boss.AddDirectLightDamage(1000);
		BossScene.RunUntil(() => Engine.LevelRequests.Contains("Map"), 120f);
		int[] levels = CYREVIO_Mgr.Profile.CompanionsLvl;
		Assert.Equal(new[] { 1, 1, 1 }, new[] { levels[(int)TypeOfCompanion.Pulsor], levels[(int)TypeOfCompanion.Bouffe_Tout], levels[(int)TypeOfCompanion.Arc_En_Ciel] });
	}

	[Fact]
	public void Boss3WalksItsSplinesAnchorsInIceDrainsTheMemoryChangesFormFakesItsDeathAndDiesAtLast()
	{
		RALSAVO_Boss_03 boss = Boss3();
		BossScene.Play();
		RALSAVO_BasicCompanion shooter = LevelScene.Place(TypeOfCompanion.Shooter, LevelScene.MemoryPosition + new Vector3(4f, 0f, 0f));
		RALSAVO_Memory memory = LevelScene.Memory.GetComponent<RALSAVO_Memory>();

		// At the end of its spline it turns to the Memory, plants in its ice and drains the Memory; light does not hurt it there.
		RunUntil(() => boss.Armor == 50, 20f);
		Assert.True((boss.transform.position - Boss3Stop).magnitude < 1.5f);
		int memoryLife = memory.Life;
		boss.AddDirectLightDamage(10);
		Engine.Run(1f);
		Assert.Equal(400, boss.Life);
		// One second of draining with 10 light damage applied must cost the Memory exactly 5 life
		// and the boss none.
		Assert.Equal(memoryLife - 5, memory.Life);

		// Broken ice: it walks on, is hurt (a speech), then takes a new form at each walk: the three forms, one of them the blizzard.
		HashSet<string> forms = new HashSet<string>();
		bool frozen = false;
		// In each of the four walks, 50 physical damage breaks the ice and the displant clip
		// plays, then the boss's first clip shows its new form. The first two walks add a light
		// hit of 100, taking life from 400 to 300 and then 200.
		for (int walk = 0; walk < 4; walk++)
		{
			boss.AddPhysicalDamage(50);
			RunUntil(() => BossScene.Playing("custom_displant"), 1f);
			RunUntil(() => !BossScene.Playing("custom_displant"), 3f);
			foreach (string form in new[] { "walkin", "flyin", "custom_tornadoin" }) if (BossScene.Playing(form)) forms.Add(form);
			if (walk < 2) Hit(boss, 100);
			// frozen records whether the shooter was frozen at any frame while the boss walked
			// back to its ice.
			RunUntil(() => { frozen |= shooter.Frozen; return boss.Armor == 50; }, 20f);
		}
		Assert.Equal("IGC_ID011", BossScene.Shown("Subtitles/Offset/Label"));
		Assert.Equal(3, forms.Count);
		Assert.True(frozen);

		// At no life left it fakes its death in a new vortex, comes back half out with new life, then dies for good.
		boss.AddPhysicalDamage(50);
		// With life at 200, the hit of 200 brings it to 0, which starts the false death in a newly
		// asked vortex.
		Hit(boss, 200);
		RunUntil(() => BossScene.Playing("custom_falsedeath"), 10f);
		Assert.True(boss.CurrentActiveVortex.AskedToOpen);
		BossScene.Boss.SendMessage("FalsedeathImpactEvent");
		// The impact point checked is 4 units ahead, where the hand was placed.
		Assert.Equal(TileState.Unavailable, TileAt(boss.transform.position + boss.transform.forward * 4f));
		RunUntil(() => BossScene.Shown("Subtitles/Offset/Label") == "IGC_ID013", 10f);
		// Life comes back to 100, the resurrected stage's fromLife, and no level is requested
		// while the boss still lives.
		RunUntil(() => boss.Life == 100, 10f);
		Assert.Empty(Engine.LevelRequests);
		Hit(boss, 100);

		// The last boss leads to the ending, its box (Return), the credits (skipped), then the menus.
		BossScene.RunUntil(() => BossScene.Label("DialogBox/DialogBoxBig/Text").Text == CYREVIO_LocalizationManager.Translate("MENU_ID058"), 120f);
		Assert.Equal(LevelState.JustWon, CYREVIO_Mgr.Profile.GetLevelState(LevelType.Boss, 3));
		// Return closes the ending box and Escape skips the credits, each pressed after 3 s and
		// held for one frame.
		foreach (KeyCode key in new[] { KeyCode.Return, KeyCode.Escape })
		{
			Engine.Run(3f);
			Engine.Press(key);
			Engine.Step();
			Engine.Release(key);
		}
		RunUntil(() => Engine.LevelRequests.Contains("Menus"), 10f);
	}
}
