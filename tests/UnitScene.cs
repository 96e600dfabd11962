// Builds on LevelScene what the companions, shadows, spells and bonus levels need beyond the plain level: each
// companion's own parts and effects, each shadow type's prefab, and the objects of a bonus level.
using System;
using UnityEngine;

/// <summary>
/// The level of LevelScene with every companion prefab completed with its class's parts (bullets, tongue, bubbles,
/// sonar zone...), animations and effects, and helpers giving a shadow type its own prefab.
/// </summary>
public static class UnitScene
{
	/// <summary>Every clip a companion script asks its CYREVIO_BasicAnimation for.</summary>
	private static readonly string[] CompanionClips = {
		"idle", "lightoffM", "collect_new", "left_shoot", "right_shoot", "punch_impact", "flat", "load_lvl1", "load_lvl2",
		"load_lvl3", "openM", "closeM", "chewM", "beuargM", "custom_care", "shoot_light", "lvl1", "lvl2", "lvl3" };

	/// <summary>Every clip a shadow script asks its CYREVIO_BasicAnimation for.</summary>
	private static readonly string[] ShadowClips = { "walk", "blast", "shout", "shoot_shadow", "poison_lauch", "inM", "outM", "walk_underground" };

	/// <summary>A prefab child holding a particle emitter.</summary>
	public static GameObject Emitter(string name_, GameObject parent_)
	{
		return LevelScene.Asset(name_, parent_, typeof(ParticleEmitter));
	}

	private static GameObject Child(string name_, GameObject parent_, Vector3 local_, params Type[] components_)
	{
		GameObject go = LevelScene.Asset(name_, parent_, components_);
		go.transform.localPosition = local_;
		return go;
	}

	/// <summary>Builds the level (with every companion completed), then runs it until the waves are launched.</summary>
	public static RALSAVO_LevelManager Start(LevelScene.Options options_ = null, Action beforeWake_ = null)
	{
		LevelScene.Options o = options_ ?? new LevelScene.Options { Light = 2000, Waves = new[] { new LevelScene.Wave { StartTime = 1000f } } };
		o.BeforeWake = () => { CompleteCompanions(); if (beforeWake_ != null) beforeWake_(); };
		LevelScene.Start(o);
		// Companions built from now on go through their build effect, as those a player lays.
		GameTest.RunUntil(() => Time.timeSinceLevelLoad >= 1f, 1f);
		return LevelScene.Manager;
	}

	/// <summary>An object of the level scene by name, found before the scene wakes (for BeforeWake).</summary>
	public static GameObject Scene(string name_)
	{
		return LevelScene._scene.Find(go => go.name == name_);
	}

	/// <summary>The spell bar's buttons, by TypeOfSpell.</summary>
	public static RALSAVO_UIButton[] SpellButtons;

	private static readonly string[] SpellMethods = {
		"LaunchTransparentFog", "LaunchCuddleTreatment", "LaunchStillness", "LaunchSacrifice", "LaunchBoostCollecting",
		"LaunchSwap", "LaunchEarthquake", "LaunchFlash", "LaunchFatalMemory", "LaunchProtection" };

