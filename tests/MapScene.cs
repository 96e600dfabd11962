using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The map scene's objects as the scene would hold them (spots, William, camera, overlay, shop button).</summary>
public class MapScene
{
	public GameObject Camera, William, Target, ShopButton;
	public RALSAVO_MapManager Manager;
	public UIPanel Overlay;
	public readonly Dictionary<string, RALSAVO_MapLevel> Spots = new Dictionary<string, RALSAVO_MapLevel>();

	/// <summary>An object with an Animation holding one-second clips of those names (the first is its clip).</summary>
	public static GameObject Animated(string name_, bool prefab_, params string[] clips_)
	{
		GameObject go = prefab_ ? Engine.NewPrefab(name_) : new GameObject(name_);
		Animation anim = go.AddComponent<Animation>();
		foreach (string c in clips_)
		{
			AnimationClip clip = new AnimationClip();
			clip.name = c;
			clip.length = 1f;
			anim.AddClip(clip, c);
			if (anim.clip == null) anim.clip = clip;
		}
		return go;
	}

	public static T Add<T>(GameObject parent_, string name_) where T : Component
	{
		GameObject go = new GameObject(name_);
		go.transform.parent = parent_.transform;
		return go.AddComponent<T>();
	}

	public static AudioClip Clip(string name_)
	{
		AudioClip clip = new AudioClip();
		clip.name = name_;
		clip.length = 0.5f;
		return clip;
	}

	/// <summary>
	/// The map: camera bounds widening at x 10, 30, 50; spots Level 1 at the origin, Level 2 at x 40, Bonus 1 and
	/// Boss 1; Level 1 leads to Level 2 and Bonus 1, Level 2 to Boss 1. The managers are made by the map manager
	/// when absent, as on a map launched alone.
	/// </summary>
	public MapScene()
	{
		GameObject[] bounds = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			bounds[i] = new GameObject("Bounds" + i);
			bounds[i].AddComponent<BoxCollider>().size = new Vector3(20 + 40 * i, 1, 20 + 40 * i);
		}
		bounds[0].tag = "Bounds";

		Camera = new GameObject("MapCamera");
		Camera.tag = "MainCamera";
		Camera.active = false;
		Camera.AddComponent<Camera>();
		Camera.AddComponent<CYREVIO_CameraTD>()._initialTarget = bounds[0].transform;
		Add<CYREVIO_CameraTDPreset>(Camera, "Preset");
		Camera.active = true;

		GameObject gui = new GameObject("GUI");
		EZCameraSettings settings = new EZCameraSettings();
		settings.camera = Camera.camera;
		gui.AddComponent<UIManager>().uiCameras = new EZCameraSettings[] { settings };
		new GameObject("Fade").AddComponent<CYREVIO_ColorFade>();

		GameObject pause = new GameObject("MenuPause");
		pause.active = false;
		UIPanel pausePanel = pause.AddComponent<UIPanel>();
		pause.AddComponent<EZScreenPlacement>();
		Program.Set(pause.AddComponent<RALSAVO_MenuPause>(), "_menuPanel", pausePanel);
		Program.Set(pause.GetComponent<RALSAVO_MenuPause>(), "_mapPausePrefab", Engine.NewPrefab("MapPause"));
		pause.active = true;

		William = Animated("William", false, "idle", "walk", "inactiveidle");
		William.active = false;
		William.AddComponent<AutonomousVehicle>().MaxSpeed = 3f;
		CYREVIO_SteerForVehicleArrival steer = William.AddComponent<CYREVIO_SteerForVehicleArrival>();
		steer.targetRadius = 0.1f;
		steer.slowRadius = 1f;
		steer.timeToTarget = 0.2f;
		steer.maxAcceleration = 20f;
		CYREVIO_AnimationParams[] anims = { new CYREVIO_AnimationParams(), new CYREVIO_AnimationParams(), new CYREVIO_AnimationParams() };
		Program.Set(William.AddComponent<CYREVIO_BasicAnimation>(), "_animationsParams", anims);
		William.AddComponent<RALSAVO_WilliamMap>();
		William.active = true;
		Target = new GameObject("WilliamTarget");

		GameObject overlay = new GameObject("MapLevelOverlay");
		Overlay = overlay.AddComponent<UIPanel>();
		Overlay.deactivateAllOnDismiss = true;
		foreach (string label in new[] { "LevelTitle", "NightmareTitle", "NightmareSucceededTitle", "NightmareUnlockedTitle",
			"NightmareUnlockedDesc", "BonusTitle", "BonusRewardTitle", "BonusRewardDesc" }) Add<SpriteText>(overlay, label);
		Add<SimpleSprite>(overlay, "Medal");
		Add<UIStateToggleBtn>(overlay, "Vignettes").states = new string[21];

