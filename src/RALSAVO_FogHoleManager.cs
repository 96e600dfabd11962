/*
 * Scene-wide manager, reached through Instance once Awake has run, that opens and closes fog
 * holes. Opening clears a hole's FogOvercast, lists it as open and reports the change to the level
 * manager with false. The two-argument Open also starts a coroutine that closes the hole after the
 * given number of seconds. Closing reverses each of these steps and reports true.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Interactions/RALSAVO_FogHoleManager")]
public class RALSAVO_FogHoleManager : MonoBehaviour 
{
    #region Variables

    private List<RALSAVO_FogHole> _fogHoleList;

    private static RALSAVO_FogHoleManager _instance = null;
    public static RALSAVO_FogHoleManager Instance { get { return _instance; } }

    #endregion

    #region Unit Methods

    private void Awake()
    {
        // The last manager to wake replaces the static reference.
        _instance = this;

        // init lists
        _fogHoleList = new List<RALSAVO_FogHole>();
    }

    #endregion

    #region Open/Close Methods

    public void Open(RALSAVO_FogHole interactor_, float duration_)
    {
        // open hole
        interactor_.FogOvercast = false;

        // add to list
        _fogHoleList.Add(interactor_);

        // update level manager opened fog list
        RALSAVO_LevelManager.Instance.AddToFogChangeList(interactor_, false);

        // wait to close
        StartCoroutine(WaitForCloseCoroutine(interactor_, duration_));
    }

    public void Open(RALSAVO_FogHole interactor_)
    {
        // open hole
        interactor_.FogOvercast = false;

        // add to list
        _fogHoleList.Add(interactor_);

        // update level manager opened fog list
        RALSAVO_LevelManager.Instance.AddToFogChangeList(interactor_, false);
    }

    /// <summary>
    /// List.Remove drops only the first matching entry, so a hole opened twice still has one entry
    /// after a single Close.
    /// </summary>
    public void Close(RALSAVO_FogHole interactor_)
    {
        // close hole
        interactor_.FogOvercast = true;

        // remove from list
        _fogHoleList.Remove(interactor_);

        // update level manager opened fog list
        RALSAVO_LevelManager.Instance.AddToFogChangeList(interactor_, true);
    }

    #endregion

    #region Coroutines

    private System.Collections.IEnumerator WaitForCloseCoroutine(RALSAVO_FogHole interactor_, float duration_)
    {
        yield return new WaitForSeconds(duration_);
        // This runs even if the hole was already closed by hand in the meantime, marking it
        // overcast again.
        Close(interactor_);
    }
    #endregion

    #region Extended Methods

    private void CloseAll()
    {
        // Iterates over a copy because Close removes entries from _fogHoleList, which would break
        // an enumerator over the live list.
        foreach (RALSAVO_FogHole fogHole in new List<RALSAVO_FogHole>(_fogHoleList))
            Close(fogHole);
    }

    private void OpenAll()
    {
        foreach (RALSAVO_FogHole fogHole in _fogHoleList)
            Open(fogHole);
    }

    #endregion
}
