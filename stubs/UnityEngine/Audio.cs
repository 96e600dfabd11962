// Stand-in for Unity's AudioSource, AudioClip and AudioListener: state only, plays no sound.
using System;

namespace UnityEngine
{
	/// <summary>A sound asset: a name and a length in seconds (settable here, as nothing is decoded).</summary>
	public sealed class AudioClip : Object
	{
		/// <summary>Length in seconds.</summary>
		public float length;
		/// <summary>Sample rate, used for timeSamples.</summary>
		internal const int Frequency = 44100;

		/// <summary>Unity has no public constructor; the stand-in needs one for tests and placeholders.</summary>
		public AudioClip() { }
	}

	/// <summary>The ear of the scene; its static volume and pause apply to every source.</summary>
	public sealed class AudioListener : Behaviour
	{
		public static float volume = 1f;
		/// <summary>While true, no source advances.</summary>
		public static bool pause;
	}

	/// <summary>
	/// A sound emitter: plays its clip for the clip's length of real time (Unity's audio ignores the time scale) unless it loops;
	/// one-shots count as playing until the longest ends.
	/// </summary>
	public sealed class AudioSource : Behaviour
	{
		private AudioClip _clip;
		private bool _playing;
		private bool _paused;
		private float _time;
		private float _oneShotLeft;

		public float volume = 1f;
		public bool mute;
		public bool loop;
		public bool playOnAwake = true;
		public bool ignoreListenerVolume;

		/// <summary>The clip Play plays; a different clip stops the one playing.</summary>
		public AudioClip clip
		{
			get { return _clip; }
			set
			{
				if (ReferenceEquals(value, _clip)) return;
				_clip = value;
				_playing = false;
				_paused = false;
				_time = 0f;
			}
		}

		public bool isPlaying { get { return (_playing && !_paused) || _oneShotLeft > 0f; } }

		public int timeSamples
		{
			get { return _clip == null ? 0 : (int)(_time * AudioClip.Frequency); }
			set { _time = _clip == null ? 0f : (float)value / AudioClip.Frequency; }
		}

		public void Play()
		{
			if (_clip == null) return;
			if (!_paused) _time = 0f;
			_playing = true;
			_paused = false;
		}

		public void Stop()
		{
			_playing = false;
			_paused = false;
			_time = 0f;
			_oneShotLeft = 0f;
		}

		public void Pause()
		{
			if (_playing) _paused = true;
		}

		public void PlayOneShot(AudioClip clip_)
		{
			if (clip_ != null) _oneShotLeft = Math.Max(_oneShotLeft, clip_.length);
		}

		private void OnEnable()
		{
			if (playOnAwake && _clip != null) Play();
		}

		private void OnDisable()
		{
			Stop();
		}

		private void Update()
		{
			if (AudioListener.pause) return;
			float step = Engine.FrameTime;
			if (_oneShotLeft > 0f) _oneShotLeft = Math.Max(0f, _oneShotLeft - step);
			if (!_playing || _paused) return;
			_time += step;
			float length = _clip == null ? 0f : _clip.length;
			if (_time < length) return;
			if (loop && length > 0f)
			{
				_time %= length;
			}
			else
			{
				_playing = false;
				_time = 0f;
			}
		}
	}

	public partial class Component
	{
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	}

	public partial class GameObject
	{
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	}
}
