using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the sound effects on the callers' audio sources. An effect sounds at its source's loudness
/// (1 unless SetLoudness gave another) times the effects volume of the game options.
/// </summary>
[AddComponentMenu("Scripts/Global/CYREVIO_AudioManager")]
public class CYREVIO_AudioManager : MonoBehaviour
{
	/// <summary>
	/// Loudness given by SetLoudness, by source; the others have a loudness of 1.
	/// </summary>
	private static Dictionary<AudioSource, float> _loudness = new Dictionary<AudioSource, float>();

	/// <summary>
	/// Sources paused by Pause, which Pause(source, false) resumes.
	/// </summary>
	private HashSet<AudioSource> _paused = new HashSet<AudioSource>();

	/// <summary>
	/// Sets the source's loudness (e.g. its inspector volume) and its volume to that loudness times
	/// the effects volume.
	/// </summary>
	public static void SetLoudness(AudioSource source_, float loudness_)
	{
		_loudness[source_] = loudness_;
		source_.volume = loudness_ * EffectsVolume;
	}

	/// <summary>
	/// Forgets the sources of the scene that was unloaded.
	/// </summary>
	private void OnLevelWasLoaded(int level_)
	{
		List<AudioSource> gone = new List<AudioSource>();
		foreach (AudioSource source in _loudness.Keys)
		{
			if (!source)
				gone.Add(source);
		}
		foreach (AudioSource source in gone)
			_loudness.Remove(source);
	}

	private static float EffectsVolume
	{
		get { return CYREVIO_Mgr.Options ? CYREVIO_Mgr.Options.EffectsVolume : 1.0f; }
	}

	private static void SetVolume(AudioSource source_)
	{
		float loudness;
		if (!_loudness.TryGetValue(source_, out loudness))
			loudness = 1.0f;
		source_.volume = loudness * EffectsVolume;
	}

	/// <summary>
	/// Plays the clip once on the source; a null clip plays nothing.
	/// </summary>
	public void Play(AudioClip clip_, AudioSource source_)
	{
		Play(clip_, source_, false);
	}

	public void Play(AudioClip clip_, AudioSource source_, bool loop_)
	{
		if (clip_ == null || source_ == null)
			return;

		source_.clip = clip_;
		source_.loop = loop_;
		SetVolume(source_);
		source_.Play();
	}

	/// <summary>
	/// Plays the clip on a copy of the source prefab placed at the transform, destroyed when the
	/// clip ends: the sound outlives the object that dies.
	/// </summary>
	public void Play(AudioClip clip_, Transform transform_, AudioSource sourcePrefab_)
	{
		if (clip_ == null || sourcePrefab_ == null)
			return;

		AudioSource source = (AudioSource)Instantiate(sourcePrefab_, transform_.position, transform_.rotation);
		Play(clip_, source, false);
		Destroy(source.gameObject, clip_.length);
	}

	/// <summary>
	/// Plays the source's own clip.
	/// </summary>
	public void Play(AudioSource source_)
	{
		if (source_ == null || source_.clip == null)
			return;

		SetVolume(source_);
		source_.Play();
	}

	/// <summary>
	/// Pauses a playing source (true), or resumes one this paused (false).
	/// </summary>
	public void Pause(AudioSource source_, bool state_)
	{
		if (state_)
		{
			if (source_.isPlaying)
			{
				source_.Pause();
				_paused.Add(source_);
			}
		}
		else if (_paused.Remove(source_))
		{
			source_.Play();
		}
	}

	/// <summary>
	/// Raises the source's volume to volume_ over duration_ seconds (real time), playing it if it was not.
	/// </summary>
	public IEnumerator FadeIn(AudioSource source_, float volume_, float duration_)
	{
		if (!source_.isPlaying)
			source_.Play();

		yield return StartCoroutine(Fade(source_, volume_, duration_));
	}

	/// <summary>
	/// Lowers the source's volume to volume_ over duration_ seconds (real time); at 0 the source stops.
	/// </summary>
	public IEnumerator FadeOut(AudioSource source_, float volume_, float duration_)
	{
		yield return StartCoroutine(Fade(source_, volume_, duration_));

		if (volume_ <= 0.0f && source_)
			source_.Stop();
	}

	private IEnumerator Fade(AudioSource source_, float volume_, float duration_)
	{
		float from = source_.volume;
		float start = Time.realtimeSinceStartup;
		float t = 0.0f;

		while (t < 1.0f && source_)
		{
			t = (duration_ > 0.0f) ? (Time.realtimeSinceStartup - start) / duration_ : 1.0f;
			source_.volume = Mathf.Lerp(from, volume_, t);
			if (t < 1.0f)
				yield return null;
		}
	}
}
