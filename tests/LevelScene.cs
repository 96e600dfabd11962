// Builds the objects a level scene holds (the scenes are not written), on the managers prefab as the host builds
// it, and drives the level's input as a player would: for the level tests and the tests that build on them.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level scene: ground and grid, main camera with the fog and CYREVIO_CameraTD, the UI manager and its cameras, the
/// Memory, the level manager with its data and panels, the waves with their vortex and spline, the mode selector,
/// the companion panel, the creation and spell bars, the HUD, William, the pause menu. Build() makes every object
/// inactive, runs the Options.BeforeWake hook, then wakes them as a scene load does (all active, then each object's
/// Awake after its children's, in the order they were built); the level manager's
/// Awake instantiates the managers prefab (Program.ManagersPrefab()) as in a level launched on its own.
/// The grid is GridSize x GridSize tiles of TileSize, all Free; the Memory's light covers the tiles around it.
/// </summary>
public static class LevelScene
{
	/// <summary>One shadow of a wave, spawned on the wave's spline.</summary>
	public class Unit
	{
		public TypeOfShadow Type = TypeOfShadow.Basic;
		public int Level = 1;
		public float Delay;
		public bool KillCondition;
	}

	/// <summary>One wave of the sequencer.</summary>
	public class Wave
	{
		public float StartTime;
		public bool KillCondition;
		public Unit[] Units = { new Unit() };
	}

	/// <summary>What the level holds.</summary>
	public class Options
	{
		public Wave[] Waves = { new Wave() };
		/// <summary>Index of the wave that raises the last-wave alert (the sequencer's _alertWaveNumber).</summary>
		public int AlertWave = -1;
		public bool PlayIntro;
		public int Light = 200;
		public int Energy;
		public int MemoryLife = 5;
		/// <summary>Runs once every object is built and before any of them wakes: set fields, add objects.</summary>
		public Action BeforeWake;
		/// <summary>Runs once every object is awake (the managers included), before the first frame: set the profile.</summary>
		public Action AfterWake;
	}

	public const float TileSize = 2f;
	public const int GridSize = 20;
	public static readonly Vector3 MemoryPosition = new Vector3(20f, 0f, 6f);
	public static readonly Vector3 VortexPosition = new Vector3(20f, 0f, 36f);
	/// <summary>Range of the Memory's light zone.</summary>
	public const float MemoryLight = 8f;

	public static RALSAVO_LevelManager Manager;
	public static GameObject MainCamera, UICamera, Memory, Vortex, Spline;
	public static RALSAVO_WavesSequencer Sequencer;
	public static RALSAVO_ModeSelector Selector;
	public static RALSAVO_CompanionPanel Panel;
	public static RALSAVO_CompanionCreationBar Bar;
	public static RALSAVO_MenuPause Pause;
	public static RALSAVO_WilliamLevel William;
	/// <summary>The level manager's serialized panels, by field name (e.g. "_youWinPanel").</summary>
	public static Dictionary<string, UIPanel> Panels;
	/// <summary>The companion prefabs of the mode selector, by TypeOfCompanion.</summary>
	public static GameObject[] CompanionPrefabs;

	/// <summary>The objects built so far, in their order.</summary>
	internal static List<GameObject> _scene;

	// ---- small builders ----

	public static int Layer(string name_) { return LayerMask.NameToLayer(name_); }

	public static LayerMask Mask(string name_)
	{
		LayerMask mask = 1 << Layer(name_);
		return mask;
	}

	/// <summary>A scene object, inactive until the scene wakes, with these components.</summary>
	public static GameObject Obj(string name_, GameObject parent_, params Type[] components_)
	{
		GameObject go = new GameObject(name_);
		go.active = false;
		if (parent_ != null) Parent(go, parent_);
		foreach (Type t in components_) go.AddComponent(t);
		_scene.Add(go);
		return go;
	}

	/// <summary>A prefab child (or root when parent_ is null) with these components.</summary>
	public static GameObject Asset(string name_, GameObject parent_, params Type[] components_)
	{
		GameObject go = Engine.NewPrefab(name_);
		if (parent_ != null) Parent(go, parent_);
		foreach (Type t in components_) go.AddComponent(t);
		return go;
	}

	/// <summary>Puts the object under the parent at the parent's origin, as a child placed in the scene.</summary>
	public static void Parent(GameObject go_, GameObject parent_)
	{
		go_.transform.parent = parent_.transform;
		go_.transform.localPosition = Vector3.zero;
		go_.transform.localRotation = Quaternion.identity;
	}

	public static T Get<T>(GameObject go_) where T : Component { return go_.GetComponent<T>(); }

	/// <summary>An effect prefab whose Animation holds these clips (1 s each), the first as default clip.</summary>
	public static GameObject Fx(string name_, params string[] clips_) { return GameTest.Animated(name_, true, clips_); }

	/// <summary>An effect prefab playing its clip, with the effect's script.</summary>
	public static GameObject Fx<T>(string name_, string clip_) where T : Component
	{
		GameObject fx = Fx(name_, clip_);
		fx.AddComponent<T>();
		return fx;
	}

