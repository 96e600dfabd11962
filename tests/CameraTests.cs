/*
 * Tests CYREVIO_CameraTD in a small level built by LevelCamera: the managers, a Memory at the
 * origin, a 40 x 40 Bounds collider and the main camera with its preset. Tests feed axes, keys and
 * the mouse through Engine, then read TargetHelper, Height and the camera position. They cover
 * scrolling and its clamping, zoom between 13 and 6.5, the intro and outro, counted pauses, shake,
 * and the height-min trigger zone.
 */
using UnityEngine;
using Xunit;

/// <summary>The level camera CYREVIO_CameraTD with its preset, its bounds and its height trigger.</summary>
public class CameraTests : GameTest
{
	/// <summary>
	/// The managers, then a level's camera as the scene holds it: on the main camera with a default preset child,
	/// aimed at the memory at the origin, kept inside a 40 x 40 ground bounds; the pointer in the screen's middle.
	/// </summary>
	private static CYREVIO_CameraTD LevelCamera(Vector3 position_ = default(Vector3))
	{
		Managers();
		new GameObject("Memory").tag = "Memory";
		GameObject bounds = new GameObject("Ground", typeof(BoxCollider));
		bounds.GetComponent<BoxCollider>().size = new Vector3(40f, 1f, 40f);
		bounds.tag = "Bounds";
		// The camera object is built inactive so that the preset child and the camera component
		// are already in place when activation wakes it.
		GameObject go = MediaScene.Inactive("LevelCamera", typeof(Camera));
		go.tag = "MainCamera";
		go.transform.position = position_;
		GameObject preset = new GameObject("Preset", typeof(CYREVIO_CameraTDPreset));
		preset.transform.parent = go.transform;
		go.AddComponent<CYREVIO_CameraTD>();
		go.active = true;
		// A centred pointer touches no screen edge, so no edge scrolling starts by itself.
		Engine.MousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0f);
		Engine.Step();
		return go.GetComponent<CYREVIO_CameraTD>();
	}

	private static void Near(Vector3 expected_, Vector3 actual_)
	{
		Assert.True(Vector3.Distance(expected_, actual_) < 0.01f, "expected " + expected_ + ", got " + actual_);
	}

	private static void Hold(string axis_, float value_, float seconds_)
	{
		// The axis is reset to 0 afterwards, so later frames run with no input.
		Engine.SetAxis(axis_, value_);
		Engine.Run(seconds_);
		Engine.SetAxis(axis_, 0f);
	}

	[Fact]
	public void CameraScrollsByKeysAndScreenEdgeDragsAndZoomsInsideItsBounds()
	{
		CYREVIO_CameraTD camera = LevelCamera();
		camera.StartGameplay();
		Hold("Horizontal", 1f, 1f);
		float x = camera.TargetHelper.position.x;
		// One second of full input moves the target 5 to 10 units, and the next half second must
		// add nothing, so the target does not drift once input stops.
		Assert.InRange(x, 5f, 10f);
		Engine.Run(0.5f);
		Assert.Equal(x, camera.TargetHelper.position.x);

		// The top pixel row counts as the screen edge and scrolls forward in z.
		Engine.MousePosition = new Vector3(Screen.width / 2, Screen.height - 1, 0f);
		Engine.Run(1f);
		Engine.MousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0f);
		Assert.InRange(camera.TargetHelper.position.z, 5f, 10f);

		Hold("Horizontal", 1f, 5f);
		// The bounds are 40 wide and centred on the origin, so x stops at 20.
		Assert.Equal(20f, camera.TargetHelper.position.x);

		Engine.Press(KeyCode.Mouse2);
		// Dragging with the middle button for one frame at Mouse X 10 moves the target from 20 to
		// 18.
		Hold("Mouse X", 10f, Engine.FrameTime);
		Engine.Release(KeyCode.Mouse2);
		Assert.Equal(18f, camera.TargetHelper.position.x, 3);

		Assert.Equal(13f, camera.Height);
		// One wheel notch halves the height from 13 to 6.5, and ZoomOut restores it to 13.
		Hold("Mouse ScrollWheel", 1f, Engine.FrameTime);
		Engine.Run(2f);
		Assert.Equal(6.5f, camera.Height, 1);
		Program.Type("ZoomOut");
		Engine.Run(2f);
		Assert.Equal(13f, camera.Height, 1);
		Vector3 helper = camera.TargetHelper.position;
		Assert.True(Vector3.Distance(camera.transform.position, helper) > 13f);
		Assert.True(camera.transform.position.y > helper.y + 12f);
	}

	[Fact]
	public void IntroMovesAheadThenToTheMemoryAndOutroGoesBackHeldWhileTheCameraIsPaused()
	{
		CYREVIO_CameraTD camera = LevelCamera(new Vector3(0f, 20f, -30f));
		camera.StartCoroutine(camera.StartIntro());
		Engine.Run(2f);
		// Starting from (0, 20, -30), the intro is expected at z -25 after 2 s and at z -20 after
		// 4 s, and it ends at height 13 over the Memory.
		Near(new Vector3(0f, 20f, -25f), camera.transform.position);
		Engine.Run(2f);
		Assert.Equal(-20f, camera.transform.position.z, 1);
		Engine.Run(4f);
		Vector3 end = camera.transform.position;
		Assert.Equal(13f, end.y, 2);
		camera.StartGameplay();
		Engine.Step();
		Assert.Equal(end, camera.transform.position);

		camera.StartCoroutine(camera.StartOutro(2f));
		Engine.Run(1f);
		// The outro is paused halfway through its 2 s, and the camera must hold still until it
		// resumes and finishes back at its start.
		camera.Pause(true);
		Vector3 held = camera.transform.position;
		Engine.Run(1f);
		Assert.Equal(held, camera.transform.position);
		camera.Pause(false);
		Engine.Run(1.1f);
		Near(new Vector3(0f, 20f, -30f), camera.transform.position);
	}

	[Fact]
	public void EveryPauseActiveMustBeReleasedBeforeScrollingAndShakeStaysNearThePlacement()
	{
		CYREVIO_CameraTD camera = LevelCamera();
		camera.StartGameplay();
		// The pause is counted, so two true settings need two false ones before scrolling works
		// again.
		camera.PauseActive = true;
		camera.PauseActive = true;
		camera.PauseActive = false;
		Hold("Horizontal", 1f, 1f);
		Assert.Equal(0f, camera.TargetHelper.position.x);
		camera.PauseActive = false;
		Hold("Horizontal", 1f, 1f);
		Assert.True(camera.TargetHelper.position.x > 5f);

		Vector3 placed = camera.transform.position;
		camera.ShakeOn = true;
		camera.ShakeIntensity = 2.5f;
		Engine.Step();
		Vector3 shaken = camera.transform.position;
		Assert.NotEqual(placed, shaken);
		// An intensity of 2.5 must keep the shaken camera within 0.25 of its placement, and
		// turning shake off restores the exact placement.
		Assert.InRange(Vector3.Distance(placed, shaken), 0f, 0.25f);
		camera.ShakeOn = false;
		Engine.Step();
		Assert.Equal(placed, camera.transform.position);
	}

	[Fact]
	public void HeightMinTriggerRaisesTheCameraInsideItsZoneAndGivesTheHeightBackOutside()
	{
		CYREVIO_CameraTD camera = LevelCamera();
		GameObject zone = MediaScene.Inactive("HighZone", typeof(BoxCollider));
		// The zone covers x from 10 to 14, so a target past x 11 is inside it and lifts the height
		// from 6.5 to the minimum of 10.
		zone.transform.position = new Vector3(12f, 0f, 0f);
		zone.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 40f);
		zone.GetComponent<BoxCollider>().isTrigger = true;
		CYREVIO_CameraHeightMinTrigger trigger = zone.AddComponent<CYREVIO_CameraHeightMinTrigger>();
		trigger._heightMin = 10f;
		trigger._approximatelyZoomDuration = 0.5f;
		zone.active = true;
		camera.StartGameplay();
		Hold("Mouse ScrollWheel", 1f, Engine.FrameTime);
		Engine.Run(2f);
		Assert.Equal(6.5f, camera.Height, 1);

		Engine.SetAxis("Horizontal", 1f);
		RunUntil(() => camera.TargetHelper.position.x > 11f, 3f);
		Engine.SetAxis("Horizontal", 0f);
		Engine.Run(2f);
		Assert.Equal(10f, camera.Height, 1);

		// Scrolling left for one second takes the target out of the zone, and the height returns
		// to 6.5.
		Hold("Horizontal", -1f, 1f);
		Engine.Run(2f);
		Assert.Equal(6.5f, camera.Height, 1);
	}
}
