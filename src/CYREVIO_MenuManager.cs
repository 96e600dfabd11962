/*
 * Runs the main menu scene. It makes sure the shared game managers exist, plays a looping
 * background movie with music, and brings in the first menu panel at a set movie frame. It also
 * runs the transitions out to the tutorial level, the map or the credits. Most steps are
 * coroutines that poll CYREVIO_Mgr.Movie for its playing state or current frame, so panels and
 * music follow the movie's progress. Other menu scripts reach LaunchAventure, LaunchCredits and
 * RecreateGameProfile through the static Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[AddComponentMenu("Scripts/Menus/CYREVIO_MenuManager")]
public class CYREVIO_MenuManager : MonoBehaviour
{
    /// <summary>
    /// Name of the looping background movie that BackgroundCoroutine passes to Movie.LoadAndPlay.
    /// </summary>
    [SerializeField] string _backMovie = null;
    /// <summary>
    /// Root panel manager: BringIn uses panel index 1 until the first tutorial is played and index
    /// 0 after that, and RefreshGUI refreshes every SpriteText under it.
    /// </summary>
    [SerializeField] UIPanelManager _initialMenu = null;

    /// <summary>
    /// Spawned in Awake only when the scene has no CYREVIO_Mgr yet.
    /// </summary>
    [SerializeField] GameObject _gameManagersPrefab = null;

    /// <summary>
    /// Movie played before the tutorial level on a first adventure launch.
    /// </summary>
    [SerializeField] string _introVideoName = null;

    /// <summary>
    /// Prefab that RecreateGameProfile clones to replace the current profile.
    /// </summary>
    [SerializeField]
    RALSAVO_GameProfile _emptyGameProfile = null;


    /// Public Methods
    /// ////////////////

    static CYREVIO_MenuManager _instance = null;
    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one returned.
    /// </summary>
    public static CYREVIO_MenuManager Instance { get { return _instance; } }

    void Awake()
    {
        _instance = this;

        // Creating the managers here, before any Start runs, lets the menu scene work when no
        // earlier scene created them.
        if (FindObjectOfType(typeof(CYREVIO_Mgr)) == null)
        {
            Instantiate(_gameManagersPrefab, new Vector3(0.0f, 0.0f, 1.0f), Quaternion.identity);
        }

    }


    IEnumerator Start()
    {
        // Waits one frame before using the Movie and Game managers.
        yield return null; 

        StartCoroutine(BackgroundCoroutine(true));

        StartCoroutine(CYREVIO_Mgr.Game.CameraFadeIn());
    }


    /// <summary>
    /// Starts music id 6 only once the movie reports it is playing, so both begin together.
    /// </summary>
    IEnumerator SynchroMusicCoroutine()
    {
        while (!CYREVIO_Mgr.Movie.IsPlaying) yield return null;

        CYREVIO_Mgr.Music.Play(6, true);
    }


    /// <summary>
    /// Waits for any running movie to finish, then loads the background movie, positions it and
    /// sets its loop; state_ true also brings the menu in.
    /// </summary>
    IEnumerator BackgroundCoroutine(bool state_)
    {
        while (CYREVIO_Mgr.Movie.IsPlaying)
            yield return null;
        
        StartCoroutine(SynchroMusicCoroutine());
        StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay(_backMovie, false, false, false));

        // On later visits the movie jumps straight to frame 478; on the first visit the player may
        // skip there with Escape.
        if (CYREVIO_Mgr.Profile.MenusAlreadyLaunched)
        {
            CYREVIO_Mgr.Movie.Seek(478);
        }
        else
        {
            StartCoroutine(TitleSkipCoroutine());
        }
        // The loop range starts at the same frame 478 that the skip paths seek to.
        CYREVIO_Mgr.Movie.SeekLoop(478, 1361);
               
        if (state_)
            StartCoroutine(MainMenuBringIn());
              
    }

    /// <summary>
    /// Polls every frame until the movie passes frame 478; Escape cuts through a quick fade, jumps
    /// to 478 and re-applies the loop.
    /// </summary>
    IEnumerator TitleSkipCoroutine()
    {
        while (CYREVIO_Mgr.Movie.CurrentFrame < 478)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                yield return StartCoroutine(CYREVIO_Mgr.Game.CameraFadeOut(0.1f));
                CYREVIO_Mgr.Movie.Seek(478);
                yield return StartCoroutine(CYREVIO_Mgr.Game.CameraFadeIn(1.5f));
                // The loop is set again right after the seek.
                CYREVIO_Mgr.Movie.SeekLoop(478, 1361);
                yield break;
            }
            yield return null;
        }
    }   

    /// <summary>
    /// Waits until frame 430, then shows panel 1 if the first tutorial is not played, otherwise
    /// panel 0; the cursor appears 0.7 seconds later.
    /// </summary>
    public IEnumerator MainMenuBringIn()
    {
        // Wait before new logo apparition
        while (CYREVIO_Mgr.Movie.CurrentFrame < 430)
            yield return null;

        if (!CYREVIO_Mgr.Profile.FirstTutoPlayed)
        {
            _initialMenu.BringIn(1, UIPanelManager.MENU_DIRECTION.Forwards);
        }
        else
        {
            _initialMenu.BringIn(0, UIPanelManager.MENU_DIRECTION.Forwards);
        }

        yield return new WaitForSeconds(0.7f);
        CYREVIO_Mgr.Cursor.showCursor = true;
    }

    /// <summary>
    /// Same panel choice as MainMenuBringIn, but without the frame wait or the cursor change.
    /// </summary>
    public void MainMenuBringInBack()
    {       
        if (!CYREVIO_Mgr.Profile.FirstTutoPlayed)
        {
            _initialMenu.BringIn(1, UIPanelManager.MENU_DIRECTION.Forwards);
        }
        else
        {
            _initialMenu.BringIn(0, UIPanelManager.MENU_DIRECTION.Forwards);
        }
        return;
    }

    public void LaunchAventure()
    {
        StartCoroutine(LaunchAventureCoroutine());
    }

    public IEnumerator LaunchAventureCoroutine()
    {
        // The music fade is not awaited, so the 1.5 second wait below covers it.
        StartCoroutine(CYREVIO_Mgr.Music.FadeOut(0, 1.5f, true));
        CYREVIO_Mgr.Cursor.showCursor = false;

        yield return new WaitForSeconds(1.5f);
        

        // Start movie
        yield return StartCoroutine(CYREVIO_Mgr.Game.CameraFadeOut(0.2f));
        // Frame 1362 is one past the end of the 478–1361 loop range; the loop below then waits
        // until the movie stops playing.
        CYREVIO_Mgr.Movie.Seek(1362);
        yield return StartCoroutine(CYREVIO_Mgr.Game.CameraFadeIn(0.3f));
      
        while (CYREVIO_Mgr.Movie.IsPlaying)
            yield return null;
        
        // Makes the next menu visit skip the title part in BackgroundCoroutine.
        CYREVIO_Mgr.Profile.MenusAlreadyLaunched = true;

        // Check first time player
        if (!CYREVIO_Mgr.Profile.FirstTutoPlayed)
        {
            // Start intro movie
            yield return StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay(_introVideoName, false, true, false));

            // ComingFromMap is set before the tutorial loads, and the screen is faded out before
            // LoadLevelAsync.
            CYREVIO_Mgr.Profile.ComingFromMap = true;
            yield return StartCoroutine(CYREVIO_Mgr.Game.CameraFadeOut(0.5f));
            CYREVIO_Mgr.Game.LoadLevelAsync("Level_Tuto", true);
        }       
        else  // Start Map directly
        {
            yield return StartCoroutine(CYREVIO_Mgr.Game.CameraFadeOut(0.5f));

            // Go to Map
            CYREVIO_Mgr.Game.LoadLevelAsync("Map", true);
        }
    }

    public void LaunchCredits()
    {
        StartCoroutine(CreditsCoroutine());
    }

    IEnumerator CreditsCoroutine()
    {
        StartCoroutine(CYREVIO_Mgr.Music.FadeOut(0, 1.5f, true));
        CYREVIO_Mgr.Cursor.showCursor = false;

        // The menu is dismissed and the background movie stopped before the credits movie plays.
        _initialMenu.Dismiss(UIPanelManager.MENU_DIRECTION.Forwards);

        yield return StartCoroutine(CYREVIO_Mgr.Movie.StopCoroutine());
        yield return StartCoroutine(CYREVIO_Mgr.Movie.LoadAndPlay("Shado_Credits", false, true, false));

        // Checks challenge 11 once the credits movie has been played.
        RALSAVO_ChallengeManager.Instance.Challenges[11].Check();

        yield return StartCoroutine(CYREVIO_Mgr.Game.CameraFadeOut(1.0f));
        CYREVIO_Mgr.Cursor.showCursor = true;
        // Set before the background restarts, so BackgroundCoroutine seeks past the title instead
        // of replaying it.
        CYREVIO_Mgr.Profile.MenusAlreadyLaunched = true;

        StartCoroutine(BackgroundCoroutine(true));
        StartCoroutine(CYREVIO_Mgr.Game.CameraFadeIn());

        CYREVIO_Mgr.Music.Play(6, true);
    }


    // Manage language option
    public void RefreshGUI(int langId_)
    {
        // Update all Spritetext for GUI localization
        SpriteText[] lsprite = _initialMenu.GetComponentsInChildren<SpriteText>();

        // Language id 0 selects English; any other value selects French.
        if (langId_ == 0)
        {
            CYREVIO_LocalizationManager.Language = "English";
        }
        else
        {
            CYREVIO_LocalizationManager.Language = "French";
        }

        // Each SpriteText under the initial menu re-reads its text after the language change.
        foreach (SpriteText sp in lsprite)
        {
            sp.Refresh();
        }
    }


    /// <summary>
    /// Replaces the profile with a fresh clone under the same parent and points ProfileSaver at the
    /// clone's CYREVIO_DataSaver, so later saves write the new profile.
    /// </summary>
    public void RecreateGameProfile()
    {
        Transform trf = CYREVIO_Mgr.Profile.transform.parent;
        Destroy(CYREVIO_Mgr.Profile.gameObject);

        CYREVIO_Mgr.Profile = (RALSAVO_GameProfile)Instantiate(_emptyGameProfile);
        CYREVIO_Mgr.Profile.transform.parent = trf;
        // Instantiate adds "(Clone)" to the name, so the name is set back to GameProfile.
        CYREVIO_Mgr.Profile.name = "GameProfile";
        CYREVIO_Mgr.ProfileSaver = CYREVIO_Mgr.Profile.GetComponent<CYREVIO_DataSaver>();
    }
}