	/// <summary>A bonus pack of the challenge mode.</summary>
	public static RALSAVO_BonusPackManager.BonusPackData Pack(int id_, BonusPackType type_, BonusUnitType unit_, float value_)
	{
		return new RALSAVO_BonusPackManager.BonusPackData(id_, type_) { UnitType = unit_, Value = value_ };
	}

	/// <summary>A UI panel with a SpriteText child (and a progress bar child when asked).</summary>
	private static UIPanel NewPanel(string name_, GameObject parent_, bool bar_)
	{
		GameObject go = Obj(name_, parent_, typeof(UIPanel));
		Obj("Text", go, typeof(SpriteText));
		if (bar_) Obj("Bar", go, typeof(UIProgressBar));
		return Get<UIPanel>(go);
	}

	private static T Button<T>(string name_, GameObject parent_, MonoBehaviour script_, string method_) where T : AutoSpriteControlBase
	{
		GameObject go = Obj(name_, parent_, typeof(T));
		Obj("Label", go, typeof(SpriteText));
		T button = Get<T>(go);
		button.scriptWithMethodToInvoke = script_;
		button.methodToInvoke = method_;
		button.layers = new SpriteRoot[] { Get<SimpleSprite>(Obj("On", go, typeof(SimpleSprite))), Get<SimpleSprite>(Obj("Off", go, typeof(SimpleSprite))) };
		return button;
	}

	private static Material LitMaterial()
	{
		Material mat = new Material(Shader.Find("Companion"));
		mat.SetFloat("_LUM", 1f);
		mat.SetFloat("_Frenesl_Mul", 1f);
		mat.SetFloat("_desat", 0f);
		mat.SetColor("_desat_color", Color.white);
		return mat;
	}

	/// <summary>The bar prefab a RALSAVO_LifeBar instantiates.</summary>
	private static UIProgressBar _barPrefab;
	private static UIProgressBar BarPrefab()
	{
		if (_barPrefab == null)
		{
			GameObject bar = Asset("LifeBar", null, typeof(UIProgressBar));
			Asset("Level", bar, typeof(SpriteText));
			_barPrefab = Get<UIProgressBar>(bar);
		}
		return _barPrefab;
	}

	/// <summary>
	/// A companion prefab as the mode selector's _companionPrefabs hold them: the script, three audio sources, a
	/// life bar, a lit model, a light, the light cookie (light zone and target detector on the Companion layer), a
	/// picking collider on the Select layer, its build, light, upgrade and sell effects (and the Shooter's bullet).
	/// The other class fields are set by the caller.
	/// </summary>
	public static GameObject CompanionPrefab(Type script_, TypeOfCompanion type_)
	{
		GameObject go = Asset(type_.ToString(), null, script_, typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(RALSAVO_LifeBar));
		Program.Set(Get<RALSAVO_LifeBar>(go), "_barPrefab", BarPrefab());
		GameObject model = Asset("Model", go, typeof(SkinnedMeshRenderer));
		model.renderer.sharedMaterial = LitMaterial();
		Asset("Light", go, typeof(Light));
		GameObject cookie = Asset("LightCookie", go, typeof(SphereCollider), typeof(RALSAVO_LightZone), typeof(RALSAVO_TargetDetector));
		cookie.layer = Layer("Companion");
		Get<SphereCollider>(cookie).isTrigger = true;
		Get<SphereCollider>(cookie).radius = 1f;
		cookie.transform.localScale = Vector3.zero;
		GameObject select = Asset("Select", go, typeof(CapsuleCollider));
		select.layer = Layer("Select");
		Get<CapsuleCollider>(select).center = new Vector3(0f, 1f, 0f);
		RALSAVO_BasicCompanion companion = (RALSAVO_BasicCompanion)go.GetComponent(script_);
		Program.Set(companion, "_type", type_);
		Program.Set(companion, "_lightCookie", cookie);
		Program.Set(companion, "_lightZoneSize", CircularZoneSize.Small);
		Program.Set(companion, "_maxLifePoints", new int[] { 10, 20, 30 });
		Program.Set(companion, "_buildFXPrefab", Fx<RALSAVO_CompanionBuildFX>("BuildFX", "BUILD"));
		Program.Set(companion, "_upgradeFXPrefab", Fx<RALSAVO_CompanionUpgradeFX>("UpgradeFX", "UPGRADE"));
		Program.Set(companion, "_sellFXPrefab", Fx<RALSAVO_CompanionSellFX>("SellFX", "SELL"));
		Program.Set(companion, "_buildLightFXPrefab", Asset("BuildLight", null, typeof(ParticleEmitter)));
		if (companion is RALSAVO_Shooter) Program.Set(companion, "_bulletPrefab", Get<RALSAVO_LinearBullet>(Asset("Bullet", null, typeof(RALSAVO_LinearBullet))));
		return go;
	}

