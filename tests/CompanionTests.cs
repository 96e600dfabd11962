/*
 * These tests build a level scene, place companions and giant shadows at fixed spots, and run
 * frames. The animation events that the clips would send are fired by hand through
 * UnitScene.Event. After that they check life, armor, speed, tiles, effects and the level
 * manager's counters. Level() turns the level manager's _lightDamage to 0, so any life a shadow
 * loses comes from the companions.
 */
using UnityEngine;
using Xunit;

/// <summary>The companions' jobs, in a level scene: building, upgrading, selling, dying, their states and each type's action.</summary>
public class CompanionTests : GameTest
{
	/// <summary>A spot out of the Memory's light; a shadow 2 units ahead stands in a small light zone.</summary>
	private static readonly Vector3 Spot = new Vector3(10f, 0f, 22f);
	/// <summary>
	/// Spot is (10, 0, 22) and Ahead is (10, 0, 24).
	/// </summary>
	private static readonly Vector3 Ahead = Spot + new Vector3(0f, 0f, 2f);

	/// <summary>A level whose light zones do no damage, so that only the companions' attacks hurt the shadows.</summary>
	private static void Level()
	{
		UnitScene.Start(null, () => Program.Set(LevelScene.Manager, "_lightDamage", 0));
	}

	[Fact]
	public void BuiltCompanionUpgradesThroughItsEffect()
	{
		UnitScene.Start();
		RALSAVO_BasicCompanion c = UnitScene.Companion<RALSAVO_Shooter>(TypeOfCompanion.Shooter, Spot);
		Assert.Equal(100, c.Life);
		Assert.True(c.Active);
		Assert.Contains(c, LevelScene.Manager.CompanionsList);
		Assert.Equal(RALSAVO_GlobalEnums.LIGHT_ZONE_SIZE[(int)CircularZoneSize.Small], c.CorrectedLightRange);

		// Life is lowered first so the upgrade shows that it refills life, from 50 back to 100.
		c.Life = 50;
		c.IncreaseLevel();
		Engine.Step();
		// The upgrade effect exists one frame after IncreaseLevel; it plays while the companion
		// reports Updating.
		RALSAVO_CompanionUpgradeFX fx = Find<RALSAVO_CompanionUpgradeFX>();
		Assert.True(c.Updating);
		UnitScene.Event(fx, "UpgradeCompanionEvent");
		UnitScene.Event(fx, "EndEvent");
		Engine.Step();
		Assert.Equal(1, c.Level);
		Assert.Equal(100, c.Life);
		Assert.Equal(1.2f, c.transform.localScale.x, 3);
		Assert.Equal(1, RALSAVO_LevelData.Instance.UpgradeLvl2[(int)TypeOfCompanion.Shooter]);
		// Comparing with == uses Unity's destroyed-object check, so this passes once the effect
		// has been destroyed.
		Assert.True(fx == null);
	}

	[Fact]
	public void SoldCompanionAndKilledCompanionGoThroughTheirEffectsAndFreeTheirTiles()
	{
		UnitScene.Start();
		RALSAVO_BasicCompanion sold = UnitScene.Companion<RALSAVO_Shooter>(TypeOfCompanion.Shooter, Spot);
		// Placed 8 units along x, so the two companions hold the different tiles checked below.
		RALSAVO_BasicCompanion killed = UnitScene.Companion<RALSAVO_Puncher>(TypeOfCompanion.Frappeur, Spot + new Vector3(8f, 0f, 0f));

		// Selling turns the light off and removes the companion from the list at once; the object
		// itself only goes when the sell effect's event fires.
		sold.OnSelled();
		Engine.Step();
		Assert.True(sold.Lightoff);
		Assert.DoesNotContain(sold, LevelScene.Manager.CompanionsList);
		UnitScene.Event(Find<RALSAVO_CompanionSellFX>(), "SellCompanionEvent");
		Engine.Step();
		Assert.True(sold == null);
		Assert.Equal(TileState.Free, RALSAVO_GridController.Instance.GetTileStateX4(2, 5));
		Assert.Equal(1, LevelScene.Manager.NbSelledCompanions);

		// 150 damage against 100 life kills it; it goes inactive and is counted at once, before
		// the death effect's event destroys it.
		killed.Life -= 150;
		Engine.Step();
		Assert.False(killed.Active);
		Assert.Equal(1, LevelScene.Manager.NbKilledCompanions);
		RALSAVO_CompanionDeathFX death = Find<RALSAVO_CompanionDeathFX>();
		UnitScene.Event(death, "KillCompanionEvent");
		Engine.Step();
		Assert.True(killed == null);
		// The death effect outlives the companion it removed.
		Assert.True(death != null);
		Assert.Equal(TileState.Free, RALSAVO_GridController.Instance.GetTileStateX4(4, 5));
	}

