/*
 * Runs the second world-map tutorial that introduces the shop, once the first map tutorial is done
 * and level 1 has just been won. It plays four dialogues with input locked and the camera paused,
 * with two sound cues, and brings the shop panel in. It then releases control and launches the
 * shop. Map2TutoPlayed is set only after the shop reports its own tutorial as played.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Tutos/RALSAVO_TutoMap2")]
public class RALSAVO_TutoMap2 : RALSAVO_BaseTuto
{
    [SerializeField]
    private GameObject _tutoArrowPrefab;

    [SerializeField]
    private TutoStep[] _tutoSteps;

    [SerializeField]
    private UIPanel _shopPanel;

    [SerializeField]
    private AudioClip _shopAnnounceClip;

    [SerializeField]
    private AudioClip _bookIconClip;

    private RALSAVO_TutoArrow _tutoArrow;

    protected override void Start()
    {
        // The shop panel is dismissed whenever this tutorial has not been played, even if the
        // checks below then destroy the component.
        if (!CYREVIO_Mgr.Profile.Map2TutoPlayed)
	    {
            _shopPanel.Dismiss();
	    }

        // Kept only when Map1TutoPlayed is set, Map2TutoPlayed is not, and level 1's state is
        // JustWon.
        if (!CYREVIO_Mgr.Profile.Map1TutoPlayed || CYREVIO_Mgr.Profile.Map2TutoPlayed || CYREVIO_Mgr.Profile.GetLevelState(LevelType.Level, 1) != LevelState.JustWon)
	    {
            Destroy(this);
	    }
        else
        {
            base.Start();

            RALSAVO_MapManager.Instance.WilliamTargetLocked = true;
        }
    }

    public override IEnumerator TutoCoroutine()
    {
        CYREVIO_CameraTD.Instance.PauseActive = true;

        UIManager.instance.LockInput();

        TutoStep step = _tutoSteps[0];

        yield return new WaitForSeconds(step._delay);
        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, false));

        step = _tutoSteps[1];

        yield return new WaitForSeconds(step._delay);
        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, false));

        // The next step first waits for the full length of the announce clip, then for step 2's
        // own delay.
        CYREVIO_Mgr.Sound.Play(_shopAnnounceClip, audio);

        yield return new WaitForSeconds(_shopAnnounceClip.length);

        step = _tutoSteps[2];

        yield return new WaitForSeconds(step._delay);
        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, false));

        // The book icon clip is not waited for; the shop panel comes in right after it starts.
        CYREVIO_Mgr.Sound.Play(_bookIconClip, audio);

        _shopPanel.BringIn();

        step = _tutoSteps[3];

        yield return new WaitForSeconds(step._delay);
        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, false));


        // Control is handed back before the shop launches, and the coroutine then polls once per
        // frame for ShopTutoPlayed.
        CYREVIO_Mgr.Profile.ShopPoint = true;

        RALSAVO_MapManager.Instance.WilliamTargetLocked = false;

        CYREVIO_CameraTD.Instance.PauseActive = false;

        UIManager.instance.UnlockInput();

        RALSAVO_ShopManager.Instance.Launch();

        while (!CYREVIO_Mgr.Profile.ShopTutoPlayed)
            yield return null;

        CYREVIO_Mgr.Profile.Map2TutoPlayed = true;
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
