/*
 * Boot scene: it creates the global manager prefab if the scene has none, then loads the profile
 * and settings behind a black screen and syncs the language option. After a 1 s wait it lifts the
 * black screen. A profile that hasn't played the first tutorial gets an OK dialog, and Start waits
 * until onSaveMessageOK sets _next. It then plays the logo movie, fades out and loads the "Menus"
 * scene asynchronously.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// RALSAVO start.
/// Initial script, handles RALSAVO logo and starting animation
/// </summary>

public class RALSAVO_Start : MonoBehaviour
{
	public GameObject _gameManagersPrefab;
	
	private bool		_next;
	
	void Awake()
	{
		// The check keeps a second copy of the managers from being created when one already
		// exists.
		if (FindObjectOfType(typeof(CYREVIO_Mgr)) == null)
		{
			Instantiate(_gameManagersPrefab, new Vector3(0.0f, 0.0f, 1.0f), Quaternion.identity);
		}
	}
	
	IEnumerator Start()
	{
		_next = false;
		
		CYREVIO_Mgr.Game.ForceBlackScreen(true);
				
		CYREVIO_Mgr.Cursor.showCursor = false;
		
		CYREVIO_Mgr.ProfileSaver.Load();
		// With saved settings, option 0 selects English and any other value French. Without them,
		// the option index is set to match the current localization language.
		if (CYREVIO_Mgr.SettingsSaver.Load())
		{
			if (CYREVIO_Mgr.Options.Language == 0)
			{
				CYREVIO_LocalizationManager.Language = "English";
			}
			else
			{
				CYREVIO_LocalizationManager.Language = "French";
			}
		}
		else
		{
			if (CYREVIO_LocalizationManager.Language == "French")
			{
				CYREVIO_Mgr.Options.Language = 1;
			}
			else
			{
				CYREVIO_Mgr.Options.Language = 0;
			}
		}
			
		// The option records whatever quality level is currently active.
		CYREVIO_Mgr.Options.Quality = QualitySettings.GetQualityLevel();

		yield return (new WaitForSeconds(1f));

		CYREVIO_Mgr.Game.ForceBlackScreen(false);

		if (!CYREVIO_Mgr.Profile.FirstTutoPlayed)
		{
			// First display the ralsavo logo (and hide the black rectangle)
			yield return StartCoroutine(CYREVIO_Mgr.Game.CameraFadeIn(1.5f));
	
			// Show first access message
			CYREVIO_Mgr.Cursor.showCursor = true;
			CYREVIO_Mgr.DialogBox.ShowDialogBox(CYREVIO_DialogBoxManager.DBType.OK, CYREVIO_DialogBoxManager.DBSize.Small, "MENU_ID069", onSaveMessageOK);
			// Blocks until the dialog's OK callback sets _next, then waits for the dialog's
			// transition to end.
			yield return StartCoroutine(NextCoroutine());
			yield return StartCoroutine(CYREVIO_Mgr.DialogBox.WaitTransitioningCoroutine());
			
			yield return (new WaitForSeconds(0.5f));
		}
		
		// Display logo movie
		yield return StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay("Shado_Okugi_Logo", false, true, false));
			
		// Do the fade and load menu scene
		yield return StartCoroutine(CYREVIO_Mgr.Game.CameraFadeOut(1.0f));
		
		Debug.Log("Load Menus");
		Application.LoadLevelAsync("Menus");
	}
	
	
	private IEnumerator NextCoroutine()
	{		
		while (!_next)
		{
			yield return null;
		}
		// The flag is cleared so that a later NextCoroutine waits for a new confirmation.
		_next = false;
	}
	
	/// <summary>
	/// Dialog callback: releases NextCoroutine, hides the cursor again and closes the dialog.
	/// </summary>
	public void onSaveMessageOK(IUIObject obj)
	{
		_next = true;
		
		CYREVIO_Mgr.Cursor.showCursor = false;
		
		CYREVIO_Mgr.DialogBox.HideDialogBox();
	}
}
