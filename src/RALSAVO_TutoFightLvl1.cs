/*
 * Runs the short first-level tutorial for players who have not yet seen it, plus timed tips tied
 * to wave numbers. Start destroys the component when Profile.Lvl1TutoPlayed is set; otherwise it
 * creates two arrows, sets companions 0 to 3 to level 1 and 4 to 9 to level 0, and launches
 * CheckWavesCoroutine. TutoCoroutine waits for the level intro, shows two arrow steps, and only
 * then marks the tutorial as played.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Tutos/RALSAVO_TutoFightLvl1")]
public class RALSAVO_TutoFightLvl1 : RALSAVO_BaseTuto
{
    [SerializeField]
    private GameObject _tutoArrowPrefab;

    [SerializeField]
    private TutoStep[] _tutoSteps;

    /// <summary>
    /// Created only when the tutorial is not skipped; it holds two entries, so each step may list
    /// at most two arrows.
    /// </summary>
    private RALSAVO_TutoArrow[] _tutoArrow;

    protected override void Start()
    {
        base.Start();

        // base.Start runs before this check, even on the path that destroys the component;
        // Destroy(this) removes only this component, not its GameObject.
        if (CYREVIO_Mgr.Profile.Lvl1TutoPlayed)
        {
            Destroy(this);
        }
        else
        {
            _tutoArrow = new RALSAVO_TutoArrow[2];
            for (int i = 0; i < _tutoArrow.Length; i++)
            {
                _tutoArrow[i] = ((GameObject)Instantiate(_tutoArrowPrefab)).GetComponent<RALSAVO_TutoArrow>();
            }

            for (int i = 0; i < 4; i++)
            {
                CYREVIO_Mgr.Profile.CompanionsLvl[i] = 1;
            }
            for (int i = 4; i < 10; i++)
			{
                CYREVIO_Mgr.Profile.CompanionsLvl[i] = 0;
			}

            StartCoroutine(CheckWavesCoroutine());
        }
    }
	
	public override IEnumerator TutoCoroutine ()
    {
        while (!RALSAVO_LevelManager.Instance.IntroPlayed)
            yield return null;

        TutoStep step = _tutoSteps[0];
        yield return new WaitForSeconds(step._delay);
        int i = 0;
        foreach (ArrowStep arrowStep in step._arrowStep)
        {
            _tutoArrow[i].Appear(arrowStep._arrowPosition.position + arrowStep._arrowOffset, arrowStep._arrowScale, arrowStep._arrowRotationZ, arrowStep._arrowSpeed, arrowStep._arrowHeight);
            _tutoArrow[i].Layer = (int)Mathf.Log((int)arrowStep._layer, 2f);
            i++;
        }
        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, true));

        // Only the arrows this step showed are hidden, counted by the length of the step's own
        // ArrowStep array.
        i = 0;
        while (i < step._arrowStep.Length)
        {
            _tutoArrow[i].Disappear();
            i++;
        }

        // Step 1's _delay and dialogue are not read: a fixed 2 second pause comes before it, and
        // its text is a 7 second tip matched by the 7 second wait.
        yield return new WaitForSeconds(2f);


        step = _tutoSteps[1];
        i = 0;
        foreach (ArrowStep arrowStep in step._arrowStep)
        {
            _tutoArrow[i].Appear(arrowStep._arrowPosition.position + arrowStep._arrowOffset, arrowStep._arrowScale, arrowStep._arrowRotationZ, arrowStep._arrowSpeed, arrowStep._arrowHeight);
            _tutoArrow[i].Layer = (int)Mathf.Log((int)arrowStep._layer, 2f);
            i++;
        }
        CYREVIO_Mgr.Tips.Show("TUTO_ID003", 7f);
        yield return new WaitForSeconds(7f);
        i = 0;
        while (i < step._arrowStep.Length)
        {
            _tutoArrow[i].Disappear();
            i++;
        }

        // Set only after the last arrows are hidden, so leaving the level earlier means the
        // tutorial plays again next time.
        CYREVIO_Mgr.Profile.Lvl1TutoPlayed = true;
    }

    /// <summary>
    /// Runs independently of TutoCoroutine; waits for waves 2, 3 and 5 to start, in that order, and
    /// shows one 7 second tip at each.
    /// </summary>
    IEnumerator CheckWavesCoroutine()
    {
        while (!RALSAVO_WavesSequencer.Instance.IsWaveStarted(2))
            yield return null;

        CYREVIO_Mgr.Tips.Show("TUTO_ID049", 7f);


        while (!RALSAVO_WavesSequencer.Instance.IsWaveStarted(3))
            yield return null;

        CYREVIO_Mgr.Tips.Show("TUTO_ID063", 7f);


        while (!RALSAVO_WavesSequencer.Instance.IsWaveStarted(5))
            yield return null;

        CYREVIO_Mgr.Tips.Show("TUTO_ID062", 7f);
    }

    #region SerializeField classes
    [System.Serializable]
    public class ArrowStep
    {
        public Transform _arrowPosition;
        public Vector3 _arrowOffset;
        public float _arrowScale;
        public float _arrowRotationZ;
        public float _arrowSpeed;
        public float _arrowHeight;
        public LayerMask _layer;
    }

    [System.Serializable]
    public class TutoStep
    {
        public float _delay;
        public CYREVIO_DialogueInstance _dialog;
        public ArrowStep[] _arrowStep;
    }
    #endregion
}
