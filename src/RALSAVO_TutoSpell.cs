/*
 * Runs the spell tutorial, but only on level 2 or in challenge mode, and only until it has been
 * completed. The coroutine waits for a Soul-tagged object, then plays the first dialogue. Next it
 * waits until a spell can be cast and plays the second. Finally it waits for the level to end.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Tutos/RALSAVO_TutoSpell")]
public class RALSAVO_TutoSpell : RALSAVO_BaseTuto
{
    #region Structure
    [System.Serializable]
    public class TutoStep
    {
        public float _delay;
        public CYREVIO_DialogueInstance _dialog;
        public Transform _arrowPosition;
        public Vector3 _arrowOffset;
        public float _arrowScale;
        public float _arrowRotationZ;
        public float _arrowSpeed;
        public float _arrowHeight;
        public LayerMask _layer;
    }
    #endregion

    #region Members
    [SerializeField]
    private GameObject _tutoArrowPrefab;
    [SerializeField]
    private TutoStep[] _tutoSteps;

    private RALSAVO_TutoArrow _tutoArrow;
    #endregion

    #region Unity
    protected override void Start()
    {
        base.Start();

        // Stays active only if the tutorial is unplayed and either the current level is 2 or
        // challenge mode is on.
        if (CYREVIO_Mgr.Profile.SpellTutoPlayed || (CYREVIO_Mgr.Profile.CurrentLevelNum != 2 && !CYREVIO_Mgr.Profile.ChallengeModeActivated))
            Destroy(this);
    }
    #endregion

    #region Public
    public override IEnumerator TutoCoroutine()
    {
        TutoStep step = _tutoSteps[0];

        yield return StartCoroutine(WaitForSoulAvailable());

        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, true));

        step = _tutoSteps[1];

        yield return StartCoroutine(WaitForSpellAvailable());

        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, true));

        yield return StartCoroutine(WaitForWon());

        // Marked as played only on a win, so after a loss it plays again next time.
        if (RALSAVO_LevelManager.Instance.Winner)
            CYREVIO_Mgr.Profile.SpellTutoPlayed = true;
    }

	#endregion
	#region Private
    private IEnumerator WaitForSoulAvailable()
    {
        // Polls each frame for any object tagged "Soul".
        while (!GameObject.FindGameObjectWithTag("Soul"))
            yield return null;
    }

    private IEnumerator WaitForSpellAvailable()
    {
        while (!RALSAVO_SpellCastingBar.Instance.IsAnySpellAvailable())
            yield return null;
    }

    private IEnumerator WaitForWon()
    {
        while (!RALSAVO_LevelManager.Instance.Ended)
            yield return null;
    }

    #endregion
}
