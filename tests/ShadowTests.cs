/*
 * Checks each shadow type's behaviour in a level scene: walking its path, how light and physical
 * damage reduce armour and life, death drops, and the attacks each type makes on companions. Most
 * tests call LitSpot, which starts a level with light-zone damage off and a companion at Spot.
 * They then register a shadow type through UnitScene.ShadowType, setting its private fields in the
 * callback, and spawn it at Ahead, inside that companion's light. Life therefore changes only
 * through the explicit damage calls and the shadow's own attacks. The last test runs the arrival
 * steering on a bare vehicle outside any level.
 */
using UnityEngine;
using UnitySteer;
using Xunit;

/// <summary>The shadows' jobs, in a level scene: walking, damage, death, the Memory, and each type's behaviour.</summary>
public class ShadowTests : GameTest
{
	/// <summary>A spot out of the Memory's light; a companion there lights the shadows standing 2 units ahead.</summary>
	private static readonly Vector3 Spot = new Vector3(10f, 0f, 22f);
	/// <summary>
	/// Ahead is Spot moved 2 along z, where most tests spawn a shadow.
	/// </summary>
	private static readonly Vector3 Ahead = Spot + new Vector3(0f, 0f, 2f);

	/// <summary>A level whose light zones do no damage, with a companion at Spot whose light takes the shadows ahead out of the fog.</summary>
	private static RALSAVO_BasicCompanion LitSpot(TypeOfCompanion type_ = TypeOfCompanion.Collecteur)
	{
		// Light damage is zeroed before the level wakes, so a shadow's life changes only through
		// explicit damage calls and shadow attacks.
		UnitScene.Start(null, () => Program.Set(LevelScene.Manager, "_lightDamage", 0));
		return UnitScene.Companion<RALSAVO_BasicCompanion>(type_, Spot);
	}

	[Fact]
	public void ShadowWalksItsPathBurnsInTheMemoryLightAndTakesMemoryLifeOnArrival()
	{
		UnitScene.Start(new LevelScene.Options { Waves = new[] { new LevelScene.Wave { StartTime = 3f, Units = new[] { new LevelScene.Unit { Type = TypeOfShadow.Giant } } } } });
		// A single Giant with 100 life walks from its spawn.
		UnitScene.ShadowType<RALSAVO_GiantShadow>(TypeOfShadow.Giant, 100);
		RunUntil(() => LevelScene.Manager.EnemiesList.Count > 0, 5f);
		RALSAVO_BasicShadow shadow = LevelScene.Manager.EnemiesList[0];
		Vector3 start = shadow.transform.position;
		Engine.Run(3f);
		// After 3 seconds it has moved more than 3 along negative z and, still in the fog, kept
		// all 100 life.
		Assert.True(shadow.transform.position.z < start.z - 3f);
		Assert.Equal(100, shadow.Life);
		Assert.True(shadow.InTheFog);

		RunUntil(() => !shadow.InTheFog, 20f);
		Engine.Run(2f);
		// Two seconds after leaving the fog, the Memory's light has taken between 6 and 30 life.
		Assert.InRange(shadow.Life, 70, 94);
		RunUntil(() => shadow == null, 10f);
		// When it reaches the Memory, it is counted, and the Memory drops to 4.
		Assert.Equal(1, RALSAVO_LevelData.Instance.NbShadowsReachingMemory);
		Assert.Equal(4, RALSAVO_Memory.Instance.Life);
	}