	[Fact]
	public void StunCareAndLightPenaltyEndOnTimeAndProtectionEndsThemAtOnce()
	{
		UnitScene.Start();
		RALSAVO_BasicCompanion c = UnitScene.Companion<RALSAVO_Projector>(TypeOfCompanion.Projecteur, Spot);
		float range = c.CorrectedLightRange;

		c.Stun(2f);
		c.ReduceLightZoneBriefly(2f, 0.5f, true);
		c.Life = 30;
		// Two Care calls from 30 life still end at 100, so care stops at full life.
		c.Care(100, false);
		c.Care(0.1f, false);
		Engine.Step();
		Assert.True(c.Stuned);
		Assert.False(c.Active);
		Assert.Equal(range * 0.5f, c.CorrectedLightRange);
		Assert.True(c.LightPenalized);
		Assert.Equal(100, c.Life);
		// Both 2-second timers have run out after 2.1 s, so activity and the full light range come
		// back.
		Engine.Run(2.1f);
		Assert.True(c.Active);
		Assert.Equal(range, c.CorrectedLightRange);

		c.Stun(5f);
		c.ReduceLightZoneBriefly(5f, 0.5f, true);
		// Protect ends the stun and the light penalty at once, before any frame runs.
		c.Protect(null);
		Assert.False(c.Stuned);
		Assert.True(c.Protected);
		Assert.Equal(range, c.CorrectedLightRange);
		Engine.Step();
		Assert.True(c.Active);
	}

	[Fact]
	public void CollectorCreditsItsRateOnItsCollectEventAndShowsPlusN()
	{
		UnitScene.Start();
		int light = LevelScene.Manager.LightResources;
		RALSAVO_Collector collector = UnitScene.Companion<RALSAVO_Collector>(TypeOfCompanion.Collector, Spot);
		RunUntil(() => collector.animation.IsPlaying("collect_new"), 2f);
		// The credit arrives only with IncResourcesEvent, not with the clip alone: light goes up
		// by 1 and the counter reads "+ 1".
		UnitScene.Event(collector, "IncResourcesEvent");
		Engine.Step();
		Assert.Equal(light + 1, LevelScene.Manager.LightResources);
		Assert.Equal("+ 1", GameObject.Find("Counter(Clone)").GetComponent<SpriteText>().Text);
		Assert.True(collector.animation.IsPlaying("idle"));
	}

	[Fact]
	public void DocSendsABubbleThatHealsTheMostWoundedCompanionNearby()
	{
		UnitScene.Start();
		RALSAVO_Doc doc = UnitScene.Companion<RALSAVO_Doc>(TypeOfCompanion.Doc, Spot);
		RALSAVO_BasicCompanion patient = UnitScene.Companion<RALSAVO_Shooter>(TypeOfCompanion.Shooter, Spot + new Vector3(0f, 0f, 2.5f));
		patient.Life = 40;
		RunUntil(() => doc.animation.IsPlaying("custom_care"), 6f);
		UnitScene.Event(doc, "LaunchBubble");
		// Launching the bubble reserves 20 care on the patient; one second later it has landed, 40
		// + 20 = 60, and the reservation is back to 0.
		Assert.Equal(20, patient.CaringInProgress);
		Engine.Run(1f);
		Assert.Equal(60, patient.Life);
		Assert.Equal(0, patient.CaringInProgress);
	}

