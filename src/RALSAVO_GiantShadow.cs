using UnityEngine;

/*
 * Class	: 	RALSAVO_GiantShadow
 * Role		:	Enemy class for the Giant type. Giant type shadow is a "basic" shadow -> no special comportement apart from getting stunned by bombs
 */
[AddComponentMenu("Scripts/Shadows/RALSAVO_GiantShadow")]
public class RALSAVO_GiantShadow : RALSAVO_BasicShadow
{
	#region Attributes
	/*
	 * Personnal Variables
	 */
	#endregion
	
	#region Properties
	#endregion
	#region Unity
	#region SubClasses

	#endregion
	
	#region Accessors
	/*
	 * Personnal Accessors
	 */
	#endregion
	#endregion
		
	#region Unity
	#region Functions
	#region Loops
	#endregion
	#region Startup
	protected override void Awake(){
		base.Awake();
		
		// The same steering pair as the other shadows; no behaviour beyond the base class.
		_splineFollowingSteers = new Steering[2];
		_splineFollowingSteers[0] = GetComponent<SteerForPathSimplified>();
		_splineFollowingSteers[1] = GetComponent<SteerForSeparation>();
	}
	#endregion
	#region Quit
	
	#endregion
	#region Behaviour
	#endregion
	#endregion
	#endregion
}
