using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the movies by name, full screen, through the AVPro QuickTime player, in real time. A movie
/// may loop between two frames (SeekLoop), be skipped with Escape when skippable, or be stopped
/// with a fade to black; its subtitles "&lt;movie&gt;_subtitles" follow its frames.
/// </summary>
[AddComponentMenu("Scripts/Global/CYREVIO_MoviePlayer")]
public class CYREVIO_MoviePlayer : MonoBehaviour
{
	[SerializeField] private Texture2D _fadeTexture;
	/// <summary>
	/// Length of the fade to black of a skipped movie, and of StopCoroutine's.
	/// </summary>
	[SerializeField] private float _fadeOutDuration = 1.0f;

	private AVProQuickTime _player;
	private string _movieName;
	private bool _skippable;
	private bool _hideCursor;
	/// <summary>
	/// Between Play and the movie's close.
	/// </summary>
	private bool _playing;
	private bool _closing;
	private float _closeStart;
	private float _closeDuration;
	private float _fadeValue;
	private int _loopFrom = -1;
	private int _loopTo = -1;
	private int _lastFrame;
	private bool _lastMovieFullPlayed;

	/// <summary>
	/// True when the last movie played ran to its end, neither skipped nor stopped.
	/// </summary>
	public bool LastMovieFullPlayed
	{
		get { return _lastMovieFullPlayed; }
	}

	public bool IsPlaying
	{
		get { return _player != null && _player.IsPlaying; }
	}

	/// <summary>
	/// The frame shown, 0 when no movie is open.
	/// </summary>
	public int CurrentFrame
	{
		get { return (_player != null) ? _player.Frame : 0; }
	}

	/// <summary>
	/// Opens the movie name_, paused at its start, closing the one open; a missing movie leaves
	/// none open.
	/// </summary>
	public IEnumerator Load(string name_, bool loop_, bool skippable_)
	{
		if (_player != null)
			Close();

		AVProQuickTime player = new AVProQuickTime();
		if (!player.Open(AVProQuickTime.MovieSource.LocalFile, name_, null))
		{
			Debug.LogWarning("Movie not found : " + name_);
			yield break;
		}

		player.Loop = loop_;
		player.Volume = CYREVIO_Mgr.Options.EffectsVolume;
		_player = player;
		_movieName = name_;
		_skippable = skippable_;
		_loopFrom = -1;
		_loopTo = -1;
		_lastFrame = 0;
	}

	/// <summary>
	/// Plays the open movie with its subtitles, the cursor and the UI input off if hideCursor_;
	/// ends when the movie closes (at its end, skipped or stopped).
	/// </summary>
	public IEnumerator Play(bool hideCursor_)
	{
		AVProQuickTime player = _player;
		if (player == null)
			yield break;

		_hideCursor = hideCursor_;
		if (_hideCursor)
		{
			UIManager.instance.blockInput = true;
			if (CYREVIO_Mgr.Cursor)
				CYREVIO_Mgr.Cursor.showCursor = false;
		}

		_lastMovieFullPlayed = false;
		_playing = true;
		player.Play();
		CYREVIO_Mgr.Subtitle.PlaySubtitles((_movieName + "_subtitles").ToLower(), TypeOfOffset.High);

		while (_player == player)
			yield return null;
	}

	/// <summary>
	/// Loads and plays the movie; ends when it ends or is skipped (Escape, if skippable_).
	/// </summary>
	public IEnumerator LoadAndPlay(string name_, bool loop_, bool skippable_, bool hideCursor_)
	{
		yield return StartCoroutine(Load(name_, loop_, skippable_));
		yield return StartCoroutine(Play(hideCursor_));
	}

	/// <summary>
	/// Fades the open movie to black over fade_ seconds, then closes it.
	/// </summary>
	public void Stop(float fade_)
	{
		if (_player == null || _closing)
			return;

		if (fade_ <= 0.0f)
		{
			Close();
			return;
		}

		_closing = true;
		_closeStart = Time.realtimeSinceStartup;
		_closeDuration = fade_;
	}

	/// <summary>
	/// Stops the open movie with a fade and ends once it is closed.
	/// </summary>
	public IEnumerator StopCoroutine()
	{
		Stop(_fadeOutDuration);
		while (_player != null)
			yield return null;
	}

	public void Seek(int frame_)
	{
		if (_player == null)
			return;

		_player.Frame = frame_;
		_lastFrame = frame_;
	}

	/// <summary>
	/// From now on, playing past frame to_ goes back to frame from_; a seek past to_ leaves the loop.
	/// </summary>
	public void SeekLoop(int from_, int to_)
	{
		_loopFrom = from_;
		_loopTo = to_;
	}

	/// <summary>
	/// As SeekLoop(from_, to_), going to from_ at once if seekNow_.
	/// </summary>
	public void SeekLoop(int from_, int to_, bool seekNow_)
	{
		SeekLoop(from_, to_);
		if (seekNow_)
			Seek(from_);
	}

	public void SetVolume(float volume_)
	{
		if (_player != null && !_closing)
			_player.Volume = volume_;
	}

	private void Update()
	{
		if (_player == null)
			return;

		int frame = _player.Frame;
		if (_loopTo >= 0 && _lastFrame <= _loopTo && frame > _loopTo)
		{
			_player.Frame = _loopFrom;
			frame = _loopFrom;
		}
		_lastFrame = frame;

		if (_closing)
		{
			_fadeValue = Mathf.Clamp01((Time.realtimeSinceStartup - _closeStart) / _closeDuration);
			_player.Volume = CYREVIO_Mgr.Options.EffectsVolume * (1.0f - _fadeValue);
			if (_fadeValue >= 1.0f)
				Close();
		}
		else if (!_playing)
		{
			return;
		}
		else if (!_player.IsPlaying)
		{
			Debug.Log("End of movie " + _movieName);
			_lastMovieFullPlayed = true;
			Close();
		}
		else if (_skippable && Input.GetKeyUp(KeyCode.Escape))
		{
			Debug.Log("Movie skipped " + _movieName);
			Stop(_fadeOutDuration);
		}
	}

	private void OnGUI()
	{
		if (_player == null || !_playing)
			return;

		GUI.depth = -1000;
		GUI.color = Color.white;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), _player.OutputTexture, ScaleMode.ScaleToFit);

		if (_closing && _fadeTexture)
		{
			GUI.color = new Color(0.0f, 0.0f, 0.0f, _fadeValue);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), _fadeTexture, ScaleMode.StretchToFill);
		}
	}

	/// <summary>
	/// Closes the movie, its subtitles, and gives back the cursor and the UI input it took.
	/// </summary>
	private void Close()
	{
		_player.Stop();
		_player = null;
		_closing = false;
		_fadeValue = 0.0f;

		if (_playing)
		{
			CYREVIO_Mgr.Subtitle.Hide();
			CYREVIO_Mgr.Subtitle.Stop();
		}
		_playing = false;

		if (_hideCursor)
		{
			_hideCursor = false;
			UIManager.instance.blockInput = false;
			if (CYREVIO_Mgr.Cursor)
				CYREVIO_Mgr.Cursor.showCursor = true;
		}
	}
}
