/*
 * Handles the main menu buttons: quitting with a save, continuing, starting a new adventure and
 * opening the credits, mostly by calling CYREVIO_MenuManager.Instance and the shared dialog box. A
 * new adventure after the first tutorial asks for confirmation. Its coroutine waits on a flag that
 * either dialog callback sets, then on the dialog box's transition, before acting on the answer.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Menus/RALSAVO_MenuMain")]
public class RALSAVO_MenuMain : MonoBehaviour
{
    /// <summary>
    /// Set by either confirmation callback and cleared by NextCoroutine, so each dialog gets a
    /// fresh wait.
    /// </summary>
    bool _next;
    /// <summary>
    /// Set only by the yes answer, and cleared once acted on.
    /// </summary>
    bool _restartGame;
    void Awake()
    {
        _next = false;
        _restartGame = false;
    }

    void OnMainExit() {
        CYREVIO_Mgr.DialogBox.ShowDialogBox(CYREVIO_DialogBoxManager.DBType.YesNo,
                                        CYREVIO_DialogBoxManager.DBSize.Small,
                                        "MENU_ID008",
                                        onExitOK,
                                        onExitNOK);
    }
    public void onExitOK(IUIObject obj)
    {
        Debug.Log("End of application");

        // Saves both the profile and the settings before quitting.
        CYREVIO_Mgr.ProfileSaver.Save();
        CYREVIO_Mgr.SettingsSaver.Save();

        Application.Quit();
    }
    public void onExitNOK(IUIObject obj)
    {
        CYREVIO_Mgr.DialogBox.HideDialogBox();
    }

    void OnMainContinue() {
        GetComponent<UIPanel>().Dismiss();
        CYREVIO_MenuManager.Instance.LaunchAventure();
    }
    void OnMainAventure() {

        // Before the first tutorial is played, a new profile replaces the current one without
        // asking.
        if (CYREVIO_Mgr.Profile.FirstTutoPlayed == false)
        {
            CYREVIO_MenuManager.Instance.RecreateGameProfile();

            //Save Profile
            CYREVIO_Mgr.ProfileSaver.Save();

            // hide panel
            GetComponent<UIPanel>().Dismiss();

            CYREVIO_MenuManager.Instance.LaunchAventure();
        }
        else
        {
            // A played profile would be lost, so the player is asked first.
            StartCoroutine(OnMainAventureAgainCoroutine());
        }
        
    }

    IEnumerator OnMainAventureAgainCoroutine()
    {
        CYREVIO_Mgr.DialogBox.ShowDialogBox(CYREVIO_DialogBoxManager.DBType.YesNo,
                                        CYREVIO_DialogBoxManager.DBSize.Big,
                                        "MENU_ID074",
                                        onNewGameOK,
                                        onNewGameNOK);

        yield return StartCoroutine(NextCoroutine());

        // Waits for the dialog box to finish hiding before the panel is dismissed.
        yield return StartCoroutine(CYREVIO_Mgr.DialogBox.WaitTransitioningCoroutine());

        if (_restartGame)
        {
            _restartGame = false;

            CYREVIO_MenuManager.Instance.RecreateGameProfile();

            //Save Profile
            CYREVIO_Mgr.ProfileSaver.Save();

            // hide panel
            GetComponent<UIPanel>().Dismiss();

            CYREVIO_MenuManager.Instance.LaunchAventure();
        }
    }

    IEnumerator WaitTransitioningCoroutine()
    {
        while (GetComponent<UIPanel>().IsTransitioning)
            yield return null;
    }

    IEnumerator NextCoroutine()
    {
        while (!_next)
            yield return null;

        // Reset so a later confirmation waits again.
        _next = false;
    }



    public void onNewGameOK(IUIObject obj)
    {
        _next = true;
        // Yes sets both flags; no sets only _next, so the coroutine ends without changes.
        _restartGame = true;

        CYREVIO_Mgr.DialogBox.HideDialogBox();
    }

    public void onNewGameNOK(IUIObject obj)
    {
        _next = true;
        CYREVIO_Mgr.DialogBox.HideDialogBox();
    }

    void OnCredits() {
        CYREVIO_MenuManager.Instance.LaunchCredits();
    }
}
