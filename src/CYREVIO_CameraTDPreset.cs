/*
 * Holds one set of camera limits read by CYREVIO_CameraTD: default, minimum and maximum pitch
 * angle and height, plus field of view. Zooming moves angle and height together across their
 * ranges; with these defaults, heights 5–18 map to angles 35–40°.
 */
using UnityEngine;

public class CYREVIO_CameraTDPreset : MonoBehaviour
{
	[SerializeField]
	private float _angleDefault = 40f;

	[SerializeField]
	private float _angleZoomMin = 35f;

	[SerializeField]
	private float _angleZoomMax = 40f;

	[SerializeField]
	private float _heightDefault = 13f;

	/// <summary>
	/// HeightZoomMax must differ from this value, because the camera divides by their difference
	/// when mapping height to angle.
	/// </summary>
	[SerializeField]
	private float _heightZoomMin = 5f;

	[SerializeField]
	private float _heightZoomMax = 18f;

	[SerializeField]
	private float _FOVAngle = 35f;

	public float AngleDefault
	{
		get
		{
			return _angleDefault;
		}
		set
		{
			_angleDefault = value;
		}
	}

	public float AngleZoomMin
	{
		get
		{
			return _angleZoomMin;
		}
		set
		{
			_angleZoomMin = value;
		}
	}

	public float AngleZoomMax
	{
		get
		{
			return _angleZoomMax;
		}
		set
		{
			_angleZoomMax = value;
		}
	}

	public float HeightDefault
	{
		get
		{
			return _heightDefault;
		}
		set
		{
			_heightDefault = value;
		}
	}

	public float HeightZoomMin
	{
		get
		{
			return _heightZoomMin;
		}
		set
		{
			_heightZoomMin = value;
		}
	}

	public float HeightZoomMax
	{
		get
		{
			return _heightZoomMax;
		}
		set
		{
			_heightZoomMax = value;
		}
	}

	public float FOVAngle
	{
		get
		{
			return _FOVAngle;
		}
		set
		{
			_FOVAngle = value;
		}
	}
}
