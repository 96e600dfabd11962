/*
 * Adds a control window to FullScreenMovie for loading a movie and driving its player. OnGUI runs
 * the base drawing first, then draws window 0 each GUI pass through ControlWindow. The window
 * writes the file name, source kind and memory buffer into inherited fields before LoadMovie, and
 * after loading it reads and writes the inherited _moviePlayer directly. Most controls read the
 * player's state fresh on each pass and only push a value back when the user changes it.
 */
using UnityEngine;
using System.Reflection; //Horrible hack for GUI.focusedWindow in order to support pre Unity 3.4 where this variable is private!
using System.IO;

public class PlayQTMovie : FullScreenMovie 
{
	float _position = 0.0f;
	int _lastFrame = 0;
	int _fpsCount = 0;
	float _fps = 0.0f;

	#region Unity Functions

	public void Start()
	{
		// Keeps Unity updating, so the movie keeps playing, while the application is not focused.
		Application.runInBackground = true;
		base.Start();
		Volume = 0.25f;
	}

	#endregion

	#region GUI

	/// <summary>
	/// Reads GUI's non-public static focusedWindow field through reflection on every access.
	/// </summary>
	public static int focusedWindow
	{
	    get
	    {
	        FieldInfo info = typeof(GUI).GetField("focusedWindow", BindingFlags.NonPublic | BindingFlags.Static);
	        return (int)info.GetValue(null);
	    }
	}	
	
	public void OnGUI()
	{
		base.OnGUI();
		
		GUI.color = new Color(1f, 1f, 1f, 1.0f);
		// When any window other than id 0 has focus, the controls window is drawn at quarter
		// alpha.
		if (focusedWindow != 0)
		{
			GUI.color = new Color(1f, 1f, 1f, 0.25f);
		}
		
		GUI.Window(0, new Rect(0, 0, 660, 240), ControlWindow, "Controls");

	}

	void ControlWindow(int id) 
	{
		GUILayout.BeginVertical();
		GUILayout.BeginHorizontal();
		GUILayout.Label("File: ");
		// The text field accepts at most 128 characters.
		_filename = GUILayout.TextField(_filename, 128, GUILayout.Width(350.0f));
		if (GUILayout.Button("Load File", GUILayout.Width(75.0f)))
		{
			_source = AVProQuickTime.MovieSource.LocalFile;
			LoadMovie(_loadOnStart);
		}
		if (GUILayout.Button("Load URL", GUILayout.Width(75.0f)))
		{
			_source = AVProQuickTime.MovieSource.URL;
			LoadMovie(_loadOnStart);
		}
		if (GUILayout.Button("Load Memory", GUILayout.Width(100.0f)))
		{
			_source = AVProQuickTime.MovieSource.Memory;
			// A null or missing path loads nothing, though _source has already switched to Memory.
			// Otherwise the whole file is read into _movieData before LoadMovie.
			if (_filename != null && File.Exists(_filename))
			{
				_movieData = File.ReadAllBytes(_filename);
				LoadMovie(_loadOnStart);
			}
		}
		GUILayout.EndHorizontal();

		// Ending the vertical group before returning keeps the GUILayout begin and end calls
		// paired when no player exists.
		if (_moviePlayer == null)
		{
			GUILayout.EndVertical();
			return;
		}

		GUILayout.BeginHorizontal();
		GUILayout.Label("Loaded ", GUILayout.Width(80.0f));
		GUILayout.HorizontalSlider(_moviePlayer.LoadedSeconds, 0.0f, _moviePlayer.DurationSeconds, GUILayout.Width(200.0f));
		// Guards the divide. For example, 30 s loaded of 120 s prints 25%, unformatted.
		if (_moviePlayer.DurationSeconds > 0.0f)
			GUILayout.Label((_moviePlayer.LoadedSeconds * 100.0f / _moviePlayer.DurationSeconds) + "%");
		else
			GUILayout.Label("0%");
		GUILayout.EndHorizontal();

		// Details and playback controls only appear once some of the movie has loaded.
		if (_moviePlayer.LoadedSeconds > 0.0f)
		{
			GUILayout.Label("Resolution: " + _moviePlayer.Width + "x" + _moviePlayer.Height + " @ " + _moviePlayer.FrameRate.ToString("F2") + "hz");

			GUILayout.BeginHorizontal();
			GUILayout.Label("Volume ", GUILayout.Width(80.0f));
			// Volume is read back from the player on each pass, so only a user drag writes a new
			// value.
			_volume = _moviePlayer.Volume;
			float volume = GUILayout.HorizontalSlider(_volume, 0.0f, 1.0f, GUILayout.Width(200.0f));
			if (_volume != volume)
				_moviePlayer.Volume = volume;
			GUILayout.Label(_moviePlayer.Volume.ToString("F1"));
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label("Time ", GUILayout.Width(80.0f));
			_position = _moviePlayer.PositionSeconds;
			float position = GUILayout.HorizontalSlider(_position, 0.0f, _moviePlayer.DurationSeconds, GUILayout.Width(200.0f));
			// The compare is exact, so any drag counts as a seek. Because Play is called, a seek
			// made while paused leaves the movie playing.
			if (_position != position)
			{	
				_moviePlayer.PositionSeconds = position;
				// When paused, seek bypasses the buffering logic which means we need to play for a couple of ticks
				// to load the right frames and to stop the audio from playing incorrectly when scrubbing
				_moviePlayer.Play();
				_moviePlayer.Update(true);
			}
			GUILayout.Label(_moviePlayer.PositionSeconds.ToString("F1") + " / " + _moviePlayer.DurationSeconds.ToString("F1") + "s");
			
			if (GUILayout.Button("Play"))
			{
				_moviePlayer.Play();
			}
			if (GUILayout.Button("Pause"))
			{
				_moviePlayer.Stop();
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label("Frame " + _moviePlayer.Frame.ToString() + " / " + _moviePlayer.FrameCount.ToString());
			if (GUILayout.Button("<", GUILayout.Width(50.0f)))
			{
				_moviePlayer.Stop();
				// Playback stops first, and frame 0 is never decremented.
				if (_moviePlayer.Frame > 0) 
					_moviePlayer.Frame--;
			}
			
			if (GUILayout.Button(">", GUILayout.Width(50.0f)))
			{
				_moviePlayer.Stop();
				_moviePlayer.Frame++;
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label("Rate: " + _moviePlayer.PlaybackRate.ToString("F2") + "x");
			if (GUILayout.Button("-", GUILayout.Width(50.0f)))
			{
				// The rate moves in whole steps, e.g. 1.00x becomes 2.00x after one press of +.
				_moviePlayer.PlaybackRate -= 1.0f;
			}
			if (GUILayout.Button("+", GUILayout.Width(50.0f)))
			{
				_moviePlayer.PlaybackRate += 1.0f;
			}
			GUILayout.EndHorizontal();
		}


		GUILayout.Space(10.0f);
		if (GUILayout.Button("Quit"))
		{
			Application.Quit();
		}
		GUILayout.EndVertical();
	}

	#endregion
}
