// Stand-in for Unity's MovieTexture: state only, nothing is decoded; a movie plays for its sound track's length.
namespace UnityEngine
{
	/// <summary>
	/// A movie: plays (in unscaled time) for the length of its audioClip (settable), unless it loops; pauses.
	/// </summary>
	public sealed class MovieTexture : Texture
	{
		private readonly AudioClip _audioClip = new AudioClip();
		private bool _playing;
		private float _startedAt;
		private float _pausedAt = -1f;

		public bool loop;

		/// <summary>A blank movie, sized as a 720p video (no file is decoded to give its size).</summary>
		public MovieTexture()
		{
			width = 1280;
			height = 720;
		}

		/// <summary>The movie's sound track; its length is the movie's length.</summary>
		public AudioClip audioClip { get { return _audioClip; } }

		/// <summary>Nothing is streamed, so the movie is always ready.</summary>
		public bool isReadyToPlay { get { return true; } }

		public bool isPlaying
		{
			get
			{
				if (!_playing || _pausedAt >= 0f) return false;
				if (loop || Time.realtimeSinceStartup - _startedAt < _audioClip.length) return true;
				_playing = false;
				return false;
			}
		}

		public void Play()
		{
			if (_pausedAt >= 0f) _startedAt += Time.realtimeSinceStartup - _pausedAt;
			else if (!_playing) _startedAt = Time.realtimeSinceStartup;
			_pausedAt = -1f;
			_playing = true;
		}

		public void Pause()
		{
			if (_playing && _pausedAt < 0f) _pausedAt = Time.realtimeSinceStartup;
		}
	}
}