	/// <summary>An energy orb: a rigid body on the Bonus layer that the pointer pulls and picks up.</summary>
	private static GameObject _orb;
	public static GameObject Orb()
	{
		if (_orb == null)
		{
			_orb = Asset("Orb", null, typeof(Rigidbody), typeof(SphereCollider));
			_orb.layer = Layer("Bonus");
			Get<SphereCollider>(_orb).radius = 0.3f;
		}
		return _orb;
	}

	/// <summary>The companion classes, by TypeOfCompanion.</summary>
	public static readonly Type[] CompanionScripts = {
		typeof(RALSAVO_Collector), typeof(RALSAVO_Shooter), typeof(RALSAVO_Projector), typeof(RALSAVO_Puncher),
		typeof(RALSAVO_Gobbler), typeof(RALSAVO_Mole), typeof(RALSAVO_Doc), typeof(RALSAVO_Pulsor), typeof(RALSAVO_Sonar),
		typeof(RALSAVO_Rainbow) };

	/// <summary>
	/// A shadow prefab: the script on a kinematic rigid body with a capsule on the Enemy layer, path following,
	/// a skin, a life bar, its light-impact effect, pop sound, name and description ids, and the energy orb it drops (as
	/// many as its level's _nbBonus, 0 here); speed 2.
	/// </summary>
	public static GameObject ShadowPrefab(Type script_, string name_)
	{
		GameObject go = Asset(name_, null, script_, typeof(Rigidbody), typeof(CapsuleCollider), typeof(AudioSource), typeof(SteerForPathSimplified), typeof(RALSAVO_LifeBar));
		go.layer = Layer("Enemy");
		Get<CapsuleCollider>(go).center = new Vector3(0f, 1f, 0f);
		Get<CapsuleCollider>(go).radius = 0.4f;
		Program.Set(Get<RALSAVO_LifeBar>(go), "_barPrefab", BarPrefab());
		Asset("Skin", go, typeof(SkinnedMeshRenderer));
		RALSAVO_BasicShadow shadow = (RALSAVO_BasicShadow)go.GetComponent(script_);
		shadow.MaxSpeed = 2f;
		GameObject impact = Fx("ImpactLight", "IMPACT_PROJ_LIGHT_VFXs");
		impact.AddComponent<ParticleEmitter>();
		Program.Set(shadow, "_impactWithLightProjectileFXPrefab", impact);
		Program.Set(shadow, "_popAudioClip", new AudioClip[] { GameTest.Sound("Pop") });
		Program.Set(shadow, "_nameTextId", name_ + "_NAME");
		Program.Set(shadow, "_descriptionTextId", name_ + "_DESC");
		Program.Set(shadow, "_bonusPrefab", Orb());
		return go;
	}

	// ---- the scene ----

