/*
 * Makes a Deceiver shadow alternate between walking in the open and moving underground, where
 * light cannot hurt it. A state machine with SHOW, HIDE and the transitional SHOWING and HIDING is
 * driven by two coroutines: WaitBeforeHideAgain sinks the shadow and InFogCoroutine brings it back
 * up. Both are started and stopped by name, so StopCoroutine(string) can cancel a pending
 * transition. The triggers are the fog count setter, a physical hit while hidden, and Update
 * reacting when the level's fog is switched off or on. Light damage only counts in SHOW.
 */
using UnityEngine;
using System.Collections;

/*
 * Class	: 	RALSAVO_DeceiverShadow
 * Role		:	Enemy class for the Deceiver type. Deceiver type is able to get into nearest fog when any light attacks him
 */
[AddComponentMenu("Scripts/Shadows/RALSAVO_DeceiverShadow")]
public class RALSAVO_DeceiverShadow : RALSAVO_BasicShadow
{
	#region Attributes

	/// <summary>
	/// The shadow begins in SHOW, the enum's default value, because nothing assigns _currentState
	/// at startup.
	/// </summary>
	private enum States {
		SHOW,
		HIDE,
		SHOWING,
		HIDING,
	}

	/*
	 * Personnal Variables
	 */
	[SerializeField] private Transform _targetMarkerBoneRef;
	[SerializeField] private AudioClip _walkUndergroundClip;
	[SerializeField] private AudioClip _inClip;
	[SerializeField] private AudioClip _outClip;
	/// <summary>
	/// Seconds the shadow stays out after a physical hit, indexed by Level - 1.
	/// </summary>
	[SerializeField] float[] _outInTheOpenTime = new float[3];

	/// <summary>
	/// Set only when Update sinks the shadow because fog was switched off, so only that case makes
	/// it resurface when fog returns.
	/// </summary>
	private bool _fogRemoved = false;
	private States _currentState;
	#endregion
	
	#region Properties
	/// <summary>
	/// Every write goes through this setter so each change is logged; reads use the field directly.
	/// </summary>
	private States CurrentState {
		get { return _currentState;}
		set {
			_currentState = value;
			
			Debug.Log("Deceiver State : " + _currentState);
		}
	}
	#endregion
	
	#region Unity
	#region SubClasses

	#endregion

	#region Accessors
	/*
	 * Personnal Accessors
	 */
	public override int OutsideFogCount { 
		get {
			return base.OutsideFogCount;
		}
		set {
			if (!_still) {
				// When the count falls from 1 to 0 while hidden, the shadow resurfaces; when it
				// rises from 0 or less to a positive value while shown, the shadow sinks at once.
				// States in transition are left alone, and a frozen shadow ignores both cases.
				if (_outsideFogCount == 1 && value==0) {
					if (_currentState == States.HIDE) {
						audio.Stop();
						StopCoroutine("WaitBeforeHideAgain");
						StartCoroutine("InFogCoroutine");
					}
				}
				else if (_outsideFogCount <= 0 && value>0 ){
					if (_currentState == States.SHOW) {
						StopCoroutine("InFogCoroutine");
						StopCoroutine("WaitBeforeHideAgain");
						StartCoroutine("WaitBeforeHideAgain", 0f);
					}
				}
			}
			base.OutsideFogCount = value;
		}
	}
	#endregion
	#endregion
		
	#region Unity
	#region Functions
	#region Loops
	#endregion
	#region Startup
	protected override void Awake(){
		base.Awake();
		
		_splineFollowingSteers = new Steering[2];
		_splineFollowingSteers[0] = GetComponent<SteerForPathSimplified>();
		_splineFollowingSteers[1] = GetComponent<SteerForSeparation>();
		
		_fogRemoved = false;
	}
	
	protected override void Start()
	{
		base.Start();

		SendMessage("SetQueueAnimation", "walk", SendMessageOptions.DontRequireReceiver);
	}
	#endregion
	#region Quit
	
	#endregion

	#region Behaviour
	
	public override void AddDirectLightDamage(int damage_) {
		if (_currentState == States.SHOW) {
			base.AddDirectLightDamage(damage_);
		}
		else {
			// The call still goes through the base, but with zero damage.
			base.AddDirectLightDamage(0);
		}
	}
	
	public override void AddContinuousLightDamage(int damage_) {
		if (_currentState == States.SHOW) {
			base.AddContinuousLightDamage(damage_);
		}
		else {
			base.AddContinuousLightDamage(0);
		}
	}
	
