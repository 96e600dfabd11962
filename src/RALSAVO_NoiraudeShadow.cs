/*
 * A shadow whose only specific setup is path-following plus separation steering for spline
 * following.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Shadows/RALSAVO_NoiraudeShadow")]
public class RALSAVO_NoiraudeShadow : RALSAVO_BasicShadow
{
	protected override void Awake()
	{
		base.Awake();
		
		_splineFollowingSteers = new Steering[2];
		_splineFollowingSteers[0] = GetComponent<SteerForPathSimplified>();
		_splineFollowingSteers[1] = GetComponent<SteerForSeparation>();
	}	
}