	/// <summary>Builds the level scene and wakes it; the level starts with the next frames.</summary>
	public static RALSAVO_LevelManager Build(Options options_ = null)
	{
		Options o = options_ ?? new Options();
		_scene = new List<GameObject>();
		_orb = null;
		_barPrefab = null;
		Engine.MousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

		// Ground, 40 x 40 on the Terrain layer, bounding the camera.
		GameObject ground = Obj("Ground", null, typeof(BoxCollider));
		ground.layer = Layer("Terrain");
		ground.tag = "Bounds";
		ground.transform.position = new Vector3(GridSize * TileSize / 2f, -0.5f, GridSize * TileSize / 2f);
		Get<BoxCollider>(ground).size = new Vector3(GridSize * TileSize, 1f, GridSize * TileSize);

		// The Memory: a trigger the shadows reach, its light zone (tagged Light, on the Companion layer), its light.
		Memory = Obj("Memory", null, typeof(RALSAVO_Memory), typeof(AudioSource), typeof(AudioSource), typeof(SphereCollider), typeof(RALSAVO_LifeBar));
		Memory.tag = "Memory";
		Memory.transform.position = MemoryPosition;
		Get<SphereCollider>(Memory).isTrigger = true;
		Get<SphereCollider>(Memory).radius = 1f;
		Program.Set(Get<RALSAVO_LifeBar>(Memory), "_barPrefab", BarPrefab());
		GameObject zone = Obj("LightZone", Memory, typeof(SphereCollider), typeof(RALSAVO_LightZone));
		zone.tag = "Light";
		zone.layer = Layer("Companion");
		Get<SphereCollider>(zone).isTrigger = true;
		Get<SphereCollider>(zone).radius = 1f;
		zone.transform.localScale = Vector3.one * MemoryLight;
		Obj("Lamp", Memory, typeof(Light), typeof(Animation));
		GameObject memoryFx = Obj("MemoryFX", Memory, typeof(Animation), typeof(CYREVIO_BasicAnimation));
		Animated(memoryFx, "SOUVENIR_LOOP", "SOUVENIR_RAGE_LOOP", "SOUVENIR_RAGE_OUT", "SOUVENIR_DEATH_BLUE");
		RALSAVO_Memory memory = Get<RALSAVO_Memory>(Memory);
		Program.Set(memory, "life", o.MemoryLife);
		Program.Set(memory, "_layerMask", Mask("Enemy"));
		Program.Set(memory, "_onEnemyEnter", "ReachMemory");
		Program.Set(memory, "_memoryFX", memoryFx);
		Program.Set(memory, "_memoryImpactDeflectFXPrefab", Fx("MemoryImpact", "SOUVENIR_IMPACT_OMBRES"));

		// The shadows' parameters, one per TypeOfShadow, each on a basic shadow prefab of its own.
		GameObject parameters = Obj("EnemyParams", null, typeof(RALSAVO_EnemyParamsContainer));
		int types = Enum.GetValues(typeof(TypeOfShadow)).Length;
		RALSAVO_EnemyParameters[] all = new RALSAVO_EnemyParameters[types];
		GameObject[] shadowPrefabs = new GameObject[types];
		for (int i = 0; i < types; i++)
		{
			shadowPrefabs[i] = ShadowPrefab(typeof(RALSAVO_BasicShadow), ((TypeOfShadow)i).ToString());
			all[i] = Get<RALSAVO_EnemyParameters>(Obj(((TypeOfShadow)i).ToString(), parameters, typeof(RALSAVO_EnemyParameters)));
			Program.Set(all[i], "_type", (TypeOfShadow)i);
			Program.Set(all[i], "_prefab", Get<RALSAVO_BasicShadow>(shadowPrefabs[i]));
			RALSAVO_EnemyLevelProperties[] levels = new RALSAVO_EnemyLevelProperties[5];
			for (int l = 0; l < 5; l++)
			{
				levels[l] = new RALSAVO_EnemyLevelProperties { _velocityCoeff = 1f, _life = 10 * (l + 1), _memoryDamage = 1, _nbBonus = 0 };
			}
			Program.Set(all[i], "_levels", levels);
		}
		Get<RALSAVO_EnemyParamsContainer>(parameters)._tabParameters = all;

		// One vortex and one spline from it to the Memory; each wave spawns there.
		Vortex = Obj("Vortex", null, typeof(RALSAVO_Vortex));
		Vortex.transform.position = VortexPosition;
		Program.Set(Get<RALSAVO_Vortex>(Vortex), "_openTime", 1f);
		Program.Set(Get<RALSAVO_Vortex>(Vortex), "_arrivalDuration", 1f);
		Program.Set(Get<RALSAVO_Vortex>(Vortex), "_closeDuration", 1f);
		Spline = Obj("Spline", null, typeof(AntaresBezierCurve));
		Vector3 mid = (VortexPosition + MemoryPosition) / 2f;
		Get<AntaresBezierCurve>(Spline).Segments = new Antares.BezierCurveSegment[] { new Antares.BezierCurveSegment(VortexPosition, mid, mid, MemoryPosition) };
		RALSAVO_WavesSequencer.Wave[] waves = new RALSAVO_WavesSequencer.Wave[o.Waves.Length];
		for (int w = 0; w < waves.Length; w++)
		{
			RALSAVO_ShadowUnitsWave units = Get<RALSAVO_ShadowUnitsWave>(Obj("Wave" + w, null, typeof(RALSAVO_ShadowUnitsWave)));
			units._vortex = Vortex.transform;
			Program.Set(units, "_splines", new AntaresBezierCurve[] { Get<AntaresBezierCurve>(Spline) });
			units._enemies = new UnitSpawn[o.Waves[w].Units.Length];
			for (int u = 0; u < units._enemies.Length; u++)
			{
				Unit unit = o.Waves[w].Units[u];
				units._enemies[u] = new UnitSpawn { _type = unit.Type, _level = unit.Level, _delay = unit.Delay, killCondition = unit.KillCondition, _splineID = 0 };
			}
			waves[w] = new RALSAVO_WavesSequencer.Wave { wave = units, startTime = o.Waves[w].StartTime, killCondition = o.Waves[w].KillCondition };
		}

		// The main camera, looking at the Memory, with its zoom preset and the fog.
		MainCamera = Obj("Main Camera", null, typeof(Camera), typeof(VolumeFogEffect), typeof(CYREVIO_CameraTD));
		MainCamera.tag = "MainCamera";
		MainCamera.transform.position = MemoryPosition + new Vector3(0f, 13f, -15f);
		MainCamera.transform.rotation = Quaternion.AngleAxis(40f, Vector3.right);
		Obj("Preset", MainCamera, typeof(CYREVIO_CameraTDPreset));

		// The UI manager: camera 0 draws the GUI, camera 1 is the main camera (the mode selector adds FakeTerrain).
		GameObject gui = Obj("GUI", null, typeof(UIManager));
		UICamera = Obj("UICamera", gui, typeof(Camera));
		UICamera.camera.orthographic = true;
		UICamera.transform.position = new Vector3(0f, -1000f, 0f);
		EZCameraSettings guiCam = new EZCameraSettings { camera = UICamera.camera, mask = Mask("GUI") };
		EZCameraSettings worldCam = new EZCameraSettings { camera = MainCamera.camera, mask = 0 };
		Get<UIManager>(gui).uiCameras = new EZCameraSettings[] { guiCam, worldCam };

		// The level manager, its data, the bonus packs and the panels it shows.
		GameObject level = Obj("LevelManager", null, typeof(RALSAVO_LevelData), typeof(RALSAVO_BonusPackManager), typeof(RALSAVO_LevelManager));
		Manager = Get<RALSAVO_LevelManager>(level);
		Program.Set(Get<RALSAVO_LevelData>(level), "_resources", o.Light);
		Program.Set(Get<RALSAVO_LevelData>(level), "_energy", o.Energy);
		Program.Set(Get<RALSAVO_LevelData>(level), "_playIntro", o.PlayIntro);
		Program.Set(Get<RALSAVO_LevelData>(level), "_debugBonusPackEnabled", new List<int>());
		Program.Set(Manager, "_GameManagersPrefab", Program.ManagersPrefab());
		Program.Set(Manager, "_lightDamage", 3);
		Program.Set(Manager, "_lightDamageTick", 0.5f);
		Program.Set(Manager, "_prizes", new int[] { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 });
		Program.Set(Manager, "_evolutionPrizesLvl1", new int[] { 11, 21, 31, 41, 51, 61, 71, 81, 91, 101 });
		Program.Set(Manager, "_evolutionPrizesLvl2", new int[] { 12, 22, 32, 42, 52, 62, 72, 82, 92, 102 });
		AudioClip[] jingles = new AudioClip[9];
		for (int i = 0; i < jingles.Length; i++) jingles[i] = GameTest.Sound("Jingle" + i);
		Program.Set(Manager, "_jingles", jingles);
		GameObject hud = Obj("HUD", gui, typeof(RALSAVO_HUDController));
		Panels = new Dictionary<string, UIPanel>();
		foreach (string p in new[] { "_youWinPanel", "_youLosePanel", "_timerPanel", "_lightGaugePanel", "_cardsPanel", "_progressionGaugePanel", "_lifeBarBossPanel", "_titlePanel", "_hardTitlePanel", "_speedPanel" })
		{
			Panels[p] = NewPanel(p.Substring(1), hud, p == "_progressionGaugePanel");
			Program.Set(Manager, p, Panels[p]);
		}
		GameObject gauge = Panels["_progressionGaugePanel"].transform.Find("Bar").gameObject;
		gauge.layer = Layer("GUI");
		gauge.transform.position = UICamera.transform.position + new Vector3(3f, 4f, 5f);
		gauge.AddComponent<BoxCollider>().size = new Vector3(2f, 0.5f, 0.1f);
		GameObject gaugeOverlay = Obj("GaugeOverlay", hud, typeof(UIPanel), typeof(SpriteText));
		Program.Set(gauge.AddComponent<RALSAVO_ProgressGaugeOverlayTrigger>(), "_panel", Get<UIPanel>(gaugeOverlay));
		Program.Set(gauge.GetComponent<RALSAVO_ProgressGaugeOverlayTrigger>(), "_text", Get<SpriteText>(gaugeOverlay));
		UIStateToggleBtn speed = Get<UIStateToggleBtn>(Obj("SpeedButton", Panels["_speedPanel"].gameObject, typeof(UIStateToggleBtn), typeof(AudioSource), typeof(RALSAVO_ToggleTimeScale)));
		speed.states = new string[] { "Normal", "Active", "Disabled" };

		// The HUD counters.
		RALSAVO_HUDController counters = Get<RALSAVO_HUDController>(hud);
		Program.Set(counters, "_resourceText", Get<SpriteText>(Obj("Light", hud, typeof(SpriteText))));
		Program.Set(counters, "_energyText", Get<SpriteText>(Obj("Energy", hud, typeof(SpriteText))));
		Program.Set(counters, "_bonusResourcePanel", Get<UIPanel>(Obj("BonusCounter", hud, typeof(UIPanel), typeof(SpriteText))));
		GameObject marker = Asset("TargetMarker", null, typeof(UIPanel), typeof(SimpleSprite), typeof(CYREVIO_SimpleBillboard));
		Program.Set(counters, "_targetMarkerPrefab", marker);

		// The mode selector with its helpers and the ten companion prefabs.
		GameObject selector = Obj("ModeSelector", null, typeof(RALSAVO_ModeSelector), typeof(AudioSource));
		Selector = Get<RALSAVO_ModeSelector>(selector);
		Selector._companionLayer = Mask("Select");
		Selector._enemySelectLayer = Mask("Enemy");
		Selector._enemyLayer = Mask("Enemy");
		Selector._terrainLayer = Mask("Terrain");
		Selector._bonusLayerMask = Mask("Bonus");
		Selector._amplifierLayer = Mask("Amplifier");
		Program.Set(Selector, "_circleSelection", Obj("CircleSelection", selector, typeof(Projector)));
		Program.Set(Selector, "_tileHelper", Obj("TileHelper", selector, typeof(Projector)));
		Program.Set(Selector, "_sonarHelper", Obj("SonarHelper", selector, typeof(Projector)));
		Program.Set(Selector, "_selectShadowFXPrefab", Fx("SelectShadow", "SELECT"));
		Program.Set(Selector, "_selectArmoredShadowFXPrefab", Fx("SelectArmored", "SELECT"));
		CompanionPrefabs = new GameObject[CompanionScripts.Length];
		RALSAVO_BasicCompanion[] companions = new RALSAVO_BasicCompanion[CompanionScripts.Length];
		for (int i = 0; i < CompanionScripts.Length; i++)
		{
			CompanionPrefabs[i] = CompanionPrefab(CompanionScripts[i], (TypeOfCompanion)i);
			companions[i] = Get<RALSAVO_BasicCompanion>(CompanionPrefabs[i]);
		}
		Program.Set(Selector, "_companionPrefabs", companions);

		// The creation bar: a radio button per companion calling the selector's SetLay method.
		string[] lays = { "SetLayCollector", "SetLayShooter", "SetLayProjector", "SetLayPuncher", "SetLayGobbler", "SetLayMole", "SetLayDoc", "SetLayPulsor", "SetLaySonar", "SetLayRainbow" };
		GameObject bar = Obj("CreationBar", gui, typeof(UIPanel), typeof(RALSAVO_CompanionCreationBar));
		bar.transform.position = UICamera.transform.position + new Vector3(-4f, -4f, 5f);
		Bar = Get<RALSAVO_CompanionCreationBar>(bar);
		UIRadioBtn[] buttons = new UIRadioBtn[lays.Length];
		for (int i = 0; i < lays.Length; i++)
		{
			buttons[i] = Button<UIRadioBtn>("Create" + i, bar, Selector, lays[i]);
			buttons[i].gameObject.layer = Layer("GUI");
			buttons[i].transform.localPosition = new Vector3(i * 0.8f, 0f, 0f);
			buttons[i].gameObject.AddComponent<BoxCollider>().size = new Vector3(0.7f, 0.7f, 0.1f);
			Program.Set(buttons[i].gameObject.AddComponent<RALSAVO_CompagnonCreationOverlayTrigger>(), "_type", (TypeOfCompanion)i);
		}
		Program.Set(Bar, "_buttonsList", buttons);
		Program.Set(Bar, "_cooldown", new float[] { 5f, 5f, 5f, 5f, 5f, 5f, 5f, 5f, 5f, 5f });
		Program.Set(Bar, "_nbButtonsByUniverse", new int[] { 10, 10, 10, 10 });
		GameObject overlay = Obj("CreationOverlay", bar, typeof(UIPanel));
		Program.Set(Bar, "_overlayPanel", Get<UIPanel>(overlay));
		foreach (string label in new[] { "NameLabel", "DescLabel", "LifeLabel", "Param1Label", "Param2Label", "Param3Label" }) Obj(label, overlay, typeof(SpriteText));
		foreach (string star in new[] { "_level1StarFull", "_level21StarFull", "_level22StarEmpty", "_level31StarFull", "_level32StarEmpty", "_level33StarEmpty" })
		{
			Program.Set(Bar, star, Get<SimpleSprite>(Obj(star.Substring(1), overlay, typeof(SimpleSprite))));
		}

		// The spell bar (its buttons are the spell tests' business) and the spell manager.
		GameObject spells = Obj("SpellBar", gui, typeof(UIPanel), typeof(RALSAVO_SpellCastingBar));
		RALSAVO_SpellCastingBar spellBar = Get<RALSAVO_SpellCastingBar>(spells);
		Program.Set(spellBar, "_buttonsList", new UIButton[0]);
		Program.Set(spellBar, "_overlayPanel", Get<UIPanel>(Obj("SpellOverlay", spells, typeof(UIPanel))));
		Get<RALSAVO_SpellManager>(Obj("SpellManager", null, typeof(RALSAVO_SpellManager), typeof(AudioSource)));

		// The companion panel with its buttons.
		GameObject panelGo = Obj("CompanionPanel", null, typeof(RALSAVO_CompanionPanel), typeof(AudioSource));
		Panel = Get<RALSAVO_CompanionPanel>(panelGo);
		GameObject panel = Obj("Panel", panelGo, typeof(UIPanel));
		Get<UIPanel>(panel).deactivateAllOnDismiss = true;
		Program.Set(Panel, "_panel", Get<UIPanel>(panel));
		GameObject rowA = Obj("Stars13", panel), rowB = Obj("Stars2", panel);
		Program.Set(Panel, "_levelStar1", Get<SimpleSprite>(Obj("Star1", rowA, typeof(SimpleSprite))));
		Program.Set(Panel, "_levelStar33", Get<SimpleSprite>(Obj("Star33", rowA, typeof(SimpleSprite))));
		Program.Set(Panel, "_levelStar31", Get<SimpleSprite>(Obj("Star31", rowA, typeof(SimpleSprite))));
		Program.Set(Panel, "_levelStar21", Get<SimpleSprite>(Obj("Star21", rowB, typeof(SimpleSprite))));
		Program.Set(Panel, "_levelStar22", Get<SimpleSprite>(Obj("Star22", rowB, typeof(SimpleSprite))));
		Program.Set(Panel, "_lifeBar", Get<UIProgressBar>(Obj("Life", panel, typeof(UIProgressBar))));
		Program.Set(Panel, "_upgradeOverlay", Get<UIPanel>(Obj("UpgradeOverlay", panel, typeof(UIPanel))));
		foreach (string b in new[] { "Upgrade", "Dig", "Target", "Sell", "Lightoff" })
		{
			string field = b == "Target" ? "_sonarTargetButton" : "_" + char.ToLower(b[0]) + b.Substring(1) + "Button";
			Program.Set(Panel, field, Button<UIButton>(b, panel, Panel, b));
		}
		Panel._groundLayer = Mask("Terrain");

		// William, his effects, the pause menu, the fades.
		GameObject william = Obj("William", null, typeof(RALSAVO_WilliamLevel), typeof(AudioSource), typeof(Animation), typeof(CYREVIO_BasicAnimation));
		william.transform.position = MemoryPosition + new Vector3(3f, 0f, 0f);
		Obj("Skin", william, typeof(SkinnedMeshRenderer));
		Animated(william, "idle", "inactiveidle", "spell", "building", "happy", "exhausted");
		William = Get<RALSAVO_WilliamLevel>(william);
		Program.Set(William, "_williamLayFXPrefab", Fx<RALSAVO_WilliamLayFX>("WilliamLayFX", "WILLIAM_POSE_COMPAGNON"));
		Program.Set(William, "_williamOutFXPrefab", Fx<RALSAVO_WilliamTeleportFX>("WilliamOut", "WILLIAM_TELEPORT_VFXs"));
		Program.Set(William, "_williamInFXPrefab", Fx<RALSAVO_WilliamTeleportFX>("WilliamIn", "WILLIAM_TELEPORT_IN_VFXs"));

		GameObject pause = Obj("MenuPause", gui, typeof(UIPanel), typeof(EZScreenPlacement), typeof(AudioSource), typeof(UIPanelManager));
		GameObject levelPause = Asset("LevelPause", null);
		Asset("Retry", levelPause, typeof(UIButton)).GetComponent<UIButton>().methodToInvoke = "OnRetry";
		Asset("GiveUp", levelPause, typeof(UIButton)).GetComponent<UIButton>().methodToInvoke = "OnGiveUp";
		pause.AddComponent<RALSAVO_MenuPause>();
		Pause = Get<RALSAVO_MenuPause>(pause);
		Program.Set(Pause, "_menuPanel", Get<UIPanel>(Obj("PauseMenu", pause, typeof(UIPanel))));
		GameObject options = new GameObject("Options");
		options.active = false;
		Parent(options, pause);
		Program.Set(Pause, "_options", options.AddComponent<RALSAVO_MenuOptions>());
		Program.Set(Pause, "_panelManager", Get<UIPanelManager>(pause));
		Program.Set(Pause, "_levelPausePrefab", levelPause);
		Program.Set(Pause, "_levelTutoPausePrefab", levelPause);
		Obj("ColorFade", null, typeof(GUITexture), typeof(CYREVIO_ColorFade));
		Obj("Vignetting", null, typeof(GUITexture), typeof(CYREVIO_Vignetting));

		// Grid and sequencer last: the sequencer's Awake finds the parameters and the splines.
		GameObject grid = Obj("Grid", null, typeof(RALSAVO_GridController));
		RALSAVO_GridController controller = Get<RALSAVO_GridController>(grid);
		controller.GridSizeX = GridSize;
		controller.GridSizeZ = GridSize;
		controller.TileSize = TileSize;
		controller.Reset();
		for (int x = 0; x < GridSize; x++) for (int z = 0; z < GridSize; z++) controller.SetTileState(x, z, TileState.Free);
		GameObject sequencer = Obj("WavesSequencer", null, typeof(RALSAVO_WavesSequencer));
		Sequencer = Get<RALSAVO_WavesSequencer>(sequencer);
		Sequencer._waves = waves;
		Program.Set(Sequencer, "_alertWaveNumber", o.AlertWave);

		if (o.BeforeWake != null) o.BeforeWake();
		List<GameObject> order = new List<GameObject>();
		foreach (GameObject go in _scene) Order(go, order);
		Engine.WakeScene(order);
		if (o.AfterWake != null) o.AfterWake();
		return Manager;
	}