	[Fact]
	public void PhysicalDamageWearsArmorOnlyAndDeathDropsTheEnergyOrbs()
	{
		LitSpot();
		GameObject orb = LevelScene.Asset("Orb", null, typeof(Rigidbody), typeof(SphereCollider));
		UnitScene.ShadowType<RALSAVO_NoiraudeShadow>(TypeOfShadow.Noiraude, 30, 10, (s, go) =>
		{
			Program.Set(s, "_bonusPrefab", orb);
			Program.Set(s, "_deathFXPrefab", LevelScene.Fx("DeathFX", "DEATH"));
		});
		// Every shadow parameter set is given 3 bonuses at level 1, so the death should drop
		// exactly 3 orbs.
		foreach (RALSAVO_EnemyParameters p in Object.FindObjectsOfType(typeof(RALSAVO_EnemyParameters))) p.GetLevelProperties(1)._nbBonus = 3;
		RALSAVO_BasicShadow shadow = UnitScene.Spawn<RALSAVO_NoiraudeShadow>(TypeOfShadow.Noiraude, Ahead);

		// With 10 armour, 4 physical damage leaves armour at 6 and life untouched. Two hits of 10
		// then take armour to -4, below zero.
		shadow.AddPhysicalDamage(4);
		Assert.Equal(6, shadow.Armor);
		Assert.Equal(30, shadow.Life);
		shadow.AddPhysicalDamage(10);
		shadow.AddPhysicalDamage(10);
		Assert.Equal(-4, shadow.Armor);
		// 30 light damage equals the 30 life, so one step later the shadow is gone, its 3 orbs fly
		// upward and its death effect exists.
		shadow.AddDirectLightDamage(30);
		Engine.Step();
		Assert.True(shadow == null);
		Object[] orbs = System.Array.FindAll(Object.FindObjectsOfType(typeof(Rigidbody)), b => b.name == "Orb(Clone)");
		Assert.Equal(3, orbs.Length);
		Assert.True(((Rigidbody)orbs[0]).velocity.y > 0f);
		Assert.NotNull(GameObject.Find("DeathFX(Clone)"));
	}

	[Fact]
	public void ArmoredGiantLetsMoreLightThroughAsItsArmorPartsBreak()
	{
		LitSpot();
		GameObject[] parts = new GameObject[5];
		UnitScene.ShadowType<RALSAVO_ArmoredGiantShadow>(TypeOfShadow.ArmoredGiant, 100, 50, (s, go) =>
		{
			// Five plates hang under the giant, so broken plates can be counted by name.
			for (int i = 0; i < 5; i++) parts[i] = LevelScene.Asset("Plate" + i, go);
			Program.Set(s, "armorParts", parts);
		});
		RALSAVO_BasicShadow giant = UnitScene.Spawn<RALSAVO_ArmoredGiantShadow>(TypeOfShadow.ArmoredGiant, Ahead);
		// At 50 armour, 60 light takes only 10 life.
		giant.AddDirectLightDamage(60);
		Assert.Equal(90, giant.Life);
		// 25 physical damage halves the armour to 25 and leaves 3 of the 5 plates. The same 60
		// light now takes 30.
		giant.AddPhysicalDamage(25);
		Assert.Equal(25, giant.Armor);
		Transform[] left = System.Array.FindAll(giant.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("Plate"));
		Assert.Equal(3, left.Length);
		giant.AddDirectLightDamage(60);
		Assert.Equal(60, giant.Life);
	}

	[Fact]
	public void ExplosiveNoiraudeBlastsOnDeathAndStunsTheCompanionsAround()
	{
		RALSAVO_BasicCompanion companion = LitSpot();
		UnitScene.ShadowType<RALSAVO_ExplosiveNoiraudeShadow>(TypeOfShadow.ExplosiveNoiraude, 10, 0, (s, go) =>
		{
			Program.Set(s, "_explosionPrefab", LevelScene.Fx("Explosion", "BOOM"));
			Program.Set(s, "_companionLayer", LevelScene.Mask("Companion"));
			Program.Set(s, "_stunDelayByLevel", new float[] { 3f, 3f, 3f });
			Program.Set(s, "_stunRadiusByLevel", new float[] { 2f, 2f, 2f });
		});
		RALSAVO_BasicShadow shadow = UnitScene.Spawn<RALSAVO_ExplosiveNoiraudeShadow>(TypeOfShadow.ExplosiveNoiraude, Ahead);
		// 10 light kills the 10-life shadow and starts its blast animation.
		shadow.AddDirectLightDamage(10);
		Assert.True(shadow.animation.IsPlaying("blast"));
		// The stun reaches the companion between 0.9 and 1.1 seconds. The shadow is gone by 3.1.
		// The stun, set to 3, is over by 4.1.
		Engine.Run(0.9f);
		Assert.False(companion.Stuned);
		Engine.Run(0.2f);
		Assert.True(companion.Stuned);
		Engine.Run(2f);
		Assert.True(shadow == null);
		Engine.Run(1f);
		Assert.False(companion.Stuned);
	}

