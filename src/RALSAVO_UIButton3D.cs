/*
 * Lets a disabled 3D button still pass pointer input to its input delegate, when the flag is set,
 * before the base handling runs.
 */
using UnityEngine;

[AddComponentMenu("EZ GUI/Controls/RALSAVO_UIButton3D")]
public class RALSAVO_UIButton3D : UIButton3D
{
	[SerializeField]
	bool  _delegateEvenIfDisabled  = true;
	
	public override void OnInput(ref POINTER_INFO ptr)
    {
        if (deleted)
            return;

        if (_delegateEvenIfDisabled && !controlIsEnabled && inputDelegate != null)
			inputDelegate(ref ptr);
		
		base.OnInput(ref ptr);
	}
}
