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
			for (int i = 0; i < 5; i++) drawn.Add(bag.Get());
			Assert.Equal(5, drawn.Count);
		}
	}

	[Fact]
	public void ShuffleBagThrowsWhenEmpty()
	{
		Assert.Throws<UnityException>(() => new CYREVIO_ShuffleBag<string>().Get());
	}

	[Fact]
	public void DeleteAfterTimeBlinksThenRemovesItsObject()
	{
		GameObject go = new GameObject("Orb");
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

		Engine.Press(KeyCode.RightControl);
		Engine.Press(KeyCode.Keypad8);
		Engine.Step();

		string[] files = Directory.GetFiles(Path.Combine(Folder, "Screenshots"), "screen_8x4_*.png");
		Assert.Single(files);
		byte[] png = File.ReadAllBytes(files[0]);
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { png[0], png[1], png[2], png[3] });
	}

	[Fact]
	public void FpsCounterShowsTheRate()
	{
		GameObject go = new GameObject("Fps");
		CYREVIO_FPSCounter fps = go.AddComponent<CYREVIO_FPSCounter>();
		fps.Quality = 3;
		Engine.Run(0.6f);
		Assert.Equal("60.00 FPS\n Quality 3", go.guiText.text);
	}
}