	[Fact]
	public void BowlerThrowsItsLarvaAtTheNearestCompanionWhenOutOfTheFog()
	{
		RALSAVO_BasicCompanion companion = LitSpot();
		UnitScene.ShadowType<RALSAVO_BowlerShadow>(TypeOfShadow.Bowler, 100, 0, (s, go) =>
		{
			GameObject larva = LevelScene.Asset("Larva", null, typeof(RALSAVO_LauncherLarva));
			LevelScene.Asset("Trail", larva, typeof(TrailRenderer));
			Program.Set(s, "_shadowSpherePrefab", larva.GetComponent<RALSAVO_LauncherLarva>());
			Program.Set(s, "_orbitSpherePrefab", LevelScene.Asset("Orbit", null));
			Program.Set(s, "_shadowSphereDamage", new int[] { 15, 15, 15 });
			Program.Set(s, "_headSphere", LevelScene.Asset("Head", go).transform);
			Program.Set(s, "_detectionRadius", 6f);
			Program.Set(s, "_companionLayer", LevelScene.Mask("Companion"));
			Program.Set(s, "_reloadtime", 10f);
		});
		UnitScene.Spawn<RALSAVO_BowlerShadow>(TypeOfShadow.Bowler, Ahead);
		// Within one second the larva hits the companion for 15, from 100 to 85. With a 10-second
		// reload, the next 3 seconds bring no second hit.
		Engine.Run(1f);
		Assert.Equal(85, companion.Life);
		Engine.Run(3f);
		Assert.Equal(85, companion.Life);
	}

	[Fact]
	public void FuryShootsLarvasOnItsAnimationEventAndFiresFasterButWalksSlowerWhenHurt()
	{
		RALSAVO_BasicCompanion companion = LitSpot();
		UnitScene.ShadowType<RALSAVO_FuryShadow>(TypeOfShadow.Fury, 100, 0, (s, go) =>
		{
			GameObject larva = LevelScene.Asset("Larva", null, typeof(RALSAVO_LarvaShadow));
			LevelScene.Asset("Trail", larva, typeof(TrailRenderer));
			Program.Set(s, "_LarvaPrefab", larva.GetComponent<RALSAVO_LarvaShadow>());
			Program.Set(s, "_larvaDamage", new int[] { 12, 12, 12 });
			Program.Set(s, "_reloadtime", 4f);
			Program.Set(s, "_detectionRadius", 6f);
			Program.Set(s, "_companionLayer", LevelScene.Mask("Companion"));
			Program.Set(s, "_dummyShoot", LevelScene.Asset("Mouth", go).transform);
		});
		// It is spawned 10 from the companion, beyond the 6 detection radius, so it does not shoot
		// yet.
		RALSAVO_BasicShadow fury = UnitScene.Spawn<RALSAVO_FuryShadow>(TypeOfShadow.Fury, Ahead + new Vector3(0f, 0f, 8f));
		// Losing half its life slows it to 0.7 of its speed, 2 times 0.7, about 1.4.
		fury.AddDirectLightDamage(50);
		Engine.Step();
		Assert.Equal(2f * 0.7f, fury.MaxSpeed, 3);
		Assert.False(fury.animation.IsPlaying("shoot_shadow"));

		fury.transform.position = Ahead;
		// Once moved to within 2 of the companion, it starts the shoot animation.
		RunUntil(() => fury.animation.IsPlaying("shoot_shadow"), 1f);
		float shot = Time.time;
		// The larva is fired by the animation event, sent by hand here, and hits for 12, from 100
		// to 88.
		UnitScene.Event(fury, "ShootAnimationEvent");
		Engine.Run(2f);
		Assert.Equal(88, companion.Life);
		RunUntil(() => fury.animation.IsPlaying("shoot_shadow"), 2f);
		// The next shot comes 3 seconds later, sooner than the 4-second reload, since the shadow
		// is hurt.
		Assert.Equal(3f, Time.time - shot, 1);
	}

	[Fact]
	public void CrierShoutsOnceOutOfTheFogAndHurtsTheCompanionsInItsRadius()
	{
		RALSAVO_BasicCompanion companion = LitSpot();
		UnitScene.ShadowType<RALSAVO_CrierShadow>(TypeOfShadow.Crier, 100, 0, (s, go) =>
		{
			GameObject wave = LevelScene.Fx("WaveFX", "CRY");
			wave.transform.parent = go.transform;
			Program.Set(s, "_waveFX", wave);
			Program.Set(s, "_glowWaveEmitter", LevelScene.Asset("Glow", go, typeof(ParticleEmitter)).GetComponent<ParticleEmitter>());
			Program.Set(s, "_companionLayer", LevelScene.Mask("Companion"));
			Program.Set(s, "_damageRadiusByLevel", new float[] { 3f, 3f, 3f });
			Program.Set(s, "_waveDamage", new int[] { 7, 7, 7 });
			Program.Set(s, "_delayBeforeFirstWave", 1f);
			Program.Set(s, "_delayBetweenWaves", 5f);
		});
		RALSAVO_BasicShadow crier = UnitScene.Spawn<RALSAVO_CrierShadow>(TypeOfShadow.Crier, Ahead);
		// The first shout comes within the 1-second first-wave delay, and the crier stands still
		// while shouting.
		RunUntil(() => crier.animation.IsPlaying("shout"), 2f);
		Assert.False(crier.CanMove);
		Engine.Run(0.6f);
		// The shout hits the companion within 3 for 7, leaving 93. By 1.1 seconds the crier moves
		// again.
		Assert.Equal(93, companion.Life);
		Engine.Run(0.5f);
		Assert.True(crier.CanMove);
		// The waves are 5 seconds apart, so 3 more seconds bring no further damage.
		Engine.Run(3f);
		Assert.Equal(93, companion.Life);
	}