		ShopButton = new GameObject("ShopButton");
		ShopButton.AddComponent<UIPanel>().deactivateAllOnDismiss = true;
		Add<UIButton>(ShopButton, "Button");

		GameObject map = new GameObject("MapManager");
		map.active = false;
		for (int i = 0; i < 3; i++) map.AddComponent<AudioSource>();
		Manager = map.AddComponent<RALSAVO_MapManager>();
		Program.Set(Manager, "_william", William.transform);
		Program.Set(Manager, "_williamTarget", Target.transform);
		Program.Set(Manager, "_musicId", 1);
		Program.Set(Manager, "_musicIdBoss", 3);
		Program.Set(Manager, "_gameManagersPrefab", Program.ManagersPrefab());
		Program.Set(Manager, "_mapLevelOverlayPanel", Overlay);
		Program.Set(Manager, "_cameraBoundObjects", bounds);
		Program.Set(Manager, "_shopButtonPanel", ShopButton.GetComponent<UIPanel>());
		foreach (string clip in new[] { "_platformClip", "_platformBossClip", "_doorOpeningClip", "_levelSpotWonClip", "_levelSpotHugeWonClip" })
			Program.Set(Manager, clip, Clip(clip));
		map.active = true;

		RALSAVO_MapLevel boss = Spot(LevelType.Boss, 1, new Vector3(40, 0, 20));
		RALSAVO_MapLevel level2 = Spot(LevelType.Level, 2, new Vector3(40, 0, 0), boss);
		RALSAVO_MapLevel bonus = Spot(LevelType.Bonus, 1, new Vector3(0, 0, 6));
		Spot(LevelType.Level, 1, Vector3.zero, level2, bonus);
	}

	/// <summary>A level spot: collider, 3D button, platform, pastille, its vortex and memory prefabs, the overlay trigger.</summary>
	private RALSAVO_MapLevel Spot(LevelType type_, int num_, Vector3 position_, params RALSAVO_MapLevel[] next_)
	{
		GameObject go = new GameObject("Spot_" + type_ + num_);
		go.active = false;
		go.transform.position = position_;
		go.AddComponent<SphereCollider>().radius = 1f;
		go.AddComponent<UIButton3D>();
		RALSAVO_MapLevel spot = go.AddComponent<RALSAVO_MapLevel>();
		Program.Set(spot, "_type", type_);
		Program.Set(spot, "_num", num_);
		Program.Set(spot, "_nextLevels", next_);
		Program.Set(spot, "_nbLocks", 1);
		Program.Set(spot, "_textIdForDialogBox", "BONUS_DESC");
		GameObject platform = Animated("Platform", false, "Rise");
		platform.transform.parent = go.transform;
		Program.Set(spot, "_platformRoot", platform);
		GameObject pastille = Animated("Pastille", false, "Pastille_Princ_Apparition", "Pastille_Bonus_Apparition",
			"Pastille_Princ_Color_Bleu", "Pastille_Princ_Color_Jaune", "Pastille_Bonus_Color");
		pastille.transform.parent = go.transform;
		Program.Set(spot, "_pastille", pastille);
		Program.Set(spot, "_vortexMapPrefab", Animated("Vortex", true, "VORTEX_MAP_IN", "VORTEX_MAP_OUT"));
		Program.Set(spot, "_memoryMapBluePrefab", Animated("MemoryBlue", true, "SOUVENIR_MAP_IN", "SOUVENIR_MAP_CHANGE"));
		Program.Set(spot, "_memoryMapYellowPrefab", Animated("MemoryYellow", true, "SOUVENIR_MAP_IN", "SOUVENIR_MAP_CHANGE"));
		GameObject door = Animated("Door", false, "Take 001");
		door.transform.parent = go.transform;
		Program.Set(spot, "_bossDoor", door);
		Program.Set(go.AddComponent<RALSAVO_MapLevelOverlayTrigger>(), "_name", "NAME_" + type_ + num_);
		Program.Set(go.GetComponent<RALSAVO_MapLevelOverlayTrigger>(), "_description", "DESC_" + type_ + num_);
		go.active = true;
		Spots[type_.ToString() + num_] = spot;
		return spot;
	}
}
