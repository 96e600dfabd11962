/*
 * Runs the shop tutorial once per profile. The coroutine waits for the shop to open and plays the
 * first dialogue, then points an arrow at a target. It hides the arrow when ShopPoint clears,
 * waits for the shop to close, plays the second dialogue and waits for an OK box to be dismissed.
 * Only then does it mark the tutorial as played.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Tutos/RALSAVO_TutoShop")]
public class RALSAVO_TutoShop : RALSAVO_BaseTuto
{
    #region Structure
    /// <summary>
    /// One tutorial step: a delay before the dialogue, then the arrow's placement and look.
    /// </summary>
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
        /// <summary>
        /// Expected to have a single bit set; see its conversion in the coroutine.
        /// </summary>
        public LayerMask _layer;
    }
    #endregion

    #region Members
    [SerializeField]
    private GameObject _tutoArrowPrefab;
    [SerializeField]
    private TutoStep[] _tutoSteps;

    private RALSAVO_TutoArrow _tutoArrow;
    /// <summary>
    /// Set by the dialog box callback once its closing transition ends; the coroutine waits on it.
    /// </summary>
    private bool _next;
    #endregion

    #region Unity
    protected override void Start()
    {
        // The component removes itself if the tutorial is already done, so nothing is spawned.
        if (CYREVIO_Mgr.Profile.ShopTutoPlayed)
            Destroy(this);
        else
        {
            Launch();
            _tutoArrow = ((GameObject)Instantiate(_tutoArrowPrefab)).GetComponent<RALSAVO_TutoArrow>();
        }
    }
    #endregion

    #region Public
    public override IEnumerator TutoCoroutine()
    {
        while (!RALSAVO_ShopManager.Instance.Launched)
            yield return null;

        UIManager.instance.UnlockInput();

        // Input is locked only during each step's delay.
        TutoStep step = _tutoSteps[0];
        UIManager.instance.LockInput();
        yield return new WaitForSeconds(step._delay);
        UIManager.instance.UnlockInput();

        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, false));

        _tutoArrow.Appear(step._arrowPosition.position + step._arrowOffset, step._arrowScale, step._arrowRotationZ, step._arrowSpeed, step._arrowHeight);
        // The mask becomes a layer index through log base 2. A mask of 256, bit 8, gives layer 8.
        _tutoArrow.Layer = (int)Mathf.Log(step._layer, 2);

        // Waits as long as ShopPoint stays true.
        while (CYREVIO_Mgr.Profile.ShopPoint)
            yield return null;

        _tutoArrow.Disappear();

        while (RALSAVO_ShopManager.Instance.Launched)
            yield return null;

        step = _tutoSteps[1];
        UIManager.instance.LockInput();
        yield return new WaitForSeconds(step._delay);
        UIManager.instance.UnlockInput();

        yield return StartCoroutine(CYREVIO_Mgr.Dialogue.PlayDial(step._dialog.name, false));

        CYREVIO_Mgr.DialogBox.ShowDialogBox(CYREVIO_DialogBoxManager.DBType.OK, CYREVIO_DialogBoxManager.DBSize.Small, "MENU_ID106", HideDialogBox);
        // Reset after the box is shown; it turns true only after the OK callback and its
        // transition finish.
        _next = false;
        while (!_next)
            yield return null;

        UIManager.instance.LockInput();
        // The flag is saved only when every step has finished.
        CYREVIO_Mgr.Profile.ShopTutoPlayed = true;
    }

    public void OnSwitchPanel()
    {
        _tutoArrow.Disappear();
    }
    #endregion
    #region Private
    private void HideDialogBox(IUIObject obj_)
    {
        CYREVIO_Mgr.DialogBox.HideDialogBox();
        // _next is set only after the dialog box's transition coroutine completes.
        StartCoroutine(HideDialogBoxCoroutine());
    }


    private IEnumerator HideDialogBoxCoroutine()
    {
        yield return StartCoroutine(CYREVIO_Mgr.DialogBox.WaitTransitioningCoroutine());
        _next = true;
    }
    #endregion
}
