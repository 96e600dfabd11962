/*
 * Extends the EZ GUI button so that a disabled button can still report input and show hover and
 * press visuals. OnInput may forward input to the delegate while disabled, then runs the base
 * handling. After that, it either copies the base control state into layerState or, with
 * _setLayersEvenIfDisabled, drives the layer sprites from the pointer event. A non-UI hit handler
 * registered in Start returns the layers to NORMAL when the pointer is no longer active.
 */
using UnityEngine;

[AddComponentMenu("EZ GUI/Controls/RALSAVO_UIButton")]
public class RALSAVO_UIButton : UIButton
{
	[SerializeField]
	bool  _setLayersEvenIfDisabled;
	
	/// <summary>
	/// The layer state last applied by SetLayerState or copied from the enabled control;
	/// SetLayerState skips work when asked for this same state.
	/// </summary>
	UIButton.CONTROL_STATE  layerState;
	
	[SerializeField]
	bool	_delegateEvenIfDisabled  = true;
	
	public bool Started { get; private set; }	// true once Start has run
	
	public override void Start()
    {	
		base.Start();
		
		UIManager.instance.AddNonUIHitDelegate(NonUIHitUpdate);
		Started = true;
	}
	
	public override void OnInput(ref POINTER_INFO ptr)
    {
        if (deleted)
            return;

        // The delegate runs here only while the control is disabled, when the base handler does
        // not call it; with the flag off, only the base handler's own dispatch applies.
        if (_delegateEvenIfDisabled && !m_controlIsEnabled && inputDelegate != null)
			inputDelegate(ref ptr);
		
		base.OnInput(ref ptr);
		
		if (m_controlIsEnabled)
        {
			layerState = m_ctrlState;
		}
		else if(_setLayersEvenIfDisabled)
		{
			switch (ptr.evt)
	        {
	        case POINTER_INFO.INPUT_EVENT.MOVE:
				// The over sound plays only on the change into OVER, not on every move over the
				// button.
				if(layerState != UIButton.CONTROL_STATE.OVER)
	            {
					SetLayerState(UIButton.CONTROL_STATE.OVER);
					if (soundOnOver != null)
						soundOnOver.PlayOneShot(soundOnOver.clip);
				}
				break;
			case POINTER_INFO.INPUT_EVENT.PRESS:
			case POINTER_INFO.INPUT_EVENT.DRAG:
				SetLayerState(UIButton.CONTROL_STATE.ACTIVE);
				break;
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				// Releasing over this button with a non-touchpad pointer restores the hover look;
				// a touchpad pointer or a release elsewhere returns the layers to NORMAL.
				if (ptr.type != POINTER_INFO.POINTER_TYPE.TOUCHPAD && ptr.hitInfo.collider == base.collider)
					SetLayerState(UIButton.CONTROL_STATE.OVER);
				else
					SetLayerState(UIButton.CONTROL_STATE.NORMAL);
				break;
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
				SetLayerState(UIButton.CONTROL_STATE.NORMAL);
				break;
			}
		}
	}
	
	protected void SetLayerState(UIButton.CONTROL_STATE s)
    {
        if (s == layerState)
            return;

        layerState = s;
        for (int i = 0; i < layers.Length; ++i)
        {
			// With layersIndependantFromState set, layers keep their frames. Otherwise each layer
			// shows the frame that stateIndices maps to the state, or hides when the mapping is
			// -1.
			if (!layersIndependantFromState)
			{
                if (stateIndices[i, (int)s] != -1)
                {
                    layers[i].Hide(false);
                    layers[i].SetState(stateIndices[i, (int)s]);
                }
                else
                {
					layers[i].Hide(true);
				}
			}
		}
	}
	
	private void NonUIHitUpdate(POINTER_INFO ptr_)
	{
		// Fires for pointer hits outside the UI; an inactive pointer clears any hover or active
		// look left on the button.
		if(!ptr_.active && layerState != UIButton.CONTROL_STATE.NORMAL)
			SetLayerState(UIButton.CONTROL_STATE.NORMAL);
	}
}
