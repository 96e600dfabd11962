/*
 * Checks the managers prefab one service at a time. Each test calls Managers() and then drives
 * CYREVIO_Mgr's movie, music, game, sound and profile-saver parts with Engine's simulated frames,
 * time and keys. The saver test calls Engine.Reset between saving and loading, so the load has to
 * go through the saved file.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The game's managers, through the managers prefab as the host builds it.</summary>
public class ManagerTests : GameTest
{
	[Fact]
	public void LogoMovieEndsFullPlayedOrIsSkippedWithEscape()
	{
		Managers();
		CYREVIO_Mgr.Sound.StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay("Shado_Okugi_Logo", false, true, false));
		Engine.Run(1f);
		// Waits for the frame counter to go back to 0, which is when the movie stops. A movie
		// played to the end takes more than 6 s.
		RunUntil(() => CYREVIO_Mgr.Movie.CurrentFrame == 0, 30f);
		Assert.True(Time.time > 6f);
		Assert.True(CYREVIO_Mgr.Movie.LastMovieFullPlayed);

		CYREVIO_Mgr.Sound.StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay("Shado_Okugi_Logo", false, true, false));
		Engine.Run(1f);
		Assert.True(CYREVIO_Mgr.Movie.CurrentFrame > 0);
		// Escape one second into a second playback stops the movie within 3 s, and
		// LastMovieFullPlayed comes back false.
		Engine.Press(KeyCode.Escape);
		Engine.Step();
		Engine.Release(KeyCode.Escape);
		RunUntil(() => CYREVIO_Mgr.Movie.CurrentFrame == 0, 3f);
		Assert.False(CYREVIO_Mgr.Movie.LastMovieFullPlayed);
	}

	[Fact]
	public void MusicFadesOutOverItsTimeThenStops()
	{
		Managers();
		CYREVIO_Mgr.Music.Play(0, true);
		AudioSource track = MusicTrack();
		Assert.True(track.isPlaying);
		float volume = track.volume;

		CYREVIO_Mgr.Music.StartCoroutine(CYREVIO_Mgr.Music.FadeOut(0, 1f, true));
		Engine.Run(0.5f);
		// Halfway through a 1 s fade the volume sits between 40 % and 60 % of where it started.
		// After 1.1 s it is 0 and the source has stopped.
		Assert.InRange(track.volume, volume * 0.4f, volume * 0.6f);
		Engine.Run(0.6f);
		Assert.Equal(0f, track.volume);
		Assert.False(track.isPlaying);
	}

	/// <summary>
	/// Waits for the given coroutine on the game manager, then calls done_, so a test can time when
	/// the wait ends.
	/// </summary>
	private static IEnumerator Then(IEnumerator wait_, System.Action done_)
	{
		yield return CYREVIO_Mgr.Game.StartCoroutine(wait_);
		done_();
	}

	[Fact]
	public void GameWaitLastsItsDelayPlusTheTimeSpentPaused()
	{
		Managers();
		float end = 0f;
		// A 3 s wait that started at 0 is paused from 2 s to 3 s. It must end at about 4 s of real
		// time, because CustomWaitForSeconds does not count the paused second.
		CYREVIO_Mgr.Game.StartCoroutine(Then(CYREVIO_Mgr.Game.CustomWaitForSeconds(3f), () => end = Time.realtimeSinceStartup));
		Engine.Run(2f);
		CYREVIO_Mgr.Game.StartCoroutine(CYREVIO_Mgr.Game.EnablePause(true));
		Engine.Run(1f);
		CYREVIO_Mgr.Game.StartCoroutine(CYREVIO_Mgr.Game.EnablePause(false));
		RunUntil(() => end > 0f, 5f);
		Assert.InRange(end, 3.9f, 4.1f);
	}

	[Fact]
	public void SoundAtATransformOutlivesItsCaller()
	{
		Managers();
		GameObject dying = new GameObject("Dying");
		dying.transform.position = new Vector3(3f, 0f, 4f);
		GameObject prefab = Engine.NewPrefab("SoundSource");
		AudioSource sourcePrefab = prefab.AddComponent<AudioSource>();
		AudioClip clip = new AudioClip();
		clip.length = 1f;

		// The sound is played at the transform, and then the caller is destroyed. The copied
		// AudioSource stays at (3, 0, 4), keeps playing, and is destroyed once the 1 s clip is
		// over.
		CYREVIO_Mgr.Sound.Play(clip, dying.transform, sourcePrefab);
		Object.Destroy(dying);
		Engine.Step();
		AudioSource copy = System.Array.Find((AudioSource[])Object.FindObjectsOfType(typeof(AudioSource)), s => s.clip == clip);
		Assert.True(copy.isPlaying);
		Assert.Equal(new Vector3(3f, 0f, 4f), copy.transform.position);
		Engine.Run(1.1f);
		Assert.True(copy == null);
	}

	[Fact]
	public void SaverKeepsSerializedValuesNotSessionOnes()
	{
		Managers();
		RALSAVO_GameProfile profile = CYREVIO_Mgr.Profile;
		// The load fails here because no profile file exists yet.
		Assert.False(CYREVIO_Mgr.ProfileSaver.Load());
		profile._companionsLvl[3] = 2;
		profile._nightmares[1].NbWaves = 7;
		// _companionsLvl, the nightmares and ComingFromMap come back after the reset.
		// _menusAlreadyLaunched, set through reflection, does not.
		profile.ComingFromMap = true;
		Program.Set(profile, "_menusAlreadyLaunched", true);
		CYREVIO_Mgr.ProfileSaver.Save();

		Engine.Reset();
		Managers();
		Assert.True(CYREVIO_Mgr.ProfileSaver.Load());
		Assert.Equal(2, CYREVIO_Mgr.Profile._companionsLvl[3]);
		Assert.Equal(7, CYREVIO_Mgr.Profile._nightmares[1].NbWaves);
		Assert.True(CYREVIO_Mgr.Profile.ComingFromMap);
		Assert.False(Field<bool>(CYREVIO_Mgr.Profile, "_menusAlreadyLaunched"));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "RALSAVO_GameProfile.save")));
	}
}
