/*
 * Extends the EZ GUI radio button so that, while disabled, it can still forward input to its
 * delegate. With _setLayersEvenIfDisabled it can also show over and active layers from pointer
 * events, falling back to its current radio state; both happen before the base handling. Start
 * registers a handler for non-UI hits that resets the layers when the pointer goes inactive.
 */
using UnityEngine;

[AddComponentMenu("EZ GUI/Controls/RALSAVO_UIRadioBtn")]
public class RALSAVO_UIRadioBtn : UIRadioBtn
{
	[SerializeField]
	bool  _setLayersEvenIfDisabled;
	
	[SerializeField]
	bool	_delegateEvenIfDisabled  = true;
	
	public override void Start()
    {	
		base.Start ();
		UIManager.instance.AddNonUIHitDelegate(NonUIHitUpdate);
	}
	
	public override void OnInput(ref POINTER_INFO ptr)
    {
        if (deleted)
            return;

        if (_delegateEvenIfDisabled && m_controlIsEnabled == false && inputDelegate != null)
            inputDelegate(ref ptr);
		
		// With disableHoverEffect set, MOVE, PRESS and DRAG leave the layers alone, and release
		// and exit events go back to the current state.
		if (_setLayersEvenIfDisabled && m_controlIsEnabled == false)
        {
        switch (ptr.evt)
        {
        case POINTER_INFO.INPUT_EVENT.MOVE:
			if (!disableHoverEffect)
	            SetLayerState(CONTROL_STATE.Over);
			break;
		case POINTER_INFO.INPUT_EVENT.PRESS:
		case POINTER_INFO.INPUT_EVENT.DRAG:
			if (!disableHoverEffect)
            	SetLayerState(CONTROL_STATE.Active);
			break;
		case POINTER_INFO.INPUT_EVENT.RELEASE:
		case POINTER_INFO.INPUT_EVENT.TAP:
			// A non-touchpad release over this button keeps the hover look; anything else shows
			// the layers of the current radio state.
			if (ptr.type != POINTER_INFO.POINTER_TYPE.TOUCHPAD && ptr.hitInfo.collider == base.collider && !disableHoverEffect)
				SetLayerState(CONTROL_STATE.Over);
			else
				SetLayerState(state);
			break;
		case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
		case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			SetLayerState(state);
			break;
		}
		}
		
		base.OnInput(ref ptr);
	}
	
	private void NonUIHitUpdate(POINTER_INFO ptr_)
	{
		if(!ptr_.active && layerState != state)
			SetLayerState(state);
	}
}