	[Fact]
	public void DeceiverBurrowsInTheLightWhereOnlyPhysicalHitsBringItOut()
	{
		LitSpot();
		UnitScene.ShadowType<RALSAVO_DeceiverShadow>(TypeOfShadow.Deceiver, 100, 0, (s, go) => Program.Set(s, "_outInTheOpenTime", new float[] { 2f, 2f, 2f }));
		RALSAVO_BasicShadow deceiver = UnitScene.Spawn<RALSAVO_DeceiverShadow>(TypeOfShadow.Deceiver, Ahead);
		// After 1.2 seconds in the light it has burrowed, and 10 light damage does nothing.
		Engine.Run(1.2f);
		deceiver.AddDirectLightDamage(10);
		Assert.Equal(100, deceiver.Life);

		// A physical hit brings it out with the outM animation, and light then takes 10.
		deceiver.AddPhysicalDamage(1);
		Assert.True(deceiver.animation.IsPlaying("outM"));
		deceiver.AddDirectLightDamage(10);
		Assert.Equal(90, deceiver.Life);
		// After 3.2 seconds, more than the 2-second out time, it is back under and light does
		// nothing again.
		Engine.Run(3.2f);
		deceiver.AddDirectLightDamage(10);
		Assert.Equal(90, deceiver.Life);
	}

	[Fact]
	public void EggShellBrokenByPhysicalHitsHatchesAShadowThatTakesItsPath()
	{
		UnitScene.Start(new LevelScene.Options { Waves = new[] { new LevelScene.Wave { StartTime = 3f, Units = new[] { new LevelScene.Unit { Type = TypeOfShadow.EggShell } } }, new LevelScene.Wave { StartTime = 1000f } } }, () =>
		{
			RALSAVO_EggShellSpawns spawns = LevelScene.Obj("EggSpawns", null, typeof(RALSAVO_EggShellSpawns)).GetComponent<RALSAVO_EggShellSpawns>();
			RALSAVO_ShadowProbaArray context = new RALSAVO_ShadowProbaArray();
			// The egg's spawn context has a single entry, Noiraude at level 2 with probability 1,
			// so the hatch is fixed.
			context._spawns = new[] { new RALSAVO_ShadowSpawnProba { _shadow = TypeOfShadow.Noiraude, _probability = 1f, _level = 2 } };
			Program.Set(spawns, "_contexts", new[] { context });
		});
		UnitScene.ShadowType<RALSAVO_EggShellShadow>(TypeOfShadow.EggShell, 10, 20, (s, go) => Program.Set(s, "shell_", LevelScene.Asset("Shell", go)));
		UnitScene.ShadowType<RALSAVO_NoiraudeShadow>(TypeOfShadow.Noiraude, 40);
		RunUntil(() => LevelScene.Manager.EnemiesList.Count > 0, 5f);
		RALSAVO_BasicShadow egg = LevelScene.Manager.EnemiesList[0];
		Engine.Run(2f);
		Vector3Pathway path = egg.GetComponent<SteerForPathSimplified>().Path;
		// With 20 armour, 50 light and 10 physical do not break the 10-life egg. A second 10
		// physical, taking armour to 0, removes it within two steps.
		egg.AddDirectLightDamage(50);
		egg.AddPhysicalDamage(10);
		Engine.Step();
		Assert.True(egg != null);
		egg.AddPhysicalDamage(10);
		Engine.Step();
		Engine.Step();
		Assert.True(egg == null);
		// The hatched shadow is a level-2 Noiraude that uses the very same path object as the egg
		// and walks more than 2 along negative z in 4 seconds.
		RALSAVO_BasicShadow hatched = LevelScene.Manager.EnemiesList[0];
		Assert.IsType<RALSAVO_NoiraudeShadow>(hatched);
		Assert.Equal(2, hatched.Level);
		Assert.Same(path, hatched.GetComponent<SteerForPathSimplified>().Path);
		Vector3 from = hatched.transform.position;
		Engine.Run(4f);
		Assert.True(hatched.transform.position.z < from.z - 2f);
	}

