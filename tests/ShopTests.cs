/*
 * Drives the map's shop in a scripted engine run. Each test builds a map scene with buy buttons,
 * prepares the shared profile, opens the shop by clicking the map's shop button, then uses
 * buttons, keys and pointer moves, and checks the profile, button states, dialog text and
 * overlays. Profile must run before Open, because opening reads the shop point and levels. Open
 * and ClosedAndBackOnTheMap frame a visit: the first asserts the shop launched, and the second
 * waits for it to close and checks that every map-side effect was undone. The last test starts a
 * level scene instead and checks the in-level upgrade overlay.
 */
using UnityEngine;
using Xunit;

/// <summary>The shop's jobs: opening, buying a companion level or a spell, its buttons' states, leaving, its overlays.</summary>
public class ShopTests : GameTest
{
	/// <summary>
	/// Returns the manager's own profile object, not a copy, because the tests change its arrays
	/// after this call and expect the shop to read those changes when it opens. Sets the three
	/// tutorial flags, the shop point and level 1's accessible state.
	/// </summary>
	private static RALSAVO_GameProfile Profile(bool shopPoint_)
	{
		RALSAVO_GameProfile p = CYREVIO_Mgr.Profile;
		p.Map1TutoPlayed = p.Map2TutoPlayed = p.ShopTutoPlayed = true;
		p.ShopPoint = shopPoint_;
		p.SetLevelState(LevelType.Level, 1, LevelState.Accessible);
		return p;
	}

	/// <summary>Enters the map, then clicks its shop button.</summary>
	private static void Open(MapScene map_)
	{
		// The pointer is put at (640, 100) before the 1.2 s run that lets the map scene settle;
		// only after that is the shop button activated.
		Engine.MousePosition = new Vector3(640, 100, 0);
		Engine.Run(1.2f);
		map_.ShopButton.GetComponentInChildren<UIButton>().ActivateManually();
		Engine.Run(0.5f);
		// Every later step assumes the shop is launched, so a failed open stops the test here
		// rather than at a confusing later assertion.
		Assert.True(map_.Shop.Launched);
	}

	/// <summary>
	/// Shared exit check: the shop panel hidden, the map's shop button back, the grayscale effect
	/// off, camera and menu pause released, and the map music back on the music source.
	/// </summary>
	private static void ClosedAndBackOnTheMap(MapScene map_)
	{
		// Closing is animated, so this polls for up to 6 s instead of asserting at once.
		RunUntil(() => !map_.Shop.Launched, 6f);
		Assert.False(map_.ShopPanel.active);
		Assert.True(map_.ShopButton.active);
		Assert.False(map_.ShopCamera.GetComponent<GrayscaleEffect>().enabled);
		Assert.False(CYREVIO_CameraTD.Instance.PauseActive);
		Assert.False(RALSAVO_MenuPause.Instance.DisableState);
		Assert.Equal("Music1", MusicTrack().clip.name);
	}