	[Fact]
	public void GobblerCatchesAShadowWithItsTongueEatsItAndChews()
	{
		Level();
		RALSAVO_Gobbler gobbler = UnitScene.Companion<RALSAVO_Gobbler>(TypeOfCompanion.Bouffe_Tout, Spot);
		RALSAVO_BasicShadow shadow = UnitScene.Giant(Ahead);
		// The shadow goes inactive when the tongue catches it, and it is destroyed before the
		// chewing starts.
		RunUntil(() => !shadow.Active, 3f);
		Assert.True(gobbler.animation.IsPlaying("openM"));
		RunUntil(() => shadow == null, 3f);
		RunUntil(() => gobbler.animation.IsPlaying("chewM"), 2f);
		Assert.Equal(1, LevelScene.Manager.NbKilledShadows);

		// Killed while its tongue pulls a prey in, it kills the prey too, also when it goes at once (no death effect).
		RALSAVO_BasicShadow prey = UnitScene.Giant(Ahead);
		RunUntil(() => !prey.gameObject.active, 13f);
		// Without a death effect prefab, the gobbler dies at once, and the prey it holds must
		// still die within a second.
		Program.Set(gobbler, "_deathFXPrefab", null);
		gobbler.Life -= 1000;
		RunUntil(() => prey == null, 1f);
	}

	[Fact]
	public void MoleDigsToItsNewTileFreesTheOldOneAndPopsSouls()
	{
		UnitScene.Start();
		RALSAVO_Mole mole = UnitScene.Companion<RALSAVO_Mole>(TypeOfCompanion.Taupe, Spot);
		Vector3 to = Spot + new Vector3(8f, 0f, 0f);
		mole.Dig(to);
		Assert.False(mole.DiggingAvailable);
		// The mole stays on its old tile for 9 s and arrives within the next 2 s.
		Engine.Run(9f);
		Assert.Equal(Spot, mole.transform.position);
		Engine.Run(2f);
		Assert.Equal(to, mole.transform.position);
		Assert.True(mole.Active);
		Assert.Equal(TileState.Free, RALSAVO_GridController.Instance.GetTileStateX4(2, 5));
		// Digging leaves two Soul(Clone) rigid bodies in the scene.
		Assert.Equal(2, System.Array.FindAll(Object.FindObjectsOfType(typeof(Rigidbody)), b => b.name == "Soul(Clone)").Length);
	}

	[Fact]
	public void ProjectorBeamBurnsItsTargetAtItsDamagePerSecond()
	{
		Level();
		RALSAVO_Projector projector = UnitScene.Companion<RALSAVO_Projector>(TypeOfCompanion.Projecteur, Spot);
		RALSAVO_BasicShadow shadow = UnitScene.Giant(Ahead);
		Engine.Run(3f);
		// Three seconds of beam take between 10 and 15 life from the shadow's 100.
		Assert.InRange(shadow.Life, 100 - 15, 100 - 10);
		Assert.True(projector.GetComponentInChildren<Projector>().enabled);
	}

	[Fact]
	public void PulsorPunchesTheShadowsInItsLightWithLightAndPhysicalDamageThenRecharges()
	{
		Level();
		RALSAVO_Pulsor pulsor = UnitScene.Companion<RALSAVO_Pulsor>(TypeOfCompanion.Pulsor, Spot);
		RALSAVO_BasicShadow shadow = UnitScene.Giant(Ahead, 20);
		RunUntil(() => pulsor.animation.IsPlaying("punch_impact"), 3f);
		UnitScene.Event(pulsor, "PunchAnimationEvent");
		// One punch takes 4 life (100 to 96) and also takes armor.
		Assert.Equal(96, shadow.Life);
		Assert.Equal(14, shadow.Armor);
		// After the punch it recharges and punches again, within 4 s.
		RunUntil(() => pulsor.animation.IsPlaying("load_lvl1"), 2f);
		RunUntil(() => pulsor.animation.IsPlaying("punch_impact"), 4f);
	}