	[Fact]
	public void LeaderExplodesWhenItsFuseEndsAndHurtsTheCompanionsAround()
	{
		RALSAVO_BasicCompanion companion = LitSpot();
		UnitScene.ShadowType<RALSAVO_LeaderShadow>(TypeOfShadow.Leader, 100, 0, (s, go) =>
		{
			Program.Set(s, "_crestParticleAnimator", LevelScene.Asset("Crest", go, typeof(ParticleAnimator)).GetComponent<ParticleAnimator>());
			Program.Set(s, "_explosionPrefabs", new[] { LevelScene.Fx("Boom", "BOOM"), LevelScene.Fx("Boom", "BOOM"), LevelScene.Fx("Boom", "BOOM") });
			Program.Set(s, "_explosionDamageByLevel", new int[] { 25, 25, 25 });
			Program.Set(s, "_explosionRadiusByLevel", new float[] { 3f, 3f, 3f });
			Program.Set(s, "_companionLayer", LevelScene.Mask("Companion"));
			Program.Set(s, "_textCounterPanel", LevelScene.Asset("Counter", go, typeof(UIPanel), typeof(SpriteText), typeof(MeshRenderer)).GetComponent<UIPanel>());
		});
		// The leader is created directly with 3f. Its counter shows 3 after one step.
		RALSAVO_BasicShadow leader = LevelScene.Sequencer.CreateShadow(TypeOfShadow.Leader, 1, Ahead, Quaternion.identity, 0, 3f, false);
		Engine.Step();
		Assert.Equal("3", leader.GetComponentInChildren<SpriteText>().Text);
		// The blast lands between 3.9 and 4.1 seconds and takes 25 from the companion, leaving 75.
		// The leader is gone by 6.6.
		Engine.Run(3.9f);
		Assert.Equal(100, companion.Life);
		Engine.Run(0.2f);
		Assert.Equal(75, companion.Life);
		Engine.Run(2.5f);
		Assert.True(leader == null);
	}

	[Fact]
	public void PoisonerHitPhysicallyPoisonsTheCompanionsAroundThenReloads()
	{
		RALSAVO_BasicCompanion companion = LitSpot();
		UnitScene.ShadowType<RALSAVO_PoisonerShadow>(TypeOfShadow.Poisoner, 100, 0, (s, go) =>
		{
			Program.Set(s, "_ringParticles", LevelScene.Asset("Ring", go));
			Program.Set(s, "_emittersFX", new[] { LevelScene.Asset("Spit", go, typeof(ParticleEmitter)).GetComponent<ParticleEmitter>() });
			Program.Set(s, "_companionLayer", LevelScene.Mask("Companion"));
			Program.Set(s, "_damageRadiusByLevel", new float[] { 3f, 3f, 3f });
			Program.Set(s, "_poisonDamage", new int[] { 9, 9, 9 });
			Program.Set(s, "_poisonDelay", 0.5f);
			Program.Set(s, "_reloadtime", 3f);
		});
		RALSAVO_BasicShadow poisoner = UnitScene.Spawn<RALSAVO_PoisonerShadow>(TypeOfShadow.Poisoner, Ahead);
		// A physical hit starts the poison launch. The animation event, sent by hand, then poisons
		// within 0.6 seconds, past the 0.5 delay: 9 damage, leaving 91, and a PoisonFX under the
		// companion.
		poisoner.AddPhysicalDamage(1);
		Assert.True(poisoner.animation.IsPlaying("poison_lauch"));
		UnitScene.Event(poisoner, "PoisonAnimationEvent");
		Engine.Run(0.6f);
		Assert.Equal(91, companion.Life);
		Assert.NotNull(companion.transform.Find("PoisonFX(Clone)"));

		// At 1.1 seconds, within the 3-second reload, another hit does not restart the launch.
		Engine.Run(0.5f);
		poisoner.AddPhysicalDamage(1);
		Assert.False(poisoner.animation.IsPlaying("poison_lauch"));
	}

