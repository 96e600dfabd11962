using UnityEngine;
using Xunit;

/// <summary>The jobs of the menu scenes: title, Menus scene, main menu, options, pause, nightmares, debug menu.</summary>
public class MenuTests : MenuTest
{
	[Theory]
	[InlineData(false, "[panel in] MainMenu_New")]
	[InlineData(true, "[panel in] MainMenu")]
	public void MenusScenePlaysItsMovieAndMusicThenBringsInTheMainMenu(bool firstTutoPlayed_, string panel_)
	{
		MenusScene scene = new MenusScene(firstTutoPlayed_);
		RunUntil(() => Log.ToString().Contains("[panel in]"), 20f);
		Assert.Contains(panel_ + "\n", Log.ToString().Replace("\r", ""));
		Assert.True(CYREVIO_Mgr.Movie.IsPlaying);
		AudioSource music = CYREVIO_Mgr.Music.Components.GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		Assert.Equal("Music6", music.clip.name);
	}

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
		RALSAVO_GameProfile old = CYREVIO_Mgr.Profile;
		old._nbEatenEggs = 5;
		Click(Button(scene.MainNew.gameObject, "NewGame", scene.MainNew, "OnMainAventure"));
		Engine.Step();

		Assert.NotSame(old, CYREVIO_Mgr.Profile);
		Assert.Equal(0, CYREVIO_Mgr.Profile._nbEatenEggs);
		string saved = System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "RALSAVO_GameProfile.save"));
		Assert.Contains("\"_nbEatenEggs\": 0", saved);

		RunUntil(() => CYREVIO_Mgr.Profile.MenusAlreadyLaunched, 15f);
		Engine.Step();
		Assert.True(CYREVIO_Mgr.Movie.IsPlaying);
		Type(KeyCode.Escape);
		RunUntil(() => Engine.LevelRequests.Count > 0, 5f);
		Assert.Equal(new[] { "Level_Tuto" }, Engine.LevelRequests);
		Assert.True(CYREVIO_Mgr.Profile.ComingFromMap);
		Assert.Contains("Movie skipped Shado_Intro", Log.ToString());
	}

	[Fact]
	public void ContinueLoadsTheMap()
	{
		MenusScene scene = MenusShown(true);
		Click(Button(scene.Main.gameObject, "Continue", scene.Main, "OnMainContinue"));
		RunUntil(() => Engine.LevelRequests.Count > 0, 15f);
		Assert.Equal(new[] { "Map" }, Engine.LevelRequests);
		Assert.Contains("[panel out] MainMenu", Log.ToString());
	}

	[Fact]
	public void NewAdventureForAReturningPlayerAsksFirstAndNoKeepsTheProfile()
	{
		MenusScene scene = MenusShown(true);
		RALSAVO_GameProfile old = CYREVIO_Mgr.Profile;
		UIButton newGame = Button(scene.Main.gameObject, "NewGame", scene.Main, "OnMainAventure");
		Click(newGame);
		Engine.Run(0.5f);
		Assert.Equal("<??? MENU_ID074 ???>", BoxPart<SpriteText>("Big", "Text").Text);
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
		UIButton exit = Button(scene.Main.gameObject, "Exit", scene.Main, "OnMainExit");
		Click(exit);
		Engine.Run(0.5f);
		Click(BoxPart<UIButton>("Small", "No"));
		Engine.Run(0.5f);
		Assert.False(Engine.QuitRequested);
		Assert.False(CYREVIO_Mgr.DialogBox.Started);

		Click(exit);
		Engine.Run(0.5f);
		Click(BoxPart<UIButton>("Small", "Yes"));
		Assert.True(Engine.QuitRequested);
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "RALSAVO_GameProfile.save")));
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "CYREVIO_GameOptions.save")));
	}

	[Fact]
	public void CreditsPlayToTheEndCheckWatchTheCreditsThenTheMenuComesBack()
	{
		MenusScene scene = MenusShown(true);
		Click(Button(scene.Main.gameObject, "Credits", scene.Main, "OnCredits"));
		RunUntil(() => Log.ToString().Contains("End of movie Shado_Credits"), 100f);
		Engine.Step();
		Assert.Contains("Challenge WatchTheCredits succeeded", Log.ToString());
		RunUntil(() => CYREVIO_Mgr.Cursor.showCursor && CYREVIO_Mgr.Movie.CurrentFrame >= 478, 5f);
		Assert.True(CYREVIO_Mgr.Profile.MenusAlreadyLaunched);
		Assert.Equal("Music6", CYREVIO_Mgr.Music.Components.GetComponent<AudioSource>().clip.name);
	}
}