	/// <summary>
	/// For BeforeWake: the spell bar's ten buttons (price label, cover layer, cooldown overlay), the spells' effects as
	/// a scene sets them, the sacrifice sphere, the earthquake's places and effect, the camera's flash.
	/// </summary>
	public static void Spells()
	{
		RALSAVO_SpellCastingBar bar = Scene("SpellBar").GetComponent<RALSAVO_SpellCastingBar>();
		SpellButtons = new RALSAVO_UIButton[SpellMethods.Length];
		for (int i = 0; i < SpellMethods.Length; i++)
		{
			GameObject go = LevelScene.Obj("Spell" + i, bar.gameObject, typeof(RALSAVO_UIButton), typeof(CYREVIO_CooldownOverlay));
			LevelScene.Obj("Price", go, typeof(SpriteText));
			GameObject mask = LevelScene.Obj("Mask", go, typeof(MeshRenderer));
			Material cutoff = new Material(Shader.Find("Cutoff"));
			cutoff.SetFloat("_Cutoff", 0f);
			mask.renderer.sharedMaterial = cutoff;
			Program.Set(go.GetComponent<CYREVIO_CooldownOverlay>(), "_cooldownMask", mask);
			SpellButtons[i] = go.GetComponent<RALSAVO_UIButton>();
			SpellButtons[i].methodToInvoke = SpellMethods[i];
			SpellButtons[i].layers = new SpriteRoot[] { LevelScene.Obj("Cover", go, typeof(SimpleSprite)).GetComponent<SimpleSprite>() };
			SpellButtons[i].stateIndices = new int[1, 4];
		}
		Program.Set(bar, "_buttonsList", System.Array.ConvertAll(SpellButtons, b => (UIButton)b));

		RALSAVO_SpellManager manager = Scene("SpellManager").GetComponent<RALSAVO_SpellManager>();
		GameObject sphere = LevelScene.Asset("SacrificeSphere", null, typeof(RALSAVO_SacrificeSphere));
		Program.Set(manager, "_sacrificeSpherePrefab", sphere.GetComponent<RALSAVO_SacrificeSphere>());
		RALSAVO_SpellManager.Spell[] spells = GameTest.Field<RALSAVO_SpellManager.Spell[]>(manager, "_spellList");
		foreach (RALSAVO_SpellManager.Spell spell in spells)
		{
			spell.cooldown = 5f;
			spell.clip01 = GameTest.Sound("Cast");
		}
		spells[(int)TypeOfSpell.Sacrifice].effect = 25;
		spells[(int)TypeOfSpell.Sacrifice].effect2 = 50;
		spells[(int)TypeOfSpell.Earthquake].duration = 2f;
		spells[(int)TypeOfSpell.Earthquake].fxPrefab = Emitter("QuakeFX", null);
		spells[(int)TypeOfSpell.Protection].duration = 3f;
		spells[(int)TypeOfSpell.Protection].fxPrefab = LevelScene.Asset("Bubble", null);

		GameObject quake = LevelScene.Obj("QuakePlaces", null);
		quake.tag = "Earthquake";
		for (int i = 0; i < 3; i++) LevelScene.Obj("Place" + i, quake).transform.position = new Vector3(10f * i, 0f, 20f);

		LevelScene.MainCamera.AddComponent<Animation>().AddClip(GameTest.Clip("FLASH"), "FLASH");
	}

	/// <summary>For BeforeWake: the player's profile as the managers prefab holds it when the level loads.</summary>
	public static RALSAVO_GameProfile Profile()
	{
		GameObject managers = GameTest.Field<GameObject>(LevelScene.Manager, "_GameManagersPrefab");
		return managers.transform.Find("GameProfile").GetComponent<RALSAVO_GameProfile>();
	}

	/// <summary>
	/// For BeforeWake: a bonus level of that class, its circular timer on the timer panel (needle, last-seconds
	/// counter) and the light gauge's bar.
	/// </summary>
	public static T Bonus<T>(float duration_) where T : RALSAVO_LevelBonus
	{
		T bonus = LevelScene.Obj("Bonus", null, typeof(T), typeof(AudioSource)).GetComponent<T>();
		Program.Set(bonus, "_levelDuration", duration_);
		Program.Set(bonus, "_buildEnabled", true);
		Program.Set(bonus, "_spellEnabled", true);
		GameObject timer = LevelScene.Panels["_timerPanel"].gameObject;
		CYREVIO_CircularTimer circular = timer.AddComponent<CYREVIO_CircularTimer>();
		Program.Set(circular, "_textCounterPanel", LevelScene.Obj("Counter", timer, typeof(UIPanel), typeof(SpriteText)).GetComponent<UIPanel>());
		Program.Set(circular, "_needle", LevelScene.Obj("Needle", timer, typeof(SimpleSprite)).GetComponent<SimpleSprite>());
		LevelScene.Obj("Gauge", LevelScene.Panels["_lightGaugePanel"].gameObject, typeof(UIProgressBar));
		return bonus;
	}

	/// <summary>A card of the surprise level, in its holder: a toggle button that calls the card's LaunchCard.</summary>
	public static T Card<T>(GameObject holder_) where T : RALSAVO_SurpriseCard
	{
		GameObject go = LevelScene.Obj(typeof(T).Name, holder_, typeof(T), typeof(UIStateToggleBtn), typeof(AudioSource));
		UIStateToggleBtn button = go.GetComponent<UIStateToggleBtn>();
		button.layers = new SpriteRoot[1];
		button.scriptWithMethodToInvoke = go.GetComponent<T>();
		button.methodToInvoke = "LaunchCard";
		return go.GetComponent<T>();
	}