	/// <summary>The wake order: an object after its children, otherwise in the order they were built.</summary>
	private static void Order(GameObject go_, List<GameObject> order_)
	{
		if (go_ == null || order_.Contains(go_) || !_scene.Contains(go_)) return;
		foreach (Transform child in go_.transform) Order(child.gameObject, order_);
		order_.Add(go_);
	}

	/// <summary>An Animation holding these clips with a CYREVIO_BasicAnimation set up for them.</summary>
	public static void Animated(GameObject go_, params string[] clips_)
	{
		CYREVIO_AnimationParams[] parameters = new CYREVIO_AnimationParams[clips_.Length];
		for (int i = 0; i < clips_.Length; i++)
		{
			go_.animation.AddClip(GameTest.Clip(clips_[i]), clips_[i]);
			parameters[i] = new CYREVIO_AnimationParams();
		}
		Program.Set(go_.GetComponent<CYREVIO_BasicAnimation>(), "_animationsParams", parameters);
	}

	/// <summary>Builds the level and runs frames until the waves are launched (intro and HUD done).</summary>
	public static RALSAVO_LevelManager Start(Options options_ = null)
	{
		Build(options_);
		for (int n = 0; !Manager.IntroPlayed; n++)
		{
			if (n > 3000) throw new Exception("the level did not start");
			Engine.Step();
		}
		Engine.Run(0.6f);
		return Manager;
	}

