/*
 * Checks the level's detections that rest on colliders, triggers and rays, inside a started level
 * scene. Level starts that scene with one wave and a shooter prefab whose direct light damage is
 * zeroed for every level. Each test then advances time with RunUntil or Engine.Run until a shadow
 * crosses a light, a trigger or a detector range, and reads life, targets or placement results.
 * The placement test drives the Shooter button and pointer rays instead of spawning units.
 */
using UnityEngine;
using Xunit;

/// <summary>The level's detections through the physics stand-in: light zones, the Memory's trigger, targets, the placement ray.</summary>
public class PhysicsTests : GameTest
{
	/// <summary>A level whose first shadow comes late, with a harmless shooter (its bullets do no damage).</summary>
	private static void Level(LevelScene.Wave wave_ = null)
	{
		// With no wave given, the one wave starts at 100. The BeforeWake hook sets the shooter
		// prefab's per-level damage to new int[3], all zero, before the level wakes.
		LevelScene.Start(new LevelScene.Options
		{
			Waves = new[] { wave_ ?? new LevelScene.Wave { StartTime = 100f } },
			BeforeWake = () => Program.Set(LevelScene.CompanionPrefabs[1].GetComponent<RALSAVO_Shooter>(), "_directLightDamageByLevel", new int[3])
		});
	}

	[Fact]
	public void ShadowWalkingThroughACompanionsLightTakesItsDamageEachTickOnlyWhileInside()
	{
		Level(new LevelScene.Wave { StartTime = 5f, Units = new[] { new LevelScene.Unit { Level = 3 } } });
		// With the fog off the shooter may stand on the path beyond the Memory's light (and its damage).
		LevelScene.Manager.FogEnable = false;
		RALSAVO_BasicCompanion shooter = LevelScene.Place(TypeOfCompanion.Shooter, new Vector3(20f, 0f, 24f));
		RunUntil(() => LevelScene.Manager.EnemiesList.Count > 0, 10f);
		RALSAVO_BasicShadow shadow = LevelScene.Manager.EnemiesList[0];
		RunUntil(() => shadow.OutsideFogCount > 0, 10f);
		// The shadow has 30 life and enters the shooter's 2.5 light range within 0.4 of its edge,
		// at z between 26.5 and 26.9.
		Assert.Equal(2.5f, shooter.UpdatedLightRange, 1);
		Assert.Equal(30, shadow.Life);
		Assert.InRange(shadow.transform.position.z, 24f + 2.5f, 24f + 2.5f + 0.4f);
		RunUntil(() => shadow.OutsideFogCount == 0, 5f);
		int left = shadow.Life;
		// The light hits in steps of 3. A loss of 12 to 18 means 4 to 6 ticks while the shadow was
		// inside.
		Assert.Equal(0, (30 - left) % 3);
		Assert.InRange(30 - left, 12, 18);
		// Out of the light, two more seconds leave the life unchanged.
		Engine.Run(2f);
		Assert.Equal(left, shadow.Life);
	}

	[Fact]
	public void ShadowReachingTheMemorysTriggerTakesMemoryLifeAndLeaves()
	{
		Level(new LevelScene.Wave { Units = new[] { new LevelScene.Unit { Level = 3 } } });
		RunUntil(() => LevelScene.Manager.EnemiesList.Count > 0, 5f);
		RALSAVO_BasicShadow shadow = LevelScene.Manager.EnemiesList[0];
		RunUntil(() => RALSAVO_Memory.Instance.Life < 5, 20f);
		// The Memory drops from 5 to 4 when the shadow reaches its trigger, 1 to 1.5 from its
		// centre.
		Assert.Equal(4, RALSAVO_Memory.Instance.Life);
		Assert.InRange(Vector3.Distance(shadow.transform.position, LevelScene.MemoryPosition), 1f, 1.5f);
		// One more step removes the shadow and counts it as having reached the Memory.
		Engine.Step();
		Assert.True(shadow == null);
		Assert.Equal(1, RALSAVO_LevelData.Instance.NbShadowsReachingMemory);
	}

	/// <summary>The shadows are strong enough to outlast the Memory's light around the shooter.</summary>
	[Fact]
	public void TargetDetectorPicksTheEnemyInRangeNotOneOnAnotherLayerOrOutOfRange()
	{
		Level();
		RALSAVO_BasicCompanion shooter = LevelScene.Place(TypeOfCompanion.Shooter, LevelScene.MemoryPosition + new Vector3(4f, 0f, 0f));
		Engine.Run(3f);
		RALSAVO_TargetDetector detector = shooter.GetComponentInChildren<RALSAVO_TargetDetector>();
		RALSAVO_BasicShadow other = LevelScene.Spawn(TypeOfShadow.Basic, new Vector3(2f, 0f, 38f), 5);
		// The first shadow is moved to layer 0 and placed 0.5 away. The second sits 3.5 away, out
		// of range. Neither may become the target.
		other.gameObject.layer = 0;
		other.transform.position = shooter.transform.position + new Vector3(0.5f, 0f, 0f);
		RALSAVO_BasicShadow far = LevelScene.Spawn(TypeOfShadow.Basic, shooter.transform.position + new Vector3(0f, 0f, 3.5f), 5);
		Engine.Run(1.1f);
		Assert.Null(detector.Target);

		RALSAVO_BasicShadow near = LevelScene.Spawn(TypeOfShadow.Basic, shooter.transform.position + new Vector3(0f, 0f, 2f), 5);
		Engine.Step();
		Assert.Same(near, detector.Target);
		// Moving the far shadow to 1 away, nearer than the current target, does not take the
		// target from it. Only killing the near one hands the target over.
		far.transform.position = shooter.transform.position + new Vector3(0f, 0f, 1f);
		Engine.Run(1.1f);
		Assert.Same(near, detector.Target);
		near.Kill();
		Engine.Run(0.1f);
		Assert.Same(far, detector.Target);
	}

	[Fact]
	public void PlacementRayPutsThePreviewOnTheBlockUnderThePointer()
	{
		Level();
		Engine.PressButton("Shooter");
		// The shooter level is set while the button is held, before release starts the placement
		// preview.
		CYREVIO_Mgr.Profile.CompanionsLvl[1] = 1;
		Engine.Step();
		Engine.ReleaseButton("Shooter");
		Engine.Step();
		GameObject helper = LevelScene.Selector.TileHelper;
		// Pointing at 23.1, 7.2 puts the preview at 24, 8, the block under the pointer, in green.
		// Pointing at 9.2, 16.6 gives 10, 16, shown in red.
		LevelScene.Point(new Vector3(23.1f, 0f, 7.2f));
		Engine.Step();
		Assert.True(helper.active);
		Assert.Equal(new Vector3(24f, 0f, 8f), helper.transform.position);
		Assert.Equal(new Color(0f, 0.7f, 0.2f, 1f), helper.GetComponent<Projector>().material.color);

		LevelScene.Point(new Vector3(9.2f, 0f, 16.6f));
		Engine.Step();
		Assert.Equal(new Vector3(10f, 0f, 16f), helper.transform.position);
		Assert.Equal(new Color(1f, 0f, 0f, 1f), helper.GetComponent<Projector>().material.color);
	}
}
