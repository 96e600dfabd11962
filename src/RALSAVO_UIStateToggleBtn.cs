/*
 * Extends the EZ GUI toggle so a disabled toggle can still forward input and show over or active
 * layers. This happens either always, or only while its current animation is not the last one. The
 * controlIsEnabled setter can also switch visuals: disabling calls DisableMe and enabling restores
 * the current toggle state. Update drops the over look once the UI manager reports no pointer on
 * this control.
 */
using UnityEngine;

[AddComponentMenu("EZ GUI/Controls/RALSAVO_UIStateToggleBtn")]
public class RALSAVO_UIStateToggleBtn : UIStateToggleBtn
{
	[SerializeField]
	bool  _delegateIfInOtherStateDisabled;
	
	[SerializeField]
	bool  _overEvenIfDisabled;
	
	[SerializeField]
	bool  _changeStateOnDisabled;
	
	[SerializeField]
	bool	_delegateEvenIfDisabled  = true;
	
	[SerializeField]
	bool	_overIfInOtherStateDisabled  = true;
	
	public override bool  controlIsEnabled
    {
	get { return m_controlIsEnabled; }
	set
	{
		m_controlIsEnabled = value;
		
		// Only with _changeStateOnDisabled set does the setter change visuals; otherwise it just
		// stores the flag.
		if(_changeStateOnDisabled)
		{
			if (m_controlIsEnabled == false)
				DisableMe();
			else
				SetToggleState(curStateIndex);
		}
	}
	}
	
	public bool ChangeStateOnDisabled
	{
		get { return _changeStateOnDisabled; }
		set { _changeStateOnDisabled = value; }
	}
	
	public override void OnInput(ref POINTER_INFO ptr)
    {
        if (deleted)
            return;

        if (m_controlIsEnabled == false)
        {
			if(inputDelegate != null)
			{
				// Compares curAnim with the animation at index states.Length - 1, the last state,
				// so the "other state" flags apply only when the toggle is showing a different
				// one.
				if(_delegateEvenIfDisabled || (_delegateIfInOtherStateDisabled && curAnim != animations[states.Length - 1]))
					inputDelegate(ref ptr);
			}
			
			if(_overEvenIfDisabled || (_overIfInOtherStateDisabled && curAnim != animations[states.Length - 1]))
			{
		        switch (ptr.evt)
	            {
	            case POINTER_INFO.INPUT_EVENT.MOVE:
					if (!disableHoverEffect)
		                SetLayerState(overLayerState);
					break;
				case POINTER_INFO.INPUT_EVENT.PRESS:
				case POINTER_INFO.INPUT_EVENT.DRAG:
					if (!disableHoverEffect)
	                	SetLayerState(activeLayerState);
					break;
				case POINTER_INFO.INPUT_EVENT.RELEASE:
				case POINTER_INFO.INPUT_EVENT.TAP:
					if (ptr.type != POINTER_INFO.POINTER_TYPE.TOUCHPAD && ptr.hitInfo.collider == base.collider && !disableHoverEffect)
						SetLayerState(overLayerState);
					else
						SetLayerState(curStateIndex);
					break;
				case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
				case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
					SetLayerState(curStateIndex);
					break;
				}
			}
		}
		
		base.OnInput(ref ptr);
		
		
		
	}
	
	void Update()
	{
		POINTER_INFO foo;
		// Clears a hover left on the toggle, for example when the pointer disappears without a
		// MOVE_OFF event.
		if(layerState == overLayerState && !UIManager.instance.GetPointer(this, out foo))
			SetLayerState(curStateIndex);
	}
}
