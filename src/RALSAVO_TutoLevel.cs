/*
 * Runs a one-off tutorial in level 4 or in challenge mode that moves the camera to a strong
 * enemy's life bar. TutoCoroutine waits for the newest enemy to be of level 2 or higher, opens a
 * fog hole, pauses the level while the camera moves to that enemy, and plays one dialogue. It then
 * shows a tip, waits for the level to end, and records the tutorial as played only on a win.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Tutos/RALSAVO_TutoLevel")]
public class RALSAVO_TutoLevel : RALSAVO_BaseTuto
{
    [SerializeField]
    private GameObject _tutoArrowPrefab;

    [SerializeField]
    private TutoStep [] _tutoSteps;

    [SerializeField]
    private Transform _vortex;

    [SerializeField]
    private RALSAVO_FogHole _shadowLevelFogHole;
    
    private RALSAVO_TutoArrow _tutoArrow;

    private RALSAVO_LifeBar _lifeBar;

    void Awake()
    {
    }

    protected override void Start()
    {
        base.Start();
        
        // Kept only when not yet played and either the current level is 4 or challenge mode is on.
        if (CYREVIO_Mgr.Profile.LevelTutoPlayed || (CYREVIO_Mgr.Profile.CurrentLevelNum != 4 && !CYREVIO_Mgr.Profile.ChallengeModeActivated))
        {
            Destroy(this);
        }
    }
	
	public override IEnumerator TutoCoroutine ()
    {
        // Only entry 0 is used, and only its dialogue; its delay and arrow fields are not read.
        TutoStep step = _tutoSteps[0];

        yield return StartCoroutine(WaitForLevelAvailable());

        RALSAVO_FogHoleManager.Instance.Open(_shadowLevelFogHole);

        yield return new WaitForSeconds(5f);

        // The level is paused only for the 7 second camera move and resumed before the dialogue
        // starts.
        RALSAVO_LevelManager.Instance.Pause();

        _lifeBar.Show();
        yield return StartCoroutine(CYREVIO_CameraTD.Instance.GoToTarget(_lifeBar.gameObject.transform, 7f));
        RALSAVO_LevelManager.Instance.UnPause();

        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, true));
        _lifeBar.Hide();
        RALSAVO_FogHoleManager.Instance.Close(_shadowLevelFogHole);
            
        CYREVIO_Mgr.Tips.Show("TUTO_ID006", 7f);

        yield return StartCoroutine(WaitForWon());

        if (RALSAVO_LevelManager.Instance.Winner)
        {
            CYREVIO_Mgr.Profile.LevelTutoPlayed = true;
        }
    }

    IEnumerator WaitForLevelAvailable()
    {
        // The Count check comes first so the last entry is read only when the list is not empty;
        // the newest enemy is the one tested, and its LifeBar is cached for TutoCoroutine.
        while (RALSAVO_LevelManager.Instance.EnemiesList.Count == 0 || RALSAVO_LevelManager.Instance.EnemiesList[RALSAVO_LevelManager.Instance.EnemiesList.Count - 1].Level < 2)
            yield return null;

        _lifeBar = RALSAVO_LevelManager.Instance.EnemiesList[RALSAVO_LevelManager.Instance.EnemiesList.Count - 1].GetComponent<RALSAVO_LifeBar>();
    }

    IEnumerator WaitForWon()
    {
        while (!RALSAVO_LevelManager.Instance.Ended)
            yield return null;
    }

    #region SerializeField classes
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
}
