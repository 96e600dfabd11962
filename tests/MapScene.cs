/*
 * Builds a map scene in code for tests: bounds colliders, the map camera, a shop camera sharing a
 * GUI manager, the pause menu, William with arrival steering, the level overlay, the shop button,
 * the map manager, the shop, and four linked level spots. Most objects are built inactive, given
 * components and field values through Program.Set, then reactivated, so Unity runs their Awake
 * only once the fields are filled. The constructor's order matters: the manager exists before the
 * shop button targets it, the shop camera and button exist before BuildShop, and each spot is made
 * after the spots it leads to. BuyButton is public so tests can add shop items after construction;
 * it relies on ShopPanel and ShopCamera.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>The map scene's objects as the scene would hold them: camera, spots, William, the overlay, the shop and its button.</summary>
public class MapScene
{
	/// <summary>
	/// Public handles that tests use to reach the built objects.
	/// </summary>
	public GameObject MapCamera, William, Target, ShopButton, ShopCamera, ShopPanel;
	public RALSAVO_MapManager Manager;
	public RALSAVO_ShopManager Shop;
	public UIPanel Overlay, CompanionOverlay, SpellOverlay;
	/// <summary>The shop's Big box (its Yes, No and OK buttons).</summary>
	public CYREVIO_DialogBoxManager.DialogBoxDef ShopBox;
	/// <summary>
	/// Keyed by type name plus number, such as "Level1", "Bonus1" or "Boss1"; filled by Spot.
	/// </summary>
	public readonly Dictionary<string, RALSAVO_MapLevel> Spots = new Dictionary<string, RALSAVO_MapLevel>();

	/// <summary>
	/// Makes a new object named name_, parents it under parent_, and returns the one component
	/// added to it.
	/// </summary>
	public static T Add<T>(GameObject parent_, string name_) where T : Component
	{
		GameObject go = new GameObject(name_);
		go.transform.parent = parent_.transform;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// The map: camera bounds widening at x 10, 30, 50; spots Level 1 at the origin, Level 2 at x 40, Bonus 1 and
	/// Boss 1 near Level 1; Level 1 leads to Level 2 and Bonus 1, Level 2 to Boss 1. The managers are made by the map manager
	/// when absent, as on a map launched alone.
	/// </summary>
	public MapScene()
	{
		// Three colliders, all at the origin, with sizes 20, 60 and 100 (i = 0, 1, 2), whose half
		// widths give the 10, 30 and 50 in the constructor's summary.
		GameObject[] bounds = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			bounds[i] = new GameObject("Bounds" + i);
			bounds[i].AddComponent<BoxCollider>().size = new Vector3(20 + 40 * i, 1, 20 + 40 * i);
		}
		// Only the first bounds object gets the "Bounds" tag.
		bounds[0].tag = "Bounds";

		MapCamera = new GameObject("MapCamera");
		MapCamera.tag = "MainCamera";
		// Kept inactive until CYREVIO_CameraTD has its initial target, so it never wakes without
		// one.
		MapCamera.active = false;
		MapCamera.AddComponent<Camera>();
		MapCamera.AddComponent<CYREVIO_CameraTD>()._initialTarget = bounds[0].transform;
		Add<CYREVIO_CameraTDPreset>(MapCamera, "Preset");
		MapCamera.active = true;

		ShopCamera = new GameObject("ShopCamera");
		// At x 1000 the shop camera and everything parented to it sit far from the map.
		ShopCamera.transform.position = new Vector3(1000, 0, -10);
		ShopCamera.AddComponent<Camera>();
		// The grayscale effect starts disabled.
		ShopCamera.AddComponent<GrayscaleEffect>().enabled = false;
		GameObject gui = new GameObject("GUI");
		EZCameraSettings shopSettings = new EZCameraSettings();
		shopSettings.camera = ShopCamera.camera;
		EZCameraSettings settings = new EZCameraSettings();
		settings.camera = MapCamera.camera;
		// The GUI manager gets both cameras, the shop camera listed first.
		gui.AddComponent<UIManager>().uiCameras = new EZCameraSettings[] { shopSettings, settings };
		new GameObject("BonusPacks").AddComponent<RALSAVO_BonusPackManager>();
		new GameObject("Fade").AddComponent<CYREVIO_ColorFade>();

		GameObject pause = new GameObject("MenuPause");
		// Inactive so RALSAVO_MenuPause has its panel and pause prefab before it wakes.
		pause.active = false;
		UIPanel pausePanel = pause.AddComponent<UIPanel>();
		pause.AddComponent<EZScreenPlacement>();
		Program.Set(pause.AddComponent<RALSAVO_MenuPause>(), "_menuPanel", pausePanel);
		Program.Set(pause.GetComponent<RALSAVO_MenuPause>(), "_mapPausePrefab", Engine.NewPrefab("MapPause"));
		pause.active = true;

		// William gets three clip names, matched by the three animation params below.
		William = GameTest.Animated("William", false, "idle", "walk", "inactiveidle");
		William.active = false;
		William.AddComponent<AutonomousVehicle>().MaxSpeed = 3f;
		CYREVIO_SteerForVehicleArrival steer = William.AddComponent<CYREVIO_SteerForVehicleArrival>();
		// Arrival settings: within 0.1 units of the target counts as arrived, and slowing starts 1
		// unit away.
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
		// Twenty-one vignette states, left as null strings.
		Add<UIStateToggleBtn>(overlay, "Vignettes").states = new string[21];

		ShopButton = new GameObject("ShopButton");
		ShopButton.AddComponent<UIPanel>().deactivateAllOnDismiss = true;
		UIButton shopButton = Add<UIButton>(ShopButton, "Button");

		GameObject map = new GameObject("MapManager");
		// The map manager stays inactive until every reference, id, clip and the bounds array is
		// set.
		map.active = false;
		// Three AudioSources on the manager's object.
		for (int i = 0; i < 3; i++) map.AddComponent<AudioSource>();
		Manager = map.AddComponent<RALSAVO_MapManager>();
		Program.Set(Manager, "_william", William.transform);
		Program.Set(Manager, "_williamTarget", Target.transform);
		// Music id 1 for the map and 3 for the boss.
		Program.Set(Manager, "_musicId", 1);
		Program.Set(Manager, "_musicIdBoss", 3);
		Program.Set(Manager, "_platformHeight", 0f);
		// The managers prefab the map manager can create when the scene runs alone.
		Program.Set(Manager, "_gameManagersPrefab", Program.ManagersPrefab());
		Program.Set(Manager, "_mapLevelOverlayPanel", Overlay);
		Program.Set(Manager, "_cameraBoundObjects", bounds);
		Program.Set(Manager, "_shopButtonPanel", ShopButton.GetComponent<UIPanel>());
		foreach (string clip in new[] { "_platformClip", "_platformBossClip", "_doorOpeningClip", "_levelSpotWonClip", "_levelSpotHugeWonClip" })
			Program.Set(Manager, clip, GameTest.Sound(clip, 0.5f));
		map.active = true;

		// Wired only now, since the button needs the manager as its target for LaunchShop.
		shopButton.scriptWithMethodToInvoke = Manager;
		shopButton.methodToInvoke = "LaunchShop";
		// Needs ShopCamera and ShopButton, both made above.
		BuildShop();

		// Spots are built in reverse: the boss first, then Level 2 leading to it, Bonus 1, and
		// last Level 1 leading to Level 2 and Bonus 1.
		RALSAVO_MapLevel boss = Spot(LevelType.Boss, 1, new Vector3(8, 0, 8));
		RALSAVO_MapLevel level2 = Spot(LevelType.Level, 2, new Vector3(40, 0, 0), boss);
		RALSAVO_MapLevel bonus = Spot(LevelType.Bonus, 1, new Vector3(0, 0, 6));
		Spot(LevelType.Level, 1, Vector3.zero, level2, bonus);
	}

	/// <summary>
	/// Makes a panel under parent_ with one SpriteText child per label; callers later find these
	/// children by name.
	/// </summary>
	private static UIPanel Panel(GameObject parent_, string name_, params string[] labels_)
	{
		UIPanel panel = Add<UIPanel>(parent_, name_);
		foreach (string label in labels_) Add<SpriteText>(panel.gameObject, label);
		return panel;
	}

	/// <summary>
	/// The shop, under its GUI camera: its panel (left inactive when dismissed) holding the companion and spell
	/// lists, the overlays, its Big and Small boxes with a picture, a Shooter prefab and a spell manager prefab.
	/// </summary>
	private void BuildShop()
	{
		GameObject shop = new GameObject("Shop");
		// Inactive until the shop manager and its dialog box manager have all their fields.
		shop.active = false;
		// Parented to the shop camera, so the shop sits with it near x 1000.
		shop.transform.parent = ShopCamera.transform;
		shop.AddComponent<AudioSource>();
		Shop = shop.AddComponent<RALSAVO_ShopManager>();
		ShopPanel = Add<UIPanel>(shop, "ShopPanel").gameObject;
		ShopPanel.GetComponent<UIPanel>().deactivateAllOnDismiss = true;
		CompanionOverlay = Panel(shop, "CompanionOverlay", "NameLabel", "DescLabel", "ColorLabel", "LifeLabel", "Param1Label", "Param2Label", "Param3Label");
		Add<SimpleSprite>(CompanionOverlay.gameObject, "Level2Star");
		Add<SimpleSprite>(CompanionOverlay.gameObject, "Level3Star");
		SpellOverlay = Panel(shop, "SpellOverlay", "NameLabel", "DescLabel", "CooldownLabel", "CostLabel");
		CompanionOverlay.deactivateAllOnDismiss = SpellOverlay.deactivateAllOnDismiss = true;
		Program.Set(Shop, "_shopPanel", ShopPanel.GetComponent<UIPanel>());
		Program.Set(Shop, "_companionShopOverlayPanel", CompanionOverlay);
		Program.Set(Shop, "_spellShopOverlayPanel", SpellOverlay);
		Program.Set(Shop, "_shopButtonPanel", ShopButton.GetComponent<UIPanel>());
		foreach (string clip in new[] { "_buyClip", "_grayscaleAudioClip", "_openAudioClip", "_closeAudioClip" }) Program.Set(Shop, clip, GameTest.Sound(clip, 0.5f));

		GameObject shooter = Engine.NewPrefab("Shooter");
		RALSAVO_Shooter prefab = shooter.AddComponent<RALSAVO_Shooter>();
		// One value per companion level, levels 1 to 3.
		Program.Set(prefab, "_maxLifePoints", new int[] { 10, 20, 30 });
		Program.Set(prefab, "_directLightDamageByLevel", new int[] { 1, 2, 3 });
		Program.Set(prefab, "_shootTimeByLevel", new float[] { 1.5f, 1.25f, 1f });
		// Ten companion slots; only index 1 holds the Shooter prefab.
		Program.Set(Shop, "_companionPrefabs", new RALSAVO_BasicCompanion[] { null, prefab, null, null, null, null, null, null, null, null });
		Program.Set(Shop, "_spellManagerPrefab", Engine.NewPrefab("SpellManager").AddComponent<RALSAVO_SpellManager>());

		// ShopBoxes carries an AudioSource and is the parent of both dialog boxes.
		GameObject boxes = Add<AudioSource>(shop, "ShopBoxes").gameObject;
		CYREVIO_DialogBoxManager.DialogBoxDef[] defs = new CYREVIO_DialogBoxManager.DialogBoxDef[2];
		for (int i = 0; i < 2; i++)
		{
			// Index 0 is the Big box, index 1 the Small box.
			UIPanel panel = Panel(boxes, i == 0 ? "ShopBoxBig" : "ShopBoxSmall", "Text", "Title", "Description");
			defs[i] = new CYREVIO_DialogBoxManager.DialogBoxDef();
			defs[i]._parentPanel = panel;
			defs[i]._buttonOK = Add<UIButton>(panel.gameObject, "OK");
			defs[i]._buttonYes = Add<UIButton>(panel.gameObject, "Yes");
			defs[i]._buttonNo = Add<UIButton>(panel.gameObject, "No");
			// Find succeeds because Panel just created Text, Title and Description under this
			// panel.
			defs[i]._spriteText = panel.transform.Find("Text").GetComponent<SpriteText>();
			defs[i]._alternateTitle = panel.transform.Find("Title").GetComponent<SpriteText>();
			defs[i]._alternateDesc = panel.transform.Find("Description").GetComponent<SpriteText>();
		}
		// Tests reach the Big box through ShopBox.
		ShopBox = defs[0];
		RALSAVO_ShopDialogBoxManager box = shop.AddComponent<RALSAVO_ShopDialogBoxManager>();
		Program.Set(box, "_dialogBoxComponents", boxes);
		Program.Set(box, "_dialogDefs", defs);
		// The dialog box manager's text and picture both come from the Big box.
		Program.Set(box, "_spriteText", defs[0]._spriteText);
		Program.Set(box, "_picture", Add<UIStateToggleBtn>(defs[0]._parentPanel.gameObject, "Picture"));
		Program.Set(box, "_popInClip", GameTest.Sound("PopIn", 0.5f));
		Program.Set(box, "_popOutClip", GameTest.Sound("PopOut", 0.5f));
		shop.active = true;
	}

	/// <summary>
	/// A shop button in the shop panel (three levels under its list, as BuyingCoroutine climbs): a state toggle
	/// ToBuy, Bought, Unbuyable (and Disabled) with four layers and a box collider, calling Buy when clicked, with
	/// its buy script (fields given as name, value pairs) and its overlay trigger. At offset_ before the shop camera.
	/// </summary>
	public T BuyButton<T>(string name_, Vector3 offset_, params object[] fields_) where T : MonoBehaviour
	{
		// The first call finds nothing and builds List/Page/Column under the shop panel; later
		// calls reuse that same Column.
		Transform column = ShopPanel.transform.Find("List/Page/Column");
		if (column == null)
		{
			column = new GameObject("Column").transform;
			column.parent = new GameObject("Page").transform;
			column.parent.parent = new GameObject("List").transform;
			column.parent.parent.parent = ShopPanel.transform;
		}
		GameObject go = new GameObject(name_);
		// Inactive until the toggle, the buy script and its fields are set.
		go.active = false;
		go.transform.parent = column;
		// The shop camera is at (1000, 0, -10), so with no offset the button sits at (1000, 0, 0),
		// 10 units in front of it.
		go.transform.position = ShopCamera.transform.position + new Vector3(0, 0, 10) + offset_;
		go.AddComponent<BoxCollider>();
		RALSAVO_UIStateToggleBtn toggle = go.AddComponent<RALSAVO_UIStateToggleBtn>();
		// Four states, each given its own sprite layer below.
		toggle.states = new[] { "ToBuy", "Bought", "Unbuyable", "Disabled" };
		toggle.layers = new SpriteRoot[4];
		for (int i = 0; i < 4; i++) toggle.layers[i] = Add<SimpleSprite>(go, "Layer" + i);
		T buy = go.AddComponent<T>();
		// fields_ alternates names and values: index 0 is a name, index 1 its value, and so on.
		for (int i = 0; i < fields_.Length; i += 2) Program.Set(buy, (string)fields_[i], fields_[i + 1]);
		// A RALSAVO_BuySpell gets the spell overlay trigger; any other buy script gets the
		// companion one.
		if (buy is RALSAVO_BuySpell) go.AddComponent<RALSAVO_SpellShopOverlayTrigger>(); else go.AddComponent<RALSAVO_CompagnonShopOverlayTrigger>();
		// A click calls Buy on the buy script.
		toggle.scriptWithMethodToInvoke = buy;
		toggle.methodToInvoke = "Buy";
		go.active = true;
		return buy;
	}

	/// <summary>A level spot: collider, 3D button, platform, pastille, its vortex and memory prefabs, the overlay trigger.</summary>
	private RALSAVO_MapLevel Spot(LevelType type_, int num_, Vector3 position_, params RALSAVO_MapLevel[] next_)
	{
		// Named after the type and number, as in "Spot_Boss1".
		GameObject go = new GameObject("Spot_" + type_ + num_);
		go.active = false;
		go.transform.position = position_;
		// The radius 1 sphere is what the 3D button uses for clicks.
		go.AddComponent<SphereCollider>().radius = 1f;
		UIButton3D button = go.AddComponent<UIButton3D>();
		RALSAVO_MapLevel spot = go.AddComponent<RALSAVO_MapLevel>();
		button.scriptWithMethodToInvoke = spot;
		// A click calls LaunchLevel on the spot.
		button.methodToInvoke = "LaunchLevel";
		Program.Set(spot, "_type", type_);
		Program.Set(spot, "_num", num_);
		Program.Set(spot, "_nextLevels", next_);
		// Every spot gets one lock and the text id BONUS_DESC, whatever its type.
		Program.Set(spot, "_nbLocks", 1);
		Program.Set(spot, "_textIdForDialogBox", "BONUS_DESC");
		GameObject platform = GameTest.Animated("Platform", false, "Rise");
		platform.transform.parent = go.transform;
		Program.Set(spot, "_platformRoot", platform);
		// The pastille holds both the main and the bonus appearance clips, with blue, yellow and
		// bonus colours.
		GameObject pastille = GameTest.Animated("Pastille", false, "Pastille_Princ_Apparition", "Pastille_Bonus_Apparition",
			"Pastille_Princ_Color_Bleu", "Pastille_Princ_Color_Jaune", "Pastille_Bonus_Color");
		pastille.transform.parent = go.transform;
		Program.Set(spot, "_pastille", pastille);
		// These three are passed with true, unlike the platform, pastille and door, which are
		// passed false and parented to the spot.
		Program.Set(spot, "_vortexMapPrefab", GameTest.Animated("Vortex", true, "VORTEX_MAP_IN", "VORTEX_MAP_OUT"));
		Program.Set(spot, "_memoryMapBluePrefab", GameTest.Animated("MemoryBlue", true, "SOUVENIR_MAP_IN", "SOUVENIR_MAP_CHANGE"));
		Program.Set(spot, "_memoryMapYellowPrefab", GameTest.Animated("MemoryYellow", true, "SOUVENIR_MAP_IN", "SOUVENIR_MAP_CHANGE"));
		// Every spot gets a door, not only the boss.
		GameObject door = GameTest.Animated("Door", false, "Take 001");
		door.transform.parent = go.transform;
		Program.Set(spot, "_bossDoor", door);
		// Overlay text keys follow the same pattern, as in NAME_Level1 and DESC_Level1.
		Program.Set(go.AddComponent<RALSAVO_MapLevelOverlayTrigger>(), "_name", "NAME_" + type_ + num_);
		Program.Set(go.GetComponent<RALSAVO_MapLevelOverlayTrigger>(), "_description", "DESC_" + type_ + num_);
		go.active = true;
		// A second spot with the same type and number would replace the first in Spots.
		Spots[type_.ToString() + num_] = spot;
		return spot;
	}
}
