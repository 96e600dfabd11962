using System;
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Tutos/RALSAVO_TutoEgg")]
public class RALSAVO_TutoEgg : RALSAVO_BaseTuto
{
    [Serializable]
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

    [SerializeField]
    private GameObject _tutoArrowPrefab;

    [SerializeField]
    private TutoStep[] _tutoSteps;
    [SerializeField]
    private Transform _vortex;

    [SerializeField]
    private RALSAVO_FogHole _eggShellFogHole;

    private RALSAVO_TutoArrow _tutoArrow;
    private Transform _eggShellTransform;

    private void Awake()
    {
    }

    protected override void Start()
    {
        base.Start();

        // Runs only if not yet played, and only on level 2 or in challenge mode.
        if (CYREVIO_Mgr.Profile.EggTutoPlayed || (CYREVIO_Mgr.Profile.CurrentLevelNum != 2 && !CYREVIO_Mgr.Profile.ChallengeModeActivated))
        {
            Destroy(this);
        }
    }

    public override IEnumerator TutoCoroutine()
    {
        // Only the first step's dialogue is used here.
        TutoStep tutoStep = _tutoSteps[0];

        // 1st role - Tease player with the fog to explain the real mission, close the fog

        // Wait for the egg to be available... if it has already spawned
        yield return StartCoroutine(WaitForEggAvailable());

        // Opens the fog hole so the area around the egg becomes visible.
        RALSAVO_FogHoleManager.Instance.Open(_eggShellFogHole);

        // Wait for [4s] to give him time to understand there's further terrain
        yield return new WaitForSeconds(4.0f);

        // The level stays paused during the camera move and resumes before the dialogue.
        RALSAVO_LevelManager.Instance.Pause();
        yield return StartCoroutine(CYREVIO_CameraTD.Instance.GoToTarget(_eggShellTransform.position, 7, 10, false));
        RALSAVO_LevelManager.Instance.UnPause();

        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(tutoStep._dialog.name, true));

        RALSAVO_FogHoleManager.Instance.Close(_eggShellFogHole);
        CYREVIO_CameraTD.Instance.PauseActive = false;

        // 2nd role - During gameplay, tell about egg death importance through blue tip
        CYREVIO_Mgr.Tips.Show("TUTO_ID005", 7);

        // Saved only on a win, so losing replays this tutorial.
        yield return StartCoroutine(WaitForWon());

        if (RALSAVO_LevelManager.Instance.Winner)
            CYREVIO_Mgr.Profile.EggTutoPlayed = true;
    }

    /// <summary>
    /// The egg counts as available once the last entry of EnemiesList is an RALSAVO_EggShellShadow; an
    /// empty list keeps waiting.
    /// </summary>
    IEnumerator WaitForEggAvailable()
    {
        // Wait for egg spawn
        while (RALSAVO_LevelManager.Instance.EnemiesList.Count == 0 || (RALSAVO_LevelManager.Instance.EnemiesList[RALSAVO_LevelManager.Instance.EnemiesList.Count - 1] as RALSAVO_EggShellShadow) == null)
            yield return null;

        // Cached now; the camera move uses this position after the 4 s wait.
        _eggShellTransform = RALSAVO_LevelManager.Instance.EnemiesList[RALSAVO_LevelManager.Instance.EnemiesList.Count - 1].transform;
    }

    IEnumerator WaitForWon()
    {
        while (!RALSAVO_LevelManager.Instance.Ended)
            yield return null;
    }
}
