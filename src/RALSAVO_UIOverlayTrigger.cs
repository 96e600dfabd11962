/*
 * Base for hover overlays on EZ GUI controls. Awake hooks OnInput into whichever supported control
 * sits on the same object and registers for pointer hits outside the UI. Moving over the control
 * shows the overlay, while moving off, dragging or hitting outside the UI hides it. Update treats
 * a zero time scale, a playing dialogue, or a camera pause outside a launched shop as a pause, and
 * hides the overlay while it lasts. Subclasses supply the actual showing and hiding through the
 * two virtual methods.
 */
using UnityEngine;

public class RALSAVO_UIOverlayTrigger : MonoBehaviour 
{

    #region Variables

    protected bool _overlayDisplayed;
    protected bool _pause;
    protected bool _pauseOverlayDisplay;
    protected POINTER_INFO _ptrInfos;
    protected IUIObject _uiObject;
    #endregion

    #region Interface Methods

    protected virtual void Awake()
    {
        UIRadioBtn radioBtn = GetComponent<UIRadioBtn>();
        if (null != radioBtn)
        {
            radioBtn.AddInputDelegate(OnInput);
            _uiObject = radioBtn;
        }

        UIButton button = GetComponent<UIButton>();
        if (null != button)
        {
            button.AddInputDelegate(OnInput);
            _uiObject = button;
        }

        UIButton3D button3D = GetComponent<UIButton3D>();
        if (null != button3D)
        {
            button3D.AddInputDelegate(OnInput);
            _uiObject = button3D;
        }

        // Every control type found gets the delegate; _uiObject keeps the last non-null match in
        // the order radio, button, 3D button, toggle.
        UIStateToggleBtn toggle = GetComponent<UIStateToggleBtn>();
        if (null != toggle)
        {
            toggle.AddInputDelegate(OnInput);
            _uiObject = toggle;
        }

        // OnInput needs Awake to have run first, since it relies on these registrations to receive
        // any events.
        UIManager.instance.AddNonUIHitDelegate(NonUIHitUpdate);
    }

    #endregion

    #region Touch Management Methods

    public void OnInput(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
            case POINTER_INFO.INPUT_EVENT.DRAG:
                {
                    if (_overlayDisplayed)
                    {
                        _overlayDisplayed = false;
                        HideOverlay();
                    }
                } break;

            case POINTER_INFO.INPUT_EVENT.MOVE:
                {
                    // _overlayDisplayed is not cleared by a pause, so a hover during a pause shows
                    // nothing and the remembered state survives for Update.
                    if (!_pause && !_overlayDisplayed && !CYREVIO_Mgr.Dialogue.IsPlaying)
                    {
                        _overlayDisplayed = true;
                        DisplayOverlay();
                    }
                }break;

            // On a NO_CHANGE event after a pause ends, an overlay that the pause hid is shown
            // again, and the flag is cleared so this happens once.
            case POINTER_INFO.INPUT_EVENT.NO_CHANGE:
                {
                    if (!_pause && _pauseOverlayDisplay )
                    {
                        _pauseOverlayDisplay = false;
                        DisplayOverlay();
                    }
                } break;
			default:
			break;
        }
    }

    protected void NonUIHitUpdate(POINTER_INFO ptr_)
    {
        if (_overlayDisplayed)
        {
            _overlayDisplayed = false;
            HideOverlay();
        }
    }
    #endregion

    #region Update Methods

    protected virtual void Update()
    {
        if (Time.timeScale <= 0.0f || CYREVIO_Mgr.Dialogue.IsPlaying || (CYREVIO_CameraTD.Instance.PauseActive && !(RALSAVO_ShopManager.Instance && RALSAVO_ShopManager.Instance.Launched)))
        {
            // HideOverlay runs once when the pause starts, not on every paused frame.
            if (!_pause)
            {
                _pause = true;
                HideOverlay();
            }
        }
        else if (_pause)
        {
            _pause = false;
            // Flags an overlay hidden by the pause for redisplay on the next NO_CHANGE input.
            _pauseOverlayDisplay = _overlayDisplayed;
        }

    }

    #endregion

    #region Panel Methods

    protected virtual void DisplayOverlay() { }

    protected virtual void HideOverlay() { }

    #endregion
}
