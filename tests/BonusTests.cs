/*
 * Each test builds a level scene through UnitScene.Start and sets private fields on bonus
 * components, cards and prefabs with Program.Set inside its setup callback. It then moves the game
 * forward with Engine.Step, Engine.Run and RunUntil, and checks the level manager, the profile and
 * the components. NoWaves is passed to every test, so enemies come only from Spawn or from the
 * cards.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The bonus levels' jobs: Economy, Gobbler and Surprise with their timer, the surprise cards, the packs of a first win.</summary>
public class BonusTests : GameTest
{
	/// <summary>
	/// Both companions that are not placed near the memory stand here; shadows are spawned 2 or 10
	/// units further along z.
	/// </summary>
	private static readonly Vector3 Spot = new Vector3(10f, 0f, 22f);
	/// <summary>
	/// The only wave starts at 1000 s, far past the longest wait in any test (about 50 s in the
	/// Gobbler win), so no wave shadow ever appears.
	/// </summary>
	private static readonly LevelScene.Options NoWaves = new LevelScene.Options { Light = 2000, Energy = 100, MemoryLife = 20, Waves = new[] { new LevelScene.Wave { StartTime = 1000f } } };

	/// <summary>
	/// The pointer goes one unit above the companion and one frame passes with it there before the
	/// click; then half a second is run so the click's effect has taken place before the caller
	/// checks.
	/// </summary>
	private static void Click(RALSAVO_BasicCompanion companion_)
	{
		LevelScene.Point(companion_.transform.position + Vector3.up);
		Engine.Step();
		LevelScene.Click();
		Engine.Run(0.5f);
	}

	[Fact]
	public void EconomyLetsOneClickedCompanionShineAtATimeAndEndsWithItsTimer()
	{
		UnitScene.Start(NoWaves, () =>
		{
			// The setup turns off the light of companion prefab 1, and the test then expects both
			// shooters to start with their light off.
			UnitScene.Bonus<RALSAVO_LevelBonusEconomy>(30f);
			Program.Set(LevelScene.CompanionPrefabs[1].GetComponent<RALSAVO_BasicCompanion>(), "_initialLightoff", true);
		});
		Assert.False(LevelScene.Manager.FogEnable);
		RALSAVO_BasicCompanion a = UnitScene.Companion<RALSAVO_BasicCompanion>(TypeOfCompanion.Shooter, LevelScene.MemoryPosition + new Vector3(-6f, 0f, 4f));
		RALSAVO_BasicCompanion b = UnitScene.Companion<RALSAVO_BasicCompanion>(TypeOfCompanion.Shooter, LevelScene.MemoryPosition + new Vector3(6f, 0f, 4f));
		Assert.True(a.Lightoff && b.Lightoff);

		Click(a);
		Assert.False(a.Lightoff);
		// Clicking b puts a's light back off, which shows that only one clicked companion shines
		// at a time.
		Click(b);
		Assert.False(b.Lightoff);
		Assert.True(a.Lightoff);

		SpriteText counter = LevelScene.Panels["_timerPanel"].transform.Find("Counter").GetComponent<SpriteText>();
		// The bonus timer is 30 s: the counter must read 9 while the level is still running, and
		// the level must end as a win within 12 s after that.
		RunUntil(() => counter.Text == "9", 25f);
		Assert.False(LevelScene.Manager.Ended);
		RunUntil(() => LevelScene.Manager.Ended, 12f);
		Assert.True(LevelScene.Manager.Winner);
	}

	[Fact]
	public void GobblerBonusWonByEatingGrantsItsPacksOnTheFirstWinFromTheMap()
	{
		UnitScene.Start(NoWaves, () =>
		{
			RALSAVO_LevelBonusGobbler bonus = UnitScene.Bonus<RALSAVO_LevelBonusGobbler>(60f);
			// One eaten shadow is enough to win, and packs 3 and 5 are the reward; pack 4 is
			// checked later to show that nothing else is granted.
			Program.Set(bonus, "_shadowNbToEat", 1);
			Program.Set(bonus, "_bonusPacksToWin", new List<int> { 3, 5 });
			Program.Set(LevelScene.Manager, "_lightDamage", 0);
		});
		RALSAVO_GameProfile profile = CYREVIO_Mgr.Profile;
		// This marks the level as entered from the map, with bonus level 1 only Accessible, which
		// is the first-win case that grants the packs and sets JustWon.
		profile.ComingFromMap = true;
		profile.CurrentLevelType = LevelType.Bonus;
		profile.SetLevelState(LevelType.Bonus, 1, LevelState.Accessible);

		UnitScene.Companion<RALSAVO_Gobbler>(TypeOfCompanion.Bouffe_Tout, Spot);
		UnitScene.ShadowType<RALSAVO_GiantShadow>(TypeOfShadow.Giant, 100);
		UnitScene.Spawn<RALSAVO_GiantShadow>(TypeOfShadow.Giant, Spot + new Vector3(0f, 0f, 2f));
		RunUntil(() => LevelScene.Manager.Ended, 10f);
		Assert.True(LevelScene.Manager.Winner);
		// The packs are checked only once the Map level has been requested, which happens up to 40
		// s after the win.
		RunUntil(() => Engine.LevelRequests.Contains("Map"), 40f);
		Assert.True(profile.BonusPackEnabled(3) && profile.BonusPackEnabled(5));
		Assert.False(profile.BonusPackEnabled(4));
		Assert.Equal(LevelState.JustWon, profile.GetLevelState(LevelType.Bonus, 1));
	}

	[Fact]
	public void GobblerBonusIsLostWhenTheTimerEndsFirst()
	{
		// The timer is 3 s and there is no shadow to eat, so the level must end within 5 s and be
		// lost.
		UnitScene.Start(NoWaves, () => UnitScene.Bonus<RALSAVO_LevelBonusGobbler>(3f));
		RunUntil(() => LevelScene.Manager.Ended, 5f);
		Assert.False(LevelScene.Manager.Winner);
	}

	[Fact]
	public void SurpriseDealsTwoOpenCardsAndASecretOneAndPlaysTheCardItsKeyPicks()
	{
		// This array carries the two open spell cards out of the setup callback to the test body.
		RALSAVO_SurpriseCard[] open = new RALSAVO_SurpriseCard[2];
		UnitScene.Start(NoWaves, () =>
		{
			GameObject bonusCards, malusCards;
			UnitScene.Surprise(60f, out bonusCards, out malusCards);
			UnitScene.Spells();
			open[0] = UnitScene.Card<RALSAVO_SurpriseCardSpell>(bonusCards);
			open[1] = UnitScene.Card<RALSAVO_SurpriseCardSpell>(bonusCards);
			// Both open cards are Swap, and Swap is enabled in the profile below, so either card
			// can be played.
			foreach (RALSAVO_SurpriseCard card in open) Program.Set(card, "_type", TypeOfSpell.Swap);
			Program.Set(UnitScene.Card<RALSAVO_SurpriseCardCompanion>(bonusCards), "_level", 2);
			Program.Set(UnitScene.Card<RALSAVO_SurpriseCardCompanion>(bonusCards), "_level", 3);
			UnitScene.Card<RALSAVO_SurpriseCardIntoxication>(malusCards);
			RALSAVO_GameProfile profile = UnitScene.Profile();
			profile._spellsEnabled[(int)TypeOfSpell.Swap] = true;
			profile._companionsLvl[(int)TypeOfCompanion.Collector] = 1;
		});
		int light = LevelScene.Manager.LightResources;
		RunUntil(() => open[0].transform.parent.name == "Holder" && open[0].GetComponent<UIStateToggleBtn>().controlIsEnabled, 3f);
		Assert.Equal("Holder", open[1].transform.parent.name);

		// Typing Companion1 picks a card. Within 1.1 s the open card's button is disabled, after
		// 2.6 s more the light has risen by 60 and the energy (100 in NoWaves) is 90, and within 4
		// s the button is enabled again.
		Program.Type("Companion1");
		Engine.Run(1.1f);
		Assert.False(open[0].GetComponent<UIStateToggleBtn>().controlIsEnabled);
		Engine.Run(2.6f);
		Assert.Equal(light + 60, LevelScene.Manager.LightResources);
		Assert.Equal(90, LevelScene.Manager.Energy);
		RunUntil(() => open[0].GetComponent<UIStateToggleBtn>().controlIsEnabled, 4f);
	}

	[Fact]
	public void EachSurpriseCardActsOnTheCompanionsOrTheShadows()
	{
		UnitScene.Start(NoWaves, () =>
		{
			GameObject bonusCards, malusCards;
			UnitScene.Surprise(100f, out bonusCards, out malusCards);
			UnitScene.Spells();
			Program.Set(UnitScene.Card<RALSAVO_SurpriseCardSpell>(bonusCards), "_type", TypeOfSpell.Swap);
			Program.Set(UnitScene.Card<RALSAVO_SurpriseCardSpell>(bonusCards), "_type", TypeOfSpell.Swap);
			foreach (int level in new[] { 2, 3 })
			{
				RALSAVO_SurpriseCardCompanion card = UnitScene.Card<RALSAVO_SurpriseCardCompanion>(bonusCards);
				Program.Set(card, "_level", level);
				Program.Set(card, "_type", TypeOfCompanion.Shooter);
			}
			// The malus cards use an acceleration factor of 1.5, intoxication damage of 7 and
			// electrocution damage of 11; the assertions below are derived from these values.
			Program.Set(UnitScene.Card<RALSAVO_SurpriseCardAcceleration>(malusCards), "_accelerateCoeff", 1.5f);
			Program.Set(UnitScene.Card<RALSAVO_SurpriseCardIntoxication>(malusCards), "_damages", 7);
			Program.Set(UnitScene.Card<RALSAVO_SurpriseCardElectrocution>(malusCards), "_damages", 11);
			UnitScene.Card<RALSAVO_SurpriseCardBlizzard>(malusCards);
			// The blizzard can be activated without its timer and freezes after 1 s; with the
			// minimum and maximum factors both set to 1, the random factor leaves no range.
			GameObject go = LevelScene.Obj("Blizzard", null, typeof(RALSAVO_BlizzardSequencer), typeof(AudioSource), typeof(AudioSource));
			Program.Set(go.GetComponent<RALSAVO_BlizzardSequencer>(), "_activableButNotTimed", true);
			Program.Set(go.GetComponent<RALSAVO_BlizzardSequencer>(), "_freezeDelay", 1f);
			Program.Set(go.GetComponent<RALSAVO_BlizzardSequencer>(), "_randomMinFactor", 1f);
			Program.Set(go.GetComponent<RALSAVO_BlizzardSequencer>(), "_randomMaxFactor", 1f);
			RALSAVO_GameProfile profile = UnitScene.Profile();
			profile._spellsEnabled[(int)TypeOfSpell.Swap] = true;
			profile._companionsLvl[(int)TypeOfCompanion.Shooter] = 1;
		});
		RALSAVO_BasicCompanion companion = UnitScene.Companion<RALSAVO_BasicCompanion>(TypeOfCompanion.Shooter, Spot);
		float range = companion.CorrectedLightRange;
		UnitScene.ShadowType<RALSAVO_GiantShadow>(TypeOfShadow.Giant, 100);
		RALSAVO_BasicShadow shadow = UnitScene.Spawn<RALSAVO_GiantShadow>(TypeOfShadow.Giant, Spot + new Vector3(0f, 0f, 10f));

		Find<RALSAVO_SurpriseCardAcceleration>().ActivateCard();
		Find<RALSAVO_SurpriseCardIntoxication>().ActivateCard();
		Find<RALSAVO_SurpriseCardElectrocution>().ActivateCard();
		Engine.Step();
		// The shadow's normal maximum speed is 2, as the check after 3.1 s shows, so with
		// acceleration it is 2 × 1.5 = 3.
		Assert.Equal(3f, shadow.MaxSpeed, 3);
		// Both damages land at once: 100 − 7 − 11 = 82.
		Assert.Equal(100 - 7 - 11, companion.Life);
		Assert.NotNull(companion.transform.Find("PoisonFX(Clone)"));
		// The light range is halved and the fog smoothing speed is 1 while the effects last; after
		// the 3.1 s run the shadow is back to speed 2 and the smoothing speed is back to 0.2.
		Assert.Equal(range * 0.5f, companion.CorrectedLightRange);
		Assert.Equal(1f, VolumeFogEffect.Instance.FogSmoothingSpeed);
		Engine.Run(3.1f);
		Assert.Equal(2f, shadow.MaxSpeed, 3);
		Assert.Equal(0.2f, VolumeFogEffect.Instance.FogSmoothingSpeed);

		Find<RALSAVO_SurpriseCardBlizzard>().ActivateCard();
		// The 1 s freeze delay set above is the reason 1.1 s is enough for the companion to be
		// frozen.
		Engine.Run(1.1f);
		Assert.True(companion.Frozen);

		((RALSAVO_SurpriseCard)System.Array.Find(Object.FindObjectsOfType(typeof(RALSAVO_SurpriseCardCompanion)), c => ((RALSAVO_SurpriseCardCompanion)c).Level == 2)).ActivateCard();
		// The level-2 companion card locks the bonus until a click on the ground next to the
		// memory, which unlocks it and starts the lay effect.
		Assert.True(((RALSAVO_LevelBonusSurprise)RALSAVO_LevelBonus.Instance).Locked);
		LevelScene.Point(LevelScene.MemoryPosition + new Vector3(4f, 0f, 0f));
		Engine.Step();
		LevelScene.Click();
		Assert.False(((RALSAVO_LevelBonusSurprise)RALSAVO_LevelBonus.Instance).Locked);
		RunUntil(() => Object.FindObjectOfType(typeof(RALSAVO_WilliamLayFX)) != null, 5f);
		// The animation event is fired by hand so that the queued companion is placed.
		LevelScene.AnimationEvent<RALSAVO_WilliamLayFX>("ActivateQueuedCompanionEvent");
		Engine.Step();
		// The new shooter is any shooter except the first companion; the level-2 card yields level
		// 1 and a maximum life of 200.
		RALSAVO_BasicCompanion laid = System.Array.Find((RALSAVO_Shooter[])System.Array.ConvertAll(Object.FindObjectsOfType(typeof(RALSAVO_Shooter)), o => (RALSAVO_Shooter)o), c => c != companion);
		Assert.Equal(1, laid.Level);
		Assert.Equal(200, laid.MaxLife);
	}
}
