// Stand-in for the AVPro QuickTime movie player: a video device, so nothing is decoded; the frames advance with time.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// A movie player. A movie is a placeholder, src/Resources/Movies/&lt;name&gt;.txt (the file or URL's
/// name without folder or extension), holding lines "key=value": frames (frame count), fps (frame
/// rate), and optionally width and height (default 1280 x 720); from memory, the same text in bytes.
/// While playing, the position moves with real time times PlaybackRate; at an end it loops or stops.
/// </summary>
public class AVProQuickTime
{
	/// <summary>Where a movie is read from.</summary>
	public enum MovieSource
	{
		LocalFile,
		URL,
		Memory,
	}

	private int _frameCount;
	private float _frameRate;
	private int _width = 1280;
	private int _height = 720;
	private float _position;
	private bool _playing;
	private float _lastRealtime;
	private float _rate = 1f;
	private float _volume = 1f;
	private Texture2D _outputTexture;

	/// <summary>Whether playing past an end starts again from the other end.</summary>
	public bool Loop;

	/// <summary>
	/// Opens the movie named by path_ (LocalFile, URL) or held in data_ (Memory), paused at its
	/// start; false when its placeholder is not found.
	/// </summary>
	public bool Open(MovieSource source_, string path_, byte[] data_)
	{
		string text = null;
		if (source_ == MovieSource.Memory)
		{
			if (data_ != null)
			{
				text = Encoding.UTF8.GetString(data_);
			}
		}
		else if (!string.IsNullOrEmpty(path_))
		{
			string name = path_.Substring(path_.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
			int dot = name.LastIndexOf('.');
			if (dot > 0)
			{
				name = name.Substring(0, dot);
			}
			TextAsset placeholder = Resources.Load("Movies/" + name, typeof(TextAsset)) as TextAsset;
			if (placeholder != null)
			{
				text = placeholder.text;
			}
		}
		if (text == null)
		{
			return false;
		}

		foreach (string entry in text.Split(new char[] { '\n', '\r', ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] pair = entry.Split('=');
			if (pair.Length != 2)
			{
				continue;
			}
			string key = pair[0].Trim().ToLowerInvariant();
			string value = pair[1].Trim();
			if (key == "frames") _frameCount = int.Parse(value, CultureInfo.InvariantCulture);
			else if (key == "fps") _frameRate = float.Parse(value, CultureInfo.InvariantCulture);
			else if (key == "width") _width = int.Parse(value, CultureInfo.InvariantCulture);
			else if (key == "height") _height = int.Parse(value, CultureInfo.InvariantCulture);
		}
		_position = 0f;
		_playing = false;
		return true;
	}

	public int Width { get { return _width; } }
	public int Height { get { return _height; } }
	public float FrameRate { get { return _frameRate; } }
	public int FrameCount { get { return _frameCount; } }
	public float DurationSeconds { get { return _frameRate > 0f ? _frameCount / _frameRate : 0f; } }

	/// <summary>Nothing is streamed: the whole movie is loaded as soon as it is open.</summary>
	public float LoadedSeconds { get { return DurationSeconds; } }

	/// <summary>A blank one-pixel texture: no picture is decoded.</summary>
	public Texture2D OutputTexture
	{
		get
		{
			if (_outputTexture == null)
			{
				_outputTexture = new Texture2D(1, 1);
			}
			return _outputTexture;
		}
	}

	public bool IsPlaying
	{
		get
		{
			Advance();
			return _playing;
		}
	}

	public float PositionSeconds
	{
		get
		{
			Advance();
			return _position;
		}
		set
		{
			Advance();
			_position = Mathf.Clamp(value, 0f, DurationSeconds);
		}
	}

	/// <summary>The frame shown, from 0 to FrameCount - 1.</summary>
	public int Frame
	{
		get
		{
			Advance();
			return Mathf.Clamp((int)Math.Floor(_position * _frameRate + 1e-4), 0, Mathf.Max(0, _frameCount - 1));
		}
		set
		{
			Advance();
			_position = _frameRate > 0f ? Mathf.Clamp(value, 0, Mathf.Max(0, _frameCount - 1)) / _frameRate : 0f;
		}
	}

	/// <summary>Speed of play: 1 normal, 2 twice as fast, negative backwards.</summary>
	public float PlaybackRate
	{
		get { return _rate; }
		set
		{
			Advance();
			_rate = value;
		}
	}

	/// <summary>Sound volume, 0 to 1 (no sound is played).</summary>
	public float Volume
	{
		get { return _volume; }
		set { _volume = Mathf.Clamp01(value); }
	}

	/// <summary>Plays from the current position; from the start when it stopped at the end.</summary>
	public void Play()
	{
		Advance();
		if (!Loop && _rate > 0f && _position >= DurationSeconds)
		{
			_position = 0f;
		}
		_playing = true;
		_lastRealtime = Time.realtimeSinceStartup;
	}

	/// <summary>Pauses, keeping the position.</summary>
	public void Stop()
	{
		Advance();
		_playing = false;
	}

	/// <summary>Brings the position up to the current time (force_ would refresh a paused picture; there is none).</summary>
	public void Update(bool force_)
	{
		Advance();
	}

	private void Advance()
	{
		float now = Time.realtimeSinceStartup;
		float elapsed = Mathf.Max(0f, now - _lastRealtime);
		_lastRealtime = now;
		if (!_playing)
		{
			return;
		}

		float duration = DurationSeconds;
		_position += elapsed * _rate;
		if (_position >= 0f && _position <= duration)
		{
			return;
		}
		if (Loop && duration > 0f)
		{
			_position = (_position % duration + duration) % duration;
		}
		else
		{
			_position = Mathf.Clamp(_position, 0f, duration);
			_playing = false;
		}
	}
}
