/*
 * Tests each spell inside a level scene built by UnitScene. Level sets up a shared layout: enough
 * light, a chosen energy, a memory, one wave that starts late, zero light-zone damage and the
 * spell bar. Tests place companions and shadows at fixed spots, cast either from the bar, by typed
 * hotkey or through the spell manager, then advance time and check energy, life, armor, flags and
 * durations. The three fixed spots put one shadow just ahead of a companion and another deep in
 * the fog, so each area spell is tested for reaching only shadows outside the fog.
 */
using UnityEngine;
using Xunit;

/// <summary>The spells' jobs, in a level scene: casting from the bar or a hotkey, cost, cooldown, each effect, the blizzard.</summary>
public class SpellTests : GameTest
{
	/// <summary>
	/// Spot is where a companion stands, Ahead is 2 units further along z, and InFog is 10 units
	/// along z, out of the companion's reach.
	/// </summary>
	private static readonly Vector3 Spot = new Vector3(10f, 0f, 22f);
	private static readonly Vector3 Ahead = Spot + new Vector3(0f, 0f, 2f);
	private static readonly Vector3 InFog = Spot + new Vector3(0f, 0f, 10f);

	/// <summary>A level with the spell bar, this energy, and light zones that do no damage.</summary>
	private static void Level(int energy_ = 100, System.Action beforeWake_ = null)
	{
		// The only wave starts at 1000 s, so no shadows arrive while a test runs.
		LevelScene.Options options = new LevelScene.Options { Light = 2000, Energy = energy_, MemoryLife = 20, Waves = new[] { new LevelScene.Wave { StartTime = 1000f } } };
		UnitScene.Start(options, () =>
		{
			// Zeroing light-zone damage keeps life values steady, so each change comes from the
			// spell being tested.
			Program.Set(LevelScene.Manager, "_lightDamage", 0);
			UnitScene.Spells();
			if (beforeWake_ != null) beforeWake_();
		});
	}

	[Fact]
	public void SpellFromTheBarCostsItsPriceWaitsItsCooldownAndTakesEffectAfterTheDelay()
	{
		Level(15);
		RALSAVO_UIButton swap = UnitScene.SpellButtons[(int)TypeOfSpell.Swap];
		Assert.True(swap.controlIsEnabled);
		// The bar button shows Swap's price, 10, and with 15 energy it is enabled.
		Assert.Equal("10", swap.GetComponentInChildren<SpriteText>().Text);
		int light = LevelScene.Manager.LightResources;

		UnitScene.Tap(swap);
		Engine.Step();
		Engine.Step();
		// Two steps after the tap, 15 energy minus the price of 10 leaves 5, and the button is off
		// during cooldown.
		Assert.Equal(5, LevelScene.Manager.Energy);
		Assert.False(swap.controlIsEnabled);
		Engine.Run(2f);
		// At 2 s the light gain has not happened yet, and the button's cutoff is partway through
		// its cooldown sweep.
		Assert.Equal(light, LevelScene.Manager.LightResources);
		Assert.InRange(swap.GetComponentInChildren<MeshRenderer>().material.GetFloat("_Cutoff"), 0.3f, 0.5f);
		Engine.Run(0.6f);
		// The effect lands between 2 s and 2.6 s: 60 light is added.
		Assert.Equal(light + 60, LevelScene.Manager.LightResources);

		LevelScene.Manager.Energy = 20;
		UnitScene.Tap(swap);
		Engine.Run(2.5f);
		// A tap during cooldown casts nothing, so energy stays at 20.
		Assert.Equal(20, LevelScene.Manager.Energy);
		Assert.True(swap.controlIsEnabled);
		LevelScene.Manager.Energy = 9;
		// Once the cooldown is over, dropping energy to 9, below the price of 10, disables the
		// button within one step.
		Engine.Step();
		Assert.False(swap.controlIsEnabled);
	}