	[Fact]
	public void PuncherPunchBreaksArmorAndSlowsTheShadowDown()
	{
		Level();
		RALSAVO_Puncher puncher = UnitScene.Companion<RALSAVO_Puncher>(TypeOfCompanion.Frappeur, Spot);
		RALSAVO_BasicShadow shadow = UnitScene.Giant(Ahead, 50);
		RunUntil(() => puncher.animation.IsPlaying("punch_impact"), 3f);
		UnitScene.Event(puncher, "PunchAnimationEvent");
		Assert.Equal(30, shadow.Armor);
		Engine.Step();
		// One frame after the punch, the speed of 2 is slowed to 2 × 0.7 = 1.4.
		Assert.Equal(2f * 0.7f, shadow.MaxSpeed, 3);
		UnitScene.Event(puncher, "PunchEndAnimationEvent");
		Engine.Run(2.1f);
		Assert.Equal(2f, shadow.MaxSpeed, 3);

		// A slow that the running one refuses leaves its timer; once it ends, a smaller one takes.
		shadow.SlowDown(0.7f, 1f);
		// This slow is refused because the 0.7 slow is still running, and it does not wait to take
		// over: after 1.1 s the speed is back at 2.
		shadow.SlowDown(0.5f, 1f);
		Engine.Run(1.1f);
		Assert.Equal(2f, shadow.MaxSpeed, 3);
		shadow.SlowDown(0.5f, 1f);
		Engine.Step();
		// Once nothing is running, a 0.5 slow takes: 2 × 0.5 = 1.
		Assert.Equal(2f * 0.5f, shadow.MaxSpeed, 3);
	}

	[Fact]
	public void RainbowTrailHitsItsTargetThenReboundsOnTheNextShadow()
	{
		Level();
		RALSAVO_Rainbow rainbow = UnitScene.Companion<RALSAVO_Rainbow>(TypeOfCompanion.Arc_En_Ciel, Spot);
		RALSAVO_BasicShadow first = UnitScene.Giant(Ahead);
		// Placed beside the first shadow so the trail can rebound on it.
		RALSAVO_BasicShadow second = UnitScene.Spawn<RALSAVO_GiantShadow>(TypeOfShadow.Giant, Ahead + new Vector3(3f, 0f, 1f));
		RunUntil(() => rainbow.animation.IsPlaying("shoot_light"), 3f);
		UnitScene.Event(rainbow, "AttackAnimationEvent");
		Engine.Run(2f);
		// The first shadow loses 40 life and the second, hit by the rebound, loses 20.
		Assert.Equal(60, first.Life);
		Assert.Equal(80, second.Life);
	}

	[Fact]
	public void ShooterBulletsHitAndTheSonarBoostsThemOnItsFocusedTarget()
	{
		Level();
		RALSAVO_Shooter shooter = UnitScene.Companion<RALSAVO_Shooter>(TypeOfCompanion.Shooter, Spot);
		RALSAVO_BasicShadow shadow = UnitScene.Giant(Ahead);
		RunUntil(() => shooter.animation.IsPlaying("right_shoot"), 3f);
		UnitScene.Event(shooter, "ShotRightAnimationEvent");
		Engine.Run(0.5f);
		// One bullet takes 20 life, from 100 to 80.
		Assert.Equal(80, shadow.Life);

		// Placing a sonar nearby gives the shooter a boost count of 1 and a coefficient of 1.1.
		UnitScene.Companion<RALSAVO_Sonar>(TypeOfCompanion.Sonar, Spot + new Vector3(-4f, 0f, -4f));
		Assert.Equal(1, shooter.SonarBoost[0]);
		Assert.Equal(1.1f, shooter.SonarBoostCoeff);
		RALSAVO_LevelData.Instance.TargetToFocus = shadow;
		RunUntil(() => shooter.animation.IsPlaying("left_shoot"), 3f);
		UnitScene.Event(shooter, "ShotLeftAnimationEvent");
		Engine.Run(0.5f);
		// On the focused target a bullet now takes 20 × 1.1 = 22 life, so 80 becomes 58.
		Assert.Equal(58, shadow.Life);
	}
}
