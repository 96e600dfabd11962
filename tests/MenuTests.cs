/*
 * Drives the menu scenes with scripted clicks, key taps and menu method calls, then checks what
 * those produce. The checks read panels logged in and out, the profile and options held by
 * CYREVIO_Mgr, saved JSON text, level requests recorded by Engine, and the quit flag. Each test
 * first builds its scene: MenusScene, OptionsMenu, a level through LevelStarted, or components
 * assembled with Add and Wake. It then advances simulated time with Engine.Step, Engine.Run or
 * RunUntil before acting. MenusShown and PauseAndClick hold the shared setup of waiting for the
 * main menu and opening the pause menu. Dialog boxes are reached through BoxPart by box size and
 * part name, and the tests let time run between opening a box and answering it.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The jobs of the menu scenes: title, Menus scene, main menu, options, pause, nightmares, debug menu.</summary>
public class MenuTests : MenuTest
{
	/// <summary>
	/// The first-tutorial flag picks which main panel comes in: false gives MainMenu_New and true
	/// gives MainMenu, after the same movie and music start.
	/// </summary>
	[Theory]
	[InlineData(false, "[panel in] MainMenu_New")]
	[InlineData(true, "[panel in] MainMenu")]
	public void MenusScenePlaysItsMovieAndMusicThenBringsInTheMainMenu(bool firstTutoPlayed_, string panel_)
	{
		MenusScene scene = new MenusScene(firstTutoPlayed_);
		// Waits for whichever panel comes in first, bounded by 20f, so the next assert can check
		// that it is the expected one.
		RunUntil(() => Log.ToString().Contains("[panel in]"), 20f);
		Assert.True(Logged(panel_));
		Assert.True(CYREVIO_Mgr.Movie.IsPlaying);
		AudioSource music = MusicTrack();
		Assert.True(music.isPlaying);
		Assert.Equal("Music6", music.clip.name);
	}

	/// <summary>
	/// Builds the scene and waits until the cursor shows and the menu movie is past frame 478. The
	/// tests that click main-menu buttons use this as their point to start.
	/// </summary>
	private static MenusScene MenusShown(bool firstTutoPlayed_)
	{
		MenusScene scene = new MenusScene(firstTutoPlayed_);
		RunUntil(() => CYREVIO_Mgr.Cursor.showCursor && CYREVIO_Mgr.Movie.CurrentFrame > 478, 20f);
		return scene;
	}

	[Fact]
	public void NewAdventureForAFirstTimerSavesAFreshProfileThenPlaysTheIntroAndLoadsTheTutorial()
	{
		MenusScene scene = MenusShown(false);
		// The old profile is marked with 5 eaten eggs, so the 0 read back from the new profile and
		// from the saved text proves a fresh profile was both made and written.
		RALSAVO_GameProfile old = CYREVIO_Mgr.Profile;
		old._nbEatenEggs = 5;
		Click(Button(scene.MainNew.gameObject, "NewGame", scene.MainNew, "OnMainAventure"));
		// One step lets the click handler run before the profile is checked.
		Engine.Step();

		Assert.NotSame(old, CYREVIO_Mgr.Profile);
		Assert.Equal(0, CYREVIO_Mgr.Profile._nbEatenEggs);
		Assert.Contains("\"_nbEatenEggs\": 0", Saved("RALSAVO_GameProfile"));

		// After the new profile is marked as launched, the intro movie plays. Escape skips it,
		// which is logged, and that leads to the tutorial level request with ComingFromMap set.
		RunUntil(() => CYREVIO_Mgr.Profile.MenusAlreadyLaunched, 15f);
		Engine.Step();
		Assert.True(CYREVIO_Mgr.Movie.IsPlaying);
		Tap(KeyCode.Escape);
		RunUntil(() => Engine.LevelRequests.Count > 0, 5f);
		Assert.Equal(new[] { "Level_Tuto" }, Engine.LevelRequests);
		Assert.True(CYREVIO_Mgr.Profile.ComingFromMap);
		Assert.Contains("Movie skipped Shado_Intro", Log.ToString());
	}

	[Fact]
	public void ContinueLoadsTheMap()
	{
		MenusScene scene = MenusShown(true);
		// The returning-player main panel has Continue. Its only request is Map, and the main
		// panel is logged leaving.
		Click(Button(scene.Main.gameObject, "Continue", scene.Main, "OnMainContinue"));
		RunUntil(() => Engine.LevelRequests.Count > 0, 15f);
		Assert.Equal(new[] { "Map" }, Engine.LevelRequests);
		Assert.True(Logged("[panel out] MainMenu"));
	}

	[Fact]
	public void NewAdventureForAReturningPlayerAsksFirstAndNoKeepsTheProfile()
	{
		MenusScene scene = MenusShown(true);
		RALSAVO_GameProfile old = CYREVIO_Mgr.Profile;
		UIButton newGame = Button(scene.Main.gameObject, "NewGame", scene.Main, "OnMainAventure");
		// A returning player gets the big box asking first. The half second lets it open before
		// its text and buttons are read.
		Click(newGame);
		Engine.Run(0.5f);
		Assert.Equal("Start a new adventure? Your progress will be lost.", BoxPart<SpriteText>("Big", "Text").Text);
		// No keeps the very same profile object and closes the box. Yes, on the second try,
		// replaces the profile with one whose FirstTutoPlayed is false.
		Click(BoxPart<UIButton>("Big", "No"));
		Engine.Run(1f);
		Assert.Same(old, CYREVIO_Mgr.Profile);
		Assert.False(CYREVIO_Mgr.DialogBox.Started);

		Click(newGame);
		Engine.Run(0.5f);
		Click(BoxPart<UIButton>("Big", "Yes"));
		Engine.Run(1f);
		Assert.NotSame(old, CYREVIO_Mgr.Profile);
		Assert.False(CYREVIO_Mgr.Profile.FirstTutoPlayed);
	}

	[Fact]
	public void ExitAsksThenYesSavesProfileAndSettingsAndQuits()
	{
		MenusScene scene = MenusShown(true);
		// Exit uses the small box rather than the big one.
		UIButton exit = Button(scene.Main.gameObject, "Exit", scene.Main, "OnMainExit");
		Click(exit);
		Engine.Run(0.5f);
		Click(BoxPart<UIButton>("Small", "No"));
		Engine.Run(0.5f);
		Assert.False(Engine.QuitRequested);
		Assert.False(CYREVIO_Mgr.DialogBox.Started);

		Click(exit);
		Engine.Run(0.5f);
		// QuitRequested is checked right after the Yes click with no time run, so the quit and
		// both saves, profile and options, happen within the click.
		Click(BoxPart<UIButton>("Small", "Yes"));
		Assert.True(Engine.QuitRequested);
		Assert.NotEmpty(Saved("RALSAVO_GameProfile"));
		Assert.NotEmpty(Saved("CYREVIO_GameOptions"));
	}

	[Fact]
	public void CreditsPlayToTheEndCheckWatchTheCreditsThenTheMenuComesBack()
	{
		MenusScene scene = MenusShown(true);
		Click(Button(scene.Main.gameObject, "Credits", scene.Main, "OnCredits"));
		// The credits movie gets up to 100 of simulated time to reach its end. The following step
		// lets the WatchTheCredits challenge be reported.
		RunUntil(() => Log.ToString().Contains("End of movie Shado_Credits"), 100f);
		Engine.Step();
		Assert.Contains("Challenge WatchTheCredits succeeded", Log.ToString());
		// Once the credits end, the menu comes back: the cursor shows, the movie is back at frame
		// 478 or later, and Music6 plays again.
		RunUntil(() => CYREVIO_Mgr.Cursor.showCursor && CYREVIO_Mgr.Movie.CurrentFrame >= 478, 5f);
		Assert.True(CYREVIO_Mgr.Profile.MenusAlreadyLaunched);
		Assert.Equal("Music6", MusicTrack().clip.name);
	}

	[Fact]
	public void TitleScreenBringsInThePanelOfItsButtonOnAnyKey()
	{
		// The title screen is assembled by hand: a panel manager with a MainMenu panel, and a
		// title whose PressAnyKey button targets that panel.
		UIPanelManager panels = Wake(Add<UIPanelManager>(null, "Panels"));
		RALSAVO_MenuTitle title = Add<RALSAVO_MenuTitle>(panels.gameObject, "Title");
		Wake(Add<UIBtnChangePanel>(title.gameObject, "PressAnyKey")).panel = "MainMenu";
		Wake(Add<UIPanel>(panels.gameObject, "MainMenu"));
		// The private panel manager field is set before Wake, so the title has it from the time it
		// wakes.
		Program.Set(title, "_panelManager", panels);
		Wake(title);
		// A second with no input must not bring the panel in. A single Space tap then brings it in
		// at once.
		Engine.Run(1f);
		Assert.False(Logged("[panel in] MainMenu"));
		Tap(KeyCode.Space);
		Assert.True(Logged("[panel in] MainMenu"));
	}

	[Fact]
	public void OptionsArrowsAndSlidersSetTheSettingsAndWhatTheyDrive()
	{
		MenusScene scene = new MenusScene(true);
		OptionsMenu options = new OptionsMenu(scene.Panels);
		GameObject camera = new GameObject("Camera");
		camera.AddComponent<ColorCorrectionCurves>();
		ColorCorrectionCurves curves = camera.AddComponent<ColorCorrectionCurves>();
		camera.AddComponent<CYREVIO_GammaUpdater>();
		GameObject fx = new GameObject("Fx");
		// An effects source at 0.8 reads 0.4 after one step and 0.32 after the effects arrow steps
		// left. Both match 0.8 times an effects setting of 0.5, then 0.4.
		fx.AddComponent<AudioSource>().volume = 0.8f;
		fx.AddComponent<CYREVIO_EffectsVolumeUpdater>();
		// A text tagged with a menu id lets the language change be seen on an ordinary label,
		// which reads Oui once French is chosen.
		SpriteText yes = Wake(Add<SpriteText>(scene.Main.gameObject, "Yes"));
		yes.textId = "MENU_ID009";
		Engine.Step();
		Assert.Equal(0.4f, fx.audio.volume, 3);
		Assert.Equal("English", options.Language.Text);
		Assert.Equal("Off", options.Subtitle.Text);
		Assert.Equal("High", options.Quality.Text);

		// Gamma steps down to 4, and the camera curves' green key 1 follows as 0.9.
		Press(options.Menu, "OnOptionGammaLeft");
		Assert.Equal(4, CYREVIO_Mgr.Options.Gamma);
		Assert.Equal(0.9f, curves.greenChannel.keys[1].value);
		// The music arrow moves the setting to 0.6, and every music source on the music manager
		// takes that volume.
		Press(options.Menu, "OnOptionMusicRight");
		foreach (AudioSource music in CYREVIO_Mgr.Music.Components.GetComponents<AudioSource>()) Assert.Equal(0.6f, music.volume);
		options.Music.transform.position = new Vector3(0f, 0f, 10f);
		// A 4-wide collider centred at x 0 gives the slider a span from -2 to 2. The drag is
		// released at 0.92, 73% along that span, and the test expects the setting and every music
		// source to read 0.7.
		options.Music.gameObject.AddComponent<BoxCollider>().size = new Vector3(4f, 0.5f, 0.1f);
		LevelScene.DragPointer(new Vector3(-1f, 0f, 10f), new Vector3(0.92f, 0f, 10f));
		Assert.Equal(0.7f, CYREVIO_Mgr.Options.MusicVolume);
		foreach (AudioSource music in CYREVIO_Mgr.Music.Components.GetComponents<AudioSource>()) Assert.Equal(0.7f, music.volume);
		Press(options.Menu, "OnOptionSoundEffectsLeft");
		Assert.Equal(0.32f, fx.audio.volume, 3);
		Press(options.Menu, "OnOptionCameraRight");
		Assert.Equal(0.2f, options.Camera.Value);
		Assert.Equal(0.55f, CYREVIO_Mgr.Options.CameraVelocity, 3);

		Press(options.Menu, "OnOptionLanguageRight");
		Assert.Equal(1, CYREVIO_Mgr.Options.Language);
		Assert.Equal("Oui", yes.Text);
		Assert.Equal("Français", options.Language.Text);
		Press(options.Menu, "OnOptionSubtitleRight");
		Assert.Equal(1, CYREVIO_Mgr.Options.Subtitle);
		Assert.Equal("Activés", options.Subtitle.Text);
		// Quality right reaches 4, shown as Très haute. A second right press leaves the text
		// unchanged, since 4 is the top. Left then sets Unity's quality level to 3.
		Press(options.Menu, "OnOptionQualityRight");
		Assert.Equal(4, CYREVIO_Mgr.Options.Quality);
		Assert.Equal("Très haute", options.Quality.Text);
		Press(options.Menu, "OnOptionQualityRight");
		Assert.Equal("Très haute", options.Quality.Text);
		Press(options.Menu, "OnOptionQualityLeft");
		Assert.Equal(3, QualitySettings.GetQualityLevel());

		// A scene named Next is registered to build UI and is then loaded. The new GUI click
		// source picks up the effects setting, 0.4 after the earlier left arrow.
		Engine.Scenes["Next"] = () => Program.BuildUI();
		Application.LoadLevel("Next");
		Engine.Step();
		Assert.Equal(0.4f, CYREVIO_Mgr.GUISound.ClickAudioSource.volume);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void OptionsBackOrEscapeSavesTheSettingsAndBringsInTheMainMenu(bool escape_)
	{
		MenusScene scene = MenusShown(true);
		OptionsMenu options = new OptionsMenu(scene.Panels);
		UIBtnChangePanel open = Wake(Add<UIBtnChangePanel>(scene.Main.gameObject, "OptionsButton"));
		open.panel = "Options";
		Click(open);
		Engine.Step();
		// Music is moved from 0.5 to 0.6 so the saved options show a value that only this change
		// could write.
		Press(options.Menu, "OnOptionMusicRight");
		// The log is cleared so the later MainMenu assert only sees the panel coming back after
		// Options, not the one from MenusShown.
		Log.GetStringBuilder().Clear();
		if (escape_) Tap(KeyCode.Escape);
		else { Click(options.Back); Engine.Step(); }

		Assert.Contains("\"_musicVolume\": 0.6", Saved("CYREVIO_GameOptions"));
		Assert.True(Logged("[panel in] MainMenu"));
	}

	[Theory]
	[InlineData(true, "French", "Français", "Activés")]
	[InlineData(false, "English", "French", "Off")]
	public void OptionsOpenOnTheSavedLanguageOrOnFirstLaunchOnTheCurrentOne(bool firstTime_, string language_, string shown_, string subtitles_)
	{
		// When FirstTime is false, the saved index 1 is shown, named French in the English
		// localisation, and subtitles stay Off. When FirstTime is true, the current French
		// localisation is shown, named Français, with subtitles Activés.
		CYREVIO_LocalizationManager.Language = language_;
		MenusScene scene = new MenusScene(true);
		CYREVIO_Mgr.Options.FirstTime = firstTime_;
		CYREVIO_Mgr.Options.Language = 1;
		OptionsMenu options = new OptionsMenu(scene.Panels);
		Engine.Step();
		Assert.Equal(shown_, options.Language.Text);
		Assert.Equal(subtitles_, options.Subtitle.Text);
	}

	/// <summary>
	/// The arrows hold 1 and 0 at the ends. From 0.34, left gives 0.3, the tenth below, not 0.24.
	/// </summary>
	[Theory]
	[InlineData(1f, "OnOptionMusicRight", 1f)]
	[InlineData(0f, "OnOptionMusicLeft", 0f)]
	[InlineData(0.34f, "OnOptionMusicLeft", 0.3f)]
	public void ArrowsStepTheSliderToATenthWithinItsRange(float value_, string arrow_, float expected_)
	{
		OptionsMenu options = new OptionsMenu(new MenusScene(true).Panels);
		Engine.Step();
		options.Music.Value = value_;
		Press(options.Menu, arrow_);
		Assert.Equal(expected_, options.Music.Value);
		Assert.Equal(expected_, CYREVIO_Mgr.Options.MusicVolume);
	}

	[Fact]
	public void LanguageArrowsWrapAroundTheTwoLanguages()
	{
		OptionsMenu options = new OptionsMenu(new MenusScene(true).Panels);
		Engine.Step();
		// From index 0, left wraps to 1, French, and right wraps back to 0, English.
		Press(options.Menu, "OnOptionLanguageLeft");
		Assert.Equal(1, CYREVIO_Mgr.Options.Language);
		Assert.Equal("French", CYREVIO_LocalizationManager.Language);
		Press(options.Menu, "OnOptionLanguageRight");
		Assert.Equal(0, CYREVIO_Mgr.Options.Language);
		Assert.Equal("English", options.Language.Text);
	}

	[Fact]
	public void NightmareMenuShowsLockedAndUnlockedEntriesWavesMedalsAndTheHoverTip()
	{
		Managers();
		// Entries 0 and 1 are enabled with 25 and 5 waves, and entry 2 is locked with 0.
		int[] waves = { 25, 5, 0 };
		for (int i = 0; i < 3; i++) CYREVIO_Mgr.Profile.Nightmares[i] = new RALSAVO_NightmareParams { Enabled = i < 2, NbWaves = waves[i] };
		RALSAVO_MenuNightmare menu = Add<RALSAVO_MenuNightmare>(null, "Nightmares");
		RALSAVO_NightmareComponents[] entries = new RALSAVO_NightmareComponents[3];
		for (int i = 0; i < 3; i++)
		{
			entries[i] = new RALSAVO_NightmareComponents();
			entries[i]._button = Wake(Add<RALSAVO_UIButton>(menu.gameObject, "Nightmare" + i));
			entries[i]._infos = Wake(Add<SpriteText>(menu.gameObject, "Infos" + i));
			entries[i]._medal = Wake(Add<UIButton>(menu.gameObject, "Medal" + i));
			// Each medal has three layers in the order bronze, silver, gold, which the
			// hidden-state asserts below index by position.
			entries[i]._medal.layers = new[] { Wake(Add<SpriteRoot>(menu.gameObject, "Bronze")), Wake(Add<SpriteRoot>(menu.gameObject, "Silver")), Wake(Add<SpriteRoot>(menu.gameObject, "Gold")) };
		}
		UIPanel tip = Wake(Add<UIPanel>(menu.gameObject, "UnlockTip"));
		SpriteText unlockText = Wake(Add<SpriteText>(tip.gameObject, "UnlockText")), medalText = Wake(Add<SpriteText>(tip.gameObject, "MedalText"));
		Program.Set(menu, "nightmareGUI", entries);
		// The thresholds are gold 30, silver 20 and bronze 10 waves for every entry.
		Program.Set(menu, "_goldWaves", new[] { 30, 30, 30 });
		Program.Set(menu, "_silverWaves", new[] { 20, 20, 20 });
		Program.Set(menu, "_bronzeWaves", new[] { 10, 10, 10 });
		Program.Set(menu, "_unlockTip", tip);
		UIBtnChangePanel back = Wake(Add<UIBtnChangePanel>(menu.gameObject, "Back"));
		Program.Set(menu, "_backButton", back);
		Program.Set(menu, "_unlockTipSpriteText", unlockText);
		Program.Set(menu, "_medalTipSpriteText", medalText);
		Wake(menu);
		Engine.Step();

		Assert.Equal(new[] { true, true, false }, Array.ConvertAll(entries, e => e._button.controlIsEnabled));
		Assert.Equal(new[] { "25   waves", "5   waves", "" }, Array.ConvertAll(entries, e => e._infos.Text));
		// 25 waves reaches silver but not gold, so only layer 1 shows. Entry 1 has 5 waves, below
		// bronze, so all of its layers stay hidden.
		Assert.Equal(new[] { true, false, true }, Array.ConvertAll(entries[0]._medal.layers, l => l.IsHidden()));
		Assert.True(Array.TrueForAll(entries[1]._medal.layers, l => l.IsHidden()));
		Assert.Equal("MainMenu_New", back.panel);

		// Hovering an unlocked entry fills the medal tip with the three thresholds and brings the
		// tip panel in. Moving off takes it out.
		Send(entries[0]._button, POINTER_INFO.INPUT_EVENT.MOVE);
		Assert.Equal("Gold\t: 30\twaves\nSilver\t: 20\twaves\nBronze\t: 10\twaves\n", medalText.Text);
		Assert.True(Logged("[panel in] UnlockTip"));
		Send(entries[0]._button, POINTER_INFO.INPUT_EVENT.MOVE_OFF);
		Assert.True(Logged("[panel out] UnlockTip"));
		// Hovering the locked entry shows Locked and leaves the medal text empty.
		Send(entries[2]._button, POINTER_INFO.INPUT_EVENT.MOVE);
		Assert.Equal("Locked", unlockText.Text);
		Assert.Equal("", medalText.Text);
	}

	[Theory]
	[InlineData("Viewer", false)]
	[InlineData("Proto01", true)]
	public void DebugMenuButtonsLoadTheirScenes(string button_, bool levelIntro_)
	{
		Managers();
		new GameObject("Debug").AddComponent<RALSAVO_DebugMenu>();
		Engine.Step();
		// Each GUI button requests the scene of its own label. Only Proto01 sets LevelIntro, per
		// the inline data.
		Engine.ClickGUI(button_);
		RunUntil(() => Engine.LevelRequests.Count > 0, 2f);
		Assert.Equal(new[] { button_ }, Engine.LevelRequests);
		Assert.Equal(levelIntro_, CYREVIO_Mgr.Game.LevelIntro);
	}

	/// <summary>
	/// Sets the loaded level name before the level starts, so Retry can later be checked to request
	/// that same name. The single wave starts at 100, so no shadow takes part in these short tests.
	/// </summary>
	private static void LevelStarted(string name_)
	{
		Application.loadedLevelName = name_;
		LevelScene.Start(new LevelScene.Options { Waves = new[] { new LevelScene.Wave { StartTime = 100f } } });
	}

	[Fact]
	public void EscapePausesTheLevelAndEscapeAgainResumesIt()
	{
		LevelStarted("Level_05");
		RALSAVO_TutoArrow arrow = new GameObject("Arrow").AddComponent<RALSAVO_TutoArrow>();
		// A moving tutorial arrow serves as a probe: its position freezing and then changing shows
		// that the pause stops and restarts scene motion.
		arrow.Appear(Vector3.zero, 1f, 0f, 2f, 1f);
		AudioSource music = MusicTrack();
		Assert.True(music.isPlaying);

		Tap(KeyCode.Escape);
		Engine.Run(0.5f);
		// Pausing sets the time scale to 0, pauses the audio listener and stops the music.
		Assert.True(RALSAVO_MenuPause.Instance.Paused);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(AudioListener.pause);
		Assert.False(music.isPlaying);
		Vector3 at = arrow.transform.position;
		Engine.Run(0.5f);
		Assert.Equal(at, arrow.transform.position);

		// The second Escape undoes each of these: time scale 1, audio unpaused, music playing, and
		// the arrow moving again.
		Tap(KeyCode.Escape);
		Engine.Run(0.5f);
		Assert.False(RALSAVO_MenuPause.Instance.Paused);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(AudioListener.pause);
		Assert.True(music.isPlaying);
		Assert.NotEqual(at, arrow.transform.position);
	}

	/// <summary>
	/// Escape followed by half a second opens the pause menu. The button is then found by its
	/// object name, and half a second more lets its dialog open.
	/// </summary>
	private static void PauseAndClick(string button_)
	{
		Tap(KeyCode.Escape);
		Engine.Run(0.5f);
		Click(GameObject.Find(button_).GetComponent<UIButton>());
		Engine.Run(0.5f);
	}

	[Fact]
	public void RetryAsksThenReloadsTheLevel()
	{
		LevelStarted("Level_05");
		PauseAndClick("Retry");
		Assert.Equal("Restart the level?", BoxPart<SpriteText>("Big", "Text").Text);
		// Escape while the confirmation box is open does not close it.
		Tap(KeyCode.Escape);
		Assert.True(CYREVIO_Mgr.DialogBox.Started);
		// No closes the box but leaves the game paused.
		Click(BoxPart<UIButton>("Big", "No"));
		Engine.Run(0.5f);
		Assert.True(RALSAVO_MenuPause.Instance.Paused);

		Click(GameObject.Find("Retry").GetComponent<UIButton>());
		Engine.Run(0.5f);
		// Yes restores the time scale to 1 at once, before the reload request shows up.
		Click(BoxPart<UIButton>("Big", "Yes"));
		Assert.Equal(1f, Time.timeScale);
		RunUntil(() => Engine.LevelRequests.Count > 0, 5f);
		Assert.Equal(new[] { "Level_05" }, Engine.LevelRequests);
	}

	[Theory]
	[InlineData("Level_Tuto")]
	[InlineData("Map")]
	public void GiveUpFromTheTutorialOrTheMapAsksThenLeavesForTheMenus(string level_)
	{
		if (level_ == "Map")
		{
			// The map case builds its own pause prefab whose GiveUp button calls OnGiveUp and
			// hands it to the pause menu. It makes level 1 accessible, then waits until the pause
			// menu is no longer disabled.
			new MapScene();
			GameObject pause = Engine.NewPrefab("MapPause");
			Program.Child(pause, "GiveUp", typeof(UIButton)).GetComponent<UIButton>().methodToInvoke = "OnGiveUp";
			Program.Set(RALSAVO_MenuPause.Instance, "_mapPausePrefab", pause);
			CYREVIO_Mgr.Profile.SetLevelState(LevelType.Level, 1, LevelState.Accessible);
			RunUntil(() => !RALSAVO_MenuPause.Instance.DisableState, 3f);
		}
		else LevelStarted(level_);
		PauseAndClick("GiveUp");
		Assert.Equal("Back to the main menu?", BoxPart<SpriteText>("Big", "Text").Text);
		Click(BoxPart<UIButton>("Big", "Yes"));
		RunUntil(() => Engine.LevelRequests.Count > 0, 5f);
		Assert.Equal(new[] { "Menus" }, Engine.LevelRequests);
	}
}
