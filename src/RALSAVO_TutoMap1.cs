/*
 * Runs the first world-map tutorial once. Start skips it when Profile.Map1TutoPlayed is set;
 * otherwise it creates one arrow, locks the map's William target and transitions the shop panel
 * away. TutoCoroutine locks input for four seconds, plays two dialogues with the arrow shown
 * during the second, then releases the target and records the tutorial as played.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Tutos/RALSAVO_TutoMap1")]
public class RALSAVO_TutoMap1 : RALSAVO_BaseTuto
{
    [SerializeField]
    private GameObject _tutoArrowPrefab;

    [SerializeField]
    private TutoStep[] _tutoSteps;

    [SerializeField]
    private UIPanel _shopPanel;

    private RALSAVO_TutoArrow _tutoArrow;

    private CYREVIO_CameraTD _camComponent;

    protected override void Start()
    {
        // When skipped, base.Start is never called, unlike in the other branch.
        if (CYREVIO_Mgr.Profile.Map1TutoPlayed)
	    {
            Destroy(this);
	    }
        else
        {
            base.Start();
        
            _tutoArrow = ((GameObject)Instantiate(_tutoArrowPrefab)).GetComponent<RALSAVO_TutoArrow>();

            RALSAVO_MapManager.Instance.WilliamTargetLocked = true;


            _shopPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
        }
    }

    public override IEnumerator TutoCoroutine()
    {
        // Input is locked only during the waits, not during the dialogues; step 0's _delay is not
        // read, the fixed 4 seconds stand in its place.
        UIManager.instance.LockInput();

        yield return new WaitForSeconds(4f);

        UIManager.instance.UnlockInput();

        TutoStep step = _tutoSteps[0];

        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, false));


        step = _tutoSteps[1];

        UIManager.instance.LockInput();

        yield return new WaitForSeconds(step._delay);

        UIManager.instance.UnlockInput();

        _tutoArrow.Appear(step._arrowPosition.position + step._arrowOffset, step._arrowScale, step._arrowRotationZ, step._arrowSpeed, step._arrowHeight);
        // The layer index is log2 of the single-bit mask, so a mask of 32 gives layer 5.
        _tutoArrow.Layer = (int)Mathf.Log((int)step._layer, 2f);

        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, false));

        _tutoArrow.Disappear();


        // The William target is released and the played flag set only after the second dialogue
        // ends.
        RALSAVO_MapManager.Instance.WilliamTargetLocked = false;


        CYREVIO_Mgr.Profile.Map1TutoPlayed = true;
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
