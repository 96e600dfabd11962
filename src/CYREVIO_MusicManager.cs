using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the music clips by id on two tracks, the two audio sources of the Components object:
/// one heard, the other able to play in step silently, ready for a crossfade (Switch) or a
/// fade in. The heard volume is the music volume of the game options; Muffle lowers it while a
/// voice speaks.
/// </summary>
[AddComponentMenu("Scripts/Global/CYREVIO_MusicManager")]
public class CYREVIO_MusicManager : MonoBehaviour
{
	#region Static
	private static CYREVIO_MusicManager _instance = null;
	public static CYREVIO_MusicManager Instance
	{
		get { return _instance; }
	}
	#endregion

	/// <summary>
	/// The object holding the two track sources.
	/// </summary>
	[SerializeField] private GameObject _musicComponents;
	/// <summary>
	/// The musics, by id.
	/// </summary>
	[SerializeField] private AudioClip[] _clips;
	/// <summary>
	/// By id, the music that Play(id, loop) starts silently on the second track (none when null).
	/// </summary>
	[SerializeField] private AudioClip[] _secondClips;
	/// <summary>
	/// Fraction of the music volume kept while muffled.
	/// </summary>
	[SerializeField] private float _muffleRatio = 0.3f;
	[SerializeField] private float _muffleDuration = 0.5f;

	private AudioSource[] _tracks;
	/// <summary>
	/// The track heard, which Muffle lowers.
	/// </summary>
	private int _currentTrack;
	private bool _muffled;
	/// <summary>
	/// Raised by each fade of a track, so an older fade of that track gives up.
	/// </summary>
	private int[] _fadeIds = new int[2];
	private bool[] _pausedTracks = new bool[2];

	/// <summary>
	/// The object whose audio sources play the music (the options menu sets their volume).
	/// </summary>
	public GameObject Components
	{
		get { return _musicComponents; }
	}

	private void Awake()
	{
		_instance = this;
		_tracks = _musicComponents.GetComponents<AudioSource>();
	}

	/// <summary>
	/// The volume of the heard track: the music volume, lowered while muffled.
	/// </summary>
	private float Volume
	{
		get { return CYREVIO_Mgr.Options.MusicVolume * (_muffled ? _muffleRatio : 1.0f); }
	}

	/// <summary>
	/// Plays music id_ on the first track, heard, and its second music on the second track,
	/// silent; -1 plays nothing.
	/// </summary>
	public void Play(int id_, bool loop_)
	{
		if (id_ == -1)
			return;

		Play(_clips[id_], 0, true, loop_);

		if (_secondClips != null && id_ < _secondClips.Length && _secondClips[id_] != null)
			Play(_secondClips[id_], 1, false, loop_);
		else
			StopTrack(1);
	}

	/// <summary>
	/// Plays music id_ on the track, heard or silent; -1 plays nothing.
	/// </summary>
	public void Play(int id_, int track_, bool heard_, bool loop_)
	{
		if (id_ == -1)
			return;

		Play(_clips[id_], track_, heard_, loop_);
	}

	/// <summary>
	/// Plays the clip on the track from its start, heard (it becomes the current track) or silent.
	/// </summary>
	public void Play(AudioClip clip_, int track_, bool heard_, bool loop_)
	{
		StopTrack(track_);
		if (clip_ == null)
			return;

		AudioSource source = _tracks[track_];
		source.clip = clip_;
		source.loop = loop_;
		if (heard_)
			_currentTrack = track_;
		source.volume = heard_ ? Volume : 0.0f;
		source.Play();
	}

	public void Stop()
	{
		for (int i = 0; i < _tracks.Length; i++)
			StopTrack(i);
	}

	private void StopTrack(int track_)
	{
		_fadeIds[track_]++;
		_pausedTracks[track_] = false;
		_tracks[track_].Stop();
	}

	/// <summary>
	/// Pauses the playing tracks (true), or resumes the ones paused (false).
	/// </summary>
	public void Pause(bool state_)
	{
		for (int i = 0; i < _tracks.Length; i++)
		{
			if (state_ && _tracks[i].isPlaying)
			{
				_tracks[i].Pause();
				_pausedTracks[i] = true;
			}
			else if (!state_ && _pausedTracks[i])
			{
				_tracks[i].Play();
				_pausedTracks[i] = false;
			}
		}
	}

	/// <summary>
	/// Lowers the heard track to a fraction of the music volume (true) or brings it back (false).
	/// </summary>
	public IEnumerator Muffle(bool state_)
	{
		_muffled = state_;
		if (_tracks[_currentTrack].isPlaying)
			yield return StartCoroutine(Fade(_currentTrack, Volume, _muffleDuration, false));
	}

	/// <summary>
	/// Crossfades over duration_ seconds from the heard track to the other one, which becomes the
	/// heard track; the first keeps playing, silent.
	/// </summary>
	public IEnumerator Switch(float duration_)
	{
		int from = _currentTrack;
		_currentTrack = 1 - from;
		StartCoroutine(Fade(from, 0.0f, duration_, false));
		yield return StartCoroutine(Fade(_currentTrack, Volume, duration_, false));
	}

	/// <summary>
	/// Raises the track to the music volume over duration_ seconds; it becomes the heard track.
	/// </summary>
	public IEnumerator FadeIn(int track_, float duration_)
	{
		_currentTrack = track_;
		if (!_tracks[track_].isPlaying)
			_tracks[track_].Play();
		yield return StartCoroutine(Fade(track_, Volume, duration_, false));
	}

	/// <summary>
	/// Lowers the track to silence over duration_ seconds, then stops it if stop_ (else it plays on,
	/// silent).
	/// </summary>
	public IEnumerator FadeOut(int track_, float duration_, bool stop_)
	{
		yield return StartCoroutine(Fade(track_, 0.0f, duration_, stop_));
	}

	/// <summary>
	/// Moves the track's volume to volume_ in duration_ seconds of real time, so fades keep their
	/// length whatever the time scale.
	/// </summary>
	private IEnumerator Fade(int track_, float volume_, float duration_, bool stop_)
	{
		int id = ++_fadeIds[track_];
		AudioSource source = _tracks[track_];
		float from = source.volume;
		float start = Time.realtimeSinceStartup;
		float t = 0.0f;

		while (t < 1.0f)
		{
			if (_fadeIds[track_] != id)
				yield break;

			t = (duration_ > 0.0f) ? (Time.realtimeSinceStartup - start) / duration_ : 1.0f;
			source.volume = Mathf.Lerp(from, volume_, t);
			if (t < 1.0f)
				yield return null;
		}

		if (stop_)
			StopTrack(track_);
	}
}