	[Fact]
	public void FlashHotkeyBurnsTheShadowsOutOfTheFogOnlyAndCastsNothingInItsCooldown()
	{
		Level();
		UnitScene.Companion<RALSAVO_BasicCompanion>(TypeOfCompanion.Shooter, Spot);
		RALSAVO_BasicShadow lit = UnitScene.Giant(Ahead);
		RALSAVO_BasicShadow hidden = UnitScene.Spawn<RALSAVO_GiantShadow>(TypeOfShadow.Giant, InFog);
		CYREVIO_Mgr.Profile.SpellsEnabled[(int)TypeOfSpell.Flash] = true;
		// Typing the hotkey casts Flash at once: 100 energy minus 10 gives 90.
		Program.Type("Flash");
		Assert.Equal(90, LevelScene.Manager.Energy);
		Engine.Run(0.5f);
		// A second cast during the cooldown costs nothing.
		Program.Type("Flash");
		Assert.Equal(90, LevelScene.Manager.Energy);
		Engine.Run(2.1f);
		Assert.Equal(70, lit.Life);
		// The shadow ahead loses 30 life (100 to 70); the one in fog keeps all 100.
		Assert.Equal(100, hidden.Life);
		Assert.True(Camera.main.animation.IsPlaying("FLASH"));
		Engine.Run(2.1f);
		// Life is still 70 after a further 2.1 s, so Flash hits once.
		Assert.Equal(70, lit.Life);

		RunUntil(() => UnitScene.SpellButtons[(int)TypeOfSpell.Flash].controlIsEnabled, 10f);
		Program.Type("Flash");
		Assert.Equal(80, LevelScene.Manager.Energy);
	}

	[Fact]
	public void FogSpellClearsTheFogForItsDurationThenBringsItBack()
	{
		Level();
		float top = VolumeFogEffect.Instance.FogAltitudeTop;
		RALSAVO_SpellManager.Instance.LaunchSpell(TypeOfSpell.FirstSpell);
		Engine.Run(3.6f);
		Assert.False(LevelScene.Manager.FogEnable);
		// Once the spell takes effect the fog is off and its top altitude is 0; the fog comes back
		// within 8.6 s and its altitude is restored about a second later.
		Assert.Equal(0f, VolumeFogEffect.Instance.FogAltitudeTop);
		Engine.Run(5f);
		Assert.True(LevelScene.Manager.FogEnable);
		Engine.Run(1.1f);
		Assert.Equal(top, VolumeFogEffect.Instance.FogAltitudeTop);
	}

	[Fact]
	public void CareProtectionAndSacrificeActOnTheBuiltCompanions()
	{
		Level();
		RALSAVO_BasicCompanion a = UnitScene.Companion<RALSAVO_BasicCompanion>(TypeOfCompanion.Shooter, Spot);
		RALSAVO_BasicCompanion b = UnitScene.Companion<RALSAVO_BasicCompanion>(TypeOfCompanion.Frappeur, Spot + new Vector3(8f, 0f, 0f));
		a.Life = 50;
		RALSAVO_SpellManager.Instance.LaunchSpell(TypeOfSpell.CuddleTreatment);
		RALSAVO_SpellManager.Instance.LaunchSpell(TypeOfSpell.Protection);
		Engine.Run(2.6f);
		Assert.Equal(60, a.Life);
		// Care heals the damaged companion by 10 (50 to 60), while the one at 100 stays at 100;
		// both are protected.
		Assert.Equal(100, b.Life);
		Assert.True(a.Protected && b.Protected);
		// While protected, a freeze has no effect.
		a.Freeze(5f, 3);
		Assert.False(a.Frozen);
		Engine.Run(3.1f);
		Assert.False(a.Protected);

		RALSAVO_Memory.Instance.Life = 5;
		RALSAVO_SpellManager.Instance.LaunchSpell(TypeOfSpell.Sacrifice);
		Engine.Run(2.6f);
		// Sacrifice takes 25 from each companion (60 to 35, 100 to 75) and spawns one sphere per
		// companion.
		Assert.Equal(35, a.Life);
		Assert.Equal(75, b.Life);
		Assert.Equal(2, Object.FindObjectsOfType(typeof(RALSAVO_SacrificeSphere)).Length);
		Engine.Run(3.6f);
		// Once the spheres are gone the memory has risen by 10, from 5 to 15.
		Assert.Equal(15, RALSAVO_Memory.Instance.Life);
		Assert.Empty(Object.FindObjectsOfType(typeof(RALSAVO_SacrificeSphere)));
	}

	[Fact]
	public void StillnessStopsAndEarthquakeShakesTheShadowsOutOfTheFog()
	{
		Level();
		UnitScene.Companion<RALSAVO_BasicCompanion>(TypeOfCompanion.Shooter, Spot);
		RALSAVO_BasicShadow lit = UnitScene.Giant(Ahead, 60);
		RALSAVO_BasicShadow hidden = UnitScene.Spawn<RALSAVO_GiantShadow>(TypeOfShadow.Giant, InFog);
		RALSAVO_SpellManager.Instance.LaunchSpell(TypeOfSpell.Stillness);
		Engine.Run(2.6f);
		Assert.True(lit.Still);
		// Stillness holds only the shadow outside the fog, and it wears off within 6.6 s.
		Assert.False(hidden.Still);
		Engine.Run(4f);
		Assert.False(lit.Still);

		RALSAVO_SpellManager.Instance.LaunchSpell(TypeOfSpell.Earthquake);
		Engine.Run(2.6f);
		Assert.True(CYREVIO_CameraTD.Instance.ShakeOn);
		Engine.Run(3f);
		// Three reductions of 15 leave the lit giant's 60 armor at 15; the one in fog keeps its
		// 60.
		Assert.Equal(60 - 3 * 15, lit.Armor);
		Assert.Equal(60, hidden.Armor);
	}

