/*
 * Scripts the first combat tutorial as one long coroutine that alternates timed dialogue steps
 * with waits on game state. Start puts the level into tutorial mode with waves stopped and
 * companions 0 and 1 at level 1 but locked. TutoCoroutine then walks _tutoSteps in order, pointing
 * at scene objects with two reusable arrows, moving the camera, and unlocking companion slots,
 * waves and input as the player reaches each goal. The helper coroutines poll singletons once per
 * frame until a build count, companion count, vortex opening or level end is reached. _tutoSteps
 * needs at least eleven entries, indexed 0 to 10.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Tutos/RALSAVO_TutoFight1")]
public class RALSAVO_TutoFight1 : RALSAVO_BaseTuto
{
    [SerializeField]
    private GameObject _tutoArrowPrefab;

    /// <summary>
    /// Indexed directly by TutoCoroutine; for entries 9 and 10 only the delay and dialogue are
    /// read, and their arrow lists are ignored.
    /// </summary>
    [SerializeField]
    private TutoStep[] _tutoSteps;

    [SerializeField]
    private Transform _vortex;

    [SerializeField]
    private Transform _memory;

    [SerializeField]
    private Transform _collectPoint;

    /// <summary>
    /// Exactly two arrows, created in Awake and reused by every step, so each step may list at most
    /// two ArrowStep entries.
    /// </summary>
    private RALSAVO_TutoArrow [] _tutoArrow;

    void Awake()
    {
        _tutoArrow = new RALSAVO_TutoArrow[2];
        for (int i = 0; i < _tutoArrow.Length; i++)
        {
            _tutoArrow[i] = ((GameObject)Instantiate(_tutoArrowPrefab)).GetComponent<RALSAVO_TutoArrow>();
        }
    }

    protected override void Start()
    {
        base.Start();

        CYREVIO_Mgr.Profile.ComingFromMap = true;

        // Waves stay stopped until TutoCoroutine clears this flag before the vortex camera move;
        // it is set again once the vortex opens and cleared for good after step 8.
        RALSAVO_WavesSequencer.Instance.Stop = true;

        RALSAVO_LevelManager.Instance.TutoMode = true;

        // Companions 0 and 1 start at level 1 but disabled in the creation bar; TutoCoroutine
        // re-enables slot 0 at step 4 and both slots after step 7.
        for (int i = 0; i < 2; i++)
        {
            CYREVIO_Mgr.Profile.CompanionsLvl[i] = 1;
            RALSAVO_CompanionCreationBar.Instance.Disabled[i] = true;
        }

        // Slots 2 to 9 drop to level 0, so CompanionsLvl must hold at least ten entries.
        for (int i = 2; i < 10; i++)
        {
            CYREVIO_Mgr.Profile.CompanionsLvl[i] = 0;
        }
    }
	
	public override IEnumerator TutoCoroutine ()
    {
        // PauseActive stays true through the scripted dialogues and camera moves and is cleared
        // only where the player is expected to act: after the collect-point move and after step 8.
        CYREVIO_CameraTD.Instance.PauseActive = true;

        TutoStep step = _tutoSteps[0];
        yield return new WaitForSeconds(step._delay);
        int i = 0;
        // Each arrow sits at the step's transform plus its offset; the layer is log2 of the
        // LayerMask value, so a mask with only bit 8 set (value 256) gives layer 8, which needs a
        // single-bit mask.
        foreach (ArrowStep arrowStep in step._arrowStep)
        {
            _tutoArrow[i].Appear(arrowStep._arrowPosition.position + arrowStep._arrowOffset, arrowStep._arrowScale, arrowStep._arrowRotationZ, arrowStep._arrowSpeed, arrowStep._arrowHeight);
            _tutoArrow[i].Layer = (int)Mathf.Log((int)arrowStep._layer, 2f);
            i++;
        }
        // The dialogue is awaited to its end before the arrows are hidden, so they stay visible
        // while it plays.
        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, false));
        // Both arrows are told to Disappear, whatever number of them the step showed.
        foreach (RALSAVO_TutoArrow arrow in _tutoArrow)
        {
            arrow.Disappear();
        }


        // Steps 1 to 3 repeat the same delay, arrows, dialogue and hide pattern with no extra
        // game-state waits.
        step = _tutoSteps[1];
        yield return new WaitForSeconds(step._delay);
        i = 0;
        foreach (ArrowStep arrowStep in step._arrowStep)
        {
            _tutoArrow[i].Appear(arrowStep._arrowPosition.position + arrowStep._arrowOffset, arrowStep._arrowScale, arrowStep._arrowRotationZ, arrowStep._arrowSpeed, arrowStep._arrowHeight);
            _tutoArrow[i].Layer = (int)Mathf.Log((int)arrowStep._layer, 2f);
            i++;
        }
        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, false));
        foreach (RALSAVO_TutoArrow arrow in _tutoArrow)
        {
            arrow.Disappear();
        }


        step = _tutoSteps[2];
        yield return new WaitForSeconds(step._delay);
        i = 0;
        foreach (ArrowStep arrowStep in step._arrowStep)
        {
            _tutoArrow[i].Appear(arrowStep._arrowPosition.position + arrowStep._arrowOffset, arrowStep._arrowScale, arrowStep._arrowRotationZ, arrowStep._arrowSpeed, arrowStep._arrowHeight);
            _tutoArrow[i].Layer = (int)Mathf.Log((int)arrowStep._layer, 2f);
            i++;
        }
        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, false));
        foreach (RALSAVO_TutoArrow arrow in _tutoArrow)
        {
            arrow.Disappear();
        }


        step = _tutoSteps[3];
        yield return new WaitForSeconds(step._delay);
        i = 0;
        foreach (ArrowStep arrowStep in step._arrowStep)
        {
            _tutoArrow[i].Appear(arrowStep._arrowPosition.position + arrowStep._arrowOffset, arrowStep._arrowScale, arrowStep._arrowRotationZ, arrowStep._arrowSpeed, arrowStep._arrowHeight);
            _tutoArrow[i].Layer = (int)Mathf.Log((int)arrowStep._layer, 2f);
            i++;
        }
        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, false));
        foreach (RALSAVO_TutoArrow arrow in _tutoArrow)
        {
            arrow.Disappear();
        }


        step = _tutoSteps[4];
        yield return new WaitForSeconds(step._delay);
        // Slot 0 of the creation bar becomes usable from step 4; WaitForCollectorBuilded locks it
        // again once two companions are laid.
        RALSAVO_CompanionCreationBar.Instance.Disabled[0] = false;
        i = 0;
        foreach (ArrowStep arrowStep in step._arrowStep)
        {
            _tutoArrow[i].Appear(arrowStep._arrowPosition.position + arrowStep._arrowOffset, arrowStep._arrowScale, arrowStep._arrowRotationZ, arrowStep._arrowSpeed, arrowStep._arrowHeight);
            _tutoArrow[i].Layer = (int)Mathf.Log((int)arrowStep._layer, 2f);
            i++;
        }
        // Unlike the earlier steps, the arrows stay up after this dialogue; they are hidden inside
        // WaitForCollectorBuilded once BuildCounter reaches 2.
        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, false));

        // The camera travels to _collectPoint over 5 seconds before control is released, then
        // companion tip 0 is shown and recorded as played in the profile.
        yield return StartCoroutine(CYREVIO_CameraTD.Instance.GoToTarget(_collectPoint, 5f));
        
        CYREVIO_CameraTD.Instance.PauseActive = false;

        CYREVIO_Mgr.Tips.Show(RALSAVO_GlobalEnums.COMPANION_TIPS[0]);
        CYREVIO_Mgr.Profile.CompanionsTipsPlayed[0] = true;

        // Blocks until two builds, two laid companions and two entries in CompanionsList are
        // reached, in that order.
        yield return StartCoroutine(WaitForCollectorBuilded());

        RALSAVO_LevelManager.Instance.HUDFadeIn(false);

        foreach (RALSAVO_TutoArrow arrow in _tutoArrow)
        {
            arrow.Disappear();
        }


        step = _tutoSteps[5];
        yield return new WaitForSeconds(step._delay);
        i = 0;
        foreach (ArrowStep arrowStep in step._arrowStep)
        {
            _tutoArrow[i].Appear(arrowStep._arrowPosition.position + arrowStep._arrowOffset, arrowStep._arrowScale, arrowStep._arrowRotationZ, arrowStep._arrowSpeed, arrowStep._arrowHeight);
            _tutoArrow[i].Layer = (int)Mathf.Log((int)arrowStep._layer, 2f);
            i++;
        }
        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, false));
        foreach (RALSAVO_TutoArrow arrow in _tutoArrow)
        {
            arrow.Disappear();
        }


        step = _tutoSteps[6];
        yield return new WaitForSeconds(step._delay);
        i = 0;
        foreach (ArrowStep arrowStep in step._arrowStep)
        {
            _tutoArrow[i].Appear(arrowStep._arrowPosition.position + arrowStep._arrowOffset, arrowStep._arrowScale, arrowStep._arrowRotationZ, arrowStep._arrowSpeed, arrowStep._arrowHeight);
            _tutoArrow[i].Layer = (int)Mathf.Log((int)arrowStep._layer, 2f);
            i++;
        }
        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, false));
        foreach (RALSAVO_TutoArrow arrow in _tutoArrow)
        {
            arrow.Disappear();
        }


        // Waves run only from here until the vortex opens, and the camera flag goes back on for
        // the scripted move to the vortex at the preset's default height.
        RALSAVO_WavesSequencer.Instance.Stop = false;
        CYREVIO_CameraTD.Instance.PauseActive = true;

        yield return StartCoroutine(CYREVIO_CameraTD.Instance.GoToTarget(_vortex.position, 7f, CYREVIO_CameraTD.Instance.CurrentPreset.HeightDefault, true));

        // Returns two seconds after the current wave's vortex reports Opened; waves are then
        // stopped again for step 7.
        yield return StartCoroutine(WaitForVortex());

        RALSAVO_WavesSequencer.Instance.Stop = true;


        step = _tutoSteps[7];
        yield return new WaitForSeconds(step._delay);
        i = 0;
        foreach (ArrowStep arrowStep in step._arrowStep)
        {
            _tutoArrow[i].Appear(arrowStep._arrowPosition.position + arrowStep._arrowOffset, arrowStep._arrowScale, arrowStep._arrowRotationZ, arrowStep._arrowSpeed, arrowStep._arrowHeight);
            _tutoArrow[i].Layer = (int)Mathf.Log((int)arrowStep._layer, 2f);
            i++;
        }        
        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, false));
        foreach (RALSAVO_TutoArrow arrow in _tutoArrow)
        {
            arrow.Disappear();
        }
        

        // Both companion slots are usable from here on; slot 0 had been locked again by
        // WaitForCollectorBuilded.
        RALSAVO_CompanionCreationBar.Instance.Disabled[1] = false;
        RALSAVO_CompanionCreationBar.Instance.Disabled[0] = false;


        // The HUD fade and progression gauge are started before the 7 second camera move to
        // _memory that precedes step 8.
        RALSAVO_LevelManager.Instance.HUDFadeOut(false);
        RALSAVO_LevelManager.Instance.ProgressionGaugePanel.BringIn();
        
        yield return StartCoroutine(CYREVIO_CameraTD.Instance.GoToTarget(_memory.position, 7f, CYREVIO_CameraTD.Instance.CurrentPreset.HeightDefault, true));

        
        step = _tutoSteps[8];
        yield return new WaitForSeconds(step._delay);
        i = 0;
        foreach (ArrowStep arrowStep in step._arrowStep)
        {
            _tutoArrow[i].Appear(arrowStep._arrowPosition.position + arrowStep._arrowOffset, arrowStep._arrowScale, arrowStep._arrowRotationZ, arrowStep._arrowSpeed, arrowStep._arrowHeight);
            _tutoArrow[i].Layer = (int)Mathf.Log((int)arrowStep._layer, 2f);
            i++;
        }
        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, false));
        foreach (RALSAVO_TutoArrow arrow in _tutoArrow)
        {
            arrow.Disappear();
        }

        
        // From here the level plays normally: waves restart, input and camera are released, and
        // two side coroutines run alongside without being awaited.
        RALSAVO_WavesSequencer.Instance.Stop = false;
        // Shows companion tip 1 until a type 1 companion exists; the profile flag just below is
        // set at once, not when that coroutine ends.
        StartCoroutine(ShooterBuildedCoroutine());
        CYREVIO_Mgr.Profile.CompanionsTipsPlayed[1] = true;

        UIManager.instance.UnlockInput();
        CYREVIO_CameraTD.Instance.PauseActive = false;

        // Fires a single timed tip 35 seconds later, whatever the player is doing.
        StartCoroutine(CheckForShadowSelectionTips());
        
        // Steps 9 and 10 follow only once the level reports Ended; their dialogues pass true
        // instead of false, each is followed by LevelManager.Next, and a fixed 5 seconds separates
        // them.
        yield return StartCoroutine(WaitForWon());


        step = _tutoSteps[9];
        yield return new WaitForSeconds(step._delay);
        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, true));

        RALSAVO_LevelManager.Instance.Next();
        
        yield return new WaitForSeconds(5f);

        step = _tutoSteps[10];
        yield return new WaitForSeconds(step._delay);
        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, true));

        RALSAVO_LevelManager.Instance.Next();
    }

    /// <summary>
    /// Polls once per frame through three conditions in order: BuildCounter reaches 2, which hides
    /// the arrows and tip; two companions laid, which relocks creation slot 0; and two entries in
    /// CompanionsList. A count already reached passes within the same frame.
    /// </summary>
    IEnumerator WaitForCollectorBuilded()
    {
        while (RALSAVO_WilliamLevel.Instance.BuildCounter < 2)
            yield return null;

        foreach (RALSAVO_TutoArrow arrow in _tutoArrow)
        {
            arrow.Disappear();
        }

        CYREVIO_Mgr.Tips.Hide();

        while (RALSAVO_ModeSelector.Instance.NbLaidCompanions < 2)
            yield return null;

        RALSAVO_CompanionCreationBar.Instance.Disabled[0] = true;

        while (RALSAVO_LevelManager.Instance.CompanionsList.Count < 2)
            yield return null;
    }

    /// <summary>
    /// Runs in parallel with TutoCoroutine; the tip stays up until NumberOfCompanions[1] becomes
    /// positive, and this coroutine hides it only at that point.
    /// </summary>
    IEnumerator ShooterBuildedCoroutine()
    {
        CYREVIO_Mgr.Tips.Show(RALSAVO_GlobalEnums.COMPANION_TIPS[1]);

        while (RALSAVO_LevelManager.Instance.NumberOfCompanions[1] <= 0)
            yield return null;

        CYREVIO_Mgr.Tips.Hide();
    }

    IEnumerator WaitForWon()
    {
        while (!RALSAVO_LevelManager.Instance.Ended)
            yield return null;    
    }

    /// <summary>
    /// Adds a fixed 2 seconds after Opened becomes true, so TutoCoroutine stops the waves two
    /// seconds after the opening.
    /// </summary>
    IEnumerator WaitForVortex()
    {
        while (!RALSAVO_WavesSequencer.Instance.CurrentWave.Vortex.Opened)
            yield return null;

        yield return new WaitForSeconds(2f);
    }

    /// <summary>
    /// Returns once EnemiesList holds at least one entry.
    /// </summary>
    IEnumerator WaitForSwarthy()
    {
        while (RALSAVO_LevelManager.Instance.EnemiesList.Count < 1)
            yield return null;
    }

    IEnumerator CheckForShadowSelectionTips()
    {
        yield return new WaitForSeconds(35f);

        CYREVIO_Mgr.Tips.Show("TUTO_ID049", 7f);
    }

    #region SerializeField classes
    /// <summary>
    /// One arrow placement; _layer is turned into a layer index by taking log2 of its mask value.
    /// </summary>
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

    /// <summary>
    /// One tutorial beat: wait _delay seconds, show up to two arrows, then play _dialog looked up
    /// by its object name.
    /// </summary>
    [System.Serializable]
    public class TutoStep
    {
        public float _delay;
        public CYREVIO_DialogueInstance _dialog;
        public ArrowStep[] _arrowStep;
    }
    #endregion
}
