/*
 * When something enters this trigger, it saves the camera's current height and angle and sets a
 * minimum zoom height. When it leaves, the minimum is lifted and the camera eases back to the
 * saved values.
 */
using UnityEngine;

public class CYREVIO_CameraHeightMinTrigger : MonoBehaviour
{
	public float _heightMin;

	public float _approximatelyZoomDuration;

	private float _savedHeight;

	private float _savedAngle;

	private void OnTriggerEnter()
	{
		_savedHeight = CYREVIO_CameraTD.Instance.Height;
		_savedAngle = CYREVIO_CameraTD.Instance.Angle;
		CYREVIO_CameraTD.Instance.RestrictHeight(_heightMin, _approximatelyZoomDuration);
	}

	private void OnTriggerExit()
	{
		CYREVIO_CameraTD.Instance.UnrestrictHeight(_savedHeight, _savedAngle, _approximatelyZoomDuration);
	}
}
