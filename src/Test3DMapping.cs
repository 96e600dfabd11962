/*
 * Builds the same movie control window as PlayQTMovie on top of FullScreenMovie. Its OnGUI draws
 * only window 0 and does not call the base OnGUI. Loading passes _playOnStart to LoadMovie. Once a
 * player exists, the volume, load, time, frame and rate controls show straight away, without
 * waiting for loaded data.
 */
using UnityEngine;
using System.Reflection; //Horrible hack for GUI.focusedWindow in order to support pre Unity 3.4 where this variable is private!
using System.IO;

public class Test3DMapping : FullScreenMovie 
{
	#region Member Variables

	float _position = 0.0f;

	#endregion
	#region Unity Functions

	public void Start()
	{
		// Lets the movie keep updating while the application is unfocused.
		Application.runInBackground = true;
		base.Start();
	}

	#endregion

	#region GUI

	/// <summary>
	/// Uses reflection to read GUI's non-public static focusedWindow field each time it is
	/// accessed.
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
		GUI.color = new Color(1f, 1f, 1f, 1.0f);
		// Dims window 0 to quarter alpha while another window holds focus.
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
		_filename = GUILayout.TextField(_filename, 128, GUILayout.Width(350.0f));
		if (GUILayout.Button("Load File", GUILayout.Width(75.0f)))
		{
			_source = AVProQuickTime.MovieSource.LocalFile;
			LoadMovie(_playOnStart);
		}
		if (GUILayout.Button("Load URL", GUILayout.Width(75.0f)))
		{
			_source = AVProQuickTime.MovieSource.URL;
			LoadMovie(_playOnStart);
		}
		if (GUILayout.Button("Load Memory", GUILayout.Width(100.0f)))
		{
			_source = AVProQuickTime.MovieSource.Memory;
			// With a null or missing path nothing loads, but _source stays set to Memory.
			// Otherwise the file's bytes go to _movieData first.
			if (_filename != null && File.Exists(_filename))
			{
				_movieData = File.ReadAllBytes(_filename);
				LoadMovie(_playOnStart);
			}
		}
		GUILayout.EndHorizontal();

		// Closes the vertical group before leaving, so begin and end stay balanced when nothing is
		// loaded.
		if (_moviePlayer == null)
		{
			GUILayout.EndVertical();
			return;
		}

		GUILayout.Label("Resolution: " + _moviePlayer.Width + "x" + _moviePlayer.Height);

		GUILayout.BeginHorizontal();
		GUILayout.Label("Volume ", GUILayout.Width(80.0f));
		// Pulls the player's volume every pass, so the player stays the source of the value and
		// only a drag writes back.
		_volume = _moviePlayer.Volume;
		float volume = GUILayout.HorizontalSlider(_volume, 0.0f, 1.0f, GUILayout.Width(200.0f));
		if (_volume != volume)
			_moviePlayer.Volume = volume;
		GUILayout.Label(_moviePlayer.Volume.ToString("F1"));
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("Loaded ", GUILayout.Width(80.0f));
		GUILayout.HorizontalSlider(_moviePlayer.LoadedSeconds, 0.0f, _moviePlayer.DurationSeconds, GUILayout.Width(200.0f));
		// Avoids dividing by a zero duration. For example, 60 s loaded of 240 s prints 25%.
		if (_moviePlayer.DurationSeconds > 0.0f)
			GUILayout.Label(((_moviePlayer.LoadedSeconds*100.0f) / _moviePlayer.DurationSeconds) + "%");
		else
			GUILayout.Label("0%");
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		GUILayout.Label("Time ", GUILayout.Width(80.0f));
		_position = _moviePlayer.PositionSeconds;
		float position = GUILayout.HorizontalSlider(_position, 0.0f, _moviePlayer.DurationSeconds, GUILayout.Width(200.0f));
		// Any change, even a tiny one, is treated as a seek. The movie is left playing afterwards,
		// even if it was paused.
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
			// Stops playback so the frame holds, and never steps below frame 0.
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
			// Each press shifts the rate by exactly 1.0, e.g. 1.00x to 0.00x after one press of -.
			_moviePlayer.PlaybackRate -= 1.0f;
		}
		if (GUILayout.Button("+", GUILayout.Width(50.0f)))
		{
			_moviePlayer.PlaybackRate += 1.0f;
		}
		GUILayout.EndHorizontal();


		GUILayout.Space(10.0f);
		// Quits the application from the window.
		if (GUILayout.Button("Quit"))
		{
			Application.Quit();
		}
		GUILayout.EndVertical();
	}

	#endregion
}
