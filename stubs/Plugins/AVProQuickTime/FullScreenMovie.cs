// Stand-in for AVPro QuickTime's FullScreenMovie component: loads a movie into an AVProQuickTime player and shows it full screen.
using UnityEngine;

/// <summary>
/// Plays the movie _filename (from _source; _movieData for Memory) on the whole screen, loaded at
/// Start when _loadOnStart and played at once when _playOnStart.
/// </summary>
public class FullScreenMovie : MonoBehaviour
{
	public string _filename;
	public AVProQuickTime.MovieSource _source = AVProQuickTime.MovieSource.LocalFile;
	public bool _loadOnStart = true;
	public bool _playOnStart = true;
	public float _volume = 1f;

	/// <summary>The player of the loaded movie; null until one loads.</summary>
	protected AVProQuickTime _moviePlayer;
	/// <summary>The movie's bytes, for the Memory source.</summary>
	protected byte[] _movieData;

	public float Volume
	{
		get { return _volume; }
		set
		{
			_volume = Mathf.Clamp01(value);
			if (_moviePlayer != null)
			{
				_moviePlayer.Volume = _volume;
			}
		}
	}

	public void Start()
	{
		if (_loadOnStart)
		{
			LoadMovie(_playOnStart);
		}
	}

	/// <summary>Loads the movie into a new player, played at once if play_; no player when it is not found.</summary>
	public void LoadMovie(bool play_)
	{
		AVProQuickTime player = new AVProQuickTime();
		if (!player.Open(_source, _filename, _movieData))
		{
			Debug.LogWarning("FullScreenMovie: cannot load movie " + _filename);
			_moviePlayer = null;
			return;
		}
		_moviePlayer = player;
		_moviePlayer.Volume = _volume;
		if (play_)
		{
			_moviePlayer.Play();
		}
	}

	public void OnGUI()
	{
		if (_moviePlayer != null)
		{
			GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), _moviePlayer.OutputTexture, ScaleMode.ScaleToFit);
		}
	}
}