	[Fact]
	public void BuyingACompanionLevelAsksYesRaisesItSpendsTheShopPointThenGreysAndClosesTheShop()
	{
		MapScene map = new MapScene();
		RALSAVO_UIStateToggleBtn toggle = map.BuyButton<RALSAVO_BuyCompanion>("Shooter3", Vector3.zero, "_companion", TypeOfCompanion.Shooter, "_lvl", 3)
			.GetComponent<RALSAVO_UIStateToggleBtn>();
		RALSAVO_GameProfile p = Profile(true);
		// All entries are 3 except one at 2, so once the buy brings Shooter to 3 the assertions
		// expect the all-upgrades achievement to be unlocked.
		p.CompanionsLvl = new int[] { 3, 2, 3, 3, 3, 3, 3, 3, 3, 3 };
		Open(map);
		// With a shop point, the shop opens with this greeting in its box; Return dismisses it
		// before any button is used.
		Assert.Equal("You have a shop point: choose one upgrade or one spell.", map.ShopBox._spriteText.Text);
		Tap(KeyCode.Return);
		Assert.True(toggle.controlIsEnabled);

		toggle.ActivateManually();
		Engine.Run(0.5f);
		Assert.Equal("Buy this upgrade?", map.ShopBox._spriteText.Text);
		// The Yes button applies the purchase at once, without an engine step: the level, the
		// spent point and the achievement are checked right after it.
		map.ShopBox._buttonYes.ActivateManually();
		Assert.Equal(3, p.CompanionsLvl[(int)TypeOfCompanion.Shooter]);
		Assert.False(p.ShopPoint);
		Assert.True(CYREVIO_Mgr.Challenge.GetAchievement("UNLOCK_ALL_UPGRADES"));

		// After the buy, an info box about upgrades appears in the big dialog; it must be
		// dismissed with Return before the shop closes.
		RunUntil(() => Text("DialogBoxBig", "Text").Text == "Upgrades apply to the companions you build from now on.", 2f);
		Engine.Run(0.5f);
		Tap(KeyCode.Return);
		Engine.Run(1f);
		// Once the point is spent the shop camera turns grey while it closes, and
		// ClosedAndBackOnTheMap then expects that effect to be off.
		Assert.True(map.ShopCamera.GetComponent<GrayscaleEffect>().enabled);
		ClosedAndBackOnTheMap(map);
		// ShopInfoUpgrade records that the upgrade info box was shown.
		Assert.True(p.ShopInfoUpgrade);
		// The bought button ends in the "Bought" state and can no longer be pressed.
		Assert.Equal("Bought", toggle.StateName);
		Assert.False(toggle.controlIsEnabled);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void WithoutAShopPointTheShopOpensGreyedWithItsButtonsOffAndIsLeftByEscapeOrItsExitButton(bool escape_)
	{
		MapScene map = new MapScene();
		RALSAVO_UIStateToggleBtn toggle = map.BuyButton<RALSAVO_BuyCompanion>("Shooter2", Vector3.zero, "_companion", TypeOfCompanion.Shooter, "_lvl", 2)
			.GetComponent<RALSAVO_UIStateToggleBtn>();
		// The exit button is built by hand: its UIButton calls Exit on a RALSAVO_BuyExit component
		// on the same object.
		GameObject exit = MapScene.Add<UIButton>(map.ShopPanel, "Exit").gameObject;
		exit.GetComponent<UIButton>().scriptWithMethodToInvoke = exit.AddComponent<RALSAVO_BuyExit>();
		exit.GetComponent<UIButton>().methodToInvoke = "Exit";
		// No shop point, and Shooter at level 1, so the level-2 button would be buyable if a point
		// were available.
		RALSAVO_GameProfile p = Profile(false);
		p.CompanionsLvl[(int)TypeOfCompanion.Shooter] = 1;
		Open(map);

		// Without a point the shop opens in its inactive mode: fully grey (effect amount 1), its
		// buy button disabled, its exit visible and its box text empty.
		Assert.True(map.Shop.LaunchedInactive);
		Assert.True(map.ShopCamera.GetComponent<GrayscaleEffect>().enabled);
		Assert.Equal(1f, map.ShopCamera.GetComponent<GrayscaleEffect>().effectAmount);
		Assert.False(toggle.controlIsEnabled);
		Assert.True(exit.active);
		Assert.Equal("", map.ShopBox._spriteText.Text);

		// Runs once with Escape and once with the exit button; both must give the same closed
		// state.
		if (escape_) Tap(KeyCode.Escape); else exit.GetComponent<UIButton>().ActivateManually();
		ClosedAndBackOnTheMap(map);
		// Leaving the shop changes no level.
		Assert.Equal(1, p.CompanionsLvl[(int)TypeOfCompanion.Shooter]);
	}

	[Fact]
	public void BuyingASpellAsksAndNoKeepsItToBuyWhileYesEnablesItAndClosesTheShop()
	{
		MapScene map = new MapScene();
		// The spell link sprite stays hidden until the spell is bought.
		SimpleSprite link = MapScene.Add<SimpleSprite>(map.ShopPanel, "FlashLink");
		RALSAVO_UIStateToggleBtn toggle = map.BuyButton<RALSAVO_BuySpell>("Flash", Vector3.zero, "_spell", TypeOfSpell.Flash, "_spellLink", link)
			.GetComponent<RALSAVO_UIStateToggleBtn>();
		RALSAVO_GameProfile p = Profile(true);
		// Only one entry is false, so enabling Flash is what the all-spells achievement assertion
		// after Yes depends on.
		p.SpellsEnabled = new bool[] { true, true, true, true, true, true, true, false, true, true };
		Open(map);
		Tap(KeyCode.Return);
		Assert.True(link.IsHidden());

		toggle.ActivateManually();
		Engine.Run(0.5f);
		Assert.Equal("Buy this spell?", map.ShopBox._spriteText.Text);
		// While the confirmation box is open, the shop reports its dialog as enabled.
		Assert.True(map.Shop.DialogBoxEnabled);
		// No cancels: the button stays "ToBuy", the spell stays off and no achievement is granted.
		map.ShopBox._buttonNo.ActivateManually();
		Assert.Equal("ToBuy", toggle.StateName);
		Assert.False(p.SpellsEnabled[(int)TypeOfSpell.Flash]);
		Assert.False(CYREVIO_Mgr.Challenge.GetAchievement("UNLOCK_ALL_SPELLS"));
		// This half-second gap lets the closed dialog finish before the button is activated a
		// second time.
		Engine.Run(0.5f);

		toggle.ActivateManually();
		Engine.Run(0.5f);
		map.ShopBox._buttonYes.ActivateManually();
		Assert.True(p.SpellsEnabled[(int)TypeOfSpell.Flash]);
		Assert.False(p.ShopPoint);
		// Buying the spell shows its link sprite.
		Assert.False(link.IsHidden());
		Assert.True(CYREVIO_Mgr.Challenge.GetAchievement("UNLOCK_ALL_SPELLS"));
		ClosedAndBackOnTheMap(map);
		Assert.Equal("Bought", toggle.StateName);
	}

	[Fact]
	public void OnOpeningEachButtonTakesItsStateFromTheProfile()
	{
		MapScene map = new MapScene();
		// The link objects stand for a button's bought and to-buy markers; the test reads only
		// their active flags.
		GameObject bought = new GameObject("LinkBought"), toBuy = new GameObject("LinkToBuy");
		GameObject bought3 = new GameObject("LinkBought3"), toBuy3 = new GameObject("LinkToBuy3");
		RALSAVO_UIStateToggleBtn notOwned = map.BuyButton<RALSAVO_BuyCompanion>("Collector2", Vector3.zero, "_companion", TypeOfCompanion.Collecteur, "_lvl", 2)
			.GetComponent<RALSAVO_UIStateToggleBtn>();
		RALSAVO_UIStateToggleBtn shooter2 = map.BuyButton<RALSAVO_BuyCompanion>("Shooter2", Vector3.zero, "_companion", TypeOfCompanion.Shooter, "_lvl", 2,
			"_linkBought", bought, "_linkToBuy", toBuy).GetComponent<RALSAVO_UIStateToggleBtn>();
		RALSAVO_UIStateToggleBtn shooter3 = map.BuyButton<RALSAVO_BuyCompanion>("Shooter3", Vector3.zero, "_companion", TypeOfCompanion.Shooter, "_lvl", 3,
			"_linkBought", bought3, "_linkToBuy", toBuy3).GetComponent<RALSAVO_UIStateToggleBtn>();
		RALSAVO_UIStateToggleBtn projector3 = map.BuyButton<RALSAVO_BuyCompanion>("Projector3", Vector3.zero, "_companion", TypeOfCompanion.Projecteur, "_lvl", 3)
			.GetComponent<RALSAVO_UIStateToggleBtn>();
		RALSAVO_UIStateToggleBtn flash = map.BuyButton<RALSAVO_BuySpell>("Flash", Vector3.zero, "_spell", TypeOfSpell.Flash, "_spellLink",
			MapScene.Add<SimpleSprite>(map.ShopPanel, "FlashLink")).GetComponent<RALSAVO_UIStateToggleBtn>();
		UISlider slider = MapScene.Add<UISlider>(map.ShopPanel, "Slider");
		slider.gameObject.AddComponent<RALSAVO_BuySlider>();
		GameObject exit = MapScene.Add<RALSAVO_BuyExit>(map.ShopPanel, "Exit").gameObject;
		RALSAVO_GameProfile p = Profile(true);
		// The button states asserted below are read from these entries: a companion at level 0
		// gets a disabled button, one at level 2 gets a Bought level-2 and a ToBuy level-3 button,
		// and one at level 1 gets an Unbuyable level-3 button.
		p.CompanionsLvl = new int[] { 0, 2, 1, 0, 0, 0, 0, 0, 0, 0 };
		p.SpellsEnabled[(int)TypeOfSpell.Flash] = true;
		// The map scene is run first so the slider exists and is live; 0.7 is then set so the test
		// can see opening reset it to 0.
		Engine.Run(1.2f);
		slider.Value = 0.7f;
		Open(map);

		Assert.False(notOwned.controlIsEnabled);
		Assert.Equal("Bought", shooter2.StateName);
		Assert.False(shooter2.controlIsEnabled);
		// For an owned level, both link markers are shown, while those of the level-3 button stay
		// hidden.
		Assert.True(bought.active);
		Assert.True(toBuy.active);
		Assert.Equal("ToBuy", shooter3.StateName);
		Assert.True(shooter3.controlIsEnabled);
		Assert.Equal("Unbuyable", projector3.StateName);
		Assert.False(projector3.controlIsEnabled);
		Assert.Equal("Bought", flash.StateName);
		Assert.False(flash.controlIsEnabled);
		Assert.Equal(0f, slider.Value);
		// With a shop point the exit object is hidden; compare the no-point test, where it is
		// shown.
		Assert.False(exit.active);
		Assert.False(bought3.active);
		Assert.False(toBuy3.active);
	}

	/// <summary>
	/// Reads the text of a SpriteText child found by name under a panel.
	/// </summary>
	private static string Label(UIPanel panel_, string name_) { return panel_.transform.Find(name_).GetComponent<SpriteText>().Text; }

	[Fact]
	public void HoveringAButtonShowsItsCompanionOrSpellOverlayUntilThePointerLeavesOrADialogOpens()
	{
		MapScene map = new MapScene();
		RALSAVO_BuyCompanion shooter = map.BuyButton<RALSAVO_BuyCompanion>("Shooter3", new Vector3(-2, 1, 0), "_companion", TypeOfCompanion.Shooter, "_lvl", 3);
		RALSAVO_BuySpell flash = map.BuyButton<RALSAVO_BuySpell>("Flash", new Vector3(2, -1, 0), "_spell", TypeOfSpell.Flash, "_spellLink",
			MapScene.Add<SimpleSprite>(map.ShopPanel, "FlashLink"));
		RALSAVO_GameProfile p = Profile(true);
		// Shooter at level 2 makes its level-3 button buyable, which the overlay shows as green
		// "To buy" text.
		p.CompanionsLvl[(int)TypeOfCompanion.Shooter] = 2;
		Open(map);
		Tap(KeyCode.Return);
		Camera gui = map.ShopCamera.camera;

		// The pointer is moved to the button's screen position through the shop camera; a single
		// step is enough to show the overlay.
		Engine.MousePosition = gui.WorldToScreenPoint(shooter.transform.position);
		Engine.Step();
		Assert.True(map.CompanionOverlay.gameObject.active);
		Assert.Equal("Shooter", Label(map.CompanionOverlay, "NameLabel"));
		// The bracketed hex codes are colour tags inside the label text, so the comparison
		// includes them exactly.
		Assert.Equal("[#0A7D00FF]To buy", Label(map.CompanionOverlay, "ColorLabel"));
		Assert.Equal("Life: [#FFD92EFF]30", Label(map.CompanionOverlay, "LifeLabel"));
		Assert.Equal("Light damage: [#FFD92EFF]3", Label(map.CompanionOverlay, "Param1Label"));
		Assert.Equal("Interval: [#FFD92EFF]1 sec", Label(map.CompanionOverlay, "Param2Label"));
		Assert.Equal("", Label(map.CompanionOverlay, "Param3Label"));
		// A level-3 button shows the level-3 star in the overlay.
		Assert.False(map.CompanionOverlay.transform.Find("Level3Star").GetComponent<SimpleSprite>().IsHidden());

		// Moving to the spell button swaps overlays: the companion overlay hides and the spell
		// overlay shows that spell's cost and cooldown.
		Engine.MousePosition = gui.WorldToScreenPoint(flash.transform.position);
		Engine.Run(0.5f);
		Assert.False(map.CompanionOverlay.gameObject.active);
		Assert.True(map.SpellOverlay.gameObject.active);
		Assert.Equal("Flash", Label(map.SpellOverlay, "NameLabel"));
		// Only the start of the cost label is fixed, so whatever follows the number is not
		// checked.
		Assert.StartsWith("Cost : [#FFD92EFF]10 ", Label(map.SpellOverlay, "CostLabel"));
		Assert.Equal("Cooldown : [#FFD92EFF]20 sec", Label(map.SpellOverlay, "CooldownLabel"));

		// Opening the buy dialog hides the spell overlay, and hovering another button while it is
		// open shows no overlay.
		flash.GetComponent<RALSAVO_UIStateToggleBtn>().ActivateManually();
		Engine.Run(0.5f);
		Assert.False(map.SpellOverlay.gameObject.active);
		Engine.MousePosition = gui.WorldToScreenPoint(shooter.transform.position);
		Engine.Run(0.5f);
		Assert.False(map.CompanionOverlay.gameObject.active);
	}

	[Fact]
	public void InALevelHoveringTheUpgradeButtonOfASelectedCompanionShowsItsNextLevel()
	{
		RALSAVO_UpgradeOverlayTrigger trigger = null;
		GameObject button = null;
		LevelScene.Start(new LevelScene.Options
		{
			Light = 1000,
			BeforeWake = () =>
			{
				// Three-level tables for the Shooter prefab, set before the scene wakes so the
				// placed companion uses them.
				Program.Set(LevelScene.CompanionPrefabs[(int)TypeOfCompanion.Shooter].GetComponent<RALSAVO_Shooter>(), "_directLightDamageByLevel", new int[] { 1, 2, 3 });
				Program.Set(LevelScene.CompanionPrefabs[(int)TypeOfCompanion.Shooter].GetComponent<RALSAVO_Shooter>(), "_shootTimeByLevel", new float[] { 1.5f, 1.25f, 1f });
				GameObject overlay = LevelScene.Panel.UpgradeOverlay.gameObject;
				// The overlay gets bare SpriteText labels under the names the trigger writes to,
				// so their texts can be read back.
				foreach (string label in new[] { "NameLabel", "LifeLabel", "Param1Label", "Param2Label", "Param3Label" }) LevelScene.Obj(label, overlay, typeof(SpriteText));
				button = LevelScene.Panel.transform.Find("Panel/Upgrade").gameObject;
				// The upgrade button gets a collider on the GUI layer and a place in front of the
				// UI camera, so the pointer set over it can hit it.
				button.layer = LevelScene.Layer("GUI");
				button.AddComponent<BoxCollider>();
				button.transform.localPosition = new Vector3(0f, 0f, 5f);
				trigger = button.AddComponent<RALSAVO_UpgradeOverlayTrigger>();
				Program.Set(trigger, "_panel", LevelScene.Panel.UpgradeOverlay);
				Program.Set(trigger, "_level3StarEmpty", LevelScene.Obj("StarEmpty", overlay, typeof(SimpleSprite)).GetComponent<SimpleSprite>());
				Program.Set(trigger, "_level3StarFilled", LevelScene.Obj("StarFilled", overlay, typeof(SimpleSprite)).GetComponent<SimpleSprite>());
			}
		});
		Vector3 at = LevelScene.MemoryPosition + new Vector3(4f, 0f, 0f);
		RALSAVO_BasicCompanion shooter = LevelScene.Place(TypeOfCompanion.Shooter, LevelScene.MemoryPosition + new Vector3(4f, 0f, 0f));
		// The trigger describes the companion selected in the panel, so the Shooter is selected
		// before the pointer moves.
		LevelScene.Panel.Select(shooter);
		Engine.Run(1f);
		Vector3 screen = LevelScene.UICamera.camera.WorldToScreenPoint(button.transform.position);
		// The screen point keeps x and y only; its depth is set to 0 for the mouse position.
		Engine.MousePosition = new Vector3(screen.x, screen.y, 0f);
		Engine.Run(0.2f);

		Transform overlayPanel = LevelScene.Panel.UpgradeOverlay.transform;
		Assert.Equal("Shooter", overlayPanel.Find("NameLabel").GetComponent<SpriteText>().Text);
		Assert.Equal("Life: [#FFD92EFF]20", overlayPanel.Find("LifeLabel").GetComponent<SpriteText>().Text);
		// The overlay shows the next level: the second entries of the two tables, 2 damage and
		// 1.25 s.
		Assert.Equal("Light damage: [#FFD92EFF]2", overlayPanel.Find("Param1Label").GetComponent<SpriteText>().Text);
		Assert.Equal("Interval: [#FFD92EFF]1.25 sec", overlayPanel.Find("Param2Label").GetComponent<SpriteText>().Text);
		// For this level, the empty star is shown and the filled one is hidden.
		Assert.False(overlayPanel.Find("StarEmpty").GetComponent<SimpleSprite>().IsHidden());
		Assert.True(overlayPanel.Find("StarFilled").GetComponent<SimpleSprite>().IsHidden());
	}
}