	public override void AddPhysicalDamage(int damage_) {	
		// Physical damage never reaches the base. A hit while hidden or sinking only spawns the
		// impact effect and, unless the shadow is frozen, forces it out.
		if (_currentState == States.HIDE || _currentState == States.HIDING ) {
			if (_impactWithPhysicalProjectileFXPrefab) {
				GameObject impact_ = (GameObject) Instantiate(_impactWithPhysicalProjectileFXPrefab, HeadPosition,  transform.rotation);
				impact_.transform.parent = transform;
				impact_.animation["IMPACT_PROJ_LIGHT_VFXs"].wrapMode = WrapMode.Once;
				impact_.animation.Play();
			}

			if (_still)
				return;

			SendMessage("SetAnimation", "outM", SendMessageOptions.DontRequireReceiver);
			SendMessage("SetQueueAnimation", "walk", SendMessageOptions.DontRequireReceiver);
			
			// Jumps straight to SHOW without passing through SHOWING, so light can hurt the shadow
			// immediately.
			CurrentState = States.SHOW;
			
			StopCoroutine("InFogCoroutine");
			audio.Stop();
			StopCoroutine("WaitBeforeHideAgain");
			StartCoroutine("WaitBeforeHideAgain", _outInTheOpenTime[Level - 1]);
		}
	}
	
	/// <summary>
	/// Returns early if the shadow is already hidden or sinking. Otherwise it waits delay_, plays
	/// "inM" for its full length while HIDING, then switches to the underground walk and its sound
	/// and becomes HIDE.
	/// </summary>
	IEnumerator WaitBeforeHideAgain(float delay_) {
		if (_still)
			yield break;
		
		if (_currentState == States.HIDE)
			yield break;
		
		if (_currentState == States.HIDING)
			yield break;
		
		if (delay_ > 0)
			yield return new WaitForSeconds(delay_);
		
		CurrentState = States.HIDING;

		SendMessage("SetAnimation", "inM", SendMessageOptions.DontRequireReceiver);
		
		AnimationClip inClip = animation.GetClip("inM");
		
		yield return new WaitForSeconds(inClip.length);
		
		SendMessage("SetQueueAnimation", "walk_underground", SendMessageOptions.DontRequireReceiver);
		CYREVIO_Mgr.Sound.Play(_walkUndergroundClip, audio, true);

		CurrentState = States.HIDE;
	}
	
	/// <summary>
	/// Works like WaitBeforeHideAgain in reverse: returns if already shown or rising, waits half a
	/// second, plays "outM" while SHOWING, then becomes SHOW.
	/// </summary>
	IEnumerator InFogCoroutine() {
		
		if (_still)
			yield break;
		
		if (_currentState == States.SHOW)
			yield break;
	
		if (_currentState == States.SHOWING)
			yield break;
		
		yield return new WaitForSeconds(0.5f);
		
		CurrentState = States.SHOWING;
		SendMessage("SetAnimation", "outM", SendMessageOptions.DontRequireReceiver);
		
		AnimationClip outClip = animation.GetClip("outM");
		
		yield return new WaitForSeconds(outClip.length);
		
		SendMessage("SetQueueAnimation", "walk", SendMessageOptions.DontRequireReceiver);

		CurrentState = States.SHOW;
	}
	
	public override void Update(){
		base.Update();

		if (_still)
			return;
		
		// Skipped while _isSlowingDown; the check repeats every frame, so the shadow sinks once
		// the slowdown ends.
		if (!RALSAVO_LevelManager.Instance.FogEnable && _currentState == States.SHOW && !_isSlowingDown) 
		{
			_fogRemoved = true;
			StopCoroutine("InFogCoroutine");
			StopCoroutine("WaitBeforeHideAgain");
			StartCoroutine("WaitBeforeHideAgain", 0f);
		}
		else if (_fogRemoved && RALSAVO_LevelManager.Instance.FogEnable && _currentState == States.HIDE && InTheFog)
		{
			_fogRemoved = false;
			audio.Stop();
			StopCoroutine("WaitBeforeHideAgain");
			StartCoroutine("InFogCoroutine");
		}
	}
	
	public override void SetTargetMarker(bool state_)
	{
		if (state_)
		{
			if (_targetMarker)
				return;
			
			_targetMarker = (GameObject)Instantiate(RALSAVO_HUDController.Instance.TargetMarkerPrefab);
			// Anchors the marker to _targetMarkerBoneRef with its offset scaled by _scaleCoeff;
			// the early returns keep repeated calls to at most one marker.
			_targetMarker.GetComponent<CYREVIO_SimpleBillboard>().SetRefTransform(_targetMarkerBoneRef, _targetMarkerOffset * _scaleCoeff, false);
			
			_targetMarker.GetComponent<UIPanel>().BringIn();
		}
		else
		{
			if (!_targetMarker)
				return;
			
			Destroy(_targetMarker);
			_targetMarker = null;
		}
	}

	void PlayInSound()
	{
		CYREVIO_Mgr.Sound.Play(_inClip, audio);
	}

	void PlayOutSound()
	{
		CYREVIO_Mgr.Sound.Play(_outClip, audio);
	}
	#endregion
	#endregion
	#endregion
}