	/// <summary>The profile as the map leaves it when it launches this level (state Accessible), and the scene's name.</summary>
	public static void FromMap(LevelType type_, int num_)
	{
		RALSAVO_GameProfile profile = CYREVIO_Mgr.Profile;
		profile.ComingFromMap = true;
		profile.CurrentLevelType = type_;
		profile.CurrentLevelNum = num_;
		if (profile.GetLevelState(type_, num_) == LevelState.Inaccessible) profile.SetLevelState(type_, num_, LevelState.Accessible);
		Application.loadedLevelName = profile.GetLevelName(type_, num_);
	}

	// ---- input, as a player gives it ----

	/// <summary>Puts the pointer on the screen point where the main camera sees this world position.</summary>
	public static void Point(Vector3 world_)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(world_);
		Engine.MousePosition = new Vector3(screen.x, screen.y, 0f);
	}

	/// <summary>Presses the left button on one world point (seen by the main camera), drags to another and releases there.</summary>
	public static void DragPointer(Vector3 from_, Vector3 to_)
	{
		Vector3[] path = { from_, from_, Vector3.Lerp(from_, to_, 0.5f), to_, to_ };
		for (int i = 0; i < path.Length; i++)
		{
			Point(path[i]);
			if (i == 1) Engine.Press(KeyCode.Mouse0);
			if (i == 4) Engine.Release(KeyCode.Mouse0);
			Engine.Step();
		}
	}

	/// <summary>Puts the pointer on a control of the GUI (seen by the UI camera).</summary>
	public static void PointUI(Component control_)
	{
		Vector3 screen = UICamera.camera.WorldToScreenPoint(control_.transform.position);
		Engine.MousePosition = new Vector3(screen.x, screen.y, 0f);
	}

	/// <summary>Presses a mouse button (0 left, 1 right) for one frame, then releases it the next.</summary>
	public static void Click(int button_ = 0)
	{
		GameTest.Tap(button_ == 0 ? KeyCode.Mouse0 : KeyCode.Mouse1);
	}

	/// <summary>Sends an animation event to the objects holding this script, as the engine would from the clip.</summary>
	public static void AnimationEvent<T>(string event_) where T : Component
	{
		foreach (T c in UnityEngine.Object.FindObjectsOfType(typeof(T))) c.gameObject.SendMessage(event_);
	}

	/// <summary>
	/// Builds a companion as a player does: its creation-bar button once enabled, the pointer on the tile, a click; then
	/// William's lay effect and the build effect send their animation events (the companion grows for 3 s between
	/// the build effect's two). Returns the built companion, or null when the block is refused (the placement is
	/// then cancelled with a right click).
	/// </summary>
	public static RALSAVO_BasicCompanion Place(TypeOfCompanion type_, Vector3 at_)
	{
		int before = Manager.CompanionsList.Count;
		GameTest.RunUntil(() => Bar.ButtonsList[(int)type_].controlIsEnabled, 10f);
		Bar.ButtonsList[(int)type_].ActivateManually();
		Engine.Step();
		Point(at_);
		Engine.Step();
		int laid = Selector.NbLaidCompanions;
		Click();
		if (Selector.NbLaidCompanions == laid)
		{
			Click(1);
			return null;
		}
		GameTest.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(RALSAVO_WilliamLayFX)) != null, 5f);
		AnimationEvent<RALSAVO_WilliamLayFX>("ActivateQueuedCompanionEvent");
		GameTest.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(RALSAVO_CompanionBuildFX)) != null, 5f);
		AnimationEvent<RALSAVO_CompanionBuildFX>("ScaleCompanionEvent");
		Engine.Run(3f);
		AnimationEvent<RALSAVO_CompanionBuildFX>("EndScaleEvent");
		AnimationEvent<RALSAVO_CompanionBuildFX>("EndEvent");
		Engine.Step();
		return Manager.CompanionsList.Count > before ? Manager.CompanionsList[Manager.CompanionsList.Count - 1] : null;
	}

	/// <summary>A shadow made through the sequencer's own CreateShadow (wave 0), standing still at this place until given a path.</summary>
	public static RALSAVO_BasicShadow Spawn(TypeOfShadow type_, Vector3 at_, int level_ = 1)
	{
		RALSAVO_BasicShadow shadow = Sequencer.CreateShadow(type_, level_, at_, Quaternion.identity, 0, 0f, false);
		Engine.Step();
		return shadow;
	}
}
