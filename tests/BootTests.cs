/*
 * Checks the boot job of RALSAVO_Start as built by Program.BuildFirstScene. On a first launch it
 * shows the autosave notice, then waits for Return before requesting Menus; a saved
 * FirstTutoPlayed skips the notice, and a saved language sets the next boot's text. Two of the
 * tests save through the managers, call Engine.Reset, boot again, and expect the saved data to be
 * read back.
 */
using UnityEngine;
using Xunit;

/// <summary>The boot job of RALSAVO_Start, through the first scene as the host builds it.</summary>
public class BootTests : GameTest
{
	[Fact]
	public void FirstLaunchShowsTheBoxWaitsForReturnThenAsksForMenus()
	{
		Program.BuildFirstScene();
		RunUntil(() => Text("DialogBoxSmall", "Text").Text != "", 5f);
		Assert.Equal("Your progress is saved automatically at the end of each level.", Text("DialogBoxSmall", "Text").Text);

		// Three idle seconds must bring no level request, so the later Menus request can only
		// follow Return.
		Engine.Run(3f);
		Assert.Empty(Engine.LevelRequests);

		Engine.Press(KeyCode.Return);
		Engine.Step();
		Engine.Release(KeyCode.Return);
		RunUntil(() => Engine.LevelRequests.Count > 0, 30f);
		Assert.Equal("Menus", Engine.LevelRequests[0]);
	}

	[Fact]
	public void LaterLaunchWithASavedProfileSkipsTheBox()
	{
		Program.BuildFirstScene();
		// One frame runs before the profile is edited and saved.
		Engine.Step();
		CYREVIO_Mgr.Profile.FirstTutoPlayed = true;
		CYREVIO_Mgr.ProfileSaver.Save();

		Engine.Reset();
		Program.BuildFirstScene();
		RunUntil(() => Engine.LevelRequests.Count > 0, 30f);
		Assert.Equal("", Text("DialogBoxSmall", "Text").Text);
		Assert.True(CYREVIO_Mgr.Profile.FirstTutoPlayed);
	}

	[Fact]
	public void SettingsSavedInFrenchMakeTheNextBootFrench()
	{
		Program.BuildFirstScene();
		Engine.Step();
		Assert.Equal(0, CYREVIO_Mgr.Options.Language);
		CYREVIO_Mgr.Options.Language = 1;
		CYREVIO_Mgr.SettingsSaver.Save();

		Engine.Reset();
		Program.BuildFirstScene();
		RunUntil(() => Text("DialogBoxSmall", "Text").Text != "", 5f);
		Assert.Equal("French", CYREVIO_LocalizationManager.Language);
		Assert.Equal("Votre progression est sauvegardée automatiquement à la fin de chaque niveau.", Text("DialogBoxSmall", "Text").Text);
	}

	[Fact]
	public void TranslateGivesTheRowInEachLanguageAndAMarkerForAnUnknownId()
	{
		Assert.Equal("Yes", CYREVIO_LocalizationManager.Translate("menu_id009"));
		CYREVIO_LocalizationManager.Language = "French";
		// The id is given in uppercase here and in lowercase above, and both must reach the same
		// row.
		Assert.Equal("Oui", CYREVIO_LocalizationManager.Translate("MENU_ID009"));
		Assert.Equal("<??? NOPE ???>", CYREVIO_LocalizationManager.Translate("NOPE"));
	}
}
