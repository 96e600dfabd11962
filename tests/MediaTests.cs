/*
 * Drives dialogues, subtitles, movies and sample screens through the managers prefab, using the
 * shared Engine clock, key taps and GUI clicks. Dialogue and subtitle objects are built with
 * MediaScene, the managers with Managers(), and each test runs simulated time and checks the shown
 * text, its placement, volumes, the time scale and input blocking. Many checks compare the first
 * music track with the volume read before playback: dialogues and shown subtitles lower it and
 * later restore it.
 */
using UnityEngine;
using Xunit;

/// <summary>The dialogues, subtitles and movies, through the managers prefab as the host builds it.</summary>
public class MediaTests : GameTest
{
	/// <summary>
	/// The first entry shows at x = 292 with portrait layer 0. While it shows, the game waits: time
	/// scale 0, listener volume 0, UI input blocked and music lowered. Space moves on to the second
	/// entry, at x = 200, with the portrait turned 180° and layer 8 shown instead.
	/// </summary>
	[Fact]
	public void DialogueShowsEachEntryWithItsSpeakerUntilSpaceOrItsVoiceEndsWhileTheGameWaits()
	{
		MediaScene.Dialogue("Dial_Sample", "DIAL_SAMPLE_01", Align.Left, "DIAL_SAMPLE_02", Align.Right);
		Managers();
		UIButton portrait = MediaScene.Portrait();
		SpriteText text = Text("Dialogue", "TextPanel/Text");
		CYREVIO_Mgr.Music.Play(0, true);
		float musicVolume = MusicTrack().volume;

		// PlayDial is a coroutine, so it runs only once started on a MonoBehaviour.
		CYREVIO_Mgr.Dialogue.StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial("Dial_Sample", true));
		Engine.Run(3f);
		Assert.Equal("The fog is coming back, Doudou.", text.Text);
		Assert.Equal(292f, text.transform.localPosition.x);
		Assert.True(portrait.layers[0].renderer.enabled);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0f, AudioListener.volume);
		Assert.True(UIManager.instance.blockInput);
		Assert.True(MusicTrack().volume < musicVolume);

		Tap(KeyCode.Space);
		RunUntil(() => text.Text == "Then let's light the way!", 1f);
		Assert.Equal(200f, text.transform.localPosition.x);
		Assert.Equal(180f, portrait.transform.localRotation.eulerAngles.y, 3);
		Assert.True(portrait.layers[8].renderer.enabled);
		Assert.False(portrait.layers[0].renderer.enabled);

		// The time scale returns to 1 when the dialogue ends. The music reaches its earlier volume
		// 0.6 s later.
		RunUntil(() => Time.timeScale == 1f, 3f);
		Assert.Equal("DIAL_SAMPLE_02", GameObject.Find("Dialogue").audio.clip.name);
		Assert.False(UIManager.instance.blockInput);
		Assert.Equal(1f, AudioListener.volume);
		Engine.Run(0.6f);
		Assert.Equal(musicVolume, MusicTrack().volume);
	}

	[Fact]
	public void DialoguePausedIgnoresSpaceAndCloseGivesEverythingBack()
	{
		MediaScene.Dialogue("Dial_Sample", "DIAL_SAMPLE_01", Align.Left, "DIAL_SAMPLE_02", Align.Right);
		Managers();
		MediaScene.Portrait();
		SpriteText text = Text("Dialogue", "TextPanel/Text");
		CYREVIO_Mgr.Dialogue.StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial("Dial_Sample", true));
		Engine.Run(1f);

		// While the dialogue is paused, a Space tap leaves the first line on screen.
		CYREVIO_Mgr.Dialogue.Pause(true);
		Tap(KeyCode.Space);
		Engine.Run(1f);
		Assert.Equal("The fog is coming back, Doudou.", text.Text);
		CYREVIO_Mgr.Dialogue.Pause(false);

		// Close must clear the text and restore the time scale, listener volume and input within 1
		// s.
		CYREVIO_Mgr.Dialogue.Close();
		Engine.Run(1f);
		Assert.False(CYREVIO_Mgr.Dialogue.IsPlaying);
		Assert.Equal("", text.Text);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1f, AudioListener.volume);
		Assert.False(UIManager.instance.blockInput);

		// A dialogue the scene does not hold gives everything back at once.
		CYREVIO_Mgr.Dialogue.StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial("Dial_None", true));
		Engine.Step();
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1f, AudioListener.volume);
		Assert.False(UIManager.instance.blockInput);
	}

	/// <summary>
	/// All subtitle checks read this label under Subtitles/Offset.
	/// </summary>
	private static SpriteText SubtitleLabel()
	{
		return Text("Subtitles", "Offset/Label");
	}

	/// <summary>
	/// With the subtitle option untouched, PlaySimple shows nothing and leaves the music alone.
	/// After Options.Subtitle = 1, the text shows at Offset y = 200 for High, and the music drops.
	/// </summary>
	[Fact]
	public void SimpleSubtitleShowsItsTextWithTheMusicMuffledOnlyWhenSubtitlesAreOn()
	{
		Managers();
		CYREVIO_Mgr.Music.Play(0, true);
		float musicVolume = MusicTrack().volume;
		CYREVIO_Mgr.Subtitle.PlaySimple("CINE_ID001", 2f, false, TypeOfOffset.High);
		Engine.Run(1f);
		Assert.Equal("", SubtitleLabel().Text);
		Assert.Equal(musicVolume, MusicTrack().volume);

		CYREVIO_Mgr.Options.Subtitle = 1;
		CYREVIO_Mgr.Subtitle.PlaySimple("CINE_ID001", 2f, false, TypeOfOffset.High);
		Engine.Run(1f);
		Assert.Equal("Every night the shadows come closer.", SubtitleLabel().Text);
		Assert.Equal(200f, GameObject.Find("Offset").transform.localPosition.y);
		Assert.True(MusicTrack().volume < musicVolume);

		// As a boss does: a caller's coroutine, with no duration (the default one, 5 s), then the music back.
		CYREVIO_Mgr.Music.StartCoroutine(CYREVIO_Mgr.Subtitle.PlaySimpleCoroutine("CINE_ID002", 0f, false, TypeOfOffset.Low));
		Engine.Step();
		Assert.Equal("But a little light is enough.", SubtitleLabel().Text);
		// Low places the offset at y = 100.
		Assert.Equal(100f, GameObject.Find("Offset").transform.localPosition.y);
		// At 4.8 s the subtitle is still on and the music lowered. At 5.6 s it has ended and the
		// music is back.
		Engine.Run(4.8f);
		Assert.True(MusicTrack().volume < musicVolume);
		Engine.Run(0.8f);
		Assert.Equal(musicVolume, MusicTrack().volume);

		// Played by PlaySimple, it gives the music back when it ends too.
		CYREVIO_Mgr.Subtitle.PlaySimple("CINE_ID001", 2f, false, TypeOfOffset.High);
		// With a 2 s duration, the music is lowered at 1 s and restored by 2.6 s.
		Engine.Run(1f);
		Assert.True(MusicTrack().volume < musicVolume);
		Engine.Run(1.6f);
		Assert.Equal(musicVolume, MusicTrack().volume);
	}

	[Fact]
	public void SubtitleSetLoadedBySampleSubtitleShowsEachEntryAtItsTimeAndHoldsWhilePaused()
	{
		Managers();
		CYREVIO_Mgr.Options.Subtitle = 1;
		// The entries are shown at 1 s and at 3 s, each for 1 s.
		MediaScene.Subtitles("Intro_Subtitles", false, 1f, 1f, "CINE_ID001", 3f, 1f, "CINE_ID002");
		new GameObject("Sample", typeof(SampleSubtitle));
		Engine.Step();

		// The set is named Intro_Subtitles but is requested in lower case, and it must still be
		// found.
		CYREVIO_Mgr.Subtitle.PlaySubtitles("intro_subtitles", TypeOfOffset.Low);
		// At 0.9 s the first entry has not started. At 1.5 s it shows.
		Engine.Run(0.9f);
		Assert.Equal("", SubtitleLabel().Text);
		Engine.Run(0.6f);
		Assert.Equal("Every night the shadows come closer.", SubtitleLabel().Text);
		Assert.Equal(100f, GameObject.Find("Offset").transform.localPosition.y);

		// While paused, the first entry stays past its 1 s duration. After unpausing, 1.5 + 1.6 =
		// 3.1 s of run time passes the second entry's 3 s start.
		CYREVIO_Mgr.Subtitle.Pause(true);
		Engine.Run(3f);
		Assert.Equal("Every night the shadows come closer.", SubtitleLabel().Text);
		CYREVIO_Mgr.Subtitle.Pause(false);
		Engine.Run(1.6f);
		Assert.Equal("But a little light is enough.", SubtitleLabel().Text);
	}

	[Fact]
	public void MovieSubtitlesFollowTheMovieFrames()
	{
		// Entries are timed by movie frame: 25 and 75. Nothing shows at frame 24, and each text
		// must appear exactly on its frame.
		MediaScene.Subtitles("Shado_Intro_Subtitles", true, 25, 1f, "CINE_ID001", 75, 1f, "CINE_ID002");
		Managers();
		CYREVIO_Mgr.Options.Subtitle = 1;
		CYREVIO_Mgr.Sound.StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay("Shado_Intro", false, true, false));
		RunUntil(() => CYREVIO_Mgr.Movie.CurrentFrame >= 24, 2f);
		Assert.Equal("", SubtitleLabel().Text);
		RunUntil(() => SubtitleLabel().Text != "", 0.1f);
		Assert.Equal(25, CYREVIO_Mgr.Movie.CurrentFrame);
		RunUntil(() => SubtitleLabel().Text == "But a little light is enough.", 3f);
		Assert.Equal(75, CYREVIO_Mgr.Movie.CurrentFrame);
	}

	/// <summary>
	/// The fields are set while the object is inactive, so they are in place when the player wakes.
	/// </summary>
	private static CYREVIO_VideoPlayer VideoPlayer()
	{
		GameObject go = MediaScene.Inactive("VideoPlayer");
		CYREVIO_VideoPlayer player = go.AddComponent<CYREVIO_VideoPlayer>();
		Program.Set(player, "_videoComponents", new GameObject("Video", typeof(GUITexture), typeof(AudioSource)));
		Program.Set(player, "_backgroundTexture", new GameObject("Background", typeof(GUITexture)).guiTexture);
		Program.Set(player, "_fadeTexture", new Texture2D(1, 1));
		go.active = true;
		return player;
	}

	/// <summary>
	/// Escape starts a fade. After 1 s the screen is still on with the sound at 0.2–0.3. Within 1.1
	/// s more, the screen, the background and the input block are all off.
	/// </summary>
	[Fact]
	public void VideoPlayerShowsTheMovieWithItsSubtitlesUntilEscapeFadesItOut()
	{
		MediaScene.Subtitles("Shado_Intro_Subtitles", false, 0.5f, 5f, "CINE_ID001");
		Managers();
		CYREVIO_Mgr.Options.Subtitle = 1;
		CYREVIO_VideoPlayer player = VideoPlayer();
		GUITexture screen = GameObject.Find("Video").guiTexture;
		AudioSource sound = GameObject.Find("Video").audio;

		player.StartCoroutine(player.PlayMovie("Shado_Intro", true, true, true));
		Engine.Run(1f);
		Assert.True(screen.enabled);
		Assert.Equal("Shado_Intro", screen.texture.name);
		Assert.True(GameObject.Find("Background").guiTexture.enabled);
		Assert.True(UIManager.instance.blockInput);
		Assert.Equal("Every night the shadows come closer.", SubtitleLabel().Text);

		Tap(KeyCode.Escape);
		Engine.Run(1f);
		Assert.True(screen.enabled);
		Assert.InRange(sound.volume, 0.2f, 0.3f);
		RunUntil(() => !screen.enabled, 1.1f);
		Assert.False(GameObject.Find("Background").guiTexture.enabled);
		Assert.False(UIManager.instance.blockInput);
	}

	/// <summary>
	/// The movie is not skippable, so Escape changes nothing. The preloaded Shado_Intro texture
	/// shows even though Shado_Credits is named. Stop then fades out between 1.9 s and 2.1 s.
	/// </summary>
	[Fact]
	public void PreloadedMovieIgnoresEscapeWhenNotSkippableAndStopFadesItOut()
	{
		Managers();
		CYREVIO_VideoPlayer player = VideoPlayer();
		GUITexture screen = GameObject.Find("Video").guiTexture;
		player.PreloadVideo("Shado_Intro");
		player.StartCoroutine(player.PlayPreloadedMovie("Shado_Credits", false, true, false));
		Tap(KeyCode.Escape);
		Engine.Run(3f);
		Assert.Equal("Shado_Intro", screen.texture.name);
		Assert.True(screen.enabled);

		player.Stop();
		Engine.Run(1.9f);
		Assert.True(screen.enabled);
		Engine.Run(0.2f);
		Assert.False(screen.enabled);
	}

	/// <summary>
	/// After a seek to 1350, the movie loops, reaching frames 478–500 a second later. S jumps to
	/// 1363–1365, and within 6 s the movie stops, marked as fully played.
	/// </summary>
	[Fact]
	public void SampleVideoPlaysInALoopUntilSSeeksPastItsEnd()
	{
		Managers();
		GameObject go = MediaScene.Inactive("SampleVideo");
		go.AddComponent<SampleVideo>()._videoName = "Shado_Menus";
		go.active = true;
		Engine.Run(1f);
		Assert.True(CYREVIO_Mgr.Movie.IsPlaying);
		CYREVIO_Mgr.Movie.Seek(1350);
		Engine.Run(1f);
		Assert.InRange(CYREVIO_Mgr.Movie.CurrentFrame, 478, 500);

		Tap(KeyCode.S);
		Assert.InRange(CYREVIO_Mgr.Movie.CurrentFrame, 1363, 1365);
		Engine.Run(6f);
		Assert.False(CYREVIO_Mgr.Movie.IsPlaying);
		Assert.True(CYREVIO_Mgr.Movie.LastMovieFullPlayed);
	}

	/// <summary>
	/// Both screen types are driven through the same FullScreenMovie controls: Load File, the
	/// Volume and Time sliders, Pause, the &lt; and &gt; frame steps, + for the rate, and Quit.
	/// </summary>
	[Theory]
	[InlineData(typeof(PlayQTMovie))]
	[InlineData(typeof(Test3DMapping))]
	public void MovieTestScreenLoadsAFileThenSetsVolumeSeeksPausesStepsAndChangesTheRate(System.Type screen_)
	{
		GameObject go = MediaScene.Inactive("Movie");
		FullScreenMovie screen = (FullScreenMovie)go.AddComponent(screen_);
		screen._filename = "C:/Movies/Shado_Intro.mov";
		screen._loadOnStart = false;
		screen._playOnStart = false;
		go.active = true;
		Engine.Step();
		Engine.ClickGUI("Load File");
		Engine.Step();
		AVProQuickTime player = Field<AVProQuickTime>(screen, "_moviePlayer");
		Assert.Equal(1500, player.FrameCount);
		Assert.False(player.IsPlaying);

		Engine.SlideGUI("Volume", 0.5f);
		Engine.Step();
		Assert.Equal(0.5f, player.Volume);
		// Sliding Time to 10 seeks and starts playback. Pause then stops it near frames 250–252.
		Engine.SlideGUI("Time", 10f);
		Engine.Step();
		Assert.True(player.IsPlaying);
		Engine.ClickGUI("Pause");
		Engine.Step();
		Assert.False(player.IsPlaying);
		int frame = player.Frame;
		Assert.InRange(frame, 250, 252);
		Engine.ClickGUI(">");
		Engine.Step();
		Assert.Equal(frame + 1, player.Frame);
		Engine.ClickGUI("<");
		Engine.Step();
		Assert.Equal(frame, player.Frame);

		// + doubles the rate to 2, so 1 s of play advances about 50 frames.
		Engine.ClickGUI("+");
		Engine.Step();
		Engine.ClickGUI("Play");
		Engine.Run(1f);
		Assert.Equal(2f, player.PlaybackRate);
		Assert.InRange(player.Frame, frame + 49, frame + 51);
		Engine.ClickGUI("Quit");
		Engine.Step();
		Assert.True(Engine.QuitRequested);
	}

	/// <summary>
	/// Track 0 starts at 0.5, drops to 0.15 while the dialogue runs, and returns to 0.5. Then track
	/// 1 plays at 0.5 with track 0 silent. Finally track 1 falls to 0 and track 0 fades back in to
	/// 0.5.
	/// </summary>
	[Fact]
	public void SampleDialMusicPlaysMuffledMusicAroundTheDialogueThenCrossfadesAndFades()
	{
		Program.BuildUI();
		MediaScene.Dialogue("Dial_Sample", "DIAL_SAMPLE_01", Align.Left, "DIAL_SAMPLE_02", Align.Right);
		GameObject go = MediaScene.Inactive("Sample", typeof(GUIText));
		SampleDial_Music sample = go.AddComponent<SampleDial_Music>();
		sample._GameManagersPrefab = Program.ManagersPrefab();
		sample._dialName = "Dial_Sample";
		sample._forceEnglish = true;
		go.active = true;
		Engine.Step();
		AudioSource[] tracks = CYREVIO_Mgr.Music.Components.GetComponents<AudioSource>();
		Assert.True(tracks[0].isPlaying);
		Assert.Equal(0.5f, tracks[0].volume);

		RunUntil(() => go.guiText.text == "Musique 1 muffled : Dialogue active", 6f);
		Assert.Equal(0.15f, tracks[0].volume, 3);
		Engine.Run(1f);
		Assert.True(CYREVIO_Mgr.Dialogue.IsPlaying);
		Tap(KeyCode.Space);
		RunUntil(() => go.guiText.text == "Music 1 End of Muffle : Dialogue inactive", 3f);
		Engine.Run(1f);
		Assert.Equal(0.5f, tracks[0].volume);

		RunUntil(() => go.guiText.text == "Music 2 is playing | Musique 1 : Play Silent", 11f);
		Assert.Equal(0f, tracks[0].volume);
		Assert.Equal(0.5f, tracks[1].volume);
		RunUntil(() => go.guiText.text == "Fade in music 1", 16f);
		Assert.Equal(0f, tracks[1].volume);
		RunUntil(() => go.guiText.text == "Musique 1 : Play | Musique 2 : Play Silent", 6f);
		Assert.Equal(0.5f, tracks[0].volume);
	}
}
