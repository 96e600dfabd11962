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

	/// <summary>True when the console shows that line (e.g. "[panel in] MainMenu").</summary>
	protected bool Logged(string line_)
	{
		return (Environment.NewLine + Log).Contains(Environment.NewLine + line_ + Environment.NewLine);
	}

	/// <summary>The saved file of a saver's component type, e.g. "CYREVIO_GameOptions".</summary>
	protected static string Saved(string type_)
	{
		return File.ReadAllText(Path.Combine(Application.persistentDataPath, type_ + ".save"));
	}

	/// <summary>The UI root with its camera, and the managers as RALSAVO_Start instantiates them.</summary>
	protected static void Managers()
	{
		Program.BuildUI();
		UnityEngine.Object.Instantiate(Program.ManagersPrefab(), new Vector3(0f, 0f, 1f), Quaternion.identity);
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

	/// <summary>Clicks a button of the scene that invokes the script's method, and runs the frame.</summary>
	protected static void Press(MonoBehaviour script_, string method_)
	{
		Click(Button(script_.gameObject, method_, script_, method_));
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
		public UIPanelManager Panels;
		public RALSAVO_MenuMain Main;
		public RALSAVO_MenuMain MainNew;

		public MenusScene(bool firstTutoPlayed_)
		{
			Program.BuildUI();
			CYREVIO_MenuManager manager = Add<CYREVIO_MenuManager>(null, "MenuManager");
			Panels = Wake(Add<UIPanelManager>(manager.gameObject, "PanelManager"));
			Main = Add<RALSAVO_MenuMain>(Panels.gameObject, "MainMenu");
			Wake(Main.gameObject.AddComponent<UIPanel>());
			MainNew = Add<RALSAVO_MenuMain>(Panels.gameObject, "MainMenu_New");
			Wake(MainNew.gameObject.AddComponent<UIPanel>());

			RALSAVO_GameProfile empty = Engine.NewPrefab("GameProfile").AddComponent<RALSAVO_GameProfile>();
			empty.gameObject.AddComponent<CYREVIO_DataSaver>();
			Program.Set(manager, "_backMovie", "Shado_Menus");
			Program.Set(manager, "_initialMenu", Panels);
			Program.Set(manager, "_gameManagersPrefab", Program.ManagersPrefab());
			Program.Set(manager, "_introVideoName", "Shado_Intro");
			Program.Set(manager, "_emptyGameProfile", empty);
			Wake(manager);
			CYREVIO_Mgr.Profile.FirstTutoPlayed = firstTutoPlayed_;
		}
	}

	/// <summary>The options panel of the Menus scene: its sliders, texts and back button (to the main menu).</summary>
	protected class OptionsMenu
	{
		public RALSAVO_MenuOptions Menu;
		public UISlider Gamma, Sound, Music, Camera;
		public SpriteText Language, Subtitle, Quality;
		public UIBtnChangePanel Back;

		public OptionsMenu(UIPanelManager panels_)
		{
			Menu = Add<RALSAVO_MenuOptions>(panels_.gameObject, "Options");
			Menu.gameObject.AddComponent<UIPanel>();
			Gamma = Slider("_gammaSlider");
			Sound = Slider("_soundSlider");
			Music = Slider("_musicSlider");
			Camera = Slider("_cameraSlider");
			Language = Text("_languageText");
			Subtitle = Text("_subtitleText");
			Quality = Text("_qualityText");
			Back = Wake(Add<UIBtnChangePanel>(Menu.gameObject, "Back"));
			Back.scriptWithMethodToInvoke = Menu;
			Back.methodToInvoke = "OnOptionBack";
			Program.Set(Menu, "_backButton", Back);
			Wake(Menu);
		}

		private UISlider Slider(string field_)
		{
			UISlider slider = Wake(Add<UISlider>(Menu.gameObject, field_));
			Program.Set(Menu, field_, slider);
			return slider;
		}

		private SpriteText Text(string field_)
		{
			SpriteText text = Wake(Add<SpriteText>(Menu.gameObject, field_));
			Program.Set(Menu, field_, text);
			return text;
		}
	}
}
