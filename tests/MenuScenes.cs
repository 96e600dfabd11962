using System;
using System.IO;
using UnityEngine;

/// <summary>The menu scenes' objects, built as the scenes hold them; the console shows what a player sees.</summary>
public abstract class MenuTest : GameTest
{
	private readonly TextWriter _console = Console.Out;
	protected readonly StringWriter Log = new StringWriter();

	protected MenuTest()
	{
		Console.SetOut(Log);
	}

	public override void Dispose()
	{
		Console.SetOut(_console);
		base.Dispose();
	}

	/// <summary>The managers prefab as the host builds it; the menus' music is id 6.</summary>
	protected static GameObject ManagersPrefab()
	{
		GameObject prefab = Program.ManagersPrefab();
		AudioClip[] clips = new AudioClip[7];
		for (int i = 0; i < clips.Length; i++) clips[i] = new AudioClip { name = "Music" + i, length = 60f };
		Program.Set(prefab.GetComponent<CYREVIO_MusicManager>(), "_clips", clips);
		return prefab;
	}

	/// <summary>The UI root with its camera, and the managers as RALSAVO_Start instantiates them.</summary>
	protected static void Managers()
	{
		Gui();
		UnityEngine.Object.Instantiate(ManagersPrefab(), new Vector3(0f, 0f, 1f), Quaternion.identity);
	}

	/// <summary>The scene's UI root: UIManager with one UI camera.</summary>
	protected static void Gui()
	{
		GameObject gui = new GameObject("GUI");
		GameObject camera = new GameObject("UICamera");
		camera.transform.parent = gui.transform;
		camera.AddComponent<Camera>();
		gui.AddComponent<UIManager>().uiCameras = new EZCameraSettings[] { new EZCameraSettings { camera = camera.camera } };
	}

	/// <summary>An inactive object with the component: its fields are set before Awake, then Wake activates it.</summary>
	protected static T Add<T>(GameObject parent_, string name_) where T : Component
	{
		GameObject go = new GameObject(name_);
		if (parent_ != null) go.transform.parent = parent_.transform;
		go.active = false;
		return go.AddComponent<T>();
	}

	protected static T Wake<T>(T component_) where T : Component
	{
		component_.gameObject.active = true;
		return component_;
	}

	/// <summary>A button that invokes the method of the script, as set in the scene.</summary>
	protected static UIButton Button(GameObject parent_, string name_, MonoBehaviour script_, string method_)
	{
		UIButton button = Add<UIButton>(parent_, name_);
		button.scriptWithMethodToInvoke = script_;
		button.methodToInvoke = method_;
		return Wake(button);
	}

	/// <summary>A pointer event, as EZ GUI's UIManager sends it to the control under the pointer.</summary>
	protected static void Send(IUIObject control_, POINTER_INFO.INPUT_EVENT evt_)
	{
		POINTER_INFO ptr = new POINTER_INFO { evt = evt_, targetObj = control_ };
		control_.OnInput(ref ptr);
	}

	protected static void Click(IUIObject control_)
	{
		Send(control_, POINTER_INFO.INPUT_EVENT.TAP);
	}

	protected static void Type(KeyCode key_)
	{
		Engine.Press(key_);
		Engine.Step();
		Engine.Release(key_);
		Engine.Step();
	}

	/// <summary>A part of the managers' dialog box of that size ("Big", "Small"): "OK", "Yes", "No", "Text"...</summary>
	protected static T BoxPart<T>(string size_, string part_) where T : Component
	{
		return GameObject.Find("DialogBox" + size_).transform.Find(part_).GetComponent<T>();
	}

	/// <summary>The Menus scene: the menu manager (which instantiates the managers), its panel manager and panels.</summary>
	protected class MenusScene
	{
		public CYREVIO_MenuManager Manager;
		public UIPanelManager Panels;
		public RALSAVO_MenuMain Main;
		public RALSAVO_MenuMain MainNew;

		public MenusScene(bool firstTutoPlayed_)
		{
			Gui();
			Manager = Add<CYREVIO_MenuManager>(null, "MenuManager");
			Panels = Wake(Add<UIPanelManager>(Manager.gameObject, "PanelManager"));
			Main = Add<RALSAVO_MenuMain>(Panels.gameObject, "MainMenu");
			Wake(Main.gameObject.AddComponent<UIPanel>());
			MainNew = Add<RALSAVO_MenuMain>(Panels.gameObject, "MainMenu_New");
			Wake(MainNew.gameObject.AddComponent<UIPanel>());

			RALSAVO_GameProfile empty = Engine.NewPrefab("GameProfile").AddComponent<RALSAVO_GameProfile>();
			empty.gameObject.AddComponent<CYREVIO_DataSaver>();
			Program.Set(Manager, "_backMovie", "Shado_Menus");
			Program.Set(Manager, "_initialMenu", Panels);
			Program.Set(Manager, "_gameManagersPrefab", ManagersPrefab());
			Program.Set(Manager, "_introVideoName", "Shado_Intro");
			Program.Set(Manager, "_emptyGameProfile", empty);
			Wake(Manager);
			CYREVIO_Mgr.Profile.FirstTutoPlayed = firstTutoPlayed_;
		}
	}
}