	[Fact]
	public void BoostCollectingAndFatalMemoryLastTheirDuration()
	{
		Level();
		int light = LevelScene.Manager.LightResources;
		RALSAVO_Collector collector = UnitScene.Companion<RALSAVO_Collector>(TypeOfCompanion.Collector, Spot);
		RALSAVO_SpellManager.Instance.LaunchSpell(TypeOfSpell.BoostCollecting);
		RALSAVO_SpellManager.Instance.LaunchSpell(TypeOfSpell.FatalMemory);
		Engine.Run(2.6f);
		Assert.True(RALSAVO_SpellManager.Instance.InBoostCollecting);
		Assert.Equal(5f, RALSAVO_Memory.Instance.LightZoneDamagesModifier);
		UnitScene.Event(collector, "IncResourcesEvent");
		// During the boost one collect event adds 2 light; after it ends one adds 1, for a total
		// of light + 3.
		Assert.Equal(light + 2, LevelScene.Manager.LightResources);

		Engine.Run(15f);
		Assert.False(RALSAVO_SpellManager.Instance.InBoostCollecting);
		// FatalMemory's light-zone modifier goes from 5 back to 1 within the same 15 s.
		Assert.Equal(1f, RALSAVO_Memory.Instance.LightZoneDamagesModifier);
		UnitScene.Event(collector, "IncResourcesEvent");
		Assert.Equal(light + 3, LevelScene.Manager.LightResources);
	}

	[Fact]
	public void BlizzardFreezesTheCompanionsUntilClickedFreeOrItsTimeEnds()
	{
		UnitScene.Start(null, () =>
		{
			GameObject go = LevelScene.Obj("Blizzard", null, typeof(RALSAVO_BlizzardSequencer), typeof(AudioSource), typeof(AudioSource));
			RALSAVO_BlizzardSequencer blizzard = go.GetComponent<RALSAVO_BlizzardSequencer>();
			GameObject fx = LevelScene.Asset("BlizzardFX", null);
			UnitScene.Emitter("Snow", fx);
			LevelScene.Asset("Veil", fx, typeof(MeshRenderer)).renderer.sharedMaterial = new Material(Shader.Find("Blizzard"));
			Program.Set(blizzard, "_blizzardFXPrefab", fx);
			Program.Set(blizzard, "_blizzardFXDuration", 2f);
			Program.Set(blizzard, "_freezeDelay", 1f);
			Program.Set(blizzard, "_unfreezeDelay", 1f);
			// The single start delay of 10 s and the factors of 1 remove randomness; a fixed 6 s
			// freeze needs 3 clicks to break.
			Program.Set(blizzard, "_blizzardStartDelays", new float[] { 10f });
			Program.Set(blizzard, "_randomMinFactor", 1f);
			Program.Set(blizzard, "_randomMaxFactor", 1f);
			Program.Set(blizzard, "_freezeMinDuration", 6f);
			Program.Set(blizzard, "_freezeMaxDuration", 6f);
			Program.Set(blizzard, "_nbClics", 3);
		});
		RALSAVO_BasicCompanion clicked = UnitScene.Companion<RALSAVO_BasicCompanion>(TypeOfCompanion.Shooter, LevelScene.MemoryPosition + new Vector3(4f, 0f, 0f));
		RALSAVO_BasicCompanion waiting = UnitScene.Companion<RALSAVO_BasicCompanion>(TypeOfCompanion.Frappeur, Spot);
		RunUntil(() => clicked.Frozen, 5f);
		Assert.True(waiting.Frozen);
		// A frozen companion is inactive.
		Assert.False(clicked.Active);

		for (int i = 0; i < 3; i++)
		{
			// Each click aims one unit above the companion.
			LevelScene.Point(clicked.transform.position + Vector3.up);
			LevelScene.Click();
		}
		Assert.False(clicked.Frozen);
		// Three clicks end the freeze, but the companion stays inactive for the 1 s unfreeze
		// delay.
		Assert.False(clicked.Active);
		Engine.Run(1.1f);
		Assert.True(clicked.Active);
		// The companion that was not clicked stays frozen until its 6 s run out.
		Assert.True(waiting.Frozen);
		Engine.Run(5f);
		Assert.False(waiting.Frozen);
	}
}
