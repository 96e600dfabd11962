/*
 * Checks the UI services the menus depend on, such as dialog boxes, alerts, tips, the game's EZ
 * GUI controls and sound volume scaling. Each test builds them either with Managers() or with
 * Program.BuildUI plus hand-made controls, and drives them with Engine frames, keys and sent
 * pointer events. Panel moves are read from the log lines "[panel in]" and "[panel out]".
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The UI services the menus rest on: dialog boxes, alerts, tips, the game's EZ GUI controls, the sound volumes.</summary>
public class UITests : MenuTest
{
	[Fact]
	public void ReturnConfirmsAnOkBoxOnlyOnceItsPanelIsIn()
	{
		Managers();
		Engine.Step();
		int oks = 0;
		CYREVIO_Mgr.DialogBox.ShowDialogBox(CYREVIO_DialogBoxManager.DBType.OK, CYREVIO_DialogBoxManager.DBSize.Small, "MENU_ID069",
			o => { oks++; CYREVIO_Mgr.DialogBox.HideDialogBox(); });
		// Return is ignored while the box is still sliding in. After 0.3 s it confirms once. The
		// delegate then hides the box, so a later Return does nothing.
		Tap(KeyCode.Return);
		Assert.Equal(0, oks);
		Engine.Run(0.3f);
		Tap(KeyCode.Return);
		Assert.Equal(1, oks);
		Engine.Run(0.5f);
		Tap(KeyCode.Return);
		Assert.Equal(1, oks);
		Assert.False(CYREVIO_Mgr.DialogBox.Started);
	}

	[Fact]
	public void YesNoBoxShowsItsTwoButtonsCallsTheirDelegatesAndIgnoresReturn()
	{
		Managers();
		Engine.Step();
		string answer = "";
		// The Yes and No delegates each append their own word. Clicking No and then Yes gives
		// "noyes", which shows the order of the calls and that Return called neither.
		CYREVIO_Mgr.DialogBox.ShowDialogBox(CYREVIO_DialogBoxManager.DBType.YesNo, CYREVIO_DialogBoxManager.DBSize.Big, "MENU_ID044",
			o => answer += "yes", o => answer += "no");
		Engine.Run(0.5f);
		Tap(KeyCode.Return);
		Assert.Equal("", answer);
		Assert.True(BoxPart<UIButton>("Big", "OK").IsHidden());
		Assert.Equal("Yes", BoxPart<UIButton>("Big", "Yes").Text);
		Assert.Equal("No", BoxPart<UIButton>("Big", "No").Text);
		Click(BoxPart<UIButton>("Big", "No"));
		Click(BoxPart<UIButton>("Big", "Yes"));
		Assert.Equal("noyes", answer);
	}

	[Fact]
	public void ShopBoxShowsItsPictureBelowWhichTheTextMovesAndAPlainBoxHidesIt()
	{
		Managers();
		// Builds the shop box by hand: a parent holding the sound, a panel with the OK, Yes, No
		// and text parts, and a toggle picture with three states. These are set into the manager's
		// private fields before it wakes.
		GameObject components = new GameObject("ShopDialogBox");
		components.AddComponent<AudioSource>();
		GameObject panel = new GameObject("ShopBox");
		panel.transform.parent = components.transform;
		panel.AddComponent<UIPanel>();
		CYREVIO_DialogBoxManager.DialogBoxDef def = new CYREVIO_DialogBoxManager.DialogBoxDef();
		def._parentPanel = panel.GetComponent<UIPanel>();
		def._buttonOK = Wake(Add<UIButton>(panel, "OK"));
		def._buttonYes = Wake(Add<UIButton>(panel, "Yes"));
		def._buttonNo = Wake(Add<UIButton>(panel, "No"));
		def._spriteText = Wake(Add<SpriteText>(panel, "Text"));
		UIStateToggleBtn picture = Wake(Add<UIStateToggleBtn>(panel, "Picture"));
		picture.states = new[] { "Spell", "Companion", "Disabled" };
		RALSAVO_ShopDialogBoxManager shop = Add<RALSAVO_ShopDialogBoxManager>(null, "ShopDialogBoxManager");
		Program.Set(shop, "_dialogBoxComponents", components);
		Program.Set(shop, "_dialogDefs", new[] { def });
		Program.Set(shop, "_spriteText", def._spriteText);
		Program.Set(shop, "_picture", picture);
		Wake(shop);
		Engine.Step();

		// The picture overload shows the named state scaled by 2 on x and y, and moves the text
		// down to -50 to make room. The plain overload then hides the picture and puts the text
		// back at 0.
		shop.ShowDialogBox(CYREVIO_DialogBoxManager.DBType.OK, "MENU_ID069", "Companion", 2f, null, null);
		Assert.False(picture.IsHidden());
		Assert.Equal("Companion", picture.StateName);
		Assert.Equal(new Vector3(2f, 2f, 1f), picture.transform.localScale);
		Assert.Equal(-50f, def._spriteText.transform.localPosition.y);
		Assert.Equal("Your progress is saved automatically at the end of each level.", def._spriteText.Text);

		shop.ShowDialogBox(CYREVIO_DialogBoxManager.DBType.OK, CYREVIO_DialogBoxManager.DBSize.Big, "MENU_ID044", null, null);
		Assert.True(picture.IsHidden());
		Assert.Equal(0f, def._spriteText.transform.localPosition.y);
	}

	[Fact]
	public void AlertShowsItsTextWithItsSoundARepeatRestartsItsTimeThenItGoes()
	{
		Managers();
		Engine.Step();
		// The first Show plays the LastWave clip. Showing again with 0 as the last argument leaves
		// the stopped sound silent.
		CYREVIO_Mgr.Alert.Show("MENU_ID044", 1f, 1);
		AudioSource sound = GameObject.Find("Alert").audio;
		Assert.Equal("LastWave", sound.clip.name);
		Assert.Equal("OK", GameObject.Find("Alert").transform.Find("Text").GetComponent<SpriteText>().Text);
		Engine.Run(0.8f);
		sound.Stop();
		CYREVIO_Mgr.Alert.Show("MENU_ID044", 1f, 0);
		Assert.False(sound.isPlaying);
		// The alert lasts 1 s from the most recent Show. It is still up 0.8 s after the repeat and
		// gone by 1.1 s.
		Engine.Run(0.8f);
		Assert.False(Logged("[panel out] Alert"));
		Engine.Run(0.3f);
		Assert.True(Logged("[panel out] Alert"));
	}

	[Fact]
	public void TipsShowInTheirThreeFormsAndHide()
	{
		Managers();
		Engine.Step();
		Transform tips = GameObject.Find("Tips").transform;
		SpriteText title = tips.Find("Title").GetComponent<SpriteText>(), description = tips.Find("Description").GetComponent<SpriteText>();

		// Show with only a key stays up until Hide. After the log is cleared, showing again logs
		// the panel coming back in.
		CYREVIO_Mgr.Tips.Show("MENU_ID009");
		Assert.Equal("Yes", description.Text);
		Engine.Run(10f);
		Assert.False(Logged("[panel out] Tips"));
		CYREVIO_Mgr.Tips.Hide();
		Assert.True(Logged("[panel out] Tips"));
		Log.GetStringBuilder().Clear();
		CYREVIO_Mgr.Tips.Show("MENU_ID009");
		Assert.True(Logged("[panel in] Tips"));

		// With a 1 s duration the tip has no title and leaves by itself after 1.1 s.
		CYREVIO_Mgr.Tips.Show("MENU_ID010", 1f);
		Assert.Equal("No", description.Text);
		Assert.Equal("", title.Text);
		Engine.Run(1.1f);
		Assert.True(Logged("[panel out] Tips"));
		Log.GetStringBuilder().Clear();
		CYREVIO_Mgr.Tips.Show("MENU_ID010", 1f);
		Assert.True(Logged("[panel in] Tips"));
		Engine.Run(1.1f);

		Log.GetStringBuilder().Clear();
		// A title and a description move the two texts to 15 and -15. A duration of 0 still takes
		// the panel out, somewhere between 4.9 s and 5.1 s.
		CYREVIO_Mgr.Tips.Show("MENU_ID044", "MENU_ID069", 0f);
		Assert.Equal("OK", title.Text);
		Assert.Equal(15f, title.transform.localPosition.y);
		Assert.Equal(-15f, description.transform.localPosition.y);
		Engine.Run(4.9f);
		Assert.False(Logged("[panel out] Tips"));
		Engine.Run(0.2f);
		Assert.True(Logged("[panel out] Tips"));
	}

	/// <summary>A disabled control of the game's EZ GUI subclasses gets its input delegate and, where set, its hover layer.</summary>
	[Theory]
	[InlineData(typeof(RALSAVO_UIButton), "_setLayersEvenIfDisabled", 1)]
	[InlineData(typeof(RALSAVO_UIRadioBtn), "_setLayersEvenIfDisabled", 3)]
	[InlineData(typeof(RALSAVO_UIStateToggleBtn), "_overIfInOtherStateDisabled", 3)]
	[InlineData(typeof(RALSAVO_UIButton3D), "_delegateEvenIfDisabled", -1)]
	public void DisabledControlsStillCallTheirInputDelegateAndShowTheirHoverLayer(Type type_, string flag_, int overColumn_)
	{
		Program.BuildUI();
		GameObject go = new GameObject("Control");
		go.active = false;
		AutoSpriteControlBase control = (AutoSpriteControlBase)go.AddComponent(type_);
		Program.Set(control, flag_, true);
		SpriteRoot over = Wake(Add<SpriteRoot>(go, "Over"));
		control.layers = new[] { over };
		control.stateIndices = new int[1, 5] { { -1, -1, -1, -1, -1 } };
		if (overColumn_ >= 0) control.stateIndices[0, overColumn_] = 0;
		int calls = 0;
		control.AddInputDelegate((ref POINTER_INFO p) => calls++);
		go.active = true;
		Engine.Step();
		control.controlIsEnabled = false;
		over.Hide(true);

		Send(control, POINTER_INFO.INPUT_EVENT.MOVE);
		Assert.Equal(1, calls);
		// A single MOVE reaches the delegate even though the control is disabled. The hidden Over
		// layer is shown again only when the flag's column points at it.
		Assert.Equal(overColumn_ < 0, over.IsHidden());

		// Enabled, it gets the event once.
		control.controlIsEnabled = true;
		Send(control, POINTER_INFO.INPUT_EVENT.MOVE);
		Assert.Equal(2, calls);
	}

	[Fact]
	public void DisabledButtonHoverLayerAndSoundThenANonUIHitResetsIt()
	{
		Program.BuildUI();
		// A collider at the screen centre, which is where the mouse is placed, is a hit that is
		// not part of the UI.
		new GameObject("Ground").AddComponent<BoxCollider>().transform.position = new Vector3(0f, 0f, 10f);
		Engine.MousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		RALSAVO_UIButton button = Add<RALSAVO_UIButton>(null, "Button");
		Program.Set(button, "_setLayersEvenIfDisabled", true);
		SpriteRoot normal = Wake(Add<SpriteRoot>(button.gameObject, "Normal")), over = Wake(Add<SpriteRoot>(button.gameObject, "Over"));
		button.layers = new[] { normal, over };
		button.stateIndices = new int[2, 4] { { 0, -1, -1, -1 }, { -1, 0, -1, -1 } };
		button.soundOnOver = button.gameObject.AddComponent<AudioSource>();
		button.soundOnOver.clip = new AudioClip { length = 0.2f };
		button.soundOnOver.playOnAwake = false;
		Wake(button);
		button.controlIsEnabled = false;

		// The disabled button switches to its Over layer and plays the hover sound on the sent
		// MOVE. On the next frame the ray hits the ground, not a control, and the button goes back
		// to its normal layer.
		Send(button, POINTER_INFO.INPUT_EVENT.MOVE);
		Assert.True(normal.IsHidden());
		Assert.False(over.IsHidden());
		Assert.True(button.soundOnOver.isPlaying);
		Engine.Step();
		Assert.False(normal.IsHidden());
		Assert.True(over.IsHidden());
	}

	[Fact]
	public void PointerComingOverAnEnabledButtonPlaysItsHoverSound()
	{
		Program.BuildUI();
		RALSAVO_UIButton button = Add<RALSAVO_UIButton>(null, "Button");
		button.transform.position = new Vector3(0f, 0f, 10f);
		button.gameObject.AddComponent<BoxCollider>();
		button.soundOnOver = button.gameObject.AddComponent<AudioSource>();
		button.soundOnOver.clip = new AudioClip { length = 0.2f };
		button.soundOnOver.playOnAwake = false;
		Wake(button);
		// The button's collider is at the screen centre. Starting the mouse at the corner keeps
		// the sound silent, and moving the mouse to the centre makes the pointer come over the
		// button.
		Engine.MousePosition = Vector3.zero;
		Engine.Step();
		Assert.False(button.soundOnOver.isPlaying);

		Engine.MousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		Engine.Step();
		Assert.True(button.soundOnOver.isPlaying);
	}

	[Fact]
	public void ConvertAudioSourceVolumeScalesTheSourceByTheEffectsVolumeForGood()
	{
		Managers();
		GameObject go = new GameObject("Waterfall");
		// The 0.8 source volume becomes 0.4 after one frame, scaled by the effects volume. Playing
		// a clip through the sound manager afterwards keeps it at 0.4.
		go.AddComponent<AudioSource>().volume = 0.8f;
		go.AddComponent<CYREVIO_ConvertAudioSourceVolume>();
		Engine.Step();
		Assert.Equal(0.4f, go.audio.volume, 3);
		CYREVIO_Mgr.Sound.Play(new AudioClip { length = 1f }, go.audio);
		Assert.Equal(0.4f, go.audio.volume, 3);
	}
}
