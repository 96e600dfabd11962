/*
 * Tests the small engine-only components one by one, each on a bare game object: shuffle bag,
 * timed deletion, screenshots, FPS text, debug text, model viewer, animation helpers, colour fade,
 * vignetting, billboard, render queue, animation-event sounds and gamma curves. Most tests build
 * the object inactive, set private fields through Program.Set, activate it, then advance engine
 * time and assert on its renderer, audio, animation or GUI text at chosen instants. The time steps
 * bracket each expected change, so each change is shown to have happened inside that window.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The small tools that need nothing but the engine.</summary>
public class ToolsTests : GameTest
{
	[Fact]
	public void ShuffleBagHandsOutEveryItemOnceBeforeRefilling()
	{
		CYREVIO_ShuffleBag<int> bag = new CYREVIO_ShuffleBag<int>();
		for (int i = 0; i < 5; i++) bag.Add(i);
		for (int round = 0; round < 2; round++)
		{
			HashSet<int> drawn = new HashSet<int>();
			// Five draws from five items must give five distinct values; the second round shows
			// the bag refills and again hands each item out once.
			for (int i = 0; i < 5; i++) drawn.Add(bag.Get());
			Assert.Equal(5, drawn.Count);
		}
	}

	[Fact]
	public void ShuffleBagThrowsWhenEmpty()
	{
		// Drawing from an empty bag raises UnityException.
		Assert.Throws<UnityException>(() => new CYREVIO_ShuffleBag<string>().Get());
	}

	[Fact]
	public void DeleteAfterTimeBlinksThenRemovesItsObject()
	{
		GameObject go = new GameObject("Orb");
		// The fields are set while the object is inactive, so they are in place when the component
		// starts on activation.
		go.active = false;
		go.AddComponent<MeshRenderer>();
		CYREVIO_DeleteAfterTime delete = go.AddComponent<CYREVIO_DeleteAfterTime>();
		Program.Set(delete, "_totalLifeTime", 2f);
		Program.Set(delete, "_blinkTime", 1f);
		Program.Set(delete, "_blinkFrequency", 0.1f);
		go.active = true;

		Engine.Run(1.5f);
		Assert.True(go != null);
		Engine.Run(0.6f);
		// With a 2 s total life, the object still exists at 1.5 s and has been destroyed by 2.1 s.
		Assert.True(go == null);
	}

	[Fact]
	public void ScreenshotManagerWritesAPngOnRightCtrlAndKeypad8()
	{
		GameObject go = new GameObject("Shot");
		go.AddComponent<Camera>();
		CYREVIO_ScreenshotManager shot = go.AddComponent<CYREVIO_ScreenshotManager>();
		Program.Set(shot, "resWidth", 8);
		Program.Set(shot, "resHeight", 4);
		Engine.Step();

		// The shortcut needs both keys down in the same frame.
		Engine.Press(KeyCode.RightControl);
		Engine.Press(KeyCode.Keypad8);
		Engine.Step();

		// The file name holds the 8 by 4 resolution set above.
		string[] files = Directory.GetFiles(Path.Combine(Folder, "Screenshots"), "screen_8x4_*.png");
		Assert.Single(files);
		byte[] png = File.ReadAllBytes(files[0]);
		// The first four bytes must match the start of the PNG signature.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { png[0], png[1], png[2], png[3] });
	}

	[Fact]
	public void FpsCounterShowsTheRate()
	{
		GameObject go = new GameObject("Fps");
		CYREVIO_FPSCounter fps = go.AddComponent<CYREVIO_FPSCounter>();
		fps.Quality = 3;
		Engine.Run(0.6f);
		// After 0.6 s the text shows the rate with two decimals and the quality on a second line.
		Assert.Equal("60.00 FPS\n Quality 3", go.guiText.text);
	}

	[Fact]
	public void ShowDebugInfosShowsTheFogDebugModeOrThatNoFogIsThere()
	{
		GameObject go = new GameObject("Debug", typeof(ShowDebugInfos));
		Engine.Step();
		// With no fog effect in the scene, the text says so.
		Assert.Equal("Fog Volume not found !", go.guiText.text);
		GameObject camera = MediaScene.Inactive("Camera", typeof(Camera));
		camera.AddComponent<VolumeFogEffect>().m_DEBUGFog = 3;
		// Once a camera with a fog effect is live, the text becomes its debug mode, 3.
		camera.active = true;
		Engine.Step();
		Assert.Equal("3", go.guiText.text);
	}

	[Fact]
	public void ModelViewerGoesThroughItsModelsAndTogglesLightsEffectsAndAnimation()
	{
		GameObject camera = new GameObject("Camera", typeof(Camera), typeof(GlowEffect), typeof(SSAOEffect));
		camera.tag = "MainCamera";
		ModelParams[] models = new ModelParams[2];
		for (int i = 0; i < 2; i++)
		{
			models[i] = new ModelParams();
			// Each model prefab carries a one-second idle clip, so the animation toggle has
			// something to play.
			models[i]._prefab = Engine.NewPrefab("Model" + i);
			models[i]._prefab.AddComponent<Animation>().clip = Clip("idle", 1f);
			models[i]._description = "Model " + i;
		}
		GameObject go = MediaScene.Inactive("Viewer", typeof(CYREVIO_ViewerGUI));
		CYREVIO_ViewerGUI gui = go.GetComponent<CYREVIO_ViewerGUI>();
		gui.leftIcon = new Texture2D(1, 1);
		gui.leftIcon.name = "Left";
		gui.rightIcon = new Texture2D(1, 1);
		gui.rightIcon.name = "Right";
		CYREVIO_ViewerScript viewer = go.AddComponent<CYREVIO_ViewerScript>();
		viewer._models = models;
		viewer._lights = new Light[] { new GameObject("Sun", typeof(Light)).light };
		go.active = true;
		Engine.Step();
		// Animation starts off for the first model.
		Assert.False(GameObject.Find("Model0(Clone)").animation.isPlaying);

		// With two models, Right from the second wraps back to the first, and Left goes back to
		// the second; each click is checked after two steps.
		Engine.ClickGUI("Right");
		Engine.Step();
		Engine.Step();
		Assert.True(GameObject.Find("Model0(Clone)") == null);
		Assert.NotNull(GameObject.Find("Model1(Clone)"));
		Engine.ClickGUI("Right");
		Engine.Step();
		Engine.Step();
		Assert.NotNull(GameObject.Find("Model0(Clone)"));
		Engine.ClickGUI("Left");
		Engine.Step();
		Engine.Step();
		Assert.NotNull(GameObject.Find("Model1(Clone)"));

		foreach (string toggle in new[] { "Lights", "Effects", "Animation" })
		{
			Engine.ClickGUI(toggle);
			Engine.Step();
		}
		// After one click on each toggle, the light is off, both camera effects are on, and the
		// current model animates.
		Assert.False(GameObject.Find("Sun").light.enabled);
		Assert.True(camera.GetComponent<GlowEffect>().enabled && camera.GetComponent<SSAOEffect>().enabled);
		Assert.True(GameObject.Find("Model1(Clone)").animation.isPlaying);
		Engine.ClickGUI("Right");
		Engine.Step();
		Engine.Step();
		// The animation setting carries over to the next model.
		Assert.True(GameObject.Find("Model0(Clone)").animation.isPlaying);
	}

	[Fact]
	public void TestblendSlowsItsClipsThenCrossFadesToOutAfterThreeSeconds()
	{
		GameObject go = Animated("Blend", false, "walk", "out");
		go.animation.playAutomatically = false;
		go.active = false;
		go.AddComponent<Testblend>();
		go.active = true;
		// On start the out clip is set to ClampForever on layer 1 and the walk clip is slowed to
		// 0.01.
		Assert.Equal(WrapMode.ClampForever, go.animation["out"].wrapMode);
		Assert.Equal(1, go.animation["out"].layer);
		Assert.Equal(0.01f, go.animation["walk"].speed);
		Engine.Run(2.9f);
		Assert.False(go.animation.isPlaying);
		Engine.Run(0.5f);
		// Nothing plays up to 2.9 s; by 3.4 s out plays at full weight.
		Assert.True(go.animation.IsPlaying("out"));
		Assert.Equal(1f, go.animation["out"].weight);
	}

	[Fact]
	public void TestSaveLoadsBackWhatItSavedBeforeTheEdit()
	{
		string folder = Directory.GetCurrentDirectory();
		// The save file is written relative to the working directory, so the test moves into
		// Folder and restores the old directory in finally.
		Directory.SetCurrentDirectory(Folder);
		try
		{
			GameObject go = new GameObject("Save", typeof(TestSave));
			Engine.Step();
			// Reads the private data field back after one step and checks the loaded values and
			// the file on disk.
			SaveData data = Field<SaveData>(go.GetComponent<TestSave>(), "data");
			Assert.Equal("Jordan", data.highscore.name);
			Assert.Equal(1f, data.myFloat);
			Assert.Equal("données sauvegardées", data.myString);
			Assert.True(File.Exists(Path.Combine(Folder, "DataFile.dat")));
		}
		finally
		{
			Directory.SetCurrentDirectory(folder);
		}
	}

	[Fact]
	public void BasicAnimationObeysItsCommandsAndKeepsFixedSpeedsOutOfTheSpeedChanges()
	{
		GameObject go = Animated("Animated", false, "idle", "run");
		go.animation.playAutomatically = false;
		go.active = false;
		CYREVIO_AnimationParams idle = new CYREVIO_AnimationParams();
		idle._autoLaunch = true;
		idle._autoLaunchTime = 0.5f;
		idle._fixedSpeed = true;
		CYREVIO_AnimationParams run = new CYREVIO_AnimationParams();
		run._speed = 2f;
		run._wrap = WrapMode.Once;
		Program.Set(go.AddComponent<CYREVIO_BasicAnimation>(), "_animationsParams", new[] { idle, run });
		go.active = true;
		Engine.Run(0.6f);
		// Idle auto-launches after 0.5 s.
		Assert.True(go.animation.IsPlaying("idle"));

		go.SendMessage("SetAnimation", "run");
		go.SendMessage("ChangeAnimationsSpeed", 0.5f);
		// A 0.5 factor halves run's speed of 2 to 1, while the fixed-speed idle stays at 1.
		Assert.Equal(1f, go.animation["run"].speed);
		Assert.Equal(1f, go.animation["idle"].speed);
		go.SendMessage("PauseAnimation", true);
		// Pausing sets the speed to 0; resuming restores the scaled 1, not the base 2.
		Assert.Equal(0f, go.animation["run"].speed);
		go.SendMessage("PauseAnimation", false);
		Assert.Equal(1f, go.animation["run"].speed);
		go.SendMessage("SetQueueAnimation", "idle");
		go.SendMessage("RestoreAnimationsSpeed");
		// Restoring returns run to its base speed of 2, and the queued idle takes over once the
		// Once run finishes.
		Assert.Equal(2f, go.animation["run"].speed);
		Engine.Run(0.3f);
		Assert.True(go.animation.IsPlaying("run"));
		Engine.Run(0.5f);
		Assert.False(go.animation.IsPlaying("run"));
		Assert.True(go.animation.IsPlaying("idle"));
		go.SendMessage("StopAnimation");
		// StopAnimation stops every clip.
		Assert.False(go.animation.isPlaying);
	}

	[Fact]
	public void BackgroundAnimationPlaysItsSoundAndAnimationsTogetherAgainAndAgain()
	{
		Managers();
		GameObject tree = Animated("Tree", false, "sway");
		GameObject go = MediaScene.Inactive("Background", typeof(AudioSource));
		go.audio.clip = Sound("Wind", 0.5f);
		go.audio.playOnAwake = false;
		CYREVIO_BackgroundAnimation background = go.AddComponent<CYREVIO_BackgroundAnimation>();
		Program.Set(background, "_firstTimeAnimDelay", 1f);
		Program.Set(background, "_animDelay", 2f);
		Program.Set(background, "_animsToSynchro", new[] { tree.animation });
		go.active = true;
		Engine.Run(0.9f);
		// Nothing plays before the 1 s first delay; sound and animation start together by 1.1 s.
		Assert.False(go.audio.isPlaying || tree.animation.isPlaying);
		Engine.Run(0.2f);
		Assert.True(go.audio.isPlaying && tree.animation.isPlaying);
		Engine.Run(1.2f);
		// The 0.5 s wind clip has ended by 2.3 s, and a new round starts by 3.3 s.
		Assert.False(go.audio.isPlaying || tree.animation.isPlaying);
		Engine.Run(1f);
		Assert.True(go.audio.isPlaying && tree.animation.isPlaying);
	}

	[Fact]
	public void ColorFadeCoversTheScreenFadesInOutAndToAnotherColor()
	{
		GameObject go = new GameObject("Fade", typeof(CYREVIO_ColorFade));
		GUITexture screen = go.guiTexture;
		// The fade texture covers the whole screen and starts transparent.
		Assert.Equal(new Rect(0, 0, Screen.width, Screen.height), screen.pixelInset);
		Assert.Equal(0f, screen.color.a);
		CYREVIO_ColorFade fade = CYREVIO_ColorFade.Instance;

		fade.StartCoroutine(fade.FadeIn(Color.red, 1f));
		Engine.Run(0.5f);
		// Halfway through a 1 s fade-in, alpha is near 0.5.
		Assert.InRange(screen.color.a, 0.4f, 0.6f);
		Engine.Run(0.6f);
		Assert.Equal(new Color(1f, 0f, 0f, 1f), screen.color);
		fade.StartCoroutine(fade.FadeOut(1f));
		Engine.Run(1.1f);
		Assert.Equal(0f, screen.color.a);

		// SetColor applies the colour at full alpha without a coroutine.
		fade.SetColor(Color.blue);
		Assert.Equal(new Color(0f, 0f, 1f, 1f), screen.color);
		fade.StartCoroutine(fade.FadeToColor(Color.green, 1f));
		Engine.Run(1.1f);
		Assert.Equal(Color.green, screen.color);
	}

	[Fact]
	public void VignettingFlashesUpToItsAlphaAndBackIgnoringASecondFlash()
	{
		GameObject go = MediaScene.Inactive("Vignetting", typeof(GUITexture));
		CYREVIO_Vignetting vignetting = go.AddComponent<CYREVIO_Vignetting>();
		Program.Set(vignetting, "_maxAlpha", 128);
		Program.Set(vignetting, "_flashDuration", 1f);
		go.active = true;
		vignetting.StartCoroutine(vignetting.Flash(0.5f));
		Engine.Run(0.5f);
		// A second flash started during the first one is ignored.
		vignetting.StartCoroutine(vignetting.Flash(0f));
		Engine.Run(0.5f);
		// Alpha peaks at the max of 128 on the 0 to 255 scale, 128 / 255 as a fraction.
		Assert.Equal(128f / 255f, go.guiTexture.color.a, 2);
		Engine.Run(0.6f);
		Assert.Equal(0f, go.guiTexture.color.a);
		Engine.Run(1f);
		// It is back to 0 by 1.6 s and stays there, which shows the second flash never ran.
		Assert.Equal(0f, go.guiTexture.color.a);
	}

	[Fact]
	public void BillboardFollowsItsTransformFacingTheCameraAndRemoveDestroysIt()
	{
		GameObject camera = new GameObject("Camera", typeof(Camera));
		camera.tag = "MainCamera";
		camera.transform.rotation = Quaternion.Euler(40f, 0f, 0f);
		GameObject go = MediaScene.Inactive("Bubble", typeof(SimpleSprite));
		Program.Set(go.AddComponent<CYREVIO_SimpleBillboard>(), "_panelOffset", new Vector3(0f, 2f, 0f));
		go.active = true;
		Engine.Step();
		// Without a reference transform, the sprite sits at the panel offset and is disabled.
		Assert.Equal(new Vector3(0f, 2f, 0f), go.transform.localPosition);
		Assert.False(go.GetComponent<SimpleSprite>().enabled);

		GameObject unit = new GameObject("Unit");
		unit.transform.position = new Vector3(5f, 0f, 5f);
		unit.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		go.GetComponent<CYREVIO_SimpleBillboard>().SetRefTransform(unit.transform, new Vector3(0f, 0f, 1f), false);
		Engine.Step();
		// The unit faces +x after a 90 degree yaw, so local (0, 0, 1) maps to world (6, 0, 5).
		Assert.True(Vector3.Distance(new Vector3(6f, 0f, 5f), go.transform.position) < 0.001f);
		// The sprite takes the camera's rotation so it faces the camera.
		Assert.True(Quaternion.Angle(camera.transform.rotation, go.transform.rotation) < 0.1f);

		go.GetComponent<CYREVIO_SimpleBillboard>().Remove();
		Engine.Run(0.9f);
		Assert.True(go != null);
		Engine.Run(0.2f);
		// Remove destroys the object between 0.9 s and 1.1 s.
		Assert.True(go == null);
	}

	[Fact]
	public void RenderQueueSetsItsMaterialsQueue()
	{
		GameObject go = MediaScene.Inactive("Glass", typeof(MeshRenderer));
		go.renderer.sharedMaterial = new Material(Shader.Find("Diffuse"));
		// The queue is applied on activation, with no engine step.
		go.AddComponent<CYREVIO_RenderQueue>()._renderQueueValue = 3100;
		go.active = true;
		Assert.Equal(3100, go.renderer.sharedMaterial.renderQueue);
	}

	[Fact]
	public void AnimationEventPlaysTheSoundOfItsIndex()
	{
		Managers();
		GameObject go = MediaScene.Inactive("Steps", typeof(AudioSource));
		Program.Set(go.AddComponent<CYREVIO_PlaySoundOnAnimationEvent>(), "_clips", new[] { Sound("Left", 0.5f), Sound("Right", 0.5f) });
		go.active = true;
		// Index 1 picks the second clip, which is then playing.
		go.SendMessage("PlaySoundEvent", 1);
		Assert.Equal("Right", go.audio.clip.name);
		Assert.True(go.audio.isPlaying);
	}

	[Fact]
	public void GammaUpdaterSetsTheLastCurvesEndsFromTheGammaOption()
	{
		Managers();
		GameObject go = MediaScene.Inactive("Camera", typeof(ColorCorrectionCurves), typeof(ColorCorrectionCurves), typeof(CYREVIO_GammaUpdater));
		ColorCorrectionCurves[] curves = go.GetComponents<ColorCorrectionCurves>();
		go.active = true;
		CYREVIO_Mgr.Options.Gamma = 0;
		Engine.Step();
		// Only the second curves component is changed: Gamma 0 puts its blue key at 0.5.
		Assert.Equal(0.5f, curves[1].blueChannel.keys[1].value);
		CYREVIO_Mgr.Options.Gamma = 10;
		// No step runs after Gamma is set to 10, so the curves must change when the option is set:
		// red starts at 0.1 and green ends at 1, the first component stays at 0, and textures are
		// marked for update.
		Assert.Equal(0.1f, curves[1].redChannel.keys[0].value);
		Assert.Equal(1f, curves[1].greenChannel.keys[1].value);
		Assert.Equal(0f, curves[0].redChannel.keys[0].value);
		Assert.True(curves[1].updateTextures);
	}
}