	/// <summary>
	/// For BeforeWake: the surprise level with its card holders and the cards panel's three slots (a panel each, its
	/// holder with the placeholder mesh, its button).
	/// </summary>
	public static RALSAVO_LevelBonusSurprise Surprise(float duration_, out GameObject bonusCards_, out GameObject malusCards_)
	{
		RALSAVO_LevelBonusSurprise surprise = Bonus<RALSAVO_LevelBonusSurprise>(duration_);
		bonusCards_ = LevelScene.Obj("BonusCards", surprise.gameObject);
		malusCards_ = LevelScene.Obj("MalusCards", surprise.gameObject);
		Program.Set(surprise, "_bonusCards", bonusCards_);
		Program.Set(surprise, "_malusCards", malusCards_);
		Program.Set(surprise, "_activationTime", 1f);
		Program.Set(surprise, "_displayTime", 1f);
		Program.Set(surprise, "_nextCardTime", 1f);
		Transform cards = LevelScene.Panels["_cardsPanel"].transform;
		Transform text = cards.GetChild(0);
		text.parent = null;
		GameObject slots = LevelScene.Obj("Slots", cards.gameObject);
		text.parent = cards;
		for (int i = 0; i < 3; i++)
		{
			GameObject slot = LevelScene.Obj("Slot" + i, slots, typeof(UIPanel));
			LevelScene.Obj("Holder", slot, typeof(MeshRenderer));
			LevelScene.Obj("Button", slot, typeof(UIButton));
		}
		return surprise;
	}

