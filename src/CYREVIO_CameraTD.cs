/*
 * Drives one top-down camera that looks at a movable helper point on the ground. A coroutine loop
 * measures real elapsed time each frame and, depending on the state, either advances a scripted
 * blend between two poses or applies panning, scrolling and zoom from input. The camera pose comes
 * from a height and pitch angle, limited by the active preset, with roll and yaw added in
 * proportion to the helper's x offset within the ground bounds. Scripted moves set a start pose, a
 * target pose and a duration, raise _presetChanged, and wait until the cinematic update clears it.
 * Awake must run first, because it sets the instance, presets, helper and bounds that everything
 * else reads.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/Camera/CYREVIO_CameraTD")]
public class CYREVIO_CameraTD : MonoBehaviour
{
	public enum States
	{
		PAUSEACTIVE = 0,
		GAMEPLAY = 1
	}

	/// <summary>
	/// Assigned in Awake, so Instance is null before any Awake runs and belongs to the last
	/// instance that woke.
	/// </summary>
	private static CYREVIO_CameraTD _instance = null;

	public Transform _initialTarget;

	/// <summary>
	/// Fraction of the screen at each edge where the mouse triggers scrolling; 0.01 on a
	/// 1920-pixel-wide screen means x &gt;= 1900.8 or x &lt;= 19.2.
	/// </summary>
	public float _scrollEdge = 0.01f;

	/// <summary>
	/// Share of the preset's height and angle ranges moved per zoom step; with the preset default
	/// height range of 5–18, 0.5 moves the target height by 6.5.
	/// </summary>
	public float _zoomSpeed = 0.5f;

	public float _scrollSpeed = 20f;

	public float _panSpeed = 0.4f;

	public float _presetInterpolationDuration = 1f;

	/// <summary>
	/// Seconds for the scroll speed factor to ramp from 0 to full, and back down.
	/// </summary>
	public float _moveInterpolationDuration = 0.5f;

	public float _zoomInterpolationDuration = 0.5f;

	public float _introSpeed = 2f;

	/// <summary>
	/// Speed in units per second used by the GoToTarget and Restore overloads that take no speed;
	/// move duration is distance divided by this value.
	/// </summary>
	public float _interpolationSpeed = 2f;

	/// <summary>
	/// The intro first pushes forward this far over _introFirstTime seconds, then flies to the
	/// helper at 10 / 4 = 2.5 units per second with the defaults.
	/// </summary>
	public float _introFirstDistance = 10f;

	public float _introFirstTime = 4f;

	/// <summary>
	/// Local offset of the audio listener under the helper, so sound is heard from above the point
	/// being looked at rather than from the camera.
	/// </summary>
	public Vector3 _targetHelperOffset = new Vector3(0f, 5f, 0f);

	/// <summary>
	/// Maximum roll in degrees, scaled by (helper x − bounds center x) / bounds.max.x;
	/// ComputePresetPosition skips roll when this is zero or less.
	/// </summary>
	[SerializeField]
	private float _rollAngle = 10f;

	[SerializeField]
	private float _yawAngle = 10f;

	/// <summary>
	/// Floor for the target height while _isHeightRestricting is true.
	/// </summary>
	public float _restrictedHeight = 5f;

	/// <summary>
	/// Starts true, so height is floored at _restrictedHeight from the first gameplay frame until
	/// UnrestrictHeight clears it.
	/// </summary>
	public bool _isHeightRestricting = true;

	private float _restrictInterpolationDuration = 1f;

	/// <summary>
	/// Target angle and height that the per-frame smoothing approaches.
	/// </summary>
	private float _newAngle = 45f;

	private float _newHeight = 10f;

	/// <summary>
	/// Slant distance from camera to helper, height / sin(angle); height 10 at 30° gives 20.
	/// </summary>
	private float _distance;

	/// <summary>
	/// One-shot flag set by RestrictHeight so the next gameplay frame restarts smoothing from rest
	/// with the trigger's duration.
	/// </summary>
	private bool _restrictedInterpolation;

	private float _zoomDuration;

	/// <summary>
	/// Ground point the camera frames; panning moves it, and RestrictMoves clamps it to the bounds.
	/// </summary>
	private Transform _targetHelper;

	private CYREVIO_CameraTDPreset[] _presets;

	private CYREVIO_CameraTDPreset _currentPreset;

	private int _currentPresetNum;

	private States _state;

	private float _currentAngle;

	private float _currentHeight;

	private float _currentFOV;

	/// <summary>
	/// Normalised 0..1 progress of the current scripted blend.
	/// </summary>
	private float _interpolationTime;

	private bool _zoomChanged;

	/// <summary>
	/// While true, UpdateCinematic advances the blend; the scripted-move coroutines wait until it
	/// turns false.
	/// </summary>
	private bool _presetChanged;

	private Vector3 _targetPos;

	private Quaternion _targetRot;

	private Vector3 _initPos;

	private Quaternion _initRot;

	/// <summary>
	/// Pose saved at the start of GoToTarget and returned to by Restore(false).
	/// </summary>
	private Vector3 _lastGameplayPos;

	private Quaternion _lastGameplayRot;

	/// <summary>
	/// Pose at Awake, returned to by Restore(true) and StartOutro.
	/// </summary>
	private Vector3 _startPosition;

	private Quaternion _startRotation;

	private float _cinematicInterpolationDuration;

	private Vector3 _displacement = Vector3.zero;

	/// <summary>
	/// 0..1 ramp that eases scroll speed in and out.
	/// </summary>
	private float _moveSmoothTime;

	/// <summary>
	/// When null, RestrictMoves does nothing.
	/// </summary>
	private GameObject _groundBounds;

	private Bounds _bounds;

	private bool _pause;

	/// <summary>
	/// Nesting count for PauseActive.
	/// </summary>
	private int _pauseActCpt;

	/// <summary>
	/// State before GoToTarget, put back when the move ends.
	/// </summary>
	private States _memState;

	private GameObject _microGao;

	/// <summary>
	/// Timing uses realtimeSinceStartup, so camera motion ignores Time.timeScale.
	/// </summary>
	private float _timeAtLastFrame;

	private float _timeAtCurrentFrame;

	private float _deltaTime;

	/// <summary>
	/// Velocities carried between frames by SmoothDamp and SmoothDampAngle.
	/// </summary>
	private float _heightVelocity;

	private float _angleVelocity;

	private bool _shakeOn;

	public static CYREVIO_CameraTD Instance
	{
		get
		{
			return _instance;
		}
	}

	public float Height
	{
		get
		{
			return _currentHeight;
		}
	}

	public float Angle
	{
		get
		{
			return _currentAngle;
		}
	}

	public Transform TargetHelper
	{
		get
		{
			return _targetHelper;
		}
	}

	public Transform MicroTransform
	{
		get
		{
			return _microGao.transform;
		}
	}

	/// <summary>
	/// Setting this is nested: each true increments the count, and gameplay resumes only when
	/// enough false calls bring it below 1, where it is reset to 0. For example, true, true, false
	/// leaves the camera paused.
	/// </summary>
	public bool PauseActive
	{
		get
		{
			return _state == States.PAUSEACTIVE;
		}
		set
		{
			if (value)
			{
				_pauseActCpt++;
				_state = States.PAUSEACTIVE;
				Debug.Log("Sart Camera Pause Active");
			}
			else
			{
				_pauseActCpt--;
				if (_pauseActCpt < 1)
				{
					_pauseActCpt = 0;
					_state = States.GAMEPLAY;
					Debug.Log("End of Camera Pause Active");
				}
			}
		}
	}

	public CYREVIO_CameraTDPreset CurrentPreset
	{
		get
		{
			return _currentPreset;
		}
	}

	public bool ShakeOn
	{
		get
		{
			return _shakeOn;
		}
		set
		{
			_shakeOn = value;
		}
	}

	public float ShakeIntensity { get; set; }

	private void Awake()
	{
		_instance = this;
		// With no target assigned, falls back to the object tagged Memory; _initialTarget is read
		// at the end of Awake to place the helper.
		if (_initialTarget == null)
		{
			GameObject gameObject = GameObject.FindGameObjectWithTag("Memory");
			if (gameObject == null)
			{
				Debug.LogError("CYREVIO_CameraTD nÃ©cessite au moins une cible associÃ©e en Targets Elements 0.Ceci n'est valable que si aucun souvenir n'est prÃ©sent dans la scÃ¨ne.");
			}
			else
			{
				_initialTarget = gameObject.transform;
			}
		}
		_presets = GetComponentsInChildren<CYREVIO_CameraTDPreset>();
		if (_presets == null)
		{
			Debug.LogError("Aucun preset de camÃ©ra n'a Ã©tÃ© trouvÃ© !");
		}
		_currentPreset = _presets[_currentPresetNum];
		_currentHeight = _currentPreset.HeightDefault;
		_currentAngle = _currentPreset.AngleDefault;
		_currentFOV = _currentPreset.FOVAngle;
		// The helper gets a kinematic, gravity-free Rigidbody and a trigger SphereCollider on the
		// FakeTerrain layer, so moving it can raise trigger callbacks such as the height trigger's
		// enter and exit.
		_targetHelper = new GameObject("CameraHelper").transform;
		_targetHelper.gameObject.AddComponent<Rigidbody>();
		_targetHelper.rigidbody.isKinematic = true;
		_targetHelper.rigidbody.useGravity = false;
		_targetHelper.gameObject.AddComponent<SphereCollider>();
		_targetHelper.gameObject.layer = LayerMask.NameToLayer("FakeTerrain");
		_targetHelper.collider.isTrigger = true;
		_startPosition = base.transform.position;
		_startRotation = base.transform.rotation;
		_groundBounds = null;
		// Bounds come from the collider of an object tagged Bounds, otherwise from the renderer of
		// an object tagged Terrain. FindGameObjectWithTag throws for an undefined tag, hence the
		// empty catches.
		try
		{
			_groundBounds = GameObject.FindGameObjectWithTag("Bounds");
		}
		catch
		{
		}
		if (_groundBounds == null)
		{
			try
			{
				_groundBounds = GameObject.FindGameObjectWithTag("Terrain");
			}
			catch
			{
			}
			if (_groundBounds == null)
			{
				Debug.LogError("Camera non contrainte ! - Verifier le tag Terrain");
			}
			else
			{
				_bounds = _groundBounds.renderer.bounds;
			}
		}
		else
		{
			_bounds = _groundBounds.collider.bounds;
		}
		_microGao = new GameObject("micro");
		_microGao.AddComponent<AudioListener>();
		_microGao.transform.parent = _targetHelper;
		_microGao.transform.localPosition = _targetHelperOffset;
		// The helper starts on the y=0 plane under the target.
		_targetHelper.position = new Vector3(_initialTarget.position.x, 0f, _initialTarget.position.z);
		ShakeIntensity = 1f;
		// Starts in the cinematic state; StartGameplay or PauseActive=false switches to gameplay.
		_state = States.PAUSEACTIVE;
	}

	/// <summary>
	/// Runs CustomUpdate once per frame for the whole of play mode, in place of Update.
	/// </summary>
	private IEnumerator Start()
	{
		_timeAtLastFrame = Time.realtimeSinceStartup;
		while (Application.isPlaying)
		{
			yield return StartCoroutine(CustomUpdate());
		}
	}

	/// <summary>
	/// Builds the camera pose for a target. It pitches about x by _currentAngle, adds optional
	/// roll, then backs away along the view direction so the camera sits _currentHeight above the
	/// target. Yaw is applied after the position, so it turns the view without moving the camera.
	/// Writes _distance as a side effect; height 13 at 30° gives 26.
	/// </summary>
	private void ComputePresetPosition(out Vector3 pos_, out Quaternion rot_, Transform target_)
	{
		rot_ = Quaternion.AngleAxis(_currentAngle, Vector3.right);
		if (_rollAngle > 0f)
		{
			// With a bounds center of x 0 and max x 50, a target at x 25 gives half of _rollAngle.
			float num = (target_.position.x - _bounds.center.x) / _bounds.max.x * _rollAngle;
			rot_ *= Quaternion.AngleAxis(num, Vector3.forward);
		}
		Vector3 vector = rot_ * Vector3.forward;
		_distance = _currentHeight / Mathf.Sin(_currentAngle * ((float)Math.PI / 180f));
		pos_ = target_.position - vector * _distance;
		if (_yawAngle > 0f)
		{
			float num2 = (target_.position.x - _bounds.center.x) / _bounds.max.x * _yawAngle;
			rot_ = Quaternion.AngleAxis(num2, Vector3.up) * rot_;
		}
	}

	/// <summary>
	/// Forces gameplay and discards any outstanding PauseActive nesting.
	/// </summary>
	public void StartGameplay()
	{
		Debug.Log("Start Gameplay");
		_pauseActCpt = 0;
		_state = States.GAMEPLAY;
	}

	private IEnumerator CustomUpdate()
	{
		// Timestamps advance even while paused, so after resuming, the first delta covers one
		// frame rather than the whole pause.
		_timeAtLastFrame = _timeAtCurrentFrame;
		_timeAtCurrentFrame = Time.realtimeSinceStartup;
		if (_pause)
		{
			yield break;
		}
		_deltaTime = _timeAtCurrentFrame - _timeAtLastFrame;
		switch (_state)
		{
		case States.PAUSEACTIVE:
			UpdateCinematic();
			break;
		case States.GAMEPLAY:
			UpdateGameplay();
			break;
		}
		yield return null;
	}

	/// <summary>
	/// Snaps at once to height_, placed relative to the helper's current position. The angle is
	/// mapped linearly from height across the preset ranges; with the defaults, height 11.5 gives t
	/// 0.5 and an angle of 37.5.
	/// </summary>
	public void SetToTarget(Vector3 pos_, float height_, bool inZeroYPlane_)
	{
		_currentHeight = height_;
		_currentAngle = (_currentHeight - _currentPreset.HeightZoomMin) / (_currentPreset.HeightZoomMax - _currentPreset.HeightZoomMin);
		_currentAngle *= _currentPreset.AngleZoomMax - _currentPreset.AngleZoomMin;
		_currentAngle += _currentPreset.AngleZoomMin;
		ComputePresetPosition(out _targetPos, out _targetRot, _targetHelper);
		base.transform.position = _targetPos;
		base.transform.rotation = _targetRot;
	}

	public IEnumerator GoToTarget(Transform target_, float speed_)
	{
		yield return StartCoroutine(GoToTarget(target_.position, speed_, _currentHeight, false));
	}

	/// <summary>
	/// Blends from the current pose to one framing pos_ at height_. It forces the cinematic state
	/// for the move and restores the previous state afterwards, and it also unpauses and records
	/// the starting pose for Restore(false).
	/// </summary>
	public IEnumerator GoToTarget(Vector3 pos_, float speed_, float height_, bool inZeroYPlane_)
	{
		_memState = _state;
		_state = States.PAUSEACTIVE;
		Debug.Log("Start Camera Transition : " + _memState);
		_pause = false;
		_initPos = (_lastGameplayPos = base.transform.position);
		_initRot = (_lastGameplayRot = base.transform.rotation);
		// inZeroYPlane_ puts the helper on y=0; otherwise it keeps pos_.y.
		_targetHelper.position = new Vector3(pos_.x, (!inZeroYPlane_) ? pos_.y : 0f, pos_.z);
		_currentHeight = height_;
		_currentAngle = (_currentHeight - _currentPreset.HeightZoomMin) / (_currentPreset.HeightZoomMax - _currentPreset.HeightZoomMin);
		_currentAngle *= _currentPreset.AngleZoomMax - _currentPreset.AngleZoomMin;
		_currentAngle += _currentPreset.AngleZoomMin;
		ComputePresetPosition(out _targetPos, out _targetRot, _targetHelper);
		_interpolationTime = 0f;
		// Duration is the camera's distance to the target pose divided by speed; 20 units at speed
		// 2 takes 10 s.
		_cinematicInterpolationDuration = GetMoveDuration(_targetPos, speed_);
		_presetChanged = true;
		yield return StartCoroutine(EndOfInterpolationCoroutine());
		_state = _memState;
	}

	public IEnumerator GoToTarget(Transform target_)
	{
		yield return StartCoroutine(GoToTarget(target_.position, _interpolationSpeed, _currentHeight, false));
	}

	/// <summary>
	/// Blends back to the Awake pose when init_ is true, or otherwise to the pose saved by the last
	/// GoToTarget. Unlike GoToTarget, it leaves the state at PAUSEACTIVE afterwards.
	/// </summary>
	public IEnumerator Restore(bool init_, float speed_)
	{
		_state = States.PAUSEACTIVE;
		_initPos = base.transform.position;
		_initRot = base.transform.rotation;
		if (init_)
		{
			_targetPos = _startPosition;
			_targetRot = _startRotation;
		}
		else
		{
			_targetPos = _lastGameplayPos;
			_targetRot = _lastGameplayRot;
		}
		_interpolationTime = 0f;
		_cinematicInterpolationDuration = GetMoveDuration(_targetPos, speed_);
		_presetChanged = true;
		yield return StartCoroutine(EndOfInterpolationCoroutine());
	}

	public IEnumerator Restore(bool init_)
	{
		yield return StartCoroutine(Restore(init_, _interpolationSpeed));
	}

	/// <summary>
	/// Yields every frame until UpdateCinematic clears _presetChanged; the wait continues while the
	/// state is GAMEPLAY or the camera is paused.
	/// </summary>
	private IEnumerator EndOfInterpolationCoroutine()
	{
		while (_presetChanged)
		{
			yield return null;
		}
	}

	/// <summary>
	/// While true, CustomUpdate skips both gameplay and cinematic updates.
	/// </summary>
	public void Pause(bool state_)
	{
		_pause = state_;
	}

	private void UpdatePlacement()
	{
		base.transform.rotation = Quaternion.AngleAxis(_currentAngle, Vector3.right);
		_distance = _currentHeight / Mathf.Sin(_currentAngle * ((float)Math.PI / 180f));
		base.transform.position = _targetHelper.position - base.transform.forward * _distance;
		Camera.main.fieldOfView = _currentFOV;
	}

	private void UpdateRoll()
	{
		if (_rollAngle == 0f)
		{
			return;
		}
		float num = (_targetHelper.position.x - _bounds.center.x) / _bounds.max.x * _rollAngle;
		base.transform.Rotate(Vector3.forward * num, Space.Self);
	}

	private void UpdateYaw()
	{
		if (_yawAngle == 0f)
		{
			return;
		}
		float num = (_targetHelper.position.x - _bounds.center.x) / _bounds.max.x * _yawAngle;
		Quaternion quaternion = Quaternion.AngleAxis(num, Vector3.up);
		base.transform.rotation = quaternion * base.transform.rotation;
	}

	/// <summary>
	/// If a legacy Animation is present, it plays the animation and waits for it to finish.
	/// Otherwise it pushes the camera forward, keeping its rotation, then flies to the helper.
	/// </summary>
	public IEnumerator StartIntro()
	{
		if (base.animation != null)
		{
			Debug.Log("Start Animation");
			base.animation.Play();
			while (base.animation.isPlaying)
			{
				yield return null;
			}
			yield break;
		}
		Debug.Log("Start Cinematique");
		Vector3 frontPos = base.transform.position + base.transform.forward * _introFirstDistance;
		Transform frontTarget = new GameObject("CameraIntroTarget").transform;
		frontTarget.position = frontPos;
		_initPos = base.transform.position;
		_initRot = base.transform.rotation;
		_targetPos = frontPos;
		_targetRot = _initRot;
		_interpolationTime = 0f;
		_cinematicInterpolationDuration = _introFirstTime;
		_presetChanged = true;
		yield return StartCoroutine(EndOfInterpolationCoroutine());
		yield return StartCoroutine(GoToTarget(_targetHelper, _introFirstDistance / _introFirstTime));
	}

	/// <summary>
	/// Blends back to the Awake pose over duration_ seconds and leaves the state at PAUSEACTIVE.
	/// </summary>
	public IEnumerator StartOutro(float duration_)
	{
		_state = States.PAUSEACTIVE;
		_initPos = base.transform.position;
		_initRot = base.transform.rotation;
		_targetPos = _startPosition;
		_targetRot = _startRotation;
		_interpolationTime = 0f;
		_cinematicInterpolationDuration = duration_;
		_presetChanged = true;
		yield return StartCoroutine(EndOfInterpolationCoroutine());
	}

	private void UpdateCinematic()
	{
		if (_presetChanged)
		{
			// At 60 fps with a 0.5 s duration, each frame adds about 0.033.
			_interpolationTime += _deltaTime / _cinematicInterpolationDuration;
			// SmoothStep eases in and out and clamps t, so overshooting 1 on the last frame lands
			// exactly on the target.
			float t = Mathf.SmoothStep(0f, 1f, _interpolationTime);
			base.transform.position = Vector3.Lerp(_initPos, _targetPos, t);
			base.transform.rotation = Quaternion.Slerp(_initRot, _targetRot, t);
			if (_interpolationTime >= 1f)
			{
				_presetChanged = false;
			}
		}
	}

	/// <summary>
	/// Moves the helper from input, clamps it to the bounds, sets zoom targets, smooths height and
	/// angle toward them, then rebuilds the camera pose from the helper.
	/// </summary>
	private void UpdateGameplay()
	{
		float num = 0f;
		bool flag = false;
		bool flag2 = false;
		Vector3 vector = Vector3.zero;
		Vector3 vector2 = Vector3.zero;
		_displacement = Vector3.zero;
		// Middle-mouse drag moves the helper directly, opposite to the mouse delta, with no speed
		// ramp.
		if (Input.GetKey("mouse 2"))
		{
			flag = true;
			vector = Vector3.right * (0f - Input.GetAxis("Mouse X")) * _panSpeed;
			vector *= CYREVIO_Mgr.Options.CameraVelocity;
			_targetHelper.Translate(vector, Space.World);
			vector2 = Vector3.forward * (0f - Input.GetAxis("Mouse Y")) * _panSpeed;
			vector2 *= CYREVIO_Mgr.Options.CameraVelocity;
			_targetHelper.Translate(vector2, Space.World);
		}
		else
		{
			// Keys or the mouse inside the edge band pick one direction per axis; right and
			// forward take precedence when both directions apply.
			float axis = Input.GetAxis("Horizontal");
			if (axis > 0.0 || Input.mousePosition.x >= Screen.width * (1f - _scrollEdge))
			{
				flag = true;
				vector = Vector3.right;
			}
			else if (axis < 0.0 || Input.mousePosition.x <= Screen.width * _scrollEdge)
			{
				flag = true;
				vector = -Vector3.right;
			}
			axis = Input.GetAxis("Vertical");
			if (axis > 0.0 || Input.mousePosition.y >= Screen.height * (1f - _scrollEdge))
			{
				flag2 = true;
				vector2 = Vector3.forward;
			}
			else if (axis < 0.0 || Input.mousePosition.y <= Screen.height * _scrollEdge)
			{
				flag2 = true;
				vector2 = -Vector3.forward;
			}
			if (flag || flag2)
			{
				// Normalising keeps diagonal scrolling at the same speed as straight scrolling.
				_displacement = (vector + vector2).normalized * _deltaTime * _scrollSpeed;
				_moveSmoothTime += _deltaTime / _moveInterpolationDuration;
			}
			else
			{
				// When idle, _displacement is zero, so the ramp-down only matters for how fast
				// scrolling restarts.
				_moveSmoothTime -= _deltaTime / _moveInterpolationDuration;
			}
			_moveSmoothTime = Mathf.Clamp01(_moveSmoothTime);
			// With a 0.5 s ramp, 0.25 s of scrolling gives SmoothStep(0.5) = 0.5 of full speed.
			num = Mathf.SmoothStep(0f, 1f, _moveSmoothTime);
			_displacement *= CYREVIO_Mgr.Options.CameraVelocity;
			_targetHelper.Translate(_displacement * num, Space.World);
		}
		RestrictMoves();
		float num2 = Input.GetAxis("Mouse ScrollWheel");
		// The ZoomIn and ZoomOut buttons count as one full wheel step only when the wheel is idle.
		if (Mathf.Approximately(num2, 0f) && Input.GetButtonDown("ZoomIn"))
		{
			num2 = 1f;
		}
		if (Mathf.Approximately(num2, 0f) && Input.GetButtonDown("ZoomOut"))
		{
			num2 = -1f;
		}
		if (Mathf.Abs(num2) > 0f)
		{
			// A negative wheel value zooms out by raising both angle and height; with defaults,
			// 11.5 + 13 × 0.5 = 18, which is then clamped to 18.
			if (num2 < 0f)
			{
				_newAngle = _currentAngle + (_currentPreset.AngleZoomMax - _currentPreset.AngleZoomMin) * _zoomSpeed;
				_newHeight = _currentHeight + (_currentPreset.HeightZoomMax - _currentPreset.HeightZoomMin) * _zoomSpeed;
			}
			else
			{
				_newAngle = _currentAngle + (_currentPreset.AngleZoomMin - _currentPreset.AngleZoomMax) * _zoomSpeed;
				_newHeight = _currentHeight + (_currentPreset.HeightZoomMin - _currentPreset.HeightZoomMax) * _zoomSpeed;
			}
			_newAngle = Mathf.Clamp(_newAngle, _currentPreset.AngleZoomMin, _currentPreset.AngleZoomMax);
			_newHeight = Mathf.Clamp(_newHeight, _currentPreset.HeightZoomMin, _currentPreset.HeightZoomMax);
			_zoomChanged = true;
			_zoomDuration = _zoomInterpolationDuration;
		}
		// While restricting, height is floored and the angle is recomputed from it with the
		// SetToTarget mapping. For a floor of 8 with defaults, t ≈ 0.23 gives an angle of about
		// 36.15.
		if (_isHeightRestricting)
		{
			_newHeight = Mathf.Clamp(_newHeight, _restrictedHeight, _currentPreset.HeightZoomMax);
			float num3 = (_newHeight - _currentPreset.HeightZoomMin) / (_currentPreset.HeightZoomMax - _currentPreset.HeightZoomMin);
			_newAngle = _currentPreset.AngleZoomMin + num3 * (_currentPreset.AngleZoomMax - _currentPreset.AngleZoomMin);
			if (_restrictedInterpolation)
			{
				_heightVelocity = 0f;
				_angleVelocity = 0f;
				_zoomChanged = true;
				_restrictedInterpolation = false;
				_zoomDuration = _restrictInterpolationDuration;
			}
		}
		// Only the height velocity decides when smoothing stops.
		if (_zoomChanged)
		{
			_currentHeight = Mathf.SmoothDamp(_currentHeight, _newHeight, ref _heightVelocity, _zoomDuration, float.PositiveInfinity, _deltaTime);
			_currentAngle = Mathf.SmoothDampAngle(_currentAngle, _newAngle, ref _angleVelocity, _zoomDuration, float.PositiveInfinity, _deltaTime);
			if (Mathf.Abs(_heightVelocity) < 0.0001f)
			{
				_zoomChanged = false;
			}
		}
		Vector3 pos_;
		Quaternion rot_;
		ComputePresetPosition(out pos_, out rot_, _targetHelper);
		base.transform.position = pos_;
		base.transform.rotation = rot_;
		// Adds a fresh random offset each frame, up to 0.1 × ShakeIntensity units, after
		// placement.
		if (ShakeOn)
		{
			base.transform.position += UnityEngine.Random.insideUnitSphere * 0.1f * ShakeIntensity;
		}
	}

	private void SetInterpolation()
	{
		_presetChanged = true;
		_zoomChanged = false;
		_interpolationTime = _deltaTime / _presetInterpolationDuration;
	}

	private float GetMoveDuration(Vector3 targetPos_, float speed_)
	{
		float num = Vector3.Distance(base.transform.position, targetPos_);
		return num / speed_;
	}

	/// <summary>
	/// Clamps the helper's x and z to the ground bounds and leaves y alone.
	/// </summary>
	private void RestrictMoves()
	{
		if (_groundBounds == null)
		{
			return;
		}
		Vector3 position = _targetHelper.position;
		if (position.x > _bounds.max.x)
		{
			position.x = _bounds.max.x;
		}
		else if (position.x < _bounds.min.x)
		{
			position.x = _bounds.min.x;
		}
		if (position.z > _bounds.max.z)
		{
			position.z = _bounds.max.z;
		}
		else if (position.z < _bounds.min.z)
		{
			position.z = _bounds.min.z;
		}
		_targetHelper.position = position;
	}

	/// <summary>
	/// Sets the height floor and arms the one-shot smoothing restart that the next gameplay frame
	/// consumes.
	/// </summary>
	public void RestrictHeight(float restrictedHeight_, float interpolationDuration_)
	{
		_restrictedHeight = restrictedHeight_;
		_isHeightRestricting = true;
		_restrictedInterpolation = true;
		_restrictInterpolationDuration = interpolationDuration_;
	}

	/// <summary>
	/// Lifts the floor and smooths from rest back to the saved height and angle over the given
	/// duration.
	/// </summary>
	public void UnrestrictHeight(float savedHeight_, float savedAngle_, float interpolationDuration_)
	{
		_isHeightRestricting = false;
		_newHeight = savedHeight_;
		_newAngle = savedAngle_;
		_zoomChanged = true;
		_zoomDuration = interpolationDuration_;
		_heightVelocity = 0f;
		_angleVelocity = 0f;
	}

	/// <summary>
	/// Reads the collider bounds once, so later moves of that object do not change the limits.
	/// </summary>
	public void SetCollisionVolume(GameObject gaoBounds_)
	{
		_groundBounds = gaoBounds_;
		_bounds = gaoBounds_.collider.bounds;
	}
}