	[Fact]
	public void RavensDiveAtACompanionAndDimItsLightForTheirStunDuration()
	{
		RALSAVO_BasicCompanion companion = LitSpot();
		UnitScene.ShadowType<RALSAVO_RavensShadow>(TypeOfShadow.Ravens, 100, 0, (s, go) =>
		{
			Program.Set(s, "_ravenPrefab", LevelScene.Asset("Raven", null, typeof(RALSAVO_Raven)).GetComponent<RALSAVO_Raven>());
			Program.Set(s, "_ravenStunDuration", new float[] { 2f, 2f, 2f });
			Program.Set(s, "_detectionRadius", 6f);
			Program.Set(s, "_companionLayer", LevelScene.Mask("Companion"));
			Program.Set(s, "_refRotationPoint", LevelScene.Asset("Orbit", go).transform);
		});
		// The light range is stored before the attack so the halving and the restoring can be
		// compared with it.
		float range = companion.CorrectedLightRange;
		RALSAVO_BasicShadow ravens = UnitScene.Spawn<RALSAVO_RavensShadow>(TypeOfShadow.Ravens, Ahead + new Vector3(0f, 0f, 8f));
		// After 1.1 seconds, three ravens exist while the shadow is still 10 away.
		Engine.Run(1.1f);
		Assert.Equal(3, Object.FindObjectsOfType(typeof(RALSAVO_Raven)).Length);
		ravens.transform.position = Ahead;
		// Moved to within 2 of the companion, the ravens halve its light range for their 2-second
		// stun. After 2.1 seconds the range is back and no penalty is pending.
		RunUntil(() => companion.LightPenalized, 2f);
		Assert.Equal(range * 0.5f, companion.CorrectedLightRange);
		Engine.Run(2.1f);
		Assert.Equal(range, companion.CorrectedLightRange);
		Assert.False(companion.ToBeLightPenalized);
	}

	[Fact]
	public void FlyingSliderIsLeftAloneByACompanionThatCannotTouchFlyers()
	{
		UnitScene.Start(null, () => Program.Set(LevelScene.Manager, "_lightDamage", 0));
		RALSAVO_BasicCompanion projector = UnitScene.Companion<RALSAVO_Projector>(TypeOfCompanion.Projecteur, Spot);
		UnitScene.ShadowType<RALSAVO_SliderShadow>(TypeOfShadow.Slider, 100);
		UnitScene.ShadowType<RALSAVO_GiantShadow>(TypeOfShadow.Giant, 100);
		RALSAVO_BasicShadow slider = UnitScene.Spawn<RALSAVO_SliderShadow>(TypeOfShadow.Slider, Ahead);
		// With light-zone damage off, any life the Giant loses comes from the projector. The
		// flying Slider, at the same distance, keeps all 100.
		RALSAVO_BasicShadow giant = UnitScene.Spawn<RALSAVO_GiantShadow>(TypeOfShadow.Giant, Spot + new Vector3(2f, 0f, 0f));
		Engine.Run(3f);
		Assert.Equal(100, slider.Life);
		Assert.True(giant.Life < 100);
		Assert.False(projector.CanTouchFlying);
	}

	[Fact]
	public void ArrivalSteeringBringsTheVehicleToItsTargetAndStopsThere()
	{
		GameObject target = new GameObject("Target");
		target.transform.position = new Vector3(10f, 0f, 0f);
		GameObject walker = new GameObject("William");
		// The vehicle's top speed is 4, and it slows within 3 of the target at 10 on x.
		walker.AddComponent<AutonomousVehicle>().MaxSpeed = 4f;
		CYREVIO_SteerForVehicleArrival arrival = walker.AddComponent<CYREVIO_SteerForVehicleArrival>();
		arrival.targetRadius = 0.2f;
		arrival.slowRadius = 3f;
		arrival.timeToTarget = 0.1f;
		arrival.maxAcceleration = 20f;
		arrival.Target = target.transform;
		Engine.Run(1.5f);
		// After 1.5 seconds it is between 4 and 7.5, under the 6 that top speed alone would cover.
		// After 5.5 seconds it is within 0.5 of the target, with speed at most 0.5.
		Assert.InRange(walker.transform.position.x, 4f, 7.5f);
		Engine.Run(4f);
		Assert.InRange(walker.transform.position.x, 9.5f, 10.5f);
		Assert.InRange(walker.GetComponent<AutonomousVehicle>().Speed, 0f, 0.5f);
	}
}