	/// <summary>A tap on a control, as the pointer gives it: a disabled control ignores it.</summary>
	public static void Tap(AutoSpriteControlBase control_)
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
		control_.OnInput(ref ptr);
	}

	/// <summary>Gives each companion prefab its animations, its effects and the parts its class reads.</summary>
	private static void CompleteCompanions()
	{
		GameObject death = LevelScene.Fx<RALSAVO_CompanionDeathFX>("DeathFX", "DEATH");
		GameObject stun = Emitter("StunFX", null), haze = Emitter("StunHazeFX", null), poison = Emitter("PoisonFX", null);
		for (int i = 0; i < LevelScene.CompanionPrefabs.Length; i++)
		{
			GameObject go = LevelScene.CompanionPrefabs[i];
			RALSAVO_BasicCompanion c = go.GetComponent<RALSAVO_BasicCompanion>();
			go.AddComponent<Animation>();
			go.AddComponent<CYREVIO_BasicAnimation>();
			LevelScene.Animated(go, CompanionClips);
			Program.Set(c, "_deathFXPrefab", death);
			Program.Set(c, "_stunFXPrefab", stun);
			Program.Set(c, "_stunHazeFXPrefab", haze);
			Program.Set(c, "_poisonFXPrefab", poison);
			Program.Set(c, "_lightningFXPrefab", LevelScene.Asset("LightningFX", null));
			Program.Set(c, "_icePrefab", LevelScene.Asset("Ice", null));
			Program.Set(c, "_iceFXPrefab", LevelScene.Fx("IceFX", "ICE_IMPACT_VFXs"));
			Program.Set(c, "_impactFXPrefab", LevelScene.Fx("ImpactFX", "IMPACT_PROJ_LIGHT_VFXs"));
			Program.Set(c, "_healFXPrefab", LevelScene.Fx("HealFX", "HEAL"));
			Program.Set(c, "_sonarFXPrefab", LevelScene.Asset("SonarFX", null));
			Program.Set(c, "_maxLifePoints", new int[] { 100, 200, 300 });
		}
		GameObject[] p = LevelScene.CompanionPrefabs;

		// Collector: its collect effect, the collect points' layer and the "+N" label.
		Program.Set(p[0].GetComponent<RALSAVO_Collector>(), "_collectFX", Emitter("CollectFX", p[0]));
		p[0].GetComponent<RALSAVO_Collector>()._collectPointLayer = LevelScene.Mask("Collect");
		GameObject label = LevelScene.Asset("Counter", null, typeof(UIPanel), typeof(SpriteText), typeof(MeshRenderer));
		Program.Set(p[0].AddComponent<RALSAVO_BonusIncLabel>(), "_panelTextPrefab", label.GetComponent<UIPanel>());

		// Shooter: its bullet and the two launchers.
		Program.Set(p[1].GetComponent<RALSAVO_Shooter>(), "_bulletPrefab", LevelScene.Asset("Bullet", null, typeof(RALSAVO_LinearBullet)).GetComponent<RALSAVO_LinearBullet>());
		Program.Set(p[1].GetComponent<RALSAVO_Shooter>(), "_launcherLeft", Child("LauncherL", p[1], new Vector3(-0.3f, 1f, 0.3f)).transform);
		Program.Set(p[1].GetComponent<RALSAVO_Shooter>(), "_launcherRight", Child("LauncherR", p[1], new Vector3(0.3f, 1f, 0.3f)).transform);

		// Projector: the projector, the head light, the beam and its cone.
		RALSAVO_Projector projector = p[2].GetComponent<RALSAVO_Projector>();
		Program.Set(projector, "_projector", LevelScene.Asset("Beam", p[2], typeof(Projector)).GetComponent<Projector>());
		Program.Set(projector, "_headLightFX", LevelScene.Asset("HeadLight", p[2]));
		GameObject phare = LevelScene.Asset("Phare", p[2]);
		Program.Set(projector, "_phare", phare);
		Program.Set(projector, "_phareCone", LevelScene.Asset("Cone", phare).transform);
		Program.Set(projector, "_shadowLayer", LevelScene.Mask("Enemy"));

		// Puncher: its ball, in front.
		Program.Set(p[3].GetComponent<RALSAVO_Puncher>(), "_ball", Child("Ball", p[3], new Vector3(0f, 0.5f, 1f)).transform);
		Program.Set(p[3].GetComponent<RALSAVO_Puncher>(), "_shadowLayer", LevelScene.Mask("Enemy"));
		Program.Set(p[3].GetComponent<RALSAVO_Puncher>(), "_obstacleLayer", LevelScene.Mask("Obstacle"));

		// Gobbler: the three parts of its tongue, each with its end; the middle part stretches along z.
		RALSAVO_Gobbler gobbler = p[4].GetComponent<RALSAVO_Gobbler>();
		string[] parts = { "_tonguePart01", "_tonguePart02", "_tonguePart03" };
		for (int i = 0; i < 3; i++)
		{
			GameObject part = Child("Tongue" + i, p[4], new Vector3(0f, 0.5f, 0.3f));
			Child("End", part, new Vector3(0f, 0f, i == 1 ? 1f : 0.2f));
			Program.Set(gobbler, parts[i], part.transform);
		}

		// Mole: the animated mesh that digs, its dig effects, the destination marker and the souls.
		RALSAVO_Mole mole = p[5].GetComponent<RALSAVO_Mole>();
		GameObject mesh = LevelScene.Asset("Mesh", p[5], typeof(Animation), typeof(CYREVIO_BasicAnimation));
		LevelScene.Animated(mesh, "idle", "lightoffM", "dig_inM", "digM", "dig_outM");
		Program.Set(mole, "_mesh", mesh);
		Program.Set(mole, "_digInFX", Emitter("DigIn", p[5]));
		Program.Set(mole, "_digOutFX", Emitter("DigOut", p[5]));
		Program.Set(mole, "_digDestPrefab", Emitter("DigDest", null));
		Program.Set(mole, "_soulPrefab", LevelScene.Asset("Soul", null, typeof(Rigidbody), typeof(SphereCollider)));

		// Doc: its bubbles and the patient detector on its light cookie.
		Program.Set(p[6].GetComponent<RALSAVO_Doc>(), "_bubblePrefab", LevelScene.Asset("Bubble", null, typeof(RALSAVO_DocBubble)).GetComponent<RALSAVO_DocBubble>());
		p[6].transform.Find("LightCookie").gameObject.AddComponent<RALSAVO_PatientDetector>();

		// Pulsor: its damages and charge delays.
		RALSAVO_Pulsor pulsor = p[7].GetComponent<RALSAVO_Pulsor>();
		Program.Set(pulsor, "_shadowLayer", LevelScene.Mask("Enemy"));
		Program.Set(pulsor, "_obstacleLayer", LevelScene.Mask("Obstacle"));
		Program.Set(pulsor, "_directLightDamage", 4);
		Program.Set(pulsor, "_directPhysicalDamage", 6);
		Program.Set(pulsor, "_delayBeforeCharge", new float[] { 1f, 1f, 1f });

		// Sonar: its zone (a trigger holding the invincibility zone, scaled to the sonar's distance).
		GameObject cookie = LevelScene.Asset("SonarCookie", p[8], typeof(SphereCollider), typeof(RALSAVO_InvincibilityZone));
		cookie.GetComponent<SphereCollider>().isTrigger = true;
		Program.Set(cookie.GetComponent<RALSAVO_InvincibilityZone>(), "_layerMask", LevelScene.Mask("Select"));
		Program.Set(p[8].GetComponent<RALSAVO_Sonar>(), "_sonarCookie", cookie);
		Program.Set(p[8].GetComponent<RALSAVO_Sonar>(), "_sonarDistanceByLevel", new float[] { 6f, 7f, 8f });

		// Rainbow: its trail and launcher.
		Program.Set(p[9].GetComponent<RALSAVO_Rainbow>(), "_rainbowTrailPrefab", LevelScene.Asset("Trail", null, typeof(RALSAVO_RainbowTrail)).GetComponent<RALSAVO_RainbowTrail>());
		Program.Set(p[9].GetComponent<RALSAVO_Rainbow>(), "_launcherPoint", Child("Launcher", p[9], new Vector3(0f, 1f, 0.3f)).transform);
	}

	/// <summary>
	/// A companion the level holds at this place (its tile Busy), built through its build effect's animation events as
	/// the engine sends them.
	/// </summary>
	public static T Companion<T>(TypeOfCompanion type_, Vector3 at_) where T : RALSAVO_BasicCompanion
	{
		int x, z;
		RALSAVO_GridController.Instance.GetGridPositionX4(at_, out x, out z);
		RALSAVO_GridController.Instance.SetTileStateX4(x, z, TileState.Busy);
		T companion = (T)UnityEngine.Object.Instantiate(LevelScene.CompanionPrefabs[(int)type_].GetComponent<T>(), at_, Quaternion.identity);
		GameTest.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(RALSAVO_CompanionBuildFX)) != null, 1f);
		LevelScene.AnimationEvent<RALSAVO_CompanionBuildFX>("ScaleCompanionEvent");
		// The companion grows to its size in its _scaleBuildTime (3 s) while the effect plays.
		Engine.Run(3f);
		LevelScene.AnimationEvent<RALSAVO_CompanionBuildFX>("EndScaleEvent");
		LevelScene.AnimationEvent<RALSAVO_CompanionBuildFX>("EndEvent");
		Engine.Step();
		return companion;
	}

	/// <summary>
	/// Gives a shadow type a prefab of its own class (steering pair, animations) and, at every level, this life and
	/// armor; setup_ fills the class's own fields.
	/// </summary>
	public static GameObject ShadowType<T>(TypeOfShadow type_, int life_, int armor_ = 0, Action<T, GameObject> setup_ = null) where T : RALSAVO_BasicShadow
	{
		GameObject go = LevelScene.ShadowPrefab(typeof(T), type_.ToString());
		go.AddComponent<SteerForSeparation>();
		go.AddComponent<Animation>();
		go.AddComponent<CYREVIO_BasicAnimation>();
		LevelScene.Animated(go, ShadowClips);
		// The attacks' and moves' clips play once; the walks loop.
		CYREVIO_AnimationParams[] clips = GameTest.Field<CYREVIO_AnimationParams[]>(go.GetComponent<CYREVIO_BasicAnimation>(), "_animationsParams");
		for (int i = 0; i < clips.Length; i++) if (!ShadowClips[i].StartsWith("walk")) clips[i]._wrap = WrapMode.Once;
		if (setup_ != null) setup_(go.GetComponent<T>(), go);
		foreach (RALSAVO_EnemyParameters parameters in UnityEngine.Object.FindObjectsOfType(typeof(RALSAVO_EnemyParameters)))
		{
			if (parameters.Type != type_) continue;
			Program.Set(parameters, "_prefab", go.GetComponent<RALSAVO_BasicShadow>());
			for (int level = 1; level <= 5; level++)
			{
				parameters.GetLevelProperties(level)._life = life_;
				parameters.GetLevelProperties(level)._armor = armor_;
			}
		}
		return go;
	}

	/// <summary>A shadow of that type (its prefab given by ShadowType) at this place, standing still.</summary>
	/// <summary>A giant shadow of 100 life and this armor, made at this place.</summary>
	public static RALSAVO_GiantShadow Giant(Vector3 at_, int armor_ = 0)
	{
		ShadowType<RALSAVO_GiantShadow>(TypeOfShadow.Giant, 100, armor_);
		return Spawn<RALSAVO_GiantShadow>(TypeOfShadow.Giant, at_);
	}

	public static T Spawn<T>(TypeOfShadow type_, Vector3 at_, int level_ = 1) where T : RALSAVO_BasicShadow
	{
		return (T)LevelScene.Spawn(type_, at_, level_);
	}

	/// <summary>Sends an animation event to this object, as the engine would from the clip playing on it.</summary>
	public static void Event(Component on_, string event_)
	{
		on_.gameObject.SendMessage(event_);
	}
}
