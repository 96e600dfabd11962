/*
 * Plays levels end to end on a scene that LevelScene builds, with Engine advancing frames and game
 * time, and with LevelScene.Point and Click standing in for the mouse. Each test builds or starts
 * a level through LevelScene.Options: BeforeWake adds objects before the managers wake, and
 * AfterWake sets profile and map state before play begins. The test then drives time with
 * Engine.Run, Engine.Step or RunUntil and checks manager, panel, tile and fog state. The helpers
 * at the top give a level with no early enemies, read a tile's state, select the companion on a
 * tile, and add trigger zones or static lights that BeforeWake can place.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The jobs of playing a level, through a level scene built as the scene would hold it.</summary>
public class LevelTests : GameTest
{
	/// <summary>
	/// The building tile used by most tests, four units beside the memory on x, so it is lit and
	/// free in the default scene.
	/// </summary>
	private static readonly Vector3 Block = LevelScene.MemoryPosition + new Vector3(4f, 0f, 0f);

	/// <summary>
	/// A single wave that starts at 100 seconds, so no enemy appears in the few seconds these tests
	/// run and the light and the tiles change only through the test's own actions.
	/// </summary>
	private static LevelScene.Options Quiet() { return new LevelScene.Options { Waves = new[] { new LevelScene.Wave { StartTime = 100f } } }; }

	/// <summary>
	/// Maps a world point to its grid cell by dividing x and z by TileSize and truncating toward
	/// zero with the int cast, so any point inside a tile reads the same cell as its centre.
	/// </summary>
	private static TileState Tile(Vector3 at_)
	{
		return RALSAVO_GridController.Instance.GetTileStateX4((int)(at_.x / LevelScene.TileSize), (int)(at_.z / LevelScene.TileSize));
	}

	/// <summary>
	/// Points just above the tile so the ray meets the companion and not the ground, clicks, then
	/// runs 0.3 s so the companion panel can reach its SELECTED state before the caller presses a
	/// panel button.
	/// </summary>
	private static void SelectAt(Vector3 at_)
	{
		LevelScene.Point(at_ + Vector3.up);
		LevelScene.Click();
		Engine.Run(0.3f);
	}

	/// <summary>A trigger zone of the level, at this place on the spline, for BeforeWake.</summary>
	private static T Zone<T>(float z_, float radius_) where T : MonoBehaviour
	{
		// Places the zone on the vortex's x with a trigger sphere, so a shadow walking the
		// straight spline along z passes through it at depth z_.
		GameObject go = LevelScene.Obj(typeof(T).Name, null, typeof(SphereCollider), typeof(T));
		go.transform.position = new Vector3(LevelScene.VortexPosition.x, 0f, z_);
		go.GetComponent<SphereCollider>().isTrigger = true;
		go.GetComponent<SphereCollider>().radius = radius_;
		return go.GetComponent<T>();
	}

	/// <summary>A static light of the level (tagged, with its light zone tagged Light), for BeforeWake.</summary>
	private static GameObject Light<T>(string tag_, Vector3 at_) where T : MonoBehaviour
	{
		// Builds the light and a child zone tagged "Light" scaled by 3. The fog test expects a
		// range of 3 from that scale, and it also reads the child by the name "LightZone".
		GameObject go = LevelScene.Obj(tag_, null, typeof(T), typeof(Animation));
		go.tag = tag_;
		go.transform.position = at_;
		GameObject zone = LevelScene.Obj("LightZone", go, typeof(SphereCollider), typeof(RALSAVO_LightZone), typeof(MeshRenderer), typeof(ParticleEmitter));
		zone.tag = "Light";
		zone.transform.localScale = Vector3.one * 3f;
		zone.GetComponent<SphereCollider>().isTrigger = true;
		return go;
	}

	/// <summary>
	/// Pack 0 adds 50 light to the 100 starting light, giving 150. Pack 1 halves the price at index
	/// 1, giving the 10 asserted below. Pack 2 would double the energy, but it falls outside the
	/// mask 1 | 2, which enables only packs 0 and 1, so the energy stays at 5.
	/// </summary>
	[Fact]
	public void LevelFromTheMapStartsWithItsBonusesShowsTheLevelHudAndLaunchesTheFirstWave()
	{
		LevelScene.Build(new LevelScene.Options
		{
			Light = 100,
			Energy = 5,
			BeforeWake = () => Program.Set(LevelScene.Manager.GetComponent<RALSAVO_BonusPackManager>(), "_bonusPacksData",
				new List<RALSAVO_BonusPackManager.BonusPackData> {
					LevelScene.Pack(0, BonusPackType.LightAtBegin, BonusUnitType.Unit, 50f), LevelScene.Pack(1, BonusPackType.BuyingPrice, BonusUnitType.Percent, -0.5f),
					LevelScene.Pack(2, BonusPackType.EnergyAtBegin, BonusUnitType.Percent, 1f) }),
			AfterWake = () =>
			{
				// Runs after the managers wake but before the level starts, so the bonus mask and
				// the companion level are in the profile when the level applies its start-of-level
				// bonuses.
				LevelScene.FromMap(LevelType.Level, 1);
				CYREVIO_Mgr.Profile.BonusPacksEnabledMask = 1 | 2;
				CYREVIO_Mgr.Profile.CompanionsLvl[1] = 1;
			}
		});
		// Waits for the intro to finish, then gives 0.6 s more so the HUD panels and the bar's
		// button labels have been refreshed.
		RunUntil(() => LevelScene.Manager.IntroPlayed, 5f);
		Engine.Run(0.6f);

		Assert.Equal(150, LevelScene.Manager.LightResources);
		Assert.Equal(5, LevelScene.Manager.Energy);
		Assert.Equal(10, LevelScene.Manager.Prizes[1]);
		Assert.Equal("10", LevelScene.Bar.ButtonsList[1].Text);
		// Button 0 is hidden because CompanionsLvl is set only for index 1.
		Assert.False(LevelScene.Bar.ButtonsList[0].gameObject.active);
		Assert.Equal("150", GameObject.Find("Light").GetComponent<SpriteText>().Text);
		Assert.False(LevelScene.Panels["_timerPanel"].gameObject.active);
		Assert.False(LevelScene.Panels["_lifeBarBossPanel"].gameObject.active);
		Assert.True(LevelScene.Panels["_progressionGaugePanel"].gameObject.active);

		// The first wave launching opens the vortex, which is what the last assert checks.
		RunUntil(() => LevelScene.Manager.EnemiesList.Count > 0, 5f);
		Assert.True(LevelScene.Vortex.GetComponent<RALSAVO_Vortex>().Opened);
	}

	/// <summary>
	/// Counts WaveActivated calls so the test can tell whether the paths were shown during the
	/// intro, and when.
	/// </summary>
	[Fact]
	public void IntroFromTheMapRaisesTheFogShowsTheTitleOpensTheVortexAndShowsThePathsBeforeGameplay()
	{
		int paths = 0;
		LevelScene.Build(new LevelScene.Options { PlayIntro = true, AfterWake = () => LevelScene.FromMap(LevelType.Level, 4) });
		LevelScene.Sequencer.WaveActivated += (splines_, clear_) => paths++;
		float top = VolumeFogEffect.Instance.FogAltitudeTop;
		// A single frame after the build, the fog's top is already pulled down to its bottom. The
		// original top is kept above so the test can check it is restored when the intro ends.
		Engine.Step();
		Assert.Equal(VolumeFogEffect.Instance.FogAltitudeBottom, VolumeFogEffect.Instance.FogAltitudeTop);
		Engine.Run(2.1f);
		Assert.True(LevelScene.Vortex.GetComponent<RALSAVO_Vortex>().AskedToOpen);
		// The title for level 4 is read from index 3 of LEVEL_NAME, so the table is indexed by
		// level number minus one.
		Assert.Equal(CYREVIO_LocalizationManager.Translate(RALSAVO_GlobalEnums.LEVEL_NAME[3]), LevelScene.Panels["_titlePanel"].GetComponentInChildren<SpriteText>().Text);
		// At 2.1 s the vortex has been asked to open but no path has been shown yet. The one path
		// appears within the next 6 s, and IntroPlayed is still false at that point.
		Assert.Equal(0, paths);
		Engine.Run(6f);
		Assert.Equal(1, paths);
		Assert.False(LevelScene.Manager.IntroPlayed);
		RunUntil(() => LevelScene.Manager.IntroPlayed, 10f);
		Assert.Equal(top, VolumeFogEffect.Instance.FogAltitudeTop);
		// The intro ends with no enemy spawned, because the default waves only start once the
		// intro is over.
		Assert.Empty(LevelScene.Manager.EnemiesList);
	}

	/// <summary>
	/// Wave 1 starts at 3 s with two units, the second delayed by 1 s. Wave 2 waits for every enemy
	/// to be killed and holds one level-2 unit. AlertWave = 1 marks that second wave for the "Last
	/// wave!" alert.
	/// </summary>
	[Fact]
	public void WavesWaitTheirTimeAndKillsOpenTheVortexSpawnAlongTheSplineFillTheGaugeAndAlertTheLast()
	{
		LevelScene.Start(new LevelScene.Options
		{
			AlertWave = 1,
			Waves = new[] {
				new LevelScene.Wave { StartTime = 3f, Units = new[] { new LevelScene.Unit(), new LevelScene.Unit { Delay = 1f } } },
				new LevelScene.Wave { KillCondition = true, Units = new[] { new LevelScene.Unit { Level = 2 } } } }
		});
		RALSAVO_Vortex vortex = LevelScene.Vortex.GetComponent<RALSAVO_Vortex>();
		UIProgressBar gauge = LevelScene.Panels["_progressionGaugePanel"].GetComponentInChildren<UIProgressBar>();
		// At 1.5 s, before the 3 s start time, no enemy exists and the vortex has not been asked
		// to open.
		Engine.Run(1.5f);
		Assert.Empty(LevelScene.Manager.EnemiesList);
		Assert.False(vortex.AskedToOpen);

		// The first unit appears somewhere between 1.5 s and 4 s into the level. Spawning it is
		// what opens the vortex.
		RunUntil(() => LevelScene.Manager.EnemiesList.Count == 1, 2.5f);
		RALSAVO_BasicShadow first = LevelScene.Manager.EnemiesList[0];
		Assert.True(vortex.Opened);
		// A unit with no level set has 10 life, and the level-2 unit checked below has 20.
		Assert.Equal(10, first.Life);
		Engine.Run(1.2f);
		Assert.Equal(2, LevelScene.Manager.EnemiesList.Count);
		// By the time the delayed second unit appears, the first has walked more than one unit
		// down the spline toward lower z, still on the vortex's x to one decimal place.
		Assert.True(first.transform.position.z < LevelScene.VortexPosition.z - 1f);
		Assert.Equal(LevelScene.VortexPosition.x, first.transform.position.x, 1);
		Assert.Equal(0.5f, gauge.Value, 3);

		// Three more seconds bring no new enemy, because wave 2 has KillCondition set and waits
		// until both units are dead.
		Engine.Run(3f);
		Assert.Equal(2, LevelScene.Manager.EnemiesList.Count);
		Assert.False(LevelScene.Sequencer.EndOfWaves);
		// Kills over a copy of the list, because killing a shadow can take it out of EnemiesList
		// while the loop is still running.
		foreach (RALSAVO_BasicShadow s in LevelScene.Manager.EnemiesList.ToArray()) s.Kill();
		RunUntil(() => LevelScene.Manager.EnemiesList.Count == 1, 2f);
		Assert.Equal(20, LevelScene.Manager.EnemiesList[0].Life);
		Assert.True(LevelScene.Sequencer.EndOfWaves);
		// The alert for the last wave shows within 2.1 s of that wave starting, and by then the
		// gauge is full.
		Engine.Run(2.1f);
		Assert.Equal("Last wave!", Text("Alert", "Text").Text);
		Assert.Equal(1f, gauge.Value, 3);
	}

	[Fact]
	public void ClickOnAFreeLitBlockBuildsTheCompanionThroughWilliamSpendingLightAndCoolingItsButton()
	{
		LevelScene.Start(Quiet());
		// The placement point is off the tile centre on purpose: the companion must snap to Block,
		// which shows that Place works per tile.
		RALSAVO_BasicCompanion shooter = LevelScene.Place(TypeOfCompanion.Shooter, Block + new Vector3(0.3f, 0f, -0.2f));

		Assert.Equal(Block, shooter.transform.position);
		Assert.True(shooter.Active);
		Assert.Equal(TileState.Busy, Tile(Block));
		// The Shooter costs 20 light: the default 200 light drops to 180.
		Assert.Equal(180, LevelScene.Manager.LightResources);
		Assert.Equal(1, LevelScene.Manager.NbLaidCompanions);
		// Laying the companion disables its bar button. The button comes back within 2 s, which is
		// the cooldown the later tests wait out before they build again.
		Assert.False(LevelScene.Bar.ButtonsList[1].controlIsEnabled);
		Engine.Run(2f);
		Assert.True(LevelScene.Bar.ButtonsList[1].controlIsEnabled);
	}

	[Fact]
	public void RightClickCancelsThePlacementAndABlockInTheFogOrBusyIsRefused()
	{
		LevelScene.Start(Quiet());
		CYREVIO_Mgr.Profile.CompanionsLvl[1] = 1;
		// Typing "Shooter" and stepping one frame is the hotkey that starts a Shooter placement,
		// without going through the bar.
		System.Action hotkey = () => { Program.Type("Shooter"); Engine.Step(); };
		hotkey();
		LevelScene.Point(Block);
		Engine.Step();
		Assert.True(LevelScene.Selector.TileHelper.active);
		// A right click (button 1) cancels the placement and hides the tile helper. The left click
		// after it then does nothing: the light stays at 200 and no Shooter exists.
		LevelScene.Click(1);
		Assert.False(LevelScene.Selector.TileHelper.active);
		LevelScene.Click();
		Assert.Equal(200, LevelScene.Manager.LightResources);
		Assert.Empty(Object.FindObjectsOfType(typeof(RALSAVO_Shooter)));

		hotkey();
		// This cell, far up at z = 30, is under the fog, so the click must leave it free. The
		// right click after it ends the placement that is still pending.
		LevelScene.Point(new Vector3(6f, 0f, 30f));
		Engine.Step();
		LevelScene.Click();
		Assert.Equal(TileState.Free, Tile(new Vector3(6f, 0f, 30f)));
		LevelScene.Click(1);

		LevelScene.Place(TypeOfCompanion.Shooter, Block);
		// Waits out the 2 s button cooldown, so the hotkey works again and the refusal below comes
		// from the busy tile alone.
		Engine.Run(2f);
		hotkey();
		LevelScene.Point(Block);
		Engine.Step();
		LevelScene.Click();
		// Only the first build was paid for (200 to 180), and only one companion exists, so the
		// busy tile refused the second build.
		Assert.Equal(180, LevelScene.Manager.LightResources);
		Assert.Single(LevelScene.Manager.CompanionsList);
	}

	[Fact]
	public void SelectedCompanionStaysShownWhileTheCursorPointsAtItThenHides()
	{
		LevelScene.Start(Quiet());
		RALSAVO_BasicCompanion shooter = LevelScene.Place(TypeOfCompanion.Shooter, Block);
		LevelScene.Point(Block + Vector3.up);
		LevelScene.Click();
		// Holds the pointer on the companion for 7 s, and the panel stays SELECTED all that time
		// because the cursor still points at it.
		Engine.Run(7f);
		Assert.Equal(shooter, CYREVIO_Mgr.Cursor.PointedCompanion);
		Assert.Equal(RALSAVO_CompanionPanel.StateType.SELECTED, LevelScene.Panel._stateType);

		// Moving the pointer away clears PointedCompanion at once. The panel leaves SELECTED
		// within the next 6 s.
		LevelScene.Point(Block + new Vector3(8f, 0f, 8f));
		Assert.Null(CYREVIO_Mgr.Cursor.PointedCompanion);
		Engine.Run(6f);
		Assert.NotEqual(RALSAVO_CompanionPanel.StateType.SELECTED, LevelScene.Panel._stateType);
	}

	[Fact]
	public void ClickedCompanionShowsItsPanelUpgradesThroughItsEffectAndSellsForItsShareFreeingItsTile()
	{
		LevelScene.Start(Quiet());
		RALSAVO_BasicCompanion shooter = LevelScene.Place(TypeOfCompanion.Shooter, Block);
		LevelScene.Point(Block + Vector3.up);
		LevelScene.Click();
		Engine.Run(0.3f);
		Assert.Equal(RALSAVO_CompanionPanel.StateType.SELECTED, LevelScene.Panel._stateType);
		Assert.True(Field<UIPanel>(LevelScene.Panel, "_panel").gameObject.active);
		Assert.Equal(1f, Field<UIProgressBar>(LevelScene.Panel, "_lifeBar").Value);
		// At level 0 the panel offers an upgrade for 21 light and a sale for 10. Only star 31 is
		// shown, which matches level 0; both stars show after one upgrade.
		Assert.Equal("21", Field<UIButton>(LevelScene.Panel, "_upgradeButton").Text);
		Assert.Equal("10", Field<UIButton>(LevelScene.Panel, "_sellButton").Text);
		GameObject star1 = Field<SimpleSprite>(LevelScene.Panel, "_levelStar1").gameObject, star31 = Field<SimpleSprite>(LevelScene.Panel, "_levelStar31").gameObject;
		Assert.True(star31.active && !star1.active);

		Field<UIButton>(LevelScene.Panel, "_upgradeButton").ActivateManually();
		Engine.Step();
		// Paying for the upgrade takes 21 from 180, leaving 159. The level and MaxLife change only
		// after the upgrade effect's animation events are sent by hand, and MaxLife goes from 10
		// to 20.
		Assert.Equal(159, LevelScene.Manager.LightResources);
		LevelScene.AnimationEvent<RALSAVO_CompanionUpgradeFX>("UpgradeCompanionEvent");
		LevelScene.AnimationEvent<RALSAVO_CompanionUpgradeFX>("EndEvent");
		Assert.Equal(1, shooter.Level);
		Assert.Equal(20, shooter.MaxLife);

		// Lets the panel close after the upgrade, then selects the companion again so the labels
		// are rebuilt for level 1.
		Engine.Run(0.5f);
		LevelScene.Point(Block + Vector3.up);
		LevelScene.Click();
		Engine.Run(0.3f);
		Assert.Equal("22", Field<UIButton>(LevelScene.Panel, "_upgradeButton").Text);
		Assert.True(star31.active && star1.active);
		Field<UIButton>(LevelScene.Panel, "_sellButton").ActivateManually();
		Engine.Step();
		// Selling at level 1 gives back 20 light (159 to 179) and takes the companion out of the
		// list at once. The object is destroyed and its tile freed only after SellCompanionEvent.
		Assert.Equal(179, LevelScene.Manager.LightResources);
		Assert.Equal("+ 20", GameObject.Find("BonusCounter").GetComponent<SpriteText>().Text);
		Assert.Empty(LevelScene.Manager.CompanionsList);
		LevelScene.AnimationEvent<RALSAVO_CompanionSellFX>("SellCompanionEvent");
		Engine.Step();
		// Uses == null and not Assert.Null, because a destroyed Unity object only compares equal
		// to null through its overloaded operator.
		Assert.True(shooter == null);
		Assert.Equal(TileState.Free, Tile(Block));
	}

	[Fact]
	public void PanelDigsTheMoleToTheFreeBlockClickedAndGivesTheSonarTheEnemyClicked()
	{
		UnitScene.Start();
		RALSAVO_Mole mole = (RALSAVO_Mole)LevelScene.Place(TypeOfCompanion.Taupe, Block);
		// Taupe is the companion type that LevelScene.Place returns as a RALSAVO_Mole here, and
		// its panel has the dig button.
		SelectAt(Block);
		Field<UIButton>(LevelScene.Panel, "_digButton").ActivateManually();
		Engine.Step();
		Assert.Equal(RALSAVO_CompanionPanel.StateType.DIGGING, LevelScene.Panel._stateType);
		Vector3 to = new Vector3(30f, 0f, 10f);
		LevelScene.Point(to);
		Engine.Step();
		LevelScene.Click();
		// The target tile is reserved as Busy as soon as the click lands. The mole moves only when
		// DiggingAvailable becomes true again, and that same step frees the tile it left.
		Assert.Equal(TileState.Busy, Tile(to));
		Assert.False(mole.DiggingAvailable);
		RunUntil(() => mole.DiggingAvailable, 15f);
		Assert.Equal(to, mole.transform.position);
		Assert.Equal(TileState.Free, Tile(Block));

		// The sonar sits four units on the other side of the memory from Block, so it does not
		// collide with the tile the mole just left.
		Vector3 sonarAt = LevelScene.MemoryPosition - new Vector3(4f, 0f, 0f);
		RALSAVO_BasicShadow shadow = LevelScene.Spawn(TypeOfShadow.Basic, new Vector3(20f, 0f, 20f));
		LevelScene.Place(TypeOfCompanion.Sonar, sonarAt);
		SelectAt(sonarAt);
		Field<UIButton>(LevelScene.Panel, "_sonarTargetButton").ActivateManually();
		Engine.Step();
		Assert.Equal(RALSAVO_CompanionPanel.StateType.TARGETING, LevelScene.Panel._stateType);
		// In TARGETING state, clicking just above the shadow makes it the level's TargetToFocus.
		LevelScene.Point(shadow.transform.position + Vector3.up);
		Engine.Step();
		LevelScene.Click();
		Assert.Same(shadow, RALSAVO_LevelData.Instance.TargetToFocus);
	}

	[Fact]
	public void ClickedEnemyIsSelectedItsLifeBarFollowsAndItsOrbsArePulledAndPickedByThePointer()
	{
		LevelScene.Start(Quiet());
		// Gives level-1 enemies two orbs each, so the dead shadow leaves exactly two.
		foreach (RALSAVO_EnemyParameters p in Object.FindObjectsOfType(typeof(RALSAVO_EnemyParameters))) p.GetLevelProperties(1)._nbBonus = 2;
		Vector3 at = new Vector3(20f, 0f, 20f);
		RALSAVO_BasicShadow shadow = LevelScene.Spawn(TypeOfShadow.Basic, at);
		// Lets the spawned shadow settle for 1.1 s before the click, so it can be selected.
		Engine.Run(1.1f);
		LevelScene.Point(at + Vector3.up);
		LevelScene.Click();
		Assert.NotNull(shadow.transform.Find("SelectShadow(Clone)"));
		Assert.Equal(CYREVIO_LocalizationManager.Translate("Basic_NAME"), GameObject.Find("Tips").transform.Find("Title").GetComponent<SpriteText>().Text);

		shadow.Life = 4;
		// A life of 4 fills the bar to 0.4, which puts this shadow's full life at 10.
		Assert.Equal(0.4f, Field<UIProgressBar>(shadow.GetComponent<RALSAVO_LifeBar>(), "_lifeBar").Value, 3);
		// Moves the pointer away from the shadow before it dies, so its orbs land and stay until
		// the pointer comes back to pull them in.
		LevelScene.Point(new Vector3(4f, 0f, 36f));
		shadow.Life = 0;
		Engine.Run(1.5f);
		Assert.Equal(2, System.Array.FindAll(Object.FindObjectsOfType(typeof(Rigidbody)), b => b.name == "Orb(Clone)").Length);
		Assert.Equal(0, LevelScene.Manager.Energy);
		LevelScene.Point(at);
		// Each orb picked adds 1 energy. The extra step lets the picked orbs be destroyed and the
		// Energy label be refreshed.
		RunUntil(() => LevelScene.Manager.Energy == 2, 5f);
		Engine.Step();
		Assert.Empty(System.Array.FindAll(Object.FindObjectsOfType(typeof(Rigidbody)), b => b.name == "Orb(Clone)"));
		Assert.Equal("2", GameObject.Find("Energy").GetComponent<SpriteText>().Text);
	}

	[Fact]
	public void SpaceTogglesTheSpeedAndHoveringACreationButtonOrTheGaugeShowsItsOverlayUntilThePointerLeaves()
	{
		LevelScene.Start(Quiet());
		// Space switches the time scale between 1 and 2. The step between the two presses keeps
		// the second press from being read as the same key-down as the first.
		Engine.Press(KeyCode.Space);
		Engine.Step();
		Engine.Release(KeyCode.Space);
		Assert.Equal(2f, Time.timeScale);
		Engine.Step();
		Engine.Press(KeyCode.Space);
		Engine.Step();
		Engine.Release(KeyCode.Space);
		Assert.Equal(1f, Time.timeScale);

		UIPanel overlay = LevelScene.Bar.OverlayPanel;
		LevelScene.PointUI(LevelScene.Bar.ButtonsList[1]);
		Engine.Step();
		Assert.True(Field<bool>(overlay, "_shown"));
		// Hovering bar button 1 fills the overlay with that companion's name and its life of 10,
		// read from the end of the life label's text.
		Assert.Equal(CYREVIO_LocalizationManager.Translate("OVERLAY_ID054"), LevelScene.Bar.CompanionNameLabel.Text);
		Assert.EndsWith("]10", LevelScene.Bar.LifeLabel.Text);
		// Pointing back at the world hides the overlay on the next frame.
		LevelScene.Point(LevelScene.MemoryPosition);
		Engine.Step();
		Assert.False(Field<bool>(overlay, "_shown"));

		UIProgressBar gauge = LevelScene.Panels["_progressionGaugePanel"].GetComponentInChildren<UIProgressBar>();
		UIPanel gaugeOverlay = GameObject.Find("GaugeOverlay").GetComponent<UIPanel>();
		LevelScene.PointUI(gauge);
		Engine.Step();
		Assert.True(Field<bool>(gaugeOverlay, "_shown"));
		Assert.Equal(CYREVIO_LocalizationManager.Translate("OVERLAY_ID153"), gaugeOverlay.GetComponent<SpriteText>().Text);
	}

	[Fact]
	public void ShadowCrossingPenumbraInvisibilityAndDetectionZonesIsLitHiddenAndShownAsTheyOverlap()
	{
		RALSAVO_InvisibilityZone invisibility = null;
		// Along the shadow's path down z, the penumbra at 30 comes first. Then the invisibility
		// zone at 21 with radius 3 contains the small detection zone at 22 with radius 1.
		LevelScene.Start(new LevelScene.Options
		{
			BeforeWake = () =>
			{
				Zone<RALSAVO_PenumbraZone>(30f, 2f);
				invisibility = Zone<RALSAVO_InvisibilityZone>(21f, 3f);
				Zone<RALSAVO_DetectionZone>(22f, 1f);
			}
		});
		RunUntil(() => LevelScene.Manager.EnemiesList.Count > 0, 5f);
		RALSAVO_BasicShadow shadow = LevelScene.Manager.EnemiesList[0];
		SkinnedMeshRenderer skin = shadow.GetComponentInChildren<SkinnedMeshRenderer>();
		RALSAVO_LifeBar bar = shadow.GetComponent<RALSAVO_LifeBar>();
		// The life bar is forced hidden while the shadow is in the fog. It shows inside the
		// penumbra and hides again once the shadow leaves it.
		RunUntil(() => !shadow.InVortex, 5f);
		Assert.True(Field<bool>(bar, "_forceHide"));
		RunUntil(() => !shadow.InTheFog, 5f);
		Assert.False(Field<bool>(bar, "_forceHide"));
		RunUntil(() => shadow.InTheFog, 5f);
		Assert.True(Field<bool>(bar, "_forceHide"));

		RunUntil(() => shadow.Invisible, 5f);
		Assert.False(skin.enabled);
		// Inside the detection zone the shadow is visible even though it is also inside the
		// invisibility zone. Leaving the detection zone hides it again.
		RunUntil(() => shadow.Detected, 5f);
		Assert.True(shadow.Visible && skin.enabled);
		RunUntil(() => !shadow.Detected, 5f);
		Assert.True(shadow.Invisible && !skin.enabled);
		// Turning the invisibility zone off shows the shadow in the same frame, with no extra
		// step.
		invisibility.gameObject.active = false;
		Assert.True(shadow.Visible && skin.enabled);
	}

	[Fact]
	public void AmplifierBlockWidensTheLightOfTheCompanionBuiltOnItAndAnObstacleHoldsItsBlockUntilBroken()
	{
		RALSAVO_Amplifier amplifier = null;
		RALSAVO_Obstacle obstacle = null;
		// Each of the two blocks is marked by its own object at BeforeWake, so the grid has
		// already read them when the level starts.
		Vector3 amplified = new Vector3(16f, 0f, 10f), blocked = new Vector3(24f, 0f, 10f);
		LevelScene.Start(new LevelScene.Options
		{
			Waves = Quiet().Waves,
			BeforeWake = () =>
			{
				GameObject go = LevelScene.Obj("Amplifier", null, typeof(RALSAVO_Amplifier));
				go.transform.position = amplified;
				LevelScene.Obj("Sparks", go, typeof(ParticleEmitter), typeof(Projector));
				amplifier = go.GetComponent<RALSAVO_Amplifier>();
				Program.Set(amplifier, "_type", RALSAVO_Amplifier.AmplifierType.LightZone);
				// With a size modifier of 1 on a LightZone amplifier, a companion built on the
				// block takes entry 2 of LIGHT_ZONE_SIZE as its light range, and the amplifier's
				// effect is turned on.
				Program.Set(amplifier, "_lightZoneSizeModifier", 1);
				obstacle = LevelScene.Obj("Obstacle", null, typeof(RALSAVO_Obstacle)).GetComponent<RALSAVO_Obstacle>();
				obstacle.transform.position = blocked;
			}
		});
		Assert.Equal(TileState.Amplifier, Tile(amplified));
		Assert.Equal(TileState.Busy, Tile(blocked));

		RALSAVO_BasicCompanion shooter = LevelScene.Place(TypeOfCompanion.Shooter, amplified);
		Assert.Equal(RALSAVO_GlobalEnums.LIGHT_ZONE_SIZE[2], shooter.CorrectedLightRange);
		Assert.True(amplifier.ActiveFX);
		SelectAt(amplified);
		Field<UIButton>(LevelScene.Panel, "_sellButton").ActivateManually();
		Engine.Step();
		LevelScene.AnimationEvent<RALSAVO_CompanionSellFX>("SellCompanionEvent");
		Engine.Step();
		// After the sale the tile goes back to Amplifier, not Free, so the block keeps its type.
		Assert.Equal(TileState.Amplifier, Tile(amplified));

		Engine.Run(5f);
		// Place returns null while the obstacle holds the tile. Fifty physical damage breaks it
		// and frees the tile, and the 5 s waits let the Shooter button cool down between builds.
		Assert.Null(LevelScene.Place(TypeOfCompanion.Shooter, blocked));
		obstacle.AddPhysicalDamage(50);
		Assert.Equal(TileState.Free, Tile(blocked));
		Engine.Run(5f);
		Assert.NotNull(LevelScene.Place(TypeOfCompanion.Shooter, blocked));
	}

	[Fact]
	public void FogTakesTheStaticLightsThenFollowsCompanionsAndFogHolesAndClearsWhenTurnedOff()
	{
		RALSAVO_FogHole hole = null;
		RALSAVO_Firefly firefly = null;
		LevelScene.Start(new LevelScene.Options
		{
			Waves = Quiet().Waves,
			BeforeWake = () =>
			{
				Light<RALSAVO_Collect>("CollectPoint", new Vector3(8f, 0f, 8f));
				GameObject fly = Light<RALSAVO_Firefly>("Firefly", new Vector3(32f, 0f, 8f));
				firefly = fly.GetComponent<RALSAVO_Firefly>();
				Program.Set(firefly, "_lightCookie", fly.transform.Find("LightZone").gameObject);
				LevelScene.Obj("FogHoles", null, typeof(RALSAVO_FogHoleManager));
				hole = LevelScene.Obj("FogHole", null, typeof(RALSAVO_FogHole)).GetComponent<RALSAVO_FogHole>();
			}
		});
		// m_DynamicLightZones is the fog's list of moving light sources that the asserts below
		// watch.
		VolumeFogEffect fog = VolumeFogEffect.Instance;
		List<RALSAVO_IFogInteractor> lit = Field<List<RALSAVO_IFogInteractor>>(fog, "m_DynamicLightZones");
		// Three static light zones: the collect point and the firefly added here, plus whatever
		// light the default scene holds. Each zone's range of 3 comes from the scale the Light
		// helper gives it.
		Assert.Equal(3, LevelScene.Manager.StaticFogLightZones.Count);
		Assert.Equal(3f, LevelScene.Manager.StaticFogLightZones[0].Range);
		// Switching the firefly off disables its light zone straight away.
		firefly.Lightoff = true;
		Assert.False(firefly.GetComponentInChildren<RALSAVO_LightZone>().enabled);

		RALSAVO_BasicCompanion shooter = LevelScene.Place(TypeOfCompanion.Shooter, Block);
		Assert.True(lit.Contains(shooter));
		// A fog hole opened for 1 s joins the dynamic list on the next frame and leaves it after
		// the 1.1 s run.
		RALSAVO_FogHoleManager.Instance.Open(hole, 1f);
		Engine.Step();
		Assert.True(lit.Contains(hole));
		Engine.Run(1.1f);
		Assert.False(lit.Contains(hole));
		SelectAt(Block);
		Field<UIButton>(LevelScene.Panel, "_sellButton").ActivateManually();
		Engine.Step();
		// Two frames after the sale button is pressed, the shooter has left the fog's list, even
		// though no SellCompanionEvent was sent.
		Engine.Step();
		Assert.False(lit.Contains(shooter));

		// FogEnable drives the fog's temporal adaptation directly, in both directions, with no
		// frame between.
		LevelScene.Manager.FogEnable = false;
		Assert.False(fog.EnableFogTemporalAdatation);
		LevelScene.Manager.FogEnable = true;
		Assert.True(fog.EnableFogTemporalAdatation);

		// Each new path takes the next of the sixteen colour slots.
		Dictionary<AntaresBezierCurve, int> paths = Field<Dictionary<AntaresBezierCurve, int>>(fog, "m_Spline2ID");
		while (paths.Count < 16)
			LevelScene.Sequencer.LaunchEventWaveActivated(new[] { Object.Instantiate(LevelScene.Spline.GetComponent<AntaresBezierCurve>()) as AntaresBezierCurve }, false);
		// The sixteenth path lands in slot 15 and takes the shader's last colour, _SplineColor15.
		Assert.Equal(fog.SplinePathColor, Field<Material>(fog, "MaterialTemporalAdaptation").GetColor("_SplineColor15"));
	}

	[Fact]
	public void KillingTheLastShadowWinsTheLevelSavesItsStateAndGoesBackToTheMap()
	{
		// Uses the default waves through Start. Killing the first enemy that appears is enough to
		// win, which shows those waves hold a single unit.
		LevelScene.Start(new LevelScene.Options { AfterWake = () => LevelScene.FromMap(LevelType.Level, 2) });
		RunUntil(() => LevelScene.Manager.EnemiesList.Count > 0, 5f);
		LevelScene.Manager.EnemiesList[0].Kill();
		RunUntil(() => LevelScene.Panels["_youWinPanel"].GetComponentInChildren<SpriteText>().Text != "", 40f);
		Assert.Equal("You win!", LevelScene.Panels["_youWinPanel"].GetComponentInChildren<SpriteText>().Text);
		// The vortex is destroyed on the win. As with the sold shooter, the check goes through
		// Unity's == null.
		Assert.True(LevelScene.Vortex == null);
		Assert.True(LevelScene.Manager.Ended && LevelScene.Manager.Winner);

		// Returning to the map can take a while, so the wait allows 40 s. By the time "Map" is
		// requested, the level is saved as JustWon, the first tutorial is marked as played, the
		// profile file has been written and the music is silent.
		RunUntil(() => Engine.LevelRequests.Count > 0, 40f);
		Assert.Equal(LevelState.JustWon, CYREVIO_Mgr.Profile.GetLevelState(LevelType.Level, 2));
		Assert.Equal("Map", Engine.LevelRequests[0]);
		Assert.Equal(0f, MusicTrack().volume, 3);
		Assert.True(CYREVIO_Mgr.Profile.FirstTutoPlayed);
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "RALSAVO_GameProfile.save")));
	}

	[Fact]
	public void ShadowEmptyingTheMemoryLosesTheLevelAndGoesBackToTheMap()
	{
		// With 1 life, a single unit reaching the memory is enough to empty it.
		LevelScene.Start(new LevelScene.Options
		{
			MemoryLife = 1,
			Waves = new[] { new LevelScene.Wave { Units = new[] { new LevelScene.Unit { Level = 3 } } } },
			AfterWake = () => LevelScene.FromMap(LevelType.Level, 3)
		});
		RunUntil(() => LevelScene.Manager.Ended, 30f);
		Assert.False(LevelScene.Manager.Winner);
		Assert.Equal(0, RALSAVO_Memory.Instance.Life);
		RunUntil(() => LevelScene.Panels["_youLosePanel"].GetComponentInChildren<SpriteText>().Text != "", 30f);
		Assert.Equal("You lose!", LevelScene.Panels["_youLosePanel"].GetComponentInChildren<SpriteText>().Text);
		RunUntil(() => Engine.LevelRequests.Count > 0, 30f);
		Assert.Equal("Map", Engine.LevelRequests[0]);
		// A lost level stays Accessible.
		Assert.Equal(LevelState.Accessible, CYREVIO_Mgr.Profile.GetLevelState(LevelType.Level, 3));
	}

	[Fact]
	public void GivingUpFromThePauseMenuClosesTheLevelFadingTheMusicAndGoesBackToTheMap()
	{
		LevelScene.Start(new LevelScene.Options { Waves = Quiet().Waves, AfterWake = () => LevelScene.FromMap(LevelType.Level, 1) });
		// Keeps the playing volume so the fade can be checked against it.
		float heard = MusicTrack().volume;
		Assert.True(MusicTrack().isPlaying && heard > 0f);
		Engine.Press(KeyCode.Escape);
		Engine.Step();
		Engine.Release(KeyCode.Escape);
		Engine.Run(0.5f);
		// Escape pauses the game and sets the time scale to 0.
		Assert.True(LevelScene.Pause.Paused);
		Assert.Equal(0f, Time.timeScale);
		System.Array.Find(LevelScene.Pause.GetComponentsInChildren<UIButton>(), b => b.name == "GiveUp").ActivateManually();
		Engine.Step();
		Transform box = GameObject.Find("DialogBoxBig").transform;
		Assert.Equal("Give up the level and go back to the map?", box.Find("Text").GetComponent<SpriteText>().Text);
		// Confirming the give-up dialog starts a gradual fade. The first drop seen is still above
		// half the volume, and by the time "Map" is requested the music is silent and the time
		// scale is back to 1.
		box.Find("Yes").GetComponent<UIButton>().ActivateManually();

		RunUntil(() => MusicTrack().volume < heard, 3f);
		Assert.True(MusicTrack().volume > heard / 2f);
		RunUntil(() => Engine.LevelRequests.Count > 0, 5f);
		Assert.Equal("Map", Engine.LevelRequests[0]);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0f, MusicTrack().volume);
	}

	[Fact]
	public void WilliamTeleportsToLayTheCompanionHidingWhileHisEffectsSayAndBlocksTheBarsUntilFree()
	{
		LevelScene.Start(Quiet());
		// William rests three units beside the memory on x and goes back there after laying a
		// companion.
		Vector3 rest = LevelScene.MemoryPosition + new Vector3(3f, 0f, 0f);
		Assert.Equal(rest, LevelScene.William.transform.position);
		SkinnedMeshRenderer skin = LevelScene.William.GetComponentInChildren<SkinnedMeshRenderer>();
		GameObject fxOut = GameObject.Find("WilliamOut(Clone)"), fxIn = GameObject.Find("WilliamIn(Clone)");

		LevelScene.Bar.ButtonsList[1].ActivateManually();
		Engine.Step();
		LevelScene.Point(Block);
		Engine.Step();
		// From the click on, William is busy and the bar's buttons stay disabled until he is free
		// again.
		LevelScene.Click();
		Assert.True(LevelScene.Bar.buttonsAreDisable);
		Assert.False(LevelScene.William.Available);
		Assert.Equal(rest, fxOut.transform.position);
		// The effects' animation events are sent by hand, so each one can be checked in order. The
		// out effect, left at the rest point, hides William's mesh.
		fxOut.SendMessage("HideWilliamEvent");
		Assert.False(skin.enabled);
		Engine.Run(0.6f);
		// Within 0.6 s William and the in effect stand on Block. The lay effect does not exist
		// until ShowWilliamEvent.
		Assert.Equal(Block, LevelScene.William.transform.position);
		Assert.Equal(Block, fxIn.transform.position);
		Assert.Null(Object.FindObjectOfType(typeof(RALSAVO_WilliamLayFX)));
		fxIn.SendMessage("ShowWilliamEvent");
		Engine.Step();
		Assert.True(skin.enabled);
		Assert.NotNull(Object.FindObjectOfType(typeof(RALSAVO_WilliamLayFX)));
		Assert.Empty(Object.FindObjectsOfType(typeof(RALSAVO_CompanionBuildFX)));
		// ActivateQueuedCompanionEvent on the lay effect is what starts building the queued
		// companion.
		LevelScene.AnimationEvent<RALSAVO_WilliamLayFX>("ActivateQueuedCompanionEvent");
		Engine.Step();
		Assert.Single(Object.FindObjectsOfType(typeof(RALSAVO_CompanionBuildFX)));

		// The buttons are still disabled 1.4 s later and are enabled again one step after William
		// becomes available.
		Engine.Run(1.4f);
		Assert.True(LevelScene.Bar.buttonsAreDisable);
		RunUntil(() => LevelScene.William.Available, 0.2f);
		Engine.Step();
		Assert.False(LevelScene.Bar.buttonsAreDisable);
		Engine.Run(1.5f);
		Assert.Equal(rest, LevelScene.William.transform.position);
	}
}
