/*
 * Sets up global runtime state and offers coroutines for level loading, camera fades and pause.
 * Awake resets the time scale, fills the loading-movie bag with 1 to 8, creates a transparent
 * iTween fade plane that survives scene loads, and creates a hidden full-screen black GUITexture.
 * LoadLevel fades the camera, optionally plays a loading movie, loads the scene asynchronously and
 * then fades that movie out. EnablePause sends a pause state to registered objects, music, camera
 * and dialogue, and CustomWaitForSeconds waits in real time that stops counting while that pause
 * flag is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// RALSAVO game manager.
/// Manages general Game Manager operations.
/// </summary>

[AddComponentMenu("Scripts/Global/RALSAVO_GameManager")]
public class RALSAVO_GameManager : MonoBehaviour 
{
	private const float		_opaqueAlpha = 0.75f;		// Value of the camera fade

	[SerializeField]							// Is English language is forced (in editor)
	private	bool			_forceEnglish;				// Is English language is forced (in editor)
	[SerializeField]
	private float			_defaultFadeDelay = 3.0f;	// Default value for fade delay
	
	private bool			_levelIntro;				// Indicate if a level is running its start anim
	private bool			_pause;						// Is Game is currently pausing
	private GameObject		_fadeGAO;					// Texture GameObject used for camera fade
	private GameObject		_blackGAO;					// Texture GameObject used to blacken the screen while loading level
	private bool			_isFullscreen;				// Is fullscreen active
	private List<CYREVIO_IPausableObject> _pausableList;	// List of IPausableObject which can be paused
	/// <summary>
	/// Drawn by LoadLevel to choose the loading movie: values 1 to 8 produce the names "Loading_01"
	/// to "Loading_08".
	/// </summary>
	private CYREVIO_ShuffleBag<int> _loadingShuffleBag = new CYREVIO_ShuffleBag<int>();

	public bool IsPausing
	{
		get { return _pause; }
	}

	public bool LevelIntro
	{
		get { return _levelIntro; }
		set	{ _levelIntro = value; }
	}

	void Awake()
	{
		Time.timeScale = 1f;
		// -1 leaves the frame rate to the platform default.
		Application.targetFrameRate = -1;

		_isFullscreen = Screen.fullScreen;

		for (int i = 1; i <= 8; ++i)
		{
			_loadingShuffleBag.Add(i);
		}
		
		if (_forceEnglish)
		{
			CYREVIO_LocalizationManager.Language = "English";
		}
		
		_fadeGAO = iTween.CameraFadeAdd(LayerMask.NameToLayer("GUI"));
								
		if (_fadeGAO)
		{
			_fadeGAO.name = "FadePlane";
			// The fade plane starts fully transparent, so nothing is darkened until a CameraFadeTo
			// call raises its alpha.
			_fadeGAO.guiTexture.color = new Color(0f, 0f, 0f, 0f);
		}

		_blackGAO = new GameObject();
		_blackGAO.name = "BlackPlane";
		_blackGAO.layer = LayerMask.NameToLayer("GUI");
		// GUITextures are ordered by z, so the huge z puts the black plane above other GUI
		// textures. x and y of 0.5 centre it on screen.
		_blackGAO.transform.position = new Vector3(0.5f, 0.5f, 999999f);
		_blackGAO.AddComponent("GUITexture");
		_blackGAO.guiTexture.texture = iTween.CameraTexture(new Color(0f, 0f, 0f, 1f));
		_blackGAO.guiTexture.enabled = false;
		
		_pausableList = new List<CYREVIO_IPausableObject>();

		DontDestroyOnLoad(_fadeGAO);
	}
	
	void Start()
	{
		if (UIManager.instance)
		{
			Transform gui1Transform = UIManager.instance.uiCameras[0].camera.transform.parent;
			
			if (gui1Transform)
			{
				gui1Transform.position = Vector3.zero;
			}
		}
	}

	void Update()
	{
		// _isFullscreen is set only in Awake, so any change from the starting mode is toggled
		// back, and fog textures are rebuilt after the switch.
		if (Screen.fullScreen != _isFullscreen)
		{
			Screen.fullScreen = !Screen.fullScreen;
			
			if (VolumeFogEffect.Instance)
			{
				VolumeFogEffect.Instance.RefreshBuildedTextures(5);
			}
		}
	}

	void OnLevelWasLoaded()
	{
		if (UIManager.instance)
		{
			Transform gui1Transform = UIManager.instance.uiCameras[0].camera.transform.parent;
			
			if (gui1Transform)
			{
				gui1Transform.position = Vector3.zero;
			}
		}
		
		// The list is emptied on every scene load, so pausable objects in a new scene must
		// register again through AddToPausableList.
		_pausableList.Clear();
	}
	
	public IEnumerator LoadLevel(string levelName_, bool loading_)
	{
		if (loading_)
		{
			// Hide gameplay UI if any
			CYREVIO_Mgr.Tips.Hide();
			CYREVIO_Mgr.Alert.Hide();
			CYREVIO_Mgr.Dialogue.Close();
		
			// Load and play the loading movie
			StartCoroutine(CYREVIO_Mgr.Movie.Load("Loading_0" + _loadingShuffleBag.Get().ToString(), true, false));
			
			// The fade-out runs while the loading movie loads. The movie then plays under a 0.5 s
			// fade-in, and a 1 s wait lets that fade finish first.
			yield return StartCoroutine(CYREVIO_Mgr.Game.CameraFadeOut(1f));
			
			StartCoroutine(CYREVIO_Mgr.Movie.Play(false));
				
			StartCoroutine(CYREVIO_Mgr.Game.CameraFadeIn(0.5f));
			yield return new WaitForSeconds(1f);
		}
		else
		{
			yield return StartCoroutine(CYREVIO_Mgr.Game.CameraFadeOut(1f));
		}

		// Low priority keeps the asynchronous load from starving the frames that play the loading
		// movie.
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		AsyncOperation async = Application.LoadLevelAsync(levelName_);
		while (!async.isDone)
		{
			yield return null;
		}

		// A movie still playing after the load is faded out over 0.5 s and stopped over 0.5 s,
		// then the view fades back in over 1 s without waiting.
		if (CYREVIO_Mgr.Movie.IsPlaying)
		{
			// Removing movie
			yield return StartCoroutine(CameraFadeOut(0.5f));
			CYREVIO_Mgr.Movie.Stop(0.5f);
			yield return new WaitForSeconds(0.5f);
			StartCoroutine(CameraFadeIn(1f));
		}
		
		Debug.Log("Loading complete");
	}

	public void LoadLevelAsync(string levelName_, bool loading_)
	{
		StartCoroutine(LoadLevel(levelName_, loading_));
	}

	public IEnumerator CustomWaitForSeconds(float delay_)
	{	
		// Unscaled real time is used, so the wait still runs when Time.timeScale is 0.
		float pauseEndTime = Time.realtimeSinceStartup + delay_;
		float lastRealTime = Time.realtimeSinceStartup;

		while (Time.realtimeSinceStartup < pauseEndTime)
		{
			if (_pause)
			{
				// On each frame spent paused, the real time since the previous frame is added to
				// the deadline. With delay_ 2 and a 1 s pause in the middle, the wait ends after
				// about 3 s.
				pauseEndTime += Time.realtimeSinceStartup - lastRealTime;
			}
			lastRealTime = Time.realtimeSinceStartup;

			yield return null;
		}
	}
	
	public void ForceBlackScreen(bool state_)
	{
		if (_blackGAO && _blackGAO.guiTexture)
		{
			_blackGAO.guiTexture.enabled = state_;
		}
	}

	/* Public method used to fade in or out the camera.
	 * Coroutine is in charge of setting the texture behind the
	 * camera to a certain opacity.
	 */
	public IEnumerator CameraFadeOut(float delay_)
	{
		Debug.Log("Camera Fade Out : " + Time.realtimeSinceStartup);
		// Fading "out" only raises the overlay to _opaqueAlpha (0.75), not to full black. The wait
		// uses scaled time and matches the tween's duration.
		iTween.CameraFadeTo(iTween.Hash("amount", _opaqueAlpha, "time", delay_, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(delay_);
	}

	
	public IEnumerator CameraFadeIn(float delay_)
	{
		Debug.Log("Camera Fade In : " + Time.realtimeSinceStartup);
		iTween.CameraFadeTo(iTween.Hash("amount", 0f, "time", delay_, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(delay_);
	}
	
	public IEnumerator CameraFadeOut()
	{
		Debug.Log("Camera Fade Out : " + Time.realtimeSinceStartup);
		// The parameterless overloads use _defaultFadeDelay (3 s unless changed in the inspector)
		// for both the tween and the wait.
		iTween.CameraFadeTo(iTween.Hash("amount", _opaqueAlpha, "time", _defaultFadeDelay, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(_defaultFadeDelay);
	}

	
	public IEnumerator CameraFadeIn()
	{
		Debug.Log("Camera Fade In : " + Time.realtimeSinceStartup);
		iTween.CameraFadeTo(iTween.Hash("amount", 0f, "time", _defaultFadeDelay, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(_defaultFadeDelay);
	}
	
	
	public IEnumerator EnablePause(bool state_)
	{
		_pause = state_;

		// Null entries are pruned so Pause isn't called on them.
		_pausableList.RemoveAll(isNull);
		
		foreach(CYREVIO_IPausableObject obj in _pausableList)
		{
			obj.Pause(state_);
		}
		
		if (state_)
		{
			CYREVIO_Mgr.Music.Pause(state_);
			
			if (CYREVIO_CameraTD.Instance)
			{
				CYREVIO_CameraTD.Instance.Pause(true);
			}
		
			CYREVIO_Mgr.Dialogue.Pause(state_);
			
			// When pausing in windowed mode, the audio listener is paused two frames later. In
			// fullscreen it is paused in the same frame.
			if (!Screen.fullScreen)
			{
				yield return null;
				yield return null;
			}
				
			AudioListener.pause = true;
		}
		else
		{
			CYREVIO_Mgr.Music.Pause(state_);
			
			CYREVIO_Mgr.Dialogue.Pause(state_);

			if (CYREVIO_CameraTD.Instance)
			{
				CYREVIO_CameraTD.Instance.Pause(false);
			}
			
			// On resume, the audio listener is unpaused one frame after music, dialogue and
			// camera.
			yield return null;
			
			AudioListener.pause = false;
		}
		
		yield return null;
	}
	
	private static bool isNull(CYREVIO_IPausableObject p)
	{
		return (null == p);
	}
	
	public void AddToPausableList(CYREVIO_IPausableObject obj_)
	{
		// Duplicates aren't checked: an object added twice gets Pause twice, and Remove takes out
		// only one entry.
		_pausableList.Add(obj_);
	}
	
	public void RemoveFromPausableList(CYREVIO_IPausableObject obj_)
	{
		_pausableList.Remove(obj_);
	}
}
